/*
 * Builds and holds the list of game servers offered to the player. Refresh clears both flags and
 * starts a coroutine. The coroutine downloads a JSON announcement, falling back to a mirror if
 * that fails. It keeps entries matching the client version, times one ping per region and copies
 * that ping to the region's other servers. The callback stores only servers with a measured ping
 * and sets the ready flag, or sets the error flag when nothing usable came back. Callers poll
 * IsReady or IsError before reading the stored array through GetServers, GetBestServer or the
 * label lookups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Game.Helpers;
using Game.Managers.AsyncManager;
using Game.Managers.LogManager;
using Game.Managers.VersionManager;
using ModestTree;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

namespace Game.Managers.ConnectionManager
{
    public class ServerList
    {
        private readonly AsyncManager.AsyncManager _asyncManager;

        private readonly VersionManager.VersionManager _versionManager;
        private readonly LogManager.LogManager _logManager;

        private bool _isError;
        private bool _isReady;
        private ServerInfo[] _servers;

        public ServerList(AsyncManager.AsyncManager asyncManager, VersionManager.VersionManager versionManager,
            LogManager.LogManager logManager)
        {
            _asyncManager = asyncManager;
            _versionManager = versionManager;
            _logManager = logManager;
        }

        public void Refresh()
        {
            // Both flags are cleared first so pollers see neither state while the fetch runs; if
            // Fetch starts nothing, both stay false indefinitely.
            _isReady = false;
            _isError = false;
            Fetch(OnServersFetched);
        }

        private void OnServersFetched(ServerInfo[] obj)
        {
            // Null arrives when both downloads failed or the announcement's status was not true.
            if (obj == null)
            {
                _isError = true;
                return;
            }

            // Servers still at long.MaxValue are dropped; if no region answered, every server is
            // still at that value, so the array is empty and the error branch runs.
            _servers = obj.Where(x => x.Ping < long.MaxValue).ToArray();

            if (_servers.Length > 0)
            {
                _isReady = true;
            }
            else
            {
                _logManager.Log(LogType.Warning, "There is no aviable servers...");
                _isError = true;
            }
        }

        public bool IsReady()
        {
            return _isReady;
        }

        public bool IsError()
        {
            return _isError;
        }

        public ServerInfo[] GetServers()
        {
            // Asserts readiness, so calling this before a successful refresh trips the assertion.
            Assert.That(_isReady);
            return _servers;
        }

        public void Fetch(Action<ServerInfo[]> callback)
        {
            // Coroutines need an active GameObject, so when the async manager's object is inactive
            // nothing starts and the callback is never invoked.
            if (_asyncManager.gameObject.activeSelf && _asyncManager.gameObject.activeInHierarchy)
                _asyncManager.StartCoroutine(_Fetch(callback));
        }

        /// <summary>
        /// Returns the argument right after the first exact match of name, or null when the name is
        /// absent or is the last argument; e.g. arguments game, -mode, duel with name -mode give
        /// duel.
        /// </summary>
        private static string GetArg(string name)
        {
            var args = Environment.GetCommandLineArgs();
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == name && args.Length > i + 1)
                {
                    return args[i + 1];
                }
            }

            return null;
        }

        private IEnumerator _Fetch(Action<ServerInfo[]> callback)
        {
            // This stays null and is passed as the filter, so the ip:port filter in
            // ProcessServerJSONData is skipped.
            var directAddress = null as string;

            var announcementUrl = SslDetector.IsSecureConnection() ? "https://announcement.example/" : "https://announcement.example/";
            var mirrorUrl = SslDetector.IsSecureConnection() ? "https://announcement-mirror.example/" : "http://announcement-mirror.example/";

            using (var dataRequest = UnityWebRequest.Get(announcementUrl))
            {
                yield return dataRequest.SendWebRequest();

                // An HTTP or network error on the primary request falls through to the mirror; if
                // the mirror also fails, the callback gets null.
                if (!dataRequest.isHttpError && !dataRequest.isNetworkError)
                {
                    var text = dataRequest.downloadHandler.text;
                    // Yielding the nested enumerator runs it as part of this coroutine, so the
                    // request is disposed only after processing finishes.
                    yield return ProcessServerJSONData(callback, text, directAddress);
                }
                else
                {
                    using (var mirrorRequest = UnityWebRequest.Get(mirrorUrl))
                    {
                        yield return mirrorRequest.SendWebRequest();

                        if (!mirrorRequest.isHttpError && !mirrorRequest.isNetworkError)
                        {
                            var text = mirrorRequest.downloadHandler.text;
                            yield return ProcessServerJSONData(callback, text, directAddress);
                        }
                        else
                        {
                            callback(null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the announcement and pings one server per region concurrently. It then hands the
        /// callback every version-matching server, sorted by region and then label; unreachable
        /// ones keep a ping of long.MaxValue.
        /// </summary>
        private IEnumerator ProcessServerJSONData(Action<ServerInfo[]> callback, string text, string filter)
        {
            string filterIp = null, filterPort = null;

            // The filter is read as ip:port; e.g. a:7000 gives filterIp a and filterPort 7000.
            if (!string.IsNullOrEmpty(filter))
            {
                var arr = filter.Split(':');

                filterIp = arr[0];
                filterPort = arr[1];
            }

            var json = JSON.Parse(text);
            var status = json["status"];

            // A missing or false status ends the coroutine with a null callback.
            if (!status)
            {
                callback(null);
                yield break;
            }

            var infos = new List<ServerInfo>();
            var allServers = json["servers"].AsArray;
            foreach (var server in allServers)
            {
                var jsonServer = server as JSONObject;

                // Array entries that are not JSON objects are skipped.
                if (jsonServer == null)
                    continue;

                // Only servers announcing exactly this client's version are kept, so a version
                // mismatch on every entry leaves the list empty.
                if (jsonServer["version"].Value != _versionManager.Version)
                    continue;

                // Host and IP values pass through CryptoHelper before use. Every ping starts at
                // long.MaxValue, meaning not yet measured.
                infos.Add(new ServerInfo
                {
                    SslPort = (ushort) jsonServer["ssl_port"].AsInt,
                    SslPingPort = (ushort) jsonServer["ssl_ping_port"].AsInt,
                    SslHost = CryptoHelper.DecryptHost(jsonServer["ssl_host"]),
                    ClientCount = jsonServer["client_count"],
                    ConnectionsLimit = (uint) jsonServer["connections_limit"].AsInt,
                    GameMode = jsonServer["game_mode"],
                    Ip = CryptoHelper.DecryptIP(jsonServer["ip"]),
                    LoadAvg = jsonServer["load_avg"],
                    LoadMax = jsonServer["load_max"],
                    Map = jsonServer["map"],
                    Port = (ushort) jsonServer["port"].AsInt,
                    PingPort = (ushort) jsonServer["ping_port"].AsInt,
                    TopPlayerLevel = jsonServer["top_player_level"],
                    TopPlayerName = jsonServer["top_player_name"],
                    TopPlayerScore = jsonServer["top_player_score"],
                    Region = jsonServer["region"],
                    Label = jsonServer["label"],
                    Ping = long.MaxValue,
                    CustomMode = jsonServer["custom_mode"].AsBool,
                    Private = jsonServer["private"].AsBool
                });
            }

            // Groups by the label text before the first '-' and keeps each group's first server as
            // that region's ping target; e.g. labels eu-1, eu-2 and us-1 give targets eu-1 and
            // us-1.
            var regions = infos.GroupBy(x => x.Label.Split('-')[0]).Select(group => group.First())
                .ToList();

            // These are parallel lists: requests[i] and stopwatches[i] belong to regions[i]. Each
            // request is sent without waiting, so all regions are timed at once.
            var requests = new List<UnityWebRequest>();
            var stopwatches = new List<Stopwatch>();

            foreach (var region in regions)
            {
                // Secure pages ping the region's SSL host and SSL ping port; otherwise the plain
                // IP and ping port are used.
                if (SslDetector.IsSecureConnection())
                {
                    var uri = $"https://{region.SslHost}:{region.SslPingPort}";
                    var request = new UnityWebRequest(uri);
                    request.SendWebRequest();
                    requests.Add(request);
                }
                else
                {
                    var uri = $"http://{region.Ip}:{region.PingPort}";
                    var request = new UnityWebRequest(uri);
                    request.SendWebRequest();
                    requests.Add(request);
                }

                stopwatches.Add(Stopwatch.StartNew());
            }

            var allDone = false;
            var fails = new List<int>();

            // Polls once per frame until every region has either finished or timed out.
            while (!allDone)
            {
                allDone = true;

                for (var i = 0; i < regions.Count; i++)
                {
                    if (requests[i].isDone || fails.Contains(i))
                    {
                        // The IsRunning check makes each region's ping get recorded only once, on
                        // the first pass that sees it done or failed.
                        if (stopwatches[i].IsRunning)
                        {
                            stopwatches[i].Stop();

                            // Success records the elapsed milliseconds, else long.MaxValue; e.g. a
                            // reply seen after 85 ms records 85. Because polling happens once per
                            // frame, the value can exceed the real round trip by up to a frame.
                            regions[i].Ping = !requests[i].isHttpError && !requests[i].isNetworkError && !fails.Contains(i)
                                ? stopwatches[i].ElapsedMilliseconds
                                : long.MaxValue;
                        }
                    }
                    else
                    {
                        // A request still pending after 3000 ms goes into fails; the next pass
                        // stops its stopwatch and records long.MaxValue.
                        if (!requests[i].isDone && stopwatches[i].IsRunning && stopwatches[i].ElapsedMilliseconds > 3000)
                            fails.Add(i);

                        allDone = false;
                    }
                }

                yield return null;
            }

            var available = regions.Where(x => x.Ping < long.MaxValue).ToList();

            // If no region answered, all regions are kept, so the copy below still runs and every
            // ping stays at long.MaxValue.
            if (available.Count > 0)
                regions = available;

            // Region targets are the same objects as in infos, so they already hold their own
            // ping. This copies it to every other server with the same label prefix. Servers of a
            // region left out above keep long.MaxValue.
            foreach (var regionServer in regions)
            {
                infos.Where(info => info != regionServer &&
                                    info.Label.Split('-')[0] == regionServer.Label.Split('-')[0])
                    .ForEach(info => { info.Ping = regionServer.Ping; });
            }

            // The filter applies only when both parts are present, and it is ignored if no server
            // matches it.
            if (!string.IsNullOrEmpty(filterIp) && !string.IsNullOrEmpty(filterPort))
            {
                var filteredServers = infos.Where(info =>
                        info.Port.ToString() == filterPort && info.Ip == filterIp)
                    .ToList();

                if (filteredServers.Count > 0)
                    infos = filteredServers;
            }

            callback(infos.OrderBy(x => x.Region)
                .ThenBy(x => x.Label)
                .ToArray());
        }

        public string GetServerSecureUrl(ServerInfo info)
        {
            return $"wss://{info.SslHost}:{info.SslPort}";
        }

        public string GetServerUrl(ServerInfo info)
        {
            return $"ws://{info.Ip}:{info.Port}";
        }

        /// <summary>
        /// Scores how free a server is. A full server scores 0. Below a quarter of the limit, the
        /// score rises from 0 with the client count. Above that, it is 1 minus the fill ratio. E.g.
        /// with a limit of 100: 10 clients give 10/25 = 0.4, 25 give 0.75, 80 give 0.2 and 100 give
        /// 0.
        /// </summary>
        private float GetServerPriority(ServerInfo info)
        {
            if (info.ConnectionsLimit <= info.ClientCount)
                return 0f;

            var minConnections = (int) (info.ConnectionsLimit / 4u);

            if (info.ClientCount < minConnections)
                return info.ClientCount / (float) minConnections;

            return 1f - info.ClientCount / (float) info.ConnectionsLimit;
        }

        public ServerInfo GetBestServer()
        {
            Assert.That(_isReady);

            // Among servers with free slots, the order is by ping, then by a random key drawn once
            // per server, then by descending priority, which decides only where both earlier keys
            // tie. If every server is full, the first stored server is used.
            var bestServer = _servers
                .Where(x => x.ConnectionsLimit > x.ClientCount)
                .OrderBy(x => x.Ping)
                .ThenBy(x => UnityEngine.Random.value)
                .ThenBy(x => -GetServerPriority(x)).FirstOrDefault() ?? _servers.FirstOrDefault();

            if (bestServer == null)
                bestServer = _servers[0];
            
            Assert.IsNotNull(bestServer);
            return bestServer;
        }


        public bool HasServer(string label)
        {
            return _servers.Count(x => x.Label == label) > 0;
        }


        public ServerInfo GetServerByLabel(string label)
        {
            // First throws InvalidOperationException when no label matches, so callers check
            // HasServer beforehand.
            return _servers.First(x => x.Label == label);
        }
    }
}
