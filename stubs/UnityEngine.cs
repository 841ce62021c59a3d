// A stand-in for the game engine's scripting API (namespace UnityEngine): the members that the
// game's scripts call, and the hooks (Engine, AddComponent, SetParent) through which the example
// does the engine's part. No renderer, sound or physics: the example prints the scene as text.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool (Object o)
        {
            return (object)o != null && !o.destroyed;
        }

        /// <summary>
        /// Copies the original's GameObject, with its children and components, into the scene and
        /// returns the copy's object that matches the original.
        /// </summary>
        public static Object Instantiate (Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy = source.Copy(null);
            Engine.Wake(copy);
            if(original is GameObject)
            {
                return copy;
            }
            return copy.components[source.components.IndexOf((Component)original)];
        }

        public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            Transform t = (copy as GameObject ?? ((Component)copy).gameObject).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        public static void Destroy (Object obj)
        {
            // Destroy takes effect at once here and casts its argument to GameObject, so passing a
            // Component throws InvalidCastException. Unity removes the object after the current
            // frame and also accepts components.
            Engine.roots.Remove((GameObject)obj);
            ((GameObject)obj).MarkDestroyed();
        }

        public static void DontDestroyOnLoad (Object target)
        {
            (target as GameObject ?? ((Component)target).gameObject).kept = true;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool active = true;
        public Transform transform;
        internal bool kept;
        internal List<Component> components = new List<Component>();

        /// <summary>
        /// A new object stands in the scene; the example takes prefabs out of Engine.roots.
        /// </summary>
        public GameObject (string name)
        {
            this.name = name;
            transform = Attach(new Transform());
            Engine.roots.Add(this);
        }

        public void SetActiveRecursively (bool state)
        {
            active = state;
            foreach(Transform child in transform.children)
            {
                child.gameObject.SetActiveRecursively(state);
            }
        }

        public T GetComponent<T> () where T : Component
        {
            foreach(Component c in components)
            {
                if(c is T)
                {
                    return (T)c;
                }
            }
            return null;
        }

        public T AddComponent<T> () where T : Component, new()
        {
            T c = Attach(new T());
            if(active)
            {
                Engine.Wake(this);
            }
            return c;
        }

        public static GameObject FindWithTag (string tag)
        {
            foreach(GameObject go in Engine.Objects())
            {
                if(go.tag == tag)
                {
                    return go;
                }
            }
            return null;
        }

        private T Attach<T> (T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        internal GameObject Copy (Transform parent)
        {
            GameObject copy = new GameObject(name);
            copy.tag = tag;
            copy.active = active;
            copy.transform.position = transform.position;
            copy.transform.rotation = transform.rotation;
            if(parent != null)
            {
                copy.transform.SetParent(parent);
            }
            foreach(Component c in components)
            {
                if(c is Transform)
                {
                    continue;
                }
                Component n = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
                // The fields of the game's own classes are copied; the stand-in's own state is not.
                for(Type t = c.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                {
                    foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(n, f.GetValue(c));
                    }
                }
            }
            foreach(Transform child in transform.children)
            {
                child.gameObject.Copy(copy.transform);
            }
            return copy;
        }

        internal void MarkDestroyed ()
        {
            destroyed = true;
            foreach(Component c in components)
            {
                c.destroyed = true;
            }
            foreach(Transform child in transform.children)
            {
                child.gameObject.MarkDestroyed();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T> () where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    /// <summary>
    /// The stand-in keeps one rotation an object: a child does not turn with its parent.
    /// </summary>
    public class Transform : Component
    {
        /// <summary>
        /// A child's position here does not follow its parent, unlike Unity, where a Transform's
        /// world position moves with its parent.
        /// </summary>
        public Vector3 position;
        public Quaternion localRotation;
        internal List<Transform> children = new List<Transform>();

        public Quaternion rotation
        {
            get { return localRotation; }
            set { localRotation = value; }
        }

        public void SetParent (Transform parent)
        {
            // SetParent here never removes the object from its old parent's children, and it
            // throws on a null parent. Unity reparents the object and takes null to mean a root.
            Engine.roots.Remove(gameObject);
            parent.children.Add(this);
        }

        public Transform FindChild (string name)
        {
            // Only direct children whose names match exactly are found here, while Unity also
            // follows a path such as "a/b".
            foreach(Transform child in children)
            {
                if(child.gameObject.name == name)
                {
                    return child;
                }
            }
            return null;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        public static void print (object message)
        {
            Debug.Log(message);
        }
    }

    /// <summary>
    /// The camera looks straight down: the mouse at screen point (X, Y) casts a ray through world (X, 0, Y).
    /// </summary>
    public class Camera : Component
    {
        public static Camera main
        {
            get
            {
                // Any camera on an active object counts here, and the first one found is returned.
                // Unity's Camera.main gives the first enabled camera tagged MainCamera.
                foreach(GameObject go in Engine.Objects())
                {
                    Camera camera = go.GetComponent<Camera>();
                    if(camera != null)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public Ray ScreenPointToRay (Vector3 position)
        {
            return new Ray(new Vector3(position.x, transform.position.y, position.y), new Vector3(0, -1, 0));
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public void PlayOneShot (AudioClip clip)
        {
            // Nothing is played here: the clip's name is printed instead of the sound Unity would
            // play.
            Console.WriteLine("sound: " + clip.name);
        }
    }

    /// <summary>
    /// The frames and the scene: what the engine itself would do, driven by the example.
    /// </summary>
    public static class Engine
    {
        public static List<GameObject> roots = new List<GameObject>();
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static bool quit;
        internal static string level;
        private static Stopwatch clock = Stopwatch.StartNew();

        /// <summary>
        /// The active objects of the scene, children after their parents.
        /// </summary>
        public static List<GameObject> Objects ()
        {
            List<GameObject> list = new List<GameObject>();
            for(int i=0; i<roots.Count; i++)
            {
                list.Add(roots[i]);
            }
            for(int i=0; i<list.Count; i++)
            {
                if(!list[i].active || !list[i])
                {
                    list.RemoveAt(i--);
                    continue;
                }
                foreach(Transform child in list[i].transform.children)
                {
                    list.Add(child.gameObject);
                }
            }
            return list;
        }

        /// <summary>
        /// One frame of 0.02 s: Awake and Start where not yet called, then Update and OnGUI for every
        /// behaviour of an active object, then the level asked for by LoadLevel; true when it loaded one.
        /// </summary>
        public static bool Frame ()
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach(GameObject go in Objects())
            {
                Wake(go);
                foreach(Component c in go.components)
                {
                    if(c is MonoBehaviour)
                    {
                        behaviours.Add((MonoBehaviour)c);
                    }
                }
            }
            foreach(MonoBehaviour b in behaviours)
            {
                if(!b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach(MonoBehaviour b in behaviours)
            {
                Call(b, "Update");
            }
            GUI.drawn.Clear();
            foreach(MonoBehaviour b in behaviours)
            {
                Call(b, "OnGUI");
            }
            Input.EndFrame();
            Thread.Sleep(Math.Max(0, 20 - (int)clock.ElapsedMilliseconds));
            clock.Restart();
            if(level == null)
            {
                return false;
            }
            foreach(GameObject go in roots.ToArray())
            {
                if(!go.kept)
                {
                    Object.Destroy(go);
                }
            }
            string name = level;
            level = null;
            scenes[name]();
            return true;
        }

        internal static void Wake (GameObject go)
        {
            foreach(Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if(b != null && !b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
            }
        }

        private static void Call (MonoBehaviour b, string method)
        {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if(b && m != null)
            {
                m.Invoke(b, null);
            }
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3 (float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up
        {
            get { return new Vector3(0, 1, 0); }
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 operator + (Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator * (Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static float Dot (Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        public override string ToString ()
        {
            return "(" + x + ", " + y + ", " + z + ")";
        }
    }

    /// <summary>
    /// The stand-in keeps a rotation as its Euler angles, each wrapped to 0..360.
    /// </summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion identity
        {
            get { return new Quaternion(); }
        }

        public static Quaternion Euler (float x, float y, float z)
        {
            Quaternion q = new Quaternion();
            q.eulerAngles = new Vector3(Wrap(x), Wrap(y), Wrap(z));
            return q;
        }

        public static Quaternion Euler (Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        private static float Wrap (float angle)
        {
            angle %= 360;
            return (angle < 0) ? angle + 360 : angle;
        }

        public override string ToString ()
        {
            return eulerAngles.ToString();
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray (Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }

        public Vector3 GetPoint (float distance)
        {
            return origin + direction * distance;
        }
    }

    public struct Plane
    {
        private Vector3 normal;
        private float distance;

        public Plane (Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal;
            distance = -Vector3.Dot(inNormal, inPoint);
        }

        public bool Raycast (Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, normal);
            enter = (along == 0) ? 0 : -(Vector3.Dot(ray.origin, normal) + distance) / along;
            return enter > 0;
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect (float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Mathf
    {
        public static float Clamp (float value, float min, float max)
        {
            return Math.Min(Math.Max(value, min), max);
        }

        public static float Floor (float f)
        {
            return (float)Math.Floor(f);
        }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static int Range (int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public static class Debug
    {
        public static void Log (object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError (object message)
        {
            Console.WriteLine("error: " + message);
        }
    }

    public static class Time
    {
        public static float deltaTime
        {
            // Every frame counts as 0.02 s here, whatever time actually passed. Unity reports the
            // measured time of the last frame.
            get { return 0.02f; }
        }
    }

    public static class Screen
    {
        public static int width
        {
            // The size is fixed at 640 by 480 here, where Unity gives the real window size.
            get { return 640; }
        }

        public static int height
        {
            get { return 480; }
        }
    }

    /// <summary>
    /// The example sets what the player does; a press or a click lasts one frame.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseDown;
        public static bool mouseUp;
        public static string keyDown;
        private static Vector3 lastMouse;

        public static bool GetMouseButtonDown (int button)
        {
            // Only the left button (0) is seen here; Unity also reports the right and middle
            // buttons.
            return button == 0 && mouseDown;
        }

        public static bool GetMouseButtonUp (int button)
        {
            return button == 0 && mouseUp;
        }

        public static bool GetKeyDown (string name)
        {
            return name == keyDown;
        }

        /// <summary>
        /// "Mouse X" or "Mouse Y": the mouse's move since the last frame.
        /// </summary>
        public static float GetAxis (string axisName)
        {
            // Any name other than "Mouse X" gives the Y move here, where Unity raises an error for
            // an axis that is not set up.
            return (axisName == "Mouse X") ? mousePosition.x - lastMouse.x : mousePosition.y - lastMouse.y;
        }

        internal static void EndFrame ()
        {
            mouseDown = false;
            mouseUp = false;
            keyDown = null;
            lastMouse = mousePosition;
            GUI.pressed = null;
        }
    }

    public static class GUI
    {
        public static List<string> drawn = new List<string>();
        public static string pressed;

        public static bool Button (Rect position, string text)
        {
            // The button's Rect is ignored here: the button counts as clicked when its label
            // equals the one the example pressed, not by where the mouse is, as in Unity.
            drawn.Add(text);
            return text == pressed;
        }
    }

    public enum RuntimePlatform
    {
        WindowsWebPlayer,
        OSXWebPlayer,
        LinuxPlayer
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            // The platform is always LinuxPlayer here, unlike Unity, which reports the platform
            // actually running.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static void LoadLevel (string name)
        {
            Engine.level = name;
        }

        public static void Quit ()
        {
            Engine.quit = true;
        }
    }
}
