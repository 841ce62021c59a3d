/*
 * Holds the overlay state that ShogiBoard reads every frame: while menu is not NONE, the board
 * takes no clicks and stops camera orbit. ShogiBoard sets PROMOTE when a move may promote, and
 * this script draws the matching buttons and passes the answer back through the board's WantPromo.
 */
using UnityEngine;

public class InGameMenu : MonoBehaviour
{
    public enum GameMenu
    {
        NONE,
        MENU,
        PROMOTE
    };
    
    public GameMenu menu;
    
    void Start ()
    {
        menu = GameMenu.NONE;
    }
    
    /// <summary>
    /// Escape only opens the menu; closing it needs the RESUME button, so pressing Escape a second
    /// time keeps the game paused. While the promotion choice is shown, Escape leaves it in place.
    /// </summary>
    void Update ()
    {
        if(Input.GetKeyDown("escape") && menu != GameMenu.PROMOTE)
        {
            menu = GameMenu.MENU;
        }
    }
    
    /// <summary>
    /// Buttons are a third of the screen wide, centered, and three quarters of a one-eighth-height
    /// row tall, starting on the second row: at 800 pixels high, rows are 100 apart and the two
    /// buttons sit at y 200 and 300.
    /// </summary>
    void OnGUI ()
    {
        float screenW = Screen.width;
        float screenH = Screen.height;
        
        float boxHeight = screenH/8f;
        float buttonHeight = boxHeight*3f/4f;
        float topPos = boxHeight;
        float buttonWidth = screenW/3f;
        float leftPos = (screenW- buttonWidth)/2f;
        
        if(menu == GameMenu.MENU)
        {
            topPos+=boxHeight;
            if(GUI.Button (new Rect (leftPos, topPos, buttonWidth, buttonHeight), "RESUME GAME")) 
            {
                menu = GameMenu.NONE;
            }
            topPos+=boxHeight;
            if(GUI.Button (new Rect (leftPos, topPos, buttonWidth, buttonHeight), "QUIT TO MENU")) 
            {
                Application.LoadLevel("menu");
            }
        }
        else if(menu == GameMenu.PROMOTE)
        {
            topPos+=boxHeight;
            if(GUI.Button (new Rect (leftPos, topPos, buttonWidth, buttonHeight), "PROMOTE PIECE")) 
            {
                menu = GameMenu.NONE;
                ShogiBoard board = GameObject.FindWithTag("board").GetComponent<ShogiBoard>();
                board.WantPromo(true);
            }
            topPos+=boxHeight;
            if(GUI.Button (new Rect (leftPos, topPos, buttonWidth, buttonHeight), "DECLINE PROMOTION")) 
            {
                menu = GameMenu.NONE;
                ShogiBoard board = GameObject.FindWithTag("board").GetComponent<ShogiBoard>();
                board.WantPromo(false);
            }
        }
    }
}
