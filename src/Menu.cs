/*
 * Title screen: makes sure one Main object exists, then draws a two-page button menu. Its choices
 * write vsComputer and computerLevel into Main before loading the shogi scene, where ShogiBoard
 * reads them.
 */
using UnityEngine;

public class Menu : MonoBehaviour
{
    enum GameMenu
    {
        MAIN,
        AI_LEVEL
    };
    
    private GameMenu menu;
    private Main main;
    
    public Transform mainObj;
    
    public AudioSource audioSource;
    public AudioClip soundZik;
    
    /// <summary>
    /// Main marks itself DontDestroyOnLoad, so on a return to this scene an object tagged main can
    /// already exist; it is reused instead of instantiating a second one from mainObj.
    /// </summary>
    void Awake ()
    {
        GameObject mainGo = GameObject.FindWithTag("main");
        if(!mainGo)
        {
            Transform mainT = Instantiate(mainObj) as Transform;
            main = mainT.GetComponent<Main>();
        }
        else
        {
            main = mainGo.GetComponent<Main>();
        }
    }
    
    void Start ()
    {
        menu = GameMenu.MAIN;
        audioSource.PlayOneShot(soundZik);
    }
    
    /// <summary>
    /// Buttons start on the first row: with a screen 800 pixels high, they are 75 tall at y 100,
    /// 200 and, after an empty row, 400 for QUIT.
    /// </summary>
    void OnGUI ()
    {
        float screenW = Screen.width;
        float screenH = Screen.height;
        bool webPlayer = ((Application.platform == RuntimePlatform.WindowsWebPlayer) || (Application.platform == RuntimePlatform.OSXWebPlayer));
        
        float boxHeight = screenH/8f;
        float buttonHeight = boxHeight*3f/4f;
        float topPos = boxHeight;
        float buttonWidth = screenW/3f;
        float leftPos = (screenW- buttonWidth)/2f;

        
        if(menu == GameMenu.MAIN)
        {
            if(GUI.Button (new Rect (leftPos, topPos, buttonWidth, buttonHeight), "HUMAN vs HUMAN")) 
            {
                // vsComputer is reset here because Main persists and may still hold the choice
                // from an earlier game.
                main.vsComputer=false;
                Application.LoadLevel("shogi");
            }
            topPos+=boxHeight;
            if(GUI.Button (new Rect (leftPos, topPos, buttonWidth, buttonHeight), "HUMAN vs COMPUTER")) 
            {
                menu = GameMenu.AI_LEVEL;
            }
            topPos+=boxHeight;
            
            topPos+=boxHeight;
            
            if(!webPlayer)
            {
                if (GUI.Button (new Rect(leftPos, topPos, buttonWidth, buttonHeight), "QUIT"))
                {
                    Application.Quit();
                }
            }
        }
        else if(menu == GameMenu.AI_LEVEL)
        {
            // Each level loads the game at once; ShogiBoard maps level 0 to random moves and
            // levels 1 and 2 to ShogiMinimax with 2 and 4 as its argument.
            if(GUI.Button (new Rect (leftPos, topPos, buttonWidth, buttonHeight), "LEVEL 0: RANDOM MOVES")) 
            {
                main.vsComputer=true;
                main.computerLevel=0;
                Application.LoadLevel("shogi");
            }
            topPos+=boxHeight;
            if(GUI.Button (new Rect (leftPos, topPos, buttonWidth, buttonHeight), "LEVEL 1: NOT SO SMART")) 
            {
                main.vsComputer=true;
                main.computerLevel=1;
                Application.LoadLevel("shogi");
            }
            topPos+=boxHeight;
            if(GUI.Button (new Rect (leftPos, topPos, buttonWidth, buttonHeight), "LEVEL 2: SLOW THINKER")) 
            {
                main.vsComputer=true;
                main.computerLevel=2;
                Application.LoadLevel("shogi");
            }
            topPos+=boxHeight;
            
            if(GUI.Button (new Rect (leftPos, topPos, buttonWidth, buttonHeight), "BACK")) 
            {
                menu = GameMenu.MAIN;
            }
        }
    }
}
