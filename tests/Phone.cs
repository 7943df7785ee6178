/*
 * Runs the game and its helper server as child processes for end-to-end tests, and reads what they
 * print. WebStandIn launches the built Server project on a loopback port and waits until it prints
 * a line containing "ready". Phone launches the built game with HTTP_PROXY and HTTPS_PROXY pointed
 * at that port, types commands into standard input, and gathers stdout and stderr into one locked
 * buffer. HtmlPage is an in-process listener that can serve as the game's proxy instead; it
 * answers every request, tunnelled or not, with one fixed HTML page. All project paths come from
 * Phone.Root, so Root must resolve before any of the three can start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

/// <summary>The web stand-in, started on 127.0.0.1 the way ./play starts it.</summary>
public sealed class WebStandIn : IDisposable
{
    /// <summary>
    /// Loopback port the server listens on. It stays fixed for the object's life, so Stop followed
    /// by Start brings the server back at the same address.
    /// </summary>
    public readonly int Port;
    Process _server;

    public WebStandIn(int port = 0, string seed = null)
    {
        Port = port != 0 ? port : FreePort();
        Start(seed);
    }

    public static int FreePort()
    {
        // Binding to port 0 lets the operating system pick an unused port; the listener is stopped
        // right away so the number can be handed to another process.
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
        // A null line means standard output has closed, as when the server exits, so the wait also
        // ends then instead of running to its limit.
        _server.OutputDataReceived += (s, e) => { if (e.Data == null || e.Data.Contains("ready")) ready.Set(); };
        _server.BeginOutputReadLine();
        // Standard error is read and dropped, which keeps the redirected pipe from filling and
        // stalling the server.
        _server.BeginErrorReadLine();
        // The result of the wait is not checked, so after 30 seconds Start returns whether or not
        // the server reported ready.
        ready.Wait(TimeSpan.FromSeconds(30));
    }

    public void Stop()
    {
        if (_server == null) return;
        // Waiting for exit after Kill frees the port before a later Start binds it again. Clearing
        // _server makes a second Stop or Dispose do nothing.
        _server.Kill();
        _server.WaitForExit();
        _server = null;
    }

    public void Dispose() { Stop(); }
}

/// <summary>A web server that answers every request with the same HTML page and status 200, as an
/// error or maintenance page does; over HTTPS too, in a CONNECT tunnel with the stand-in's certificate.</summary>
public sealed class HtmlPage : IDisposable
{
    public readonly int Port;
    readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
    /// <summary>
    /// Loaded from the PEM certificate plus a key file of the same name with a .key extension; this
    /// is the file the game is told to trust through SSL_CERT_FILE.
    /// </summary>
    static readonly X509Certificate2 Certificate =
        X509Certificate2.CreateFromPemFile(Phone.StandInCertificate, Path.ChangeExtension(Phone.StandInCertificate, ".key"));

    public HtmlPage()
    {
        _listener.Start();
        Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
        // Each accepted client is handled without being awaited, so connections are served side by
        // side. Once Dispose stops the listener, the pending accept throws and the loop ends.
        Task.Run(async () => { while (true) _ = Answer(await _listener.AcceptTcpClientAsync()); });
    }

    static async Task Answer(TcpClient client)
    {
        using (client)
        {
            Stream s = client.GetStream();
            string head = await Head(s);
            // A CONNECT head asks a proxy for an HTTPS tunnel. The reply opens the tunnel, TLS
            // then runs as server over the same stream, and the real request head is read inside
            // it.
            if (head.StartsWith("CONNECT "))
            {
                await s.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection Established\r\n\r\n"));
                var tls = new SslStream(s);
                await tls.AuthenticateAsServerAsync(Certificate);
                s = tls;
                head = await Head(s);
            }
            Match length = Regex.Match(head, @"Content-Length: *(\d+)", RegexOptions.IgnoreCase);
            // The request body is drained first, sized by Content-Length or zero when that header
            // is absent, so the client has finished sending before the reply and the close.
            await s.ReadExactlyAsync(new byte[length.Success ? int.Parse(length.Groups[1].Value) : 0]);
            byte[] page = Encoding.ASCII.GetBytes("<html><body>Service Unavailable</body></html>");
            await s.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/html\r\nContent-Length: " + page.Length + "\r\nConnection: close\r\n\r\n"));
            await s.WriteAsync(page);
        }
    }

    /// <summary>
    /// Reads up to the blank line that ends an HTTP head, or to the end of the stream, returning
    /// partial text in that case. It reads one byte at a time so nothing past the head is consumed:
    /// after CONNECT the next bytes belong to the TLS handshake and must be left for SslStream.
    /// </summary>
    static async Task<string> Head(Stream s)
    {
        var head = new StringBuilder();
        var b = new byte[1];
        while (!head.ToString().EndsWith("\r\n\r\n") && await s.ReadAsync(b) == 1) head.Append((char)b[0]);
        return head.ToString();
    }

    public void Dispose() { _listener.Stop(); }
}

/// <summary>The game as the README's start runs it: commands on standard input, HTTP_PROXY and HTTPS_PROXY at the stand-in.</summary>
public sealed class Phone : IDisposable
{
    /// <summary>
    /// Declared before StandInCertificate because static initializers run in textual order, and
    /// that path is built from Root.
    /// </summary>
    public static readonly string Root = FindRoot();
    readonly Process _game;
    readonly StringBuilder _output = new StringBuilder();

    /// <summary>
    /// Walks up from the test binary's folder to the first folder holding Game.csproj. If none
    /// exists, GetDirectoryName eventually returns null and the type fails to initialize.
    /// </summary>
    static string FindRoot()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Game.csproj"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    public static string Built(string project, string dll)
    {
        // Only a "/Release/" segment selects Release, so the dll matches the configuration the
        // tests were built in. For example, Built("", "Game.dll") gives
        // Root/bin/Debug/net10.0/Game.dll, because Path.Combine skips the empty project.
        string config = AppContext.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
        return Path.Combine(Root, project, "bin", config, "net10.0", dll);
    }

    /// <summary>The web stand-in's certificate, which the start has the game trust.</summary>
    public static readonly string StandInCertificate = Path.Combine(Root, "stubs/Server/standin.crt");

    /// <summary>
    /// Each call gives a new empty folder; passing the same path to later runs is how tests check
    /// what the game saved.
    /// </summary>
    public static string NewSaveDir() { return Directory.CreateTempSubdirectory("save").FullName; }

    public Phone(int port, string saveDir, string portalUser = null, IDictionary<string, string> settings = null)
    {
        var psi = new ProcessStartInfo("dotnet", Built("", "Game.dll"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8,
        };
        psi.Environment["HTTP_PROXY"] = psi.Environment["HTTPS_PROXY"] = "http://127.0.0.1:" + port;
        psi.Environment["SSL_CERT_FILE"] = StandInCertificate;
        psi.Environment["GAME_SAVE_DIR"] = saveDir;
        psi.Environment["GAME_PORTAL_USER"] = portalUser ?? "";
        // Applied last, so a test can override any variable set above, as TitleTests does to send
        // one proxy to an HtmlPage.
        foreach (var setting in settings ?? new Dictionary<string, string>()) psi.Environment[setting.Key] = setting.Value;
        _game = Process.Start(psi);
        // Both handlers run on thread-pool threads and can interleave, so each line is appended
        // under the same lock Output reads under. Error lines keep their arrival order, marked
        // "stderr: ".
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
        // Polls every 50 ms and searches only from offset from, so text printed before the
        // caller's mark does not end the wait. A from value past the end of the output makes
        // IndexOf throw.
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
        // Once the timed wait has succeeded, this untimed wait also lets the asynchronous readers
        // reach end of stream, so the last lines are in Output before it is returned.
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
        // Text before the first show lands in blocks[0], so n = 0 picks blocks[1]. With three
        // shows there are four blocks: n = 0 gives index 1, n = -1 index 3, and n = -2 index 2.
        // Only lines starting "| " are kept, with that prefix removed; Trim also drops the '\r'
        // left by splitting on '\n'.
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
