// Starts the console host: Example [IPhonePlayer|Android|OSXEditor] [notorch], then reads one
// command a line from standard input until quit or the end of the input.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        string platform = args.Length > 0 ? args[0] : "IPhonePlayer";
        bool torch = Array.IndexOf(args, "notorch") < 0;
        var host = new Host(platform, torch);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected && line.Trim().Length > 0) Console.WriteLine("> " + line.Trim());
            if (!host.Run(line)) break;
        }
        // The app closes: every object is destroyed, as the engine does on quit.
        UnityEngine.Engine.Reset();
    }
}
