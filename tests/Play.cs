using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Assets.Scripts;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The scene built as the start builds it, driven through the console host's commands.
/// </summary>
public class Play : IDisposable
{
    public readonly StringWriter output = new StringWriter();
    public readonly Host host;
    private readonly long logStart;

    public Play()
    {
        logStart = File.Exists(UnityEngine.Debug.logPath) ? new FileInfo(UnityEngine.Debug.logPath).Length : 0;
        Scene.Build();
        host = new Host(output);
        host.Start();
    }

    public Board board => GameObject.Find("Game").GetComponent<Board>();
    public GameState gameState => GameObject.Find("Game").GetComponent<GameState>();

    /// <summary>
    /// Runs command lines (and the file dialogs' path lines) as typed; true if the program ended.
    /// </summary>
    public bool Run(params string[] lines)
    {
        Console.SetIn(new StringReader(string.Join("\n", lines)));
        return host.Run(Console.In);
    }

    /// <summary>
    /// Clicks the squares in turn, e.g. "e2 e4 e7 e5".
    /// </summary>
    public void Clicks(string squares)
    {
        Run(squares.Split(' ').Select(square => "click " + square).ToArray());
    }

    public string Pgn => board.PGN.Trim();

    /// <summary>
    /// The piece placement read off the drawn picture by its labels, in FEN's form.
    /// </summary>
    public string DrawnPlacement()
    {
        string[] lines = host.Picture().Split('\n');
        string files = new string(lines[0].Where(char.IsLetter).ToArray());
        char[,] squares = new char[8, 8];
        for (int line = 1; line <= 8; line++)
        {
            int rank = lines[line][1] - '1';
            for (int column = 0; column < 8; column++)
            {
                squares[rank, files[column] - 'a'] = lines[line][4 + 3 * column];
            }
        }
        return string.Join("/", Enumerable.Range(0, 8).Reverse().Select(rank => string.Concat(Enumerable.Range(0, 8).Select(file => squares[rank, file]))))
            .Replace("........", "8").Replace(".......", "7").Replace("......", "6").Replace(".....", "5")
            .Replace("....", "4").Replace("...", "3").Replace("..", "2").Replace(".", "1");
    }

    /// <summary>
    /// The drawn board shows what Board.Positions holds.
    /// </summary>
    public void AssertDrawnAsHeld()
    {
        Assert.Equal(Fen().Split(' ')[0], DrawnPlacement());
    }

    /// <summary>
    /// Loads a position through the analysis board's FEN field.
    /// </summary>
    public void LoadFen(string fen)
    {
        Run("type FENInput " + fen, "press LoadPosition");
    }

    public string Log()
    {
        using FileStream stream = new FileStream(UnityEngine.Debug.logPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        stream.Position = logStart;
        return new StreamReader(stream).ReadToEnd();
    }

    public string Fen() => board.BoardToFENString(false);

    /// <summary>
    /// Lets frames run until the condition holds, at most the given seconds.
    /// </summary>
    public void WaitFor(Func<bool> condition, double seconds = 30)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition() && clock.Elapsed.TotalSeconds < seconds)
        {
            host.RunFrames(0.05);
        }
        Assert.True(condition(), "timed out; log:\n" + Log());
    }

    public void Dispose()
    {
        host.RunFrames(0.05);
        gameState.stockFish.Quit();
        host.RunFrames(0.05);
        PlayerLoop.Clear();
    }
}
