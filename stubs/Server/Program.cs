// Stand-in for the game's API server (api.game-server.example/orepachi/...) and the social
// portal's API (game.social-platform.example/controllers/*.php). It is NOT either real server:
// it keeps a few seed users in memory and answers only the calls the game makes. The game reaches
// it through HTTP_PROXY, so requests arrive in absolute form and are routed by their path, and
// through HTTPS_PROXY: a CONNECT opens a tunnel in which TLS runs with the stand-in's own
// certificate (standin.crt, for api.game-server.example alone, which the start trusts through
// SSL_CERT_FILE). The game's API answers only over that TLS.
using System.Buffers;
using System.IO.Compression;
using System.IO.Pipelines;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http.Features;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var seedPath = builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
var seed = JsonNode.Parse(File.ReadAllText(seedPath))!;
var terms = seed["terms"]?.GetValue<string>(); // a seed without terms answers 404 for them
var users = new Dictionary<int, User>();
foreach (var u in seed["users"]!.AsArray())
{
    var user = new User(u!["id"]!.GetValue<int>(), u["name"]!.GetValue<string>(), u["sex"]!.GetValue<int>(),
        u["area_1"]!.GetValue<string>(), u["area_2"]!.GetValue<string>(),
        u["friends"]!.AsArray().Select(f => f!.GetValue<int>()).ToList()) { Progress = u["progress"]?.GetValue<int>() ?? 0 };
    users[user.Id] = user;
}
var gate = new object();
var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
var png = BlankPng();
var cert = X509Certificate2.CreateFromPemFile(Path.Combine(AppContext.BaseDirectory, "standin.crt"), Path.Combine(AppContext.BaseDirectory, "standin.key"));
builder.WebHost.ConfigureKestrel(k => k.ConfigureEndpointDefaults(lo => lo.Use(next => async conn =>
{
    // A connection that begins with CONNECT becomes a TLS tunnel; any other goes on as it came.
    var input = conn.Transport.Input;
    var read = await input.ReadAsync();
    var buf = read.Buffer;
    var head = Encoding.Latin1.GetString(buf.ToArray());
    while (head.StartsWith("CONNECT ") && !head.Contains("\r\n\r\n"))
    {
        // Closed before the CONNECT header ended: nothing more will come.
        if (read.IsCompleted) { input.AdvanceTo(buf.End); return; }
        input.AdvanceTo(buf.Start, buf.End);
        read = await input.ReadAsync();
        buf = read.Buffer;
        head = Encoding.Latin1.GetString(buf.ToArray());
    }
    if (!head.StartsWith("CONNECT "))
    {
        input.AdvanceTo(buf.Start);
        await next(conn);
        return;
    }
    input.AdvanceTo(buf.GetPosition(head.IndexOf("\r\n\r\n") + 4));
    await conn.Transport.Output.WriteAsync("HTTP/1.1 200 Connection Established\r\n\r\n"u8.ToArray());
    var tls = new SslStream(new Tunnel(input.AsStream(), conn.Transport.Output.AsStream()));
    await tls.AuthenticateAsServerAsync(cert);
    conn.Features.Set<ITlsConnectionFeature>(new TlsConnectionFeature());
    conn.Transport = new Duplex(PipeReader.Create(tls), PipeWriter.Create(tls));
    await next(conn);
})));

var app = builder.Build();
app.Use(async (ctx, next) =>
{
    await next();
    Console.WriteLine($"{ctx.Request.Method} {ctx.Request.Scheme}://{ctx.Request.Host}{ctx.Request.Path} -> {ctx.Response.StatusCode}");
});
app.Lifetime.ApplicationStarted.Register(() =>
    Console.WriteLine($"stand-in server ready on {string.Join(",", app.Urls)} with {users.Count} users"));

IResult Json(object o) => Results.Text(JsonSerializer.Serialize(o, json), "application/json; charset=utf-8");
IResult GameOk(object data) => Json(new { status = "OK", data = JsonSerializer.Serialize(data, json) });
IResult GameNg() => Json(new { status = "NG", data = "{}" });
IResult PortalOk(object? value) => Json(new { status = "ok", value });
IResult PortalNg() => Json(new { status = "ng", value = false });

object Profile(User u) => new
{
    id = u.Id, name = u.Name, sex = u.Sex, area_1 = u.Area1, area_2 = u.Area2,
    thumbnail_img_path = $"http://social-platform.example/image/profile/users/{u.Id / 1000}/{u.Id}.png",
};

List<int>? Ids(string? s)
{
    var ids = new List<int>();
    foreach (var p in (s ?? "").Split('_', StringSplitOptions.RemoveEmptyEntries))
    {
        if (!int.TryParse(p, out var id)) return null;
        ids.Add(id);
    }
    return ids;
}

