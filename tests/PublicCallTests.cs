/*
 * Drives public game calls by name through Play's "send" command and checks the results through
 * the FEN, the log and the board picture. Each test builds its own Play in a using block, so it is
 * disposed when the test ends.
 */
using Xunit;

public class PublicCallTests
{
    [Fact]
    public void MakeBestMoveTakesTheQueenAndPutsEveryTrialBack()
    {
        using Play play = new Play();
        play.Run("press Analysis");
        play.LoadFen("4k3/8/8/3q4/4P3/8/8/4K3 w - - 0 1");
        play.Run("send Game PrintEvaluationValue");
        // The log line is checked before any move is made, so it reflects the loaded position
        // alone.
        Assert.Contains("8 evaluation value: -800", play.Log());
        play.Run("send Game MakeBestMove");
        Assert.StartsWith("4k3/8/8/3P4/8/8/8/4K3", play.Fen());
        play.AssertDrawnAsHeld();
        // Clicking the pawn now on d5 must mark d6, so the capture left a movable pawn there in
        // White's orientation.
        play.Clicks("d5");
        Assert.Contains(" 6  .  .  .  *  .", play.host.Picture());
    }

    [Fact]
    public void UnmakeMovePutsBackThePositionThatSaveStateKept()
    {
        using Play play = new Play();
        play.Run("press Analysis");
        play.Clicks("e2 e4");
        play.Run("send Game SaveState");
        play.Clicks("e7 e5 g1 f3");
        play.Run("send Game UnmakeMove");
        Assert.StartsWith("rnbqkbnr/pppppppp/8/8/4P3/8/PPPP1PPP/RNBQKBNR b", play.Fen());
        play.AssertDrawnAsHeld();
    }

    [Fact]
    public void MakeMovePlaysALegalMoveAndPassesTheTurn()
    {
        using Play play = new Play();
        play.Run("press Start", "send Game MakeMove");
        // The pattern accepts any first White move: ranks 1 to 4 may hold pawns, knights and
        // digits in any mix, while ranks 8 to 5 stay untouched and Black is to move with all
        // castling rights kept.
        Assert.Matches("^rnbqkbnr/pppppppp/8/8/[1-8P]+/[1-8NP]+/[1-8P]+/R[1-8NBQK]+R b KQkq", play.Fen());
        Assert.Equal(16, play.gameState.currentPlayer);
        Assert.StartsWith("    h  g  f  e  d  c  b  a", play.host.Picture());
        play.AssertDrawnAsHeld();
    }

    [Fact]
    public void TheDropdownSampleShowsBothValuesOrAsksForASelection()
    {
        using Play play = new Play();
        play.Run("type DropdownWithoutPlaceholder 1", "type DropdownWithPlaceholder 2", "press ShowSelection");
        Assert.Contains("DropdownText: Selected values:\n    1 - 2", play.host.Picture());
        // A value of -1 in the placeholder dropdown counts as no selection.
        play.Run("type DropdownWithPlaceholder -1", "press ShowSelection");
        Assert.Contains("DropdownText: Error: Please make a selection", play.host.Picture());
    }
}
