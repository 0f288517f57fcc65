using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Each job of the two scripts, played through the example's scene and the stand-in's frame loop.
// The scene is the stand-in's one static scene, so these tests stay in one class and run one at a time.
public class GameTests
{
    static string Row(Game game, int y) =>
        string.Join(" ", game.Screen().Split('\n')[5 - y].Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1));

    static string Prompt(Game game) => game.Screen().Split('\n')[7];

    [Fact]
    public void AnswerToGoingFirstSetsWhoPlaysFirst()
    {
        var game = new Game("maybe", "");
        Assert.Equal("Are you going first?", Prompt(game));
        game.Enter("Y");
        Assert.Equal("What card did you draw?", Prompt(game));
        // The stub's Debug keeps Player.log open for writing, so the file is opened with
        // FileShare.ReadWrite. The stub's frame loop logs exceptions thrown from Start, Update and
        // coroutines there, so a clean log means none of them threw.
        using (var log = new StreamReader(new FileStream("Player.log", FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
        {
            Assert.DoesNotContain("Exception", log.ReadToEnd());
        }
        Assert.StartsWith("What card did you play?", Prompt(new Game("Y", "01", "11", "-11")));
        Assert.StartsWith("What card did they play?", Prompt(new Game("N", "01", "11", "-11")));
    }

    [Fact]
    public void DrawnCardsGoToTheHand()
    {
        // "33" is not among the eight card vectors Game sets up, and the expected hand leaves it
        // out.
        var game = new Game("y", "01", "33", "-11", "1-1");
        Assert.Equal(new[] { new Vector2(0, 1), new Vector2(-1, 1), new Vector2(1, -1) }, game.processor.cardsInHand);
    }

    [Fact]
    public void MapCountsTheOpponentsMovesOnEverySquare()
    {
        var game = new Game("y", "01", "11", "-11");
        Assert.Equal("2E 4E 4E 4E 4E 2E", Row(game, 5));
        Assert.Equal("1 2 2 2 2 1", Row(game, 4));
        Assert.Equal("1 1 1 1 1 1", Row(game, 3));
        Assert.Equal("1 1 1 2 1 1", Row(game, 2));
        Assert.Equal("0 0 0 0 0 0", Row(game, 1));
        Assert.Equal("0P 0P 0P 0P 0P 0P", Row(game, 0));
        game.Enter("n");
        // 36 is one active indicator for each square of the 6 by 6 board. Redrawing the map after
        // this answer must neither stack extra indicators nor drop any.
        Assert.Equal(36, GameObject.FindGameObjectsWithTag("Indicator").Length);
        Assert.Equal("1 1 1 2 1 1", Row(game, 2));
    }

    [Fact]
    public void PlayedCardLeavesTheHandAndIsReplaced()
    {
        var game = new Game("y", "01", "11", "-11", "02");
        Assert.StartsWith("What card did you play?", Prompt(game));
        game.Enter("11");
        Assert.Equal("What card did you draw?", Prompt(game));
        game.Enter("02");
        Assert.Equal(new[] { new Vector2(0, 1), new Vector2(-1, 1), new Vector2(0, 2) }, game.processor.cardsInHand);
        Assert.Equal(new[] { new Vector2(1, 1) }, game.processor.usedCards);
        game.Enter("n");
        game.Enter("n");
        Assert.StartsWith("What card did they play?", Prompt(game));
        Assert.Single(game.processor.usedCards);
    }

    [Fact]
    public void TheirPlayedCardIsNoLongerCounted()
    {
        var game = new Game("n", "01", "11", "-11", "01");
        Assert.StartsWith("What card did they play?", Prompt(game));
        game.Enter("-1-1");
        Assert.Equal(new[] { new Vector2(-1, -1) }, game.processor.usedCards);
        // This is the same hand as the other map test, but row 5 is lower after their -1-1 play
        // than the "2E 4E 4E 4E 4E 2E" counted there.
        Assert.Equal("2E 3E 3E 3E 3E 1E", Row(game, 5));
        game.Enter("n");
        game.Enter("n");
        Assert.Single(game.processor.usedCards);
    }

    [Fact]
    public void ShuffleReturnsTheUsedCards()
    {
        var game = new Game("n", "01", "11", "-11", "-1-1", "shuffle", "n");
        Assert.Empty(game.processor.usedCards);
        // Once the used card is back, row 5 matches the count for the full deck again.
        Assert.Equal("2E 4E 4E 4E 4E 2E", Row(game, 5));
    }

    [Fact]
    public void DraggedPieceDropsOnTheNearestSquare()
    {
        var game = new Game("y", "01", "11", "-11");
        var before = game.Screen();
        // The camera sits at the origin, and the stub's ScreenToWorldPoint only adds the camera
        // position, so these pointer numbers are world points. No piece is at (2.5, 2.5).
        game.Enter("drag 2.5 2.5 2.5 3.5");
        Assert.Equal(before, game.Screen());
        // The pointer grabs the piece at (1, 5) and is released at (1.4, 4.6). The rows below show
        // the piece on (1, 4).
        game.Enter("drag 1.5 5.5 1.4 4.6");
        Assert.Equal("2E 4 4E 4E 4E 2E", Row(game, 5));
        Assert.Equal("1 2E 2 2 2 1", Row(game, 4));
        game.Enter("n");
        Assert.Equal("1E 4 3E 4E 4E 2E", Row(game, 5));
    }
}
