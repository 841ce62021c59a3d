/*
 * Describes one change reported by ShogiGame.GameChanged: its action, whether sente made it, and
 * two coordinates whose meaning depends on the action.
 */
using System;

public class GameChangedEventArgs : EventArgs
{
    public enum Action
    {
        MOVE,
        CAPTURE,
        DROP,
        PROMOTION
    }

    public Action action;
    public bool isSente;
    public Coord c1;
    public Coord c2;
    
    public GameChangedEventArgs (GameChangedEventArgs.Action action, bool isSente, Coord c1, Coord c2)
    {
        this.action = action;
        this.isSente = isSente;
        this.c1 = c1;
        this.c2 = c2;
    }
}
