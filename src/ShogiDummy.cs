/*
 * Level-0 opponent that picks a uniformly random legal move inside StartThinking itself, so
 * thinking never becomes true and ShogiBoard plays the move on its next poll. GetMove clears done,
 * so the next turn starts a new pick.
 */
using UnityEngine;

public class ShogiDummy : IShogiAI
{
    ShogiMove[] moves;
    ShogiMove theMove;
    bool done;
    bool thinking;

    public ShogiDummy ()
    {
        moves = new ShogiMove[ShogiMove.MAX_MOVES];
        done = false;
        thinking = false;
    }

    public void StartThinking (ShogiGame game)
    {
        int num = game.GeneratePossibleMoves(moves);
        if(num <=0)
        {
            theMove = new ShogiMove(Coord.NULL, Coord.NULL);
        }
        else
        {
            theMove = moves[Random.Range(0, num)];
        }
        done = true;
        thinking = false;
    }
    
   

    public bool IsDone ()
    {
        return done;        
    }
    
    public bool IsThinking ()
    {
        return thinking;
    }
    
    public ShogiMove GetMove ()
    {
        done = false;
        return theMove;
    }
}
