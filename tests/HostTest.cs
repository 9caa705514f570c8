using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the example host in-process with its own PlayerPrefs file and reads what it printed.
/// </summary>
public abstract class HostTest : IDisposable
{
    readonly TextWriter _console = Console.Out;
    readonly StringWriter _output = new StringWriter();
    protected readonly string Prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
    protected Host Host;

    protected HostTest() { Console.SetOut(_output); }

    protected void Start(string platform = "IPhonePlayer", bool torch = true) { Host = new Host(platform, torch, Prefs); }

    protected const string EnableAR = "page uniwebview://call?params=EnableAR|true";

    /// <summary>Starts the host and lets the page turn AR on.</summary>
    protected string StartAR(string platform = "IPhonePlayer", bool torch = true)
    {
        Start(platform, torch);
        return Run("wait 0.3", "frames 16", EnableAR, "frames 3");
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    protected string Run(params string[] commands)
    {
        _output.GetStringBuilder().Clear();
        foreach (string command in commands) Host.Run(command);
        return _output.ToString();
    }

    public void Dispose()
    {
        Console.SetOut(_console);
        File.Delete(Prefs);
    }
}