// Game API: form field "data" holds a JSON object of strings with user_id and (usually) login_hash.
app.MapPost("/orepachi/public/user/{name}", async (string name, HttpRequest req) =>
{
    if (!req.IsHttps) return Results.StatusCode(403);
    var form = await req.ReadFormAsync();
    Dictionary<string, string> d;
    try
    {
        var obj = JsonNode.Parse(form["data"].ToString())!.AsObject();
        d = obj.ToDictionary(kv => kv.Key, kv => kv.Value is JsonValue v && v.TryGetValue<string>(out var s) ? s : kv.Value?.ToJsonString() ?? "");
    }
    catch (Exception) { return GameNg(); }
    if (!d.TryGetValue("user_id", out var uidText) || !int.TryParse(uidText, out var uid)) return GameNg();
    if (uid != 0)
    {
        var hash = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(uidText)));
        if (d.GetValueOrDefault("login_hash") != hash) return GameNg();
    }
    lock (gate)
    {
        users.TryGetValue(uid, out var me);
        switch (name)
        {
            case "getMyProgress":
                return me == null ? GameNg() : GameOk(new { user_id = me.Id, stage_id = me.Progress, sex = me.Sex });
            case "setMyProgress":
                if (me == null || !int.TryParse(d.GetValueOrDefault("progress"), out var prog)) return GameNg();
                me.Progress = Math.Max(me.Progress, prog);
                if (int.TryParse(d.GetValueOrDefault("sex"), out var sex)) me.Sex = sex;
                return GameOk(new { });
            case "setMyActiveTime":
                if (me == null) return GameNg();
                me.ActiveTime = DateTime.UtcNow;
                return GameOk(new { });
            case "getProgressList":
                var ids = Ids(d.GetValueOrDefault("other_user_id"));
                if (ids == null) return GameNg();
                return GameOk(new
                {
                    prog = ids.Where(users.ContainsKey).Select(i => new { user_id = i, stage_id = users[i].Progress }).ToList(),
                });
            case "getProgressListRand":
                if (!int.TryParse(d.GetValueOrDefault("rand_cnt"), out var cnt)) return GameNg();
                var picked = users.Values.Where(u => u.Id != uid).OrderBy(_ => Random.Shared.Next()).Take(Math.Max(cnt, 0));
                return GameOk(new { prog = picked.Select(u => new { user_id = u.Id, sex = u.Sex, stage_id = u.Progress }).ToList() });
            default:
                return Results.NotFound();
        }
    }
});

// Portal API: plain form fields (encrypt, user_id, client_id, app_id, os, ...).
app.MapPost("/controllers/{name}.php", async (string name, HttpRequest req) =>
{
    var form = await req.ReadFormAsync();
    lock (gate)
    {
        switch (name)
        {
            case "user_info_list":
                var ids = Ids(form["user_list"].ToString());
                if (ids == null) return PortalNg();
                return PortalOk(ids.Select(i => users.TryGetValue(i, out var u) ? Profile(u) : (object)false).ToList());
            case "friend_list":
                if (!int.TryParse(form["user_id"].ToString(), out var uid) || !users.TryGetValue(uid, out var me))
                    return PortalOk(false);
                return PortalOk(me.Friends.Where(users.ContainsKey).Select(f => Profile(users[f])).ToList());
            case "common_get_text":
                if (form["get_type"].ToString() != "accept_use_policy") return PortalNg();
                return terms == null ? Results.NotFound() : PortalOk(terms);
            default:
                return Results.NotFound();
        }
    }
});

// Placeholder profile picture for each known user's thumbnail_img_path.
app.MapGet("/image/profile/users/{dir:int}/{id:int}.png", (int dir, int id) =>
    users.ContainsKey(id) && dir == id / 1000 ? Results.Bytes(png, "image/png") : Results.NotFound());

app.Run();

// A 1x1 fully transparent RGBA PNG.
static byte[] BlankPng()
{
    var ms = new MemoryStream();
    ms.Write([0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A]);
    void Chunk(string type, byte[] body)
    {
        var tb = Encoding.ASCII.GetBytes(type).Concat(body).ToArray();
        ms.Write(BigEndian((uint)body.Length));
        ms.Write(tb);
        ms.Write(BigEndian(Crc32(tb)));
    }
    Chunk("IHDR", [.. BigEndian(1), .. BigEndian(1), 8, 6, 0, 0, 0]);
    var z = new MemoryStream();
    using (var zs = new ZLibStream(z, CompressionLevel.Optimal, leaveOpen: true)) zs.Write([0, 0, 0, 0, 0]);
    Chunk("IDAT", z.ToArray());
    Chunk("IEND", []);
    return ms.ToArray();
}

static byte[] BigEndian(uint v) => [(byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v];

static uint Crc32(byte[] data)
{
    uint c = 0xFFFFFFFF;
    foreach (var b in data)
    {
        c ^= b;
        for (var k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
    }
    return ~c;
}

record Duplex(PipeReader Input, PipeWriter Output) : IDuplexPipe;

/// <summary>The tunnel's two pipes as one stream, for SslStream.</summary>
class Tunnel(Stream input, Stream output) : Stream
{
    public override bool CanRead => true;
    public override bool CanWrite => true;
    public override bool CanSeek => false;
    public override long Length => throw new NotSupportedException();
    public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    public override int Read(byte[] b, int o, int c) => input.Read(b, o, c);
    public override ValueTask<int> ReadAsync(Memory<byte> b, CancellationToken t = default) => input.ReadAsync(b, t);
    public override void Write(byte[] b, int o, int c) => output.Write(b, o, c);
    public override ValueTask WriteAsync(ReadOnlyMemory<byte> b, CancellationToken t = default) => output.WriteAsync(b, t);
    public override void Flush() => output.Flush();
    public override Task FlushAsync(CancellationToken t) => output.FlushAsync(t);
    public override long Seek(long o, SeekOrigin s) => throw new NotSupportedException();
    public override void SetLength(long v) => throw new NotSupportedException();
}

class User(int id, string name, int sex, string area1, string area2, List<int> friends)
{
    public int Id { get; } = id;
    public string Name { get; } = name;
    public int Sex { get; set; } = sex;
    public string Area1 { get; } = area1;
    public string Area2 { get; } = area2;
    public List<int> Friends { get; } = friends;
    public int Progress { get; set; }
    public DateTime? ActiveTime { get; set; }
}
