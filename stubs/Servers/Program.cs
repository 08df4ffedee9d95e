// Stand-in for the game's servers: center server HTTP API, resource server (static files) and TCP game server, on 127.0.0.1.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

// Reads key=value lines for the center and game server addresses. It answers HTTP GETs for the
// notice, for a create time of 1500000000 plus the role id, and for files under /res/. It logs
// each length-prefixed TCP game message as its id and schema-less protobuf fields, and never
// replies.
var cfg = File.ReadAllLines(args.Length > 0 ? args[0] : "res/serverConfig.txt").Select(l => l.Split('=', 2))
    .Where(p => p.Length == 2).ToDictionary(p => p[0].Trim(), p => p[1].Trim());
const string files = "stubs/Servers/files";

var http = new HttpListener();
http.Prefixes.Add("http://" + cfg["center_server"] + "/");
http.Start();
_ = Task.Run(async () => { while (true) { var c = await http.GetContextAsync(); _ = Task.Run(() => Answer(c)); } });

var game = cfg["game_server"].Split(':');
var tcp = new TcpListener(IPAddress.Parse(game[0]), int.Parse(game[1]));
tcp.Start();
Console.WriteLine("servers: http " + cfg["center_server"] + ", game " + cfg["game_server"]);
while (true) { var client = tcp.AcceptTcpClient(); _ = Task.Run(() => Read(client)); }

static void Answer(HttpListenerContext c)
{
    string path = c.Request.Url.AbsolutePath, r = c.Request.QueryString["r"];
    Console.WriteLine("http GET " + c.Request.Url.PathAndQuery);
    byte[] body = null;
    if (path == "/hhsy/center/api.php" && r == "notice")
        body = JsonSerializer.SerializeToUtf8Bytes(new Dictionary<string, object> { ["content"] = File.Exists(files + "/notice.txt") ? File.ReadAllText(files + "/notice.txt").Trim() : "" });
    else if (path == "/hhsy/center/api.php" && r == "rolecreatetime")
        body = JsonSerializer.SerializeToUtf8Bytes(new Dictionary<string, object> { ["create_time"] = 1500000000L + long.Parse(c.Request.QueryString["role_id"]) });
    else if (path.StartsWith("/res/") && !path.Contains("..") && File.Exists(files + path))
        body = File.ReadAllBytes(files + path);
    if (body == null) c.Response.StatusCode = 404;
    else c.Response.OutputStream.Write(body);
    c.Response.Close();
}

static void Read(TcpClient client)
{
    var s = client.GetStream();
    var head = new byte[4];
    try
    {
        while (true)
        {
            s.ReadExactly(head);
            var msg = new byte[BinaryPrimitives.ReadInt32BigEndian(head)];
            s.ReadExactly(msg);
            Console.WriteLine("game " + BinaryPrimitives.ReadInt32BigEndian(msg) + " {" + Fields(msg.AsSpan(4).ToArray()) + "}");
        }
    }
    catch (IOException) { client.Close(); }
}

// protobuf wire format, decoded without a schema
static string Fields(byte[] b)
{
    var o = new List<string>();
    int i = 0;
    ulong Varint() { ulong v = 0; for (int sh = 0; ; sh += 7) { byte x = b[i++]; v |= (ulong)(x & 0x7f) << sh; if (x < 0x80) return v; } }
    while (i < b.Length)
    {
        ulong tag = Varint();
        string v;
        switch (tag & 7)
        {
            case 0: v = ((long)Varint()).ToString(); break;
            case 1: v = BitConverter.ToInt64(b, i).ToString(); i += 8; break;
            case 5: v = BitConverter.ToInt32(b, i).ToString(); i += 4; break;
            case 2:
                int n = (int)Varint();
                string t = Encoding.UTF8.GetString(b, i, n);
                v = t.Any(ch => char.IsControl(ch) || ch == '\uFFFD') ? "bytes(" + n + ")" : "\"" + t + "\"";
                i += n; break;
            default: v = "?"; i = b.Length; break;
        }
        o.Add((tag >> 3) + ": " + v);
    }
    return string.Join(", ", o);
}
