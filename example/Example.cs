// The engine's part, done in code for the stand-in in stubs/: it builds the scenes "menu" and
// "shogi", turns typed commands into frames of mouse, key and button input, and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Example
{
    private const string MODELS = "KGSBRP";

    private static Transform title;
    private static Transform cursor;
    private static Transform pivot;
    private static Transform win;
    private static Transform lose;

    /// <summary>
    /// Clears the scene, loads "menu" and returns its screen.
    /// </summary>
    public static string Start ()
    {
        Engine.scenes["menu"] = BuildMenu;
        Engine.scenes["shogi"] = BuildShogi;
        Engine.roots.Clear();
        Engine.quit = false;
        Application.LoadLevel("menu");
        return Command("wait 0.02");
    }

    /// <summary>
    /// Runs one typed command (click X Y, drag X1 Y1 X2 Y2, press LABEL, key NAME, wait SECONDS,
    /// quit) and returns the screen after it.
    /// </summary>
    public static string Command (string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string rest = (words.Length > 1) ? words[1].Trim() : "";
        float[] n = Numbers(rest);
        if(words[0] == "click" && n.Length == 2)
        {
            Input.mousePosition = new Vector3(n[0], n[1], 0);
            Input.mouseDown = true;
            Engine.Frame();
            Input.mouseUp = true;
        }
        else if(words[0] == "drag" && n.Length == 4)
        {
            Input.mousePosition = new Vector3(n[0], n[1], 0);
            Input.mouseDown = true;
            Engine.Frame();
            Input.mousePosition = new Vector3(n[2], n[3], 0);
            Engine.Frame();
            Input.mouseUp = true;
        }
        else if(words[0] == "press" && GUI.drawn.Contains(rest))
        {
            GUI.pressed = rest;
            Engine.Frame();
        }
        else if(words[0] == "press")
        {
            return "no button \"" + rest + "\" on the screen\n";
        }
        else if(words[0] == "key" && rest != "")
        {
            Input.keyDown = rest;
        }
        else if(words[0] == "wait" && n.Length == 1)
        {
            for(int i=1; i<n[0]*50; i++)
            {
                Engine.Frame();
            }
        }
        else if(words[0] == "quit")
        {
            Application.Quit();
            return "";
        }
        else
        {
            return "unknown command: " + line + "\n";
        }
        // A level loaded at the end of the last frame draws in the next one.
        if(Engine.Frame())
        {
            Engine.Frame();
        }
        return Screen();
    }

    /// <summary>
    /// The numbers in text, or none when a word is not a number.
    /// </summary>
    private static float[] Numbers (string text)
    {
        string[] words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float[] numbers = new float[words.Length];
        for(int i=0; i<words.Length; i++)
        {
            if(!float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]))
            {
                return new float[0];
            }
        }
        return numbers;
    }

    /// <summary>
    /// The buttons drawn; the board and both komadai by world square, X from -5 to 5 across and
    /// Y from 2 down to -2 (K G S B R P, lower case for gote, + promoted, * a move marker); then
    /// the other objects that the game moves or shows.
    /// </summary>
    private static string Screen ()
    {
        StringBuilder text = new StringBuilder();
        foreach(string label in GUI.drawn)
        {
            text.Append("[" + label + "] ");
        }
        text.AppendLine();
        if(GameObject.FindWithTag("board") != null)
        {
            Dictionary<int, string> cells = new Dictionary<int, string>();
            foreach(GameObject go in Engine.Objects())
            {
                Vector3 p = go.transform.position;
                int square = (int)Math.Round(p.x) * 10 + (int)Math.Round(p.z);
                string piece = go.name;
                if(go.name.Length == 1 && MODELS.Contains(go.name))
                {
                    Transform koma = go.transform.FindChild("koma");
                    piece = (Math.Round(go.transform.rotation.eulerAngles.y) == 180) ? go.name.ToLower() : go.name;
                    piece += (koma && Math.Round(koma.localRotation.eulerAngles.z) == 180) ? "+" : "";
                }
                else if(go.name != "*")
                {
                    continue;
                }
                // Markers are made after the pieces, so a marked piece reads "p*".
                string before;
                cells.TryGetValue(square, out before);
                cells[square] = before + piece;
            }
            text.Append("  ");
            for(int x=-5; x<=5; x++)
            {
                text.Append(x.ToString().PadLeft(4));
            }
            text.AppendLine();
            for(int y=2; y>=-2; y--)
            {
                text.Append(y.ToString().PadLeft(2));
                for(int x=-5; x<=5; x++)
                {
                    string cell;
                    cells.TryGetValue(x*10 + y, out cell);
                    text.Append((string.IsNullOrEmpty(cell) ? "." : cell).PadLeft(4));
                }
                text.AppendLine();
            }
        }
        if(cursor && cursor.gameObject.active)
        {
            text.AppendLine("cursor at " + cursor.position.x + " " + cursor.position.z);
        }
        if(pivot)
        {
            text.AppendLine("camera pivot at " + pivot.rotation.eulerAngles.x + " up, " + pivot.rotation.eulerAngles.y + " around");
        }
        if(win && win.gameObject.active)
        {
            text.AppendLine(win.gameObject.name);
        }
        if(lose && lose.gameObject.active)
        {
            text.AppendLine(lose.gameObject.name);
        }
        if(title)
        {
            text.AppendLine("title turned " + Math.Round(title.localRotation.eulerAngles.y) + " degrees");
        }
        return text.ToString();
    }

    private static void BuildMenu ()
    {
        GameObject main = Prefab("main");
        main.tag = "main";
        main.AddComponent<Main>();
        // Inactive until its fields are set, as Menu.Awake reads mainObj.
        GameObject menuObject = new GameObject("menu");
        menuObject.active = false;
        Menu menu = menuObject.AddComponent<Menu>();
        menu.mainObj = main.transform;
        menu.audioSource = menuObject.AddComponent<AudioSource>();
        menu.soundZik = Clip("soundZik");
        menuObject.active = true;
        title = new GameObject("title").transform;
        title.gameObject.AddComponent<Rotate>();
    }

    private static void BuildShogi ()
    {
        GameObject camera = new GameObject("camera");
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 10, 0);
        GameObject boardObject = new GameObject("board");
        boardObject.tag = "board";
        ShogiBoard board = boardObject.AddComponent<ShogiBoard>();
        board.king = Model("K");
        board.pawn = Model("P");
        board.gold = Model("G");
        board.silver = Model("S");
        board.bishop = Model("B");
        board.rook = Model("R");
        board.test = cursor = new GameObject("cursor").transform;
        board.cameraPivot = pivot = new GameObject("camera pivot").transform;
        board.possibleMove = Prefab("*").transform;
        board.win = win = new GameObject("YOU WIN").transform;
        board.lose = lose = new GameObject("YOU LOSE").transform;
        win.gameObject.active = false;
        lose.gameObject.active = false;
        board.audioSource = boardObject.AddComponent<AudioSource>();
        board.soundPlay = Clip("soundPlay");
        board.soundLightBeep = Clip("soundLightBeep");
        board.soundBeep = Clip("soundBeep");
        GameObject gameMenu = new GameObject("game menu");
        gameMenu.tag = "gamemenu";
        gameMenu.AddComponent<InGameMenu>();
    }

    /// <summary>
    /// An asset: out of the scene, copied into it by Instantiate.
    /// </summary>
    private static GameObject Prefab (string name)
    {
        GameObject prefab = new GameObject(name);
        Engine.roots.Remove(prefab);
        return prefab;
    }

    /// <summary>
    /// A blank piece model named by its letter, with the child "koma" that turns over on promotion.
    /// </summary>
    private static Transform Model (string letter)
    {
        GameObject model = Prefab(letter);
        new GameObject("koma").transform.SetParent(model.transform);
        return model.transform;
    }

    private static AudioClip Clip (string name)
    {
        AudioClip clip = new AudioClip();
        clip.name = name;
        return clip;
    }
}
