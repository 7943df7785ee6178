using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>The web stand-in, started on 127.0.0.1 the way ./play starts it.</summary>
public sealed class WebStandIn : IDisposable
{
    public readonly int Port;
    Process _server;

    public WebStandIn(int port = 0, string seed = null)
    {
        Port = port != 0 ? port : FreePort();
        Start(seed);
    }

    public static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public void Start(string seed = null)
    {
        string args = Phone.Built("stubs/Server", "Server.dll") + " --urls http://127.0.0.1:" + Port + (seed != null ? " --seed " + seed : "");
        _server = Process.Start(new ProcessStartInfo("dotnet", args) { RedirectStandardOutput = true, RedirectStandardError = true });
        var ready = new ManualResetEventSlim();
        _server.OutputDataReceived += (s, e) => { if (e.Data == null || e.Data.Contains("ready")) ready.Set(); };
        _server.BeginOutputReadLine();
        _server.BeginErrorReadLine();
        ready.Wait(TimeSpan.FromSeconds(30));
    }

    public void Stop()
    {
        if (_server == null) return;
        _server.Kill();
        _server.WaitForExit();
        _server = null;
    }

    public void Dispose() { Stop(); }
}

/// <summary>The game as the README's start runs it: commands on standard input, HTTP_PROXY at the stand-in.</summary>
public sealed class Phone : IDisposable
{
    public static readonly string Root = FindRoot();
    readonly Process _game;
    readonly StringBuilder _output = new StringBuilder();

    static string FindRoot()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Game.csproj"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    public static string Built(string project, string dll)
    {
        string config = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
        return Path.Combine(Root, project, "bin", config, "net10.0", dll);
    }

    public static string NewSaveDir() { return Directory.CreateTempSubdirectory("save").FullName; }

    public Phone(int port, string saveDir, string portalUser = null)
    {
        var psi = new ProcessStartInfo("dotnet", Built("", "Game.dll"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8,
        };
        psi.Environment["HTTP_PROXY"] = "http://127.0.0.1:" + port;
        psi.Environment["GAME_SAVE_DIR"] = saveDir;
        psi.Environment["GAME_PORTAL_USER"] = portalUser ?? "";
        _game = Process.Start(psi);
        _game.OutputDataReceived += (s, e) => { if (e.Data != null) lock (_output) _output.AppendLine(e.Data); };
        _game.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (_output) _output.AppendLine("stderr: " + e.Data); };
        _game.BeginOutputReadLine();
        _game.BeginErrorReadLine();
    }

    public string Output { get { lock (_output) return _output.ToString(); } }

    /// <summary>Types the commands, one a line.</summary>
    public void Type(params string[] commands)
    {
        foreach (string c in commands) _game.StandardInput.WriteLine(c);
        _game.StandardInput.Flush();
    }

    /// <summary>Waits until the output holds the text; the output since `from`.</summary>
    public string WaitFor(string text, int from = 0, int seconds = 30)
    {
        for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(50))
            if (Output.IndexOf(text, from, StringComparison.Ordinal) >= 0) return Output.Substring(from);
        throw new TimeoutException("no \"" + text + "\" in:\n" + Output.Substring(from));
    }

    /// <summary>Types the commands and quit, and gives all the game printed.</summary>
    public string Finish(params string[] commands)
    {
        Type(commands);
        Type("quit");
        _game.StandardInput.Close();
        if (!_game.WaitForExit(120000)) throw new TimeoutException(Output);
        _game.WaitForExit();
        return Output;
    }

    /// <summary>One run of the game from start to quit.</summary>
    public static string Play(int port, string saveDir, string portalUser, params string[] commands)
    {
        using (var phone = new Phone(port, saveDir, portalUser)) return phone.Finish(commands);
    }

    /// <summary>The lines that the n-th `show` printed (from the end when n is negative).</summary>
    public static string Shown(string output, int n = -1)
    {
        string[] blocks = output.Split("[player] show");
        string block = blocks[n < 0 ? blocks.Length + n : n + 1];
        var sb = new StringBuilder();
        foreach (string line in block.Split('\n'))
            if (line.StartsWith("| ")) sb.AppendLine(line.Substring(2).Trim());
        return sb.ToString();
    }

    public void Dispose()
    {
        if (!_game.HasExited) _game.Kill();
        _game.Dispose();
    }
}
