/*
 * Drives the game only through Example.Command, as a user at the terminal would, and checks the
 * printed screen: Row finds one line of the grid and Grid joins all five. Each test begins with
 * Example.Start, which empties the scene. Example, Engine, Input and GUI all keep static state, so
 * parallel test runs are turned off for the assembly.
 */
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs as a user drives them through the example; a square is named by its world X and Y.
/// </summary>
public class GameTests
{
    private static string Play (params string[] commands)
    {
        string screen = "";
        foreach(string command in commands)
        {
            screen = Example.Command(command);
        }
        return screen;
    }

    /// <summary>
    /// The row of the printed grid at world Y, its squares joined by spaces.
    /// </summary>
    private static string Row (string screen, int y)
    {
        foreach(string line in screen.Split('\n'))
        {
            // A grid line is 46 characters wide: two characters of Y, then eleven cells of four.
            // The header line is just as wide, but its first two characters trim to empty, which
            // matches no Y.
            if(line.Length == 46 && line.Substring(0, 2).Trim() == y.ToString())
            {
                return string.Join(" ", line.Substring(2).Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
        }
        return null;
    }

    private static string Grid (string screen)
    {
        return Row(screen, 2) + "/" + Row(screen, 1) + "/" + Row(screen, 0) + "/" + Row(screen, -1) + "/" + Row(screen, -2);
    }

    [Fact]
    public void MainMenuStartsTheBoardAndKeepsOneMain ()
    {
        string menu = Example.Start();
        Assert.Contains("[HUMAN vs HUMAN] [HUMAN vs COMPUTER] [QUIT]", menu);
        // Start's "wait 0.02" runs no frame in its loop, and the frame after the loop loads the
        // menu, so the title has had one Update. "wait 0.1" then runs four frames in its loop and
        // one after it, five more, taking the title to 12.
        Assert.Contains("title turned 2 degrees", menu);
        Assert.Contains("title turned 12 degrees", Play("wait 0.1"));

        string board = Play("press HUMAN vs HUMAN");
        Assert.Equal(". . . r b s g k . . ./. . . . . . . p . . ./. . . . . . . . . . ./. . . P . . . . . . ./. . . K G S B R . . .", Grid(board));

        Assert.Contains("[HUMAN vs HUMAN]", Play("key escape", "press QUIT TO MENU"));
        Play("press HUMAN vs HUMAN", "key escape", "press QUIT TO MENU");
        // After two trips to the board and back, one active object tagged main remains.
        Assert.Single(Engine.Objects(), go => go.tag == "main");
    }

    [Theory]
    [InlineData("LEVEL 0: RANDOM MOVES")]
    [InlineData("LEVEL 1: NOT SO SMART")]
    public void ComputerAnswersOnGote (string level)
    {
        Example.Start();
        Assert.Contains("[BACK]", Play("press HUMAN vs COMPUTER"));
        Assert.Contains("[HUMAN vs HUMAN]", Play("press BACK"));

        string moved = Play("press HUMAN vs COMPUTER", "press " + level, "click -2 -1", "click -2 0");
        Assert.Equal(". . . P . . . . . . .", Row(moved, 0));
        // "wait 1" runs 49 frames in its loop and one after it, each slept out to about 20 ms,
        // which gives the computer's background search time to answer.
        string answered = Play("wait 1");
        Assert.NotEqual(Grid(moved), Grid(answered));
    }

    [Fact]
    public void EscapeMenuPausesTheBoardUntilResumed ()
    {
        Example.Start();
        string paused = Play("press HUMAN vs HUMAN", "key escape");
        Assert.Contains("[RESUME GAME] [QUIT TO MENU]", paused);
        // While the escape menu shows, a pawn move leaves the grid as it was.
        Assert.Equal(Grid(paused), Grid(Play("click -2 -1", "click -2 0")));

        string resumed = Play("press RESUME GAME");
        Assert.DoesNotContain("RESUME", resumed);
        Assert.Equal(". . . * . . . . . . .", Row(Play("click -2 -1"), 0));
    }

    [Fact]
    public void DragBesideTheBoardOrbitsTheCameraWithinRange ()
    {
        Example.Start();
        Assert.Contains("camera pivot at 15 up, 0 around", Play("press HUMAN vs HUMAN"));
        // The first drag moves the mouse 2 across and 40 up between its two frames, and the second
        // moves it 40 down. The expected pitches stop at 30 and at 0, while the 2 across stays.
        Assert.Contains("camera pivot at 30 up, 2 around", Play("drag 3 0 5 40"));
        Assert.Contains("camera pivot at 0 up, 2 around", Play("drag 3 0 3 -40"));
    }

    [Fact]
    public void PiecesMoveCaptureDropAndPromoteByMouse ()
    {
        Example.Start();
        Play("press HUMAN vs HUMAN");
        // Sente's rook: markers on its moves, nothing on a square it can't reach, then it takes the pawn.
        string rook = Play("click 2 -2");
        Assert.Equal(". . . . . . . p* . . .", Row(rook, 1));
        Assert.Equal(". . . . . . . * . . .", Row(rook, 0));
        Assert.Equal(". . . P . . . * . . .", Row(rook, -1));
        Assert.Equal(". . . K G S B R . . .", Row(Play("click 0 0"), -2));
        string captured = Play("click 2 -2", "click 2 1");
        Assert.Equal(". . . r b s g k . P .", Row(captured, 2));
        Assert.Equal(". . . . . . . R . . .", Row(captured, 1));

        // Gote's king takes the rook, which lands on gote's komadai facing gote; sente drops the pawn.
        Assert.Equal(". r . K G S B . . . .", Row(Play("click 2 2", "click 2 1"), -2));
        string drops = Play("click 4 2");
        Assert.Equal(". . . r b s g . . P .", Row(drops, 2));
        Assert.Equal(". . . P * * * * . . .", Row(drops, -1));
        Assert.Equal(". . . . . . P . . . .", Row(Play("click 1 0"), 0));

        // Gote drops the rook and takes the silver, declining to promote; sente's bishop promotes,
        // and Escape leaves that choice in place.
        Play("click -4 -2", "click 0 0", "click 1 -2", "click -1 0", "click 0 0");
        string declined = Play("click 0 -2", "press DECLINE PROMOTION");
        Assert.Equal(". s . K G r . . . . .", Row(declined, -2));
        Assert.Contains("[PROMOTE PIECE]", Play("click -1 0", "click 1 2", "key escape"));
        Assert.Equal(". . . r b s B+ . . G .", Row(Play("press PROMOTE PIECE"), 2));
    }

    [Fact]
    public void CheckmateShowsTheWinThenTheMenu ()
    {
        Example.Start();
        string mate = Play("press HUMAN vs HUMAN", "click -2 -2", "click -1 -1", "click -2 2", "click -2 -1", "click -1 -1", "click 0 0", "click 1 2", "click 0 1");
        Assert.Contains("YOU WIN", mate);
        // "wait 2.9" runs 144 frames in its loop plus one, 145 in all, and "wait 0.1" runs five
        // more. The menu is expected back only after the 150th frame, which is three seconds at
        // 0.02 a frame.
        Assert.DoesNotContain("[HUMAN vs HUMAN]", Play("wait 2.9"));
        Assert.Contains("[HUMAN vs HUMAN]", Play("wait 0.1"));
    }
}
