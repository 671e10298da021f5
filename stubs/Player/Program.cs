// Stand-in for the host program, the Unity player on the phone: it starts the engine stand-in on
// scene Loader, runs frames, and reads typed commands (stdin, or the file named on the command
// line) that play the user's part; see Commands.cs and the README.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Commands commands = Commands.Start();
        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        string line;
        while (!EngineHost.quitRequested && (line = input.ReadLine()) != null) commands.Run(line);
        return 0;
    }
}
