/*
 * Runs the engine at the given path as a hidden child process with redirected input and output.
 * SendCommand writes commands one line at a time. Each non-empty output line goes to
 * StockFishInterpreter. Output events arrive on a background thread, so Unity API calls made from
 * them need to be passed to the main thread.
 */
using System;
using Assets.Scripts;
using UnityEngine;

public class StockFish
{
    System.Diagnostics.Process stockfishProcess;
    public StockFishInterpreter stockFishInterpreter;
    public GameState gameState;

    public StockFish(string stockfishPath, GameState gs)
    {
        gameState = gs;
        // The interpreter exists before the engine starts, so its first output line has a reader.
        stockFishInterpreter = new StockFishInterpreter(gameState);
        InitializeStockFish(stockfishPath);
    }

    /// <summary>
    /// A start failure is logged and not rethrown, so the constructor still returns. Later
    /// SendCommand calls need a started process.
    /// </summary>
    public void InitializeStockFish(string stockfishPath)
    {
        // Start the Stockfish process
        try
        {
            stockfishProcess = new System.Diagnostics.Process();
            stockfishProcess.StartInfo.FileName = stockfishPath;
            stockfishProcess.StartInfo.UseShellExecute = false;
            stockfishProcess.StartInfo.RedirectStandardInput = true;
            stockfishProcess.StartInfo.RedirectStandardOutput = true;

            stockfishProcess.OutputDataReceived += new System.Diagnostics.DataReceivedEventHandler(OutputHandler);

            stockfishProcess.StartInfo.CreateNoWindow = true;
            stockfishProcess.Start();
            // Must follow Start. From here, each line the engine prints raises OutputDataReceived.
            stockfishProcess.BeginOutputReadLine();

            Debug.Log("Path: " + stockfishPath);
        }
        catch (Exception e)
        {
            Debug.Log("Wrong path: " + stockfishPath);
            Debug.Log("Error: " + e.Message);
        }
        
    }

    public void SendCommand(string command)
    {
        // Empty commands are dropped, and "quit" goes through Quit.
        if (command != "quit" && command != string.Empty)
        {
            stockfishProcess.StandardInput.WriteLine(command);
        }
        else if (command == "quit")
        {
            Quit();
        }
    }

    public void Quit()
    {
        Debug.Log("Shutting down Stockfish");
        stockfishProcess.StandardInput.WriteLine("quit");
        stockfishProcess.StandardInput.Flush();
        // Blocks the calling thread until the engine exits.
        stockfishProcess.WaitForExit();
    }

    private void OutputHandler(object sendingProcess, System.Diagnostics.DataReceivedEventArgs outLine)
    {
        if (!String.IsNullOrEmpty(outLine.Data))
        {
            // Deal with incoming commands
            stockFishInterpreter.ReadData(outLine.Data);
        }
    }
}
