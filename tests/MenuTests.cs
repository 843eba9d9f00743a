/*
 * Pausing play with the main menu and resuming it, plus Quit run in a separate process. The menu
 * hides the game panel and blocks clicks on the board. Continue restores the same game, or the
 * analysis panels if analysis was open. Quit shuts the engine down and ends the program before any
 * later command is read.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

public class MenuTests
{
    [Fact]
    public void TheMenuPausesTheGameAndContinueResumesIt()
    {
        using Play play = new Play();
        // Continue stays disabled until a game has been started.
        Assert.Contains("(Continue - disabled)", play.host.Picture());
        play.Run("press Start");
        play.Clicks("e2 e4");
        string fen = play.Fen();
        play.Run("press Menu");
        Assert.Contains("[FirstMenu]", play.host.Picture());
        Assert.DoesNotContain("[MainMenuPanel]", play.host.Picture());
        // Clicking a piece while the menu is open marks no moves.
        play.Clicks("e7");
        Assert.DoesNotContain("*", play.host.Picture());

        play.Run("press Continue");
        Assert.Equal(fen, play.Fen());
        Assert.Contains("[MainMenuPanel]", play.host.Picture());
        Assert.DoesNotContain("[FEN_InputPanel]", play.host.Picture());
        play.Clicks("e7 e5");
        Assert.Equal("1.e4 e5", play.Pgn);

        play.Run("press Menu", "press Analysis", "press Menu", "press Continue");
        Assert.Contains("[FEN_InputPanel]", play.host.Picture());
        Assert.Contains("(LoadFEN)", play.host.Picture());
        Assert.Contains("Evaluation:", play.host.Picture());
        Assert.Contains("MiscGroup:", play.host.Picture());
    }

    [Fact]
    public void QuitStopsTheEngineAndEndsTheProgram()
    {
        string folder = Path.Combine(Path.GetTempPath(), "chess-tests-quit");
        Directory.CreateDirectory(folder);
        File.Delete(Path.Combine(folder, "Player.log"));
        // The program runs in its own process in a temp folder, so the Player.log written there,
        // at Debug.logPath under its working folder, is its log alone.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Example.dll"))
        {
            WorkingDirectory = folder,
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        using Process program = Process.Start(start);
        program.StandardInput.WriteLine("wait 1");
        program.StandardInput.WriteLine("press Quit");
        program.StandardInput.WriteLine("press Start");
        string output = program.StandardOutput.ReadToEnd();
        Assert.True(program.WaitForExit(30000));
        Assert.Equal(0, program.ExitCode);
        // No echo of the command after Quit means the program stopped reading input.
        Assert.DoesNotContain("> press Start", output);
        string log = File.ReadAllText(Path.Combine(folder, "Player.log"));
        // The log must show the engine's readyok, then its shutdown, then Quit, in that order.
        Assert.Matches("readyok[\\s\\S]*Shutting down Stockfish[\\s\\S]*Quit", log);
    }
}
