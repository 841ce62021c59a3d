/*
 * Carries the opponent choice across scene loads from Menu to ShogiBoard.
 */
using UnityEngine;

public class Main : MonoBehaviour
{
    public bool vsComputer;
    public int computerLevel;
    
    void Start ()
    {
        DontDestroyOnLoad(this);
        vsComputer=false;
        computerLevel=0;
    }
}
