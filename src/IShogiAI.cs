/// <summary>
/// A computer player: the board calls StartThinking, then, once IsDone, reads the move with GetMove.
/// </summary>
public interface IShogiAI
{
    void StartThinking (ShogiGame game);
    bool IsDone ();
    bool IsThinking ();
    ShogiMove GetMove ();
}
