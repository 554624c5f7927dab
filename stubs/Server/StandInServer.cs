// Stand-in for the game's server and web backend: one listener on 127.0.0.1 for the web hosts (via HTTP_PROXY) and the game's websocket.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Server
{
    public sealed partial class StandInServer : IDisposable
    {
        private const string Address = "127.0.0.1";

        private readonly TcpListener _listener;
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        private readonly List<TcpClient> _connections = new List<TcpClient>();
        private readonly string _dataDir = Path.Combine(AppContext.BaseDirectory, "Data");
        private readonly string _version;
        private readonly World _world;
        private StandInServer[] _group;

        public StandInServer(int port = 0)
        {
            _version = JsonNode.Parse(File.ReadAllText(Path.Combine(_dataDir, "VersionManagerInstaller.json")))["Version"].GetValue<string>();
            _world = new World(_dataDir);
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            _group = new[] { this };
        }

        // One game server per port, each listing, tunnelling to and answering the region ping of all of them.
        public static StandInServer[] Group(params int[] ports)
        {
            var group = ports.Select(port => new StandInServer(port)).ToArray();
            foreach (var server in group)
            {
                server._group = group;
                server._world.Accounts = group[0]._world.Accounts;
            }
            return group;
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public string Label => "local-" + (Array.IndexOf(_group, this) + 1);

        public int ClientCount => _world.ClientCount;

        public void Start()
        {
            _ = AcceptLoop();
            _ = _world.TickLoop(_cts.Token);
        }

        public void Dispose()
        {
            _cts.Cancel();
            _listener.Stop();
            lock (_connections)
            {
                foreach (var connection in _connections)
                    connection.Close();
                _connections.Clear();
            }
        }

        private async Task AcceptLoop()
        {
            while (!_cts.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync(_cts.Token);
                }
                catch (Exception)
                {
                    return;
                }
                lock (_connections)
                    _connections.Add(client);
                _ = Serve(client);
            }
        }

        private async Task Serve(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                while (!_cts.IsCancellationRequested)
                {
                    var request = await ReadHead(stream);
                    if (request == null)
                        return;
                    var (method, target, headers) = request.Value;
                    if (method == "CONNECT")
                    {
                        // A tunnel is opened only to the servers of this group (a websocket or ping sent through the proxy).
                        var to = _group.FirstOrDefault(x => target == $"{Address}:{x.Port}" || target == $"localhost:{x.Port}");
                        if (to != null)
                        {
                            Log($"web: CONNECT {target} -> 200 (to {to.Label})");
                            await Write(stream, "HTTP/1.1 200 Connection established\r\n\r\n");
                            if (to == this)
                                continue;
                            await Tunnel(stream, to.Port);
                            return;
                        }
                        Log($"web: CONNECT {target} -> 502");
                        await Respond(stream, 502, "text/plain", Encoding.UTF8.GetBytes("no tunnel to " + target));
                        return;
                    }
                    if (headers.TryGetValue("upgrade", out var upgrade) && upgrade.Equals("websocket", StringComparison.OrdinalIgnoreCase))
                    {
                        // The accept value is the Base64 SHA-1 of the client's key joined with the
                        // fixed GUID, as RFC 6455 specifies, but the request's
                        // Sec-WebSocket-Version is not checked here.
                        var accept = Convert.ToBase64String(SHA1.HashData(Encoding.ASCII.GetBytes(headers["sec-websocket-key"] + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                        await Write(stream, $"HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: {accept}\r\n\r\n");
                        var socket = System.Net.WebSockets.WebSocket.CreateFromStream(stream, new WebSocketCreationOptions { IsServer = true, KeepAliveInterval = TimeSpan.FromSeconds(20) });
                        await _world.RunClient(socket, _cts.Token);
                        return;
                    }
                    var uri = target.StartsWith("http://") ? new Uri(target) : new Uri("http://" + (headers.TryGetValue("host", out var h) ? h : Address) + target);
                    if (uri.Host == "images.settings-host.example")
                    {
                        // The banner and video images: a blank image at any address on the image host.
                        Log($"web: {method} {uri.Host}{uri.AbsolutePath} -> 200 (blank image)");
                        await Respond(stream, 200, "image/png", File.ReadAllBytes(Path.Combine(_dataDir, "blank.png")));
                        continue;
                    }
                    // The method is only logged, so every method on a path gets the same answer.
                    var (status, body) = Answer(uri.Host, uri.Port, uri.AbsolutePath);
                    Log($"web: {method} {uri.Host}{uri.AbsolutePath} -> {status}");
                    await Respond(stream, status, "application/json", Encoding.UTF8.GetBytes(body));
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException || e is WebSocketException || e is OperationCanceledException)
            {
            }
            finally
            {
                lock (_connections)
                    _connections.Remove(client);
                client.Close();
            }
        }

        // A tunnel to another server of the group: the bytes go both ways until either side closes.
        private static async Task Tunnel(Stream stream, int port)
        {
            using var next = new TcpClient();
            await next.ConnectAsync(IPAddress.Loopback, port);
            var other = next.GetStream();
            await Task.WhenAny(stream.CopyToAsync(other), other.CopyToAsync(stream));
        }

        private (int, string) Answer(string host, int port, string path)
        {
            switch (host, path)
            {
                case ("announcement.example", "/"):
                case ("announcement-mirror.example", "/"):
                    return (200, ServerList());
                case ("auth.settings-host.example", "/content/public/get_settings"):
                    return (200, new JsonObject { ["data"] = JsonNode.Parse(File.ReadAllText(Path.Combine(_dataDir, "settings.json"))) }.ToJsonString());
                case ("auth.game-backend.example", "/leaderboard/list_all"):
                    var rows = _world.BestScores().Select(x => (JsonNode)new JsonObject { ["nickname"] = x.Key, ["score"] = x.Value });
                    return (200, new JsonObject { ["data"] = new JsonArray(new JsonArray(rows.ToArray())) }.ToJsonString());
            }
            // The sign-in address that a ResponseAuthenticationData named: /signin/<mode>/<key>.
            if (host == "auth.game-backend.example" && path.StartsWith("/signin/"))
            {
                var name = _group.Select(x => x._world.SignIn(path.Split('/').Last())).FirstOrDefault(x => x != null);
                return name == null ? (404, new JsonObject { ["error"] = "unknown sign-in key" }.ToJsonString()) : (200, new JsonObject { ["signed_in"] = name }.ToJsonString());
            }
            // The region ping: any path on the address of a server of this group.
            var pinged = _group.FirstOrDefault(x => (host == Address || host == "localhost") && port == x.Port);
            if (pinged != null)
                return (200, new JsonObject { ["clients"] = pinged.ClientCount }.ToJsonString());
            return (404, new JsonObject { ["error"] = $"no {host}{path}" }.ToJsonString());
        }

        private string ServerList()
        {
            return new JsonObject { ["status"] = true, ["servers"] = new JsonArray(_group.Select(x => (JsonNode)x.ServerEntry()).ToArray()) }.ToJsonString();
        }

        private JsonObject ServerEntry()
        {
            var encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(Address));
            var top = _world.BestScores().FirstOrDefault();
            return new JsonObject
            {
                ["version"] = _version,
                ["label"] = Label,
                ["region"] = "local",
                ["ip"] = encoded,
                ["ssl_host"] = encoded,
                ["port"] = Port,
                ["ping_port"] = Port,
                ["ssl_port"] = Port,
                ["ssl_ping_port"] = Port,
                ["client_count"] = ClientCount,
                ["connections_limit"] = World.ConnectionsLimit,
                ["load_avg"] = ClientCount,
                ["load_max"] = World.ConnectionsLimit,
                ["game_mode"] = "survival",
                ["map"] = "forest",
                ["custom_mode"] = false,
                ["private"] = false,
                ["top_player_name"] = top.Key ?? "",
                ["top_player_score"] = top.Value,
                ["top_player_level"] = top.Key == null ? 0 : _world.TopLevel(top.Key),
            };
        }

        private static async Task<(string, string, Dictionary<string, string>)?> ReadHead(Stream stream)
        {
            // Read byte by byte so nothing past the head (a websocket's first frame) is consumed.
            var head = new StringBuilder();
            var one = new byte[1];
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                if (await stream.ReadAsync(one) == 0)
                    return null;
                head.Append((char)one[0]);
            }
            var lines = head.ToString().Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
            var first = lines[0].Split(' ');
            // Header names are matched without regard to case, as HTTP allows, but a header sent
            // more than once keeps only its first value.
            var headers = lines.Skip(1).Select(x => x.Split(':', 2)).Where(x => x.Length == 2)
                .GroupBy(x => x[0].Trim().ToLowerInvariant()).ToDictionary(x => x.Key, x => x.First()[1].Trim());
            // Only a Content-Length body is read and thrown away. A chunked body, which HTTP/1.1
            // also allows, is left in the stream and would be read as the next request head.
            if (headers.TryGetValue("content-length", out var length))
                await stream.ReadExactlyAsync(new byte[int.Parse(length)]);
            return (first[0], first[1], headers);
        }

        private static async Task Respond(Stream stream, int status, string type, byte[] body)
        {
            // Only 200 and 404 get their own reason phrase. Every other status is sent as Bad
            // Gateway, the HTTP phrase for 502, which is the only other status this stub sends.
            var reason = status == 200 ? "OK" : status == 404 ? "Not Found" : "Bad Gateway";
            await Write(stream, $"HTTP/1.1 {status} {reason}\r\nContent-Type: {type}\r\nContent-Length: {body.Length}\r\n\r\n");
            await stream.WriteAsync(body);
            await stream.FlushAsync();
        }

        private static async Task Write(Stream stream, string text)
        {
            await stream.WriteAsync(Encoding.UTF8.GetBytes(text));
            await stream.FlushAsync();
        }

        internal static void Log(string line)
        {
            Console.WriteLine(line);
        }
    }
}
