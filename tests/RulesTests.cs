/*
 * Tests drive ShogiGame directly through scripted move sequences, then check that it refuses moves
 * that leave the king attacked, enforces pawn-drop rules, promotes a pawn on the far rank and
 * raises its GameChanged events in order, detects checkmate, and lets ShogiMinimax find the mating
 * move. Each test builds its position with the Play helper.
 */
using System.Collections.Generic;
using System.Threading;
using Xunit;

/// <summary>
/// The rules and the searching player straight on ShogiGame, for what the board tests don't reach.
/// </summary>
public class RulesTests
{
    /// <summary>
    /// Reads the ints in groups of four, from x,y then to x,y; a drop is written with -1 as from x
    /// and the piece kind as from y. The length must be a multiple of four.
    /// </summary>
    private static ShogiGame Play (params int[] moves)
    {
        ShogiGame game = new ShogiGame();
        for(int i=0; i<moves.Length; i+=4)
        {
            game.PlayMove(new ShogiMove(new Coord(moves[i], moves[i+1]), new Coord(moves[i+2], moves[i+3])));
        }
        return game;
    }

    [Fact]
    public void MoveLeavingOwnKingAttackedIsRefused ()
    {
        // Sente's king steps up and gote's rook takes the pawn beside it, giving check.
        ShogiGame game = Play(4,4, 3,3, 4,0, 4,3);
        // While in check, this silver step is refused, and Move with the same squares leaves the
        // silver where it was.
        Assert.False(game.CanMove(new Coord(2,4), new Coord(2,3)));
        game.Move(new Coord(2,4), new Coord(2,3), false);
        Assert.Equal(Koma.KOMA_SILVER, game[2,4]);
        Assert.True(game.CanMove(new Coord(3,3), new Coord(2,2)));
    }

    [Fact]
    public void PawnDropsFollowTheRules ()
    {
        // Sente's rook takes the pawn, gote's king takes the rook: sente holds a pawn.
        ShogiGame game = Play(0,4, 0,1, 0,0, 0,1);
        // Sized for the 25 squares; slots the call doesn't fill keep the default Coord.
        Coord[] drops = new Coord[25];
        game.GetPossibleDrops(Koma.KOMA_PAWN, drops);
        List<Coord> legal = new List<Coord>(drops);
        Assert.DoesNotContain(new Coord(4,2), legal);
        Assert.DoesNotContain(new Coord(2,0), legal);
        game.Drop(Koma.KOMA_PAWN, new Coord(4,2));
        // The refused drop leaves the single pawn in hand.
        Assert.Equal(1, game.GetPrisoners(0, (int)Koma.KOMA_PAWN));

        // With the king's escapes covered, a pawn dropped in front of it would mate: refused.
        game = Play(0,4, 0,1, 0,0, 0,1, 2,4, 1,3, 1,0, 0,0, 1,4, 3,2, -1,(int)Koma.KOMA_ROOK, 1,1);
        game.Drop(Koma.KOMA_PAWN, new Coord(0,2));
        Assert.Equal(Koma.KOMA_EMPTY, game[0,2]);
        game.Drop(Koma.KOMA_PAWN, new Coord(2,2));
        Assert.Equal(Koma.KOMA_PAWN, game[2,2]);
    }

    [Fact]
    public void PawnOnTheFarRankPromotesAndEventsComeInOrder ()
    {
        ShogiGame game = Play(0,4, 0,1, 0,0, 0,1);
        List<string> events = new List<string>();
        // Each entry records the event fields together with the hand counts and square 2,1 as they
        // stand when the event fires.
        game.GameChanged += (sender, e) => events.Add(e.action + " " + e.isSente + " " + e.c1.x + "," + e.c1.y + " " + e.c2.x + "," + e.c2.y
            + " hand " + game.GetPrisoners(0, (int)Koma.KOMA_PAWN) + game.GetPrisoners(0, (int)Koma.KOMA_SILVER) + " " + game[2,1]);
        game.Drop(Koma.KOMA_PAWN, new Coord(2,1));
        game.PlayMove(new ShogiMove(new Coord(3,0), new Coord(4,1)));
        game.Move(new Coord(2,1), new Coord(2,0), false);

        Assert.Equal(Koma.KOMA_TOKIN, game[2,0]);
        // The capture fires first with the silver already in hand, then promotion, and the move
        // event comes only after 2,1 is emptied.
        Assert.Equal(new string[] {
            "DROP True -1,2 2,1 hand 10 KOMA_EMPTY",
            "MOVE False 3,0 4,1 hand 00 KOMA_PAWN",
            "CAPTURE True 2,0 -1,5 hand 01 KOMA_PAWN",
            "PROMOTION True 2,1 2,0 hand 01 KOMA_PAWN",
            "MOVE True 2,1 2,0 hand 01 KOMA_EMPTY" }, events);
    }

    [Fact]
    public void CheckmateEndsTheGameForTheMover ()
    {
        ShogiGame game = Play(4,4, 3,3, 4,0, 4,3, 3,3, 2,2);
        // -1 while the game is still going.
        Assert.Equal(-1, game.Winner());
        game.PlayMove(new ShogiMove(new Coord(1,0), new Coord(2,1)));
        Assert.True(game.IsGameOver());
        // Gote's move at 78 gave mate, so the winner is the side that just moved.
        Assert.Equal(1, game.Winner());
    }

    [Fact]
    public void MinimaxTakesTheMateInOne ()
    {
        ShogiGame game = Play(4,4, 3,3, 4,0, 4,3, 3,3, 2,2);
        ShogiMinimax ai = new ShogiMinimax(2);
        ai.StartThinking(game);
        // StartThinking returns at once, so the test polls until the search finishes.
        while(ai.IsThinking())
        {
            Thread.Sleep(10);
        }
        Assert.True(ai.IsDone());
        game.PlayMove(ai.GetMove());
        Assert.Equal(1, game.Winner());
    }
}
