using System;
using System.Diagnostics;
using System.IO;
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
        gameState.stockFish?.Quit();
        host.RunFrames(0.05);
        PlayerLoop.Clear();
    }
}
