// Starts the game: builds the scene, runs the console host on standard input, and quits at the
// end of input as closing the window would.
using System;

public static class Program
{
    public static int Main()
    {
        Scene.Build();
        Host host = new Host(Console.Out);
        host.Start();
        host.Run(Console.In);
        host.Quit();
        return 0;
    }
}
