/*
 * Saves a game's FEN and PGN through the SaveFEN dialog and loads the file into the analysis
 * board. An empty path writes nothing, a missing file shows the read error, and a file holding a
 * bad FEN leaves the loaded position unchanged.
 */
using System;
using System.IO;
using Xunit;

public class FenFileTests
{
    [Fact]
    public void APositionSavedAsTextLoadsIntoTheAnalysisBoard()
    {
        using Play play = new Play();
        string path = Path.Combine(Path.GetTempPath(), "chess-tests-pos1");
        File.Delete(path + ".txt");
        play.Run("press Start");
        play.Clicks("e2 e4 e7 e5 g1 f3");
        string fen = play.Fen();
        play.Run("press SaveFEN", "");
        Assert.False(File.Exists(path + ".txt"));
        play.Run("press SaveFEN", path);
        // The dialog path gets ".txt" added, and the file holds the FEN, a newline, then the PGN.
        Assert.Equal(fen + Environment.NewLine + "1.e4 e5 2.Nf3", File.ReadAllText(path + ".txt"));
        Assert.Equal("rnbqkbnr/pppp1ppp/8/4p3/4P3/5N2/PPPP1PPP/RNBQKB1R b KQkq - 1 2", fen);

        play.Run("press Menu", "press Analysis", "press LoadFEN", path + ".txt");
        Assert.Equal(fen, play.Fen());
        Assert.StartsWith("    h  g  f  e  d  c  b  a", play.host.Picture());
        play.AssertDrawnAsHeld();

        play.Run("press LoadFEN", path + ".missing");
        Assert.Contains("ErrorText: An error occurred while reading the file: Could not find file", play.host.Picture());
        File.WriteAllText(path + ".txt", "8/8/8/4x3/8/8/8/8 w - - 0 1");
        play.Run("press LoadFEN", path + ".txt");
        Assert.Equal(fen, play.Fen());
        play.AssertDrawnAsHeld();
    }
}
