// A stand-in for the iTween tweening library: each tween ends at once in its final state, as the
// animation would after its time; easing, delay and time change nothing.
using System.Collections;
using UnityEngine;

public class iTween
{
    public static Hashtable Hash (params object[] args)
    {
        Hashtable table = new Hashtable();
        for(int i=0; i<args.Length; i+=2)
        {
            table[args[i]] = args[i+1];
        }
        return table;
    }

    public static void MoveTo (GameObject target, Hashtable args)
    {
        target.transform.position = (Vector3)args["position"];
    }

    /// <summary>
    /// A move from elsewhere ends where the object already stands.
    /// </summary>
    public static void MoveFrom (GameObject target, Hashtable args)
    {
    }

    /// <summary>
    /// The stand-in's objects keep one rotation each, so "islocal" turns the same one.
    /// </summary>
    public static void RotateTo (GameObject target, Hashtable args)
    {
        target.transform.rotation = Quaternion.Euler((Vector3)args["rotation"]);
    }
}
