using System.Threading;

/// <summary>
/// A minimax search with alpha-beta pruning, depth plies deep, on copies of the game; it runs on a
/// background thread and scores a position by its material, on the board and in hand.
/// </summary>
public class ShogiMinimax : IShogiAI
{
    private const int MATE = 100000;
    // Indexed by kind, as Koma numbers them.
    private static readonly int[] VALUES = { 0, 0, 1, 7, 6, 5, 6, 8, 12, 10, 14 };

    int depth;
    ShogiMove theMove;
    volatile bool done;
    volatile bool thinking;

    public ShogiMinimax (int depth)
    {
        this.depth = depth;
        done = false;
        thinking = false;
    }

    public void StartThinking (ShogiGame game)
    {
        ShogiGame position = new ShogiGame(game);
        thinking = true;
        Thread thread = new Thread(() => Think(position));
        thread.IsBackground = true;
        thread.Start();
    }

    public bool IsDone ()
    {
        return done;
    }

    public bool IsThinking ()
    {
        return thinking;
    }

    /// <summary>
    /// Reading the move clears done, so the next turn starts thinking again.
    /// </summary>
    public ShogiMove GetMove ()
    {
        done = false;
        return theMove;
    }

    private void Think (ShogiGame game)
    {
        ShogiMove[] moves = new ShogiMove[ShogiMove.MAX_MOVES];
        int num = game.GeneratePossibleMoves(moves);
        ShogiMove best = new ShogiMove(Coord.NULL, Coord.NULL);
        int alpha = -MATE*2;
        for(int i=0; i<num; i++)
        {
            int value = -Search(Play(game, moves[i]), depth-1, -MATE*2, -alpha);
            if(value > alpha)
            {
                alpha = value;
                best = moves[i];
            }
        }
        theMove = best;
        done = true;
        thinking = false;
    }

    /// <summary>
    /// The value of the position for the side to move; a side with no move has lost, the sooner
    /// the worse.
    /// </summary>
    private int Search (ShogiGame game, int plies, int alpha, int beta)
    {
        if(plies <= 0)
        {
            return Material(game);
        }
        ShogiMove[] moves = new ShogiMove[ShogiMove.MAX_MOVES];
        int num = game.GeneratePossibleMoves(moves);
        if(num == 0)
        {
            return -MATE - plies;
        }
        for(int i=0; i<num && alpha < beta; i++)
        {
            int value = -Search(Play(game, moves[i]), plies-1, -beta, -alpha);
            if(value > alpha)
            {
                alpha = value;
            }
        }
        return alpha;
    }

    private static ShogiGame Play (ShogiGame game, ShogiMove move)
    {
        ShogiGame copy = new ShogiGame(game);
        copy.PlayMove(move);
        return copy;
    }

    private static int Material (ShogiGame game)
    {
        int player = game.IsSentesTurn() ? 0 : 1;
        int sum = 0;
        for(int x=0; x<5; x++)
        {
            for(int y=0; y<5; y++)
            {
                Koma k = game[x,y];
                int value = VALUES[(int)(k & ~Koma.GOTE)];
                sum += (((k & Koma.GOTE) != 0) == (player == 1)) ? value : -value;
            }
        }
        for(int k=0; k<11; k++)
        {
            sum += VALUES[k] * (game.GetPrisoners(player, k) - game.GetPrisoners(1-player, k));
        }
        return sum;
    }
}
