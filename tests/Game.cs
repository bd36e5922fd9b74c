using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

/// <summary>
/// Runs the player (MarbleRun.exe under Mono) in a fresh copy of its output folder, feeds it commands and
/// returns what it printed; the folder stays for the test to read the files the game wrote.
/// </summary>
public class Game
{
    public readonly string Folder;
    public string Output = string.Empty, Log = string.Empty;

    public Game()
    {
        Folder = Path.Combine(Path.GetTempPath(), "marblerun-" + Guid.NewGuid().ToString("N"));
        string bin = AppDomain.CurrentDomain.BaseDirectory;
        Directory.CreateDirectory(Folder);
        foreach (string f in new[] { "MarbleRun.exe", "Newtonsoft.Json.dll" }) File.Copy(Path.Combine(bin, f), Path.Combine(Folder, f));
        Copy(Path.Combine(bin, "MarbleRun_Data"), Path.Combine(Folder, "MarbleRun_Data"));
    }

    public string Assets { get { return Path.Combine(Folder, "MarbleRun_Data", "StreamingAssets"); } }

    private static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
    }

    /// <summary>Runs the commands (one a line) and returns the last screen printed.</summary>
    public string Run(params string[] commands)
    {
        ProcessStartInfo info = new ProcessStartInfo("mono", "MarbleRun.exe")
        {
            WorkingDirectory = Folder,
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        using (Process p = Process.Start(info))
        {
            var error = p.StandardError.ReadToEndAsync();
            p.StandardInput.Write(string.Join("\n", commands) + "\n");
            p.StandardInput.Close();
            Output = p.StandardOutput.ReadToEnd();
            Log = error.Result;
            p.WaitForExit();
        }
        int last = Output.LastIndexOf("--- screen ---", StringComparison.Ordinal);
        return last < 0 ? Output : Output.Substring(last);
    }

    /// <summary>Every screen the last run printed, in order.</summary>
    public string[] Screens
    {
        get { return Output.Split(new[] { "--- screen ---" }, StringSplitOptions.None).Skip(1).ToArray(); }
    }

    /// <summary>The screen line of a 3D object, or null.</summary>
    public static string Object(string screen, string name)
    {
        return screen.Split('\n').FirstOrDefault(l => l.StartsWith("object " + name + " "));
    }
}
