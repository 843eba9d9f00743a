/*
 * Saves games to temp files with the SaveGame button and loads them back with LoadGame. The tests
 * check what comes back: the FEN, move list, drawing, undo history and play mode. They also check
 * the error text, and that the board is unchanged, when a load fails.
 */
using System.IO;
using Xunit;

public class SaveLoadTests
{
    /// <summary>
    /// The file is deleted first so that a file from an earlier run cannot make File.Exists or a
    /// load pass; File.Delete does nothing when the file is absent.
    /// </summary>
    private static string TempPath(string name)
    {
        string path = Path.Combine(Path.GetTempPath(), "chess-tests-" + name);
        File.Delete(path);
        return path;
    }

    [Fact]
    public void ASavedGameLoadsWithItsMovesAndUndo()
    {
        using Play play = new Play();
        string path = TempPath("game1.json");
        play.Run("press Start");
        play.Clicks("e2 e4 d7 d5 e4 d5 g8 f6");
        string fen = play.Fen();
        play.Run("press SaveGame", path);
        Assert.True(File.Exists(path));

        play.Run("press NewGame");
        play.Clicks("d2 d4");
        // The load is given the same path with its extension changed to .txt, yet the test expects
        // the saved game back.
        play.Run("press LoadGame", Path.ChangeExtension(path, ".txt"));
        Assert.Equal(fen, play.Fen());
        Assert.Equal("1.e4 d5 2.exd5 Nf6", play.Pgn);
        Assert.StartsWith("    a  b  c  d  e  f  g  h", play.host.Picture());
        play.AssertDrawnAsHeld();
        // Two undos remove Nf6 and exd5, so the loaded game must carry its move history and not
        // only the final FEN.
        play.Run("press Undo", "press Undo");
        Assert.StartsWith("rnbqkbnr/ppp1pppp/8/3p4/4P3/8/PPPP1PPP/RNBQKBNR w KQkq", play.Fen());
        play.AssertDrawnAsHeld();
    }

    [Fact]
    public void ABadFileShowsTheErrorAndLeavesTheBoard()
    {
        using Play play = new Play();
        string broken = TempPath("broken.json");
        File.WriteAllText(broken, "{\"FEN\": ");
        play.Run("press Start");
        play.Clicks("e2 e4");
        string fen = play.Fen();
        play.Run("press LoadGame", TempPath("missing.json"));
        Assert.Contains("ErrorText: An error occurred while loading the game state: Could not find file", play.host.Picture());
        play.Run("press CloseError", "press LoadGame", broken);
        Assert.Contains("ErrorText: An error occurred while loading the game state: ", play.host.Picture());
        // The truncated JSON fails to load, and the board keeps the position after 1.e4.
        Assert.Equal(fen, play.Fen());
        // An empty path is expected to leave the game unpaused, and the next clicks extend the
        // same move list.
        play.Run("press CloseError", "press LoadGame", "");
        Assert.False(play.gameState.pausing);
        play.Clicks("e7 e5");
        Assert.Equal("1.e4 e5", play.Pgn);
    }

    [Fact]
    public void GamesComeBackInTheirModes()
    {
        using Play play = new Play();
        string engineGame = TempPath("engine.json");
        string analysis = TempPath("analysis.json");
        play.Run("press PlayWithAI", "press Easy", "press White");
        play.Clicks("e2 e4");
        // Two tokens, such as "1.e4 e5", mean the engine has answered.
        play.WaitFor(() => play.Pgn.Split(' ').Length == 2);
        play.Run("press SaveGame", engineGame, "press Menu", "press Analysis");
        play.Clicks("d2 d4");
        play.Run("press SaveGame", analysis);

        play.Run("press Menu", "press Start", "press LoadGame", engineGame);
        Assert.True(play.gameState.GetAgainstAI());
        play.Clicks("d2 d4");
        play.WaitFor(() => play.Pgn.Split(' ').Length == 4);
        play.AssertDrawnAsHeld();

        play.Run("press Menu", "press Analysis", "press LoadGame", analysis);
        Assert.False(play.gameState.GetAgainstAI());
        Assert.True(play.gameState.isAnalysisBoard);
        Assert.StartsWith("rnbqkbnr/pppppppp/8/8/3P4/8/PPP1PPPP/RNBQKBNR b", play.Fen());
        // Clearing the text first means the wait ends only once a new evaluation is written after
        // d7-d5.
        play.gameState.utilsPanel.evaluationValue.text = "";
        play.Clicks("d7 d5");
        play.WaitFor(() => play.gameState.utilsPanel.evaluationValue.text != "");
    }
}
