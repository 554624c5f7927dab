// Stand-in for the game server's operator console: kick, ban, lockdown, terminate, server state and integrity
// requests, typed on the server's console or called by tests through StandInServer.Command.
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using ServerDefinitions;

namespace Server
{
    public sealed partial class StandInServer
    {
        // One operator command as typed on the console; returns what the console prints.
        public string Command(string line)
        {
            return _world.Command(line);
        }
    }

    internal sealed partial class World
    {
        private const string Commands = "commands: kick <player> <reason>, ban <nickname>, lockdown [message], terminate <player>, "
            + "state [message], integrity <request>, time <hour> (a player is a nickname or a client number)";

        private readonly HashSet<string> _banned = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private string _lockdown = "";

        public string Command(string line)
        {
            var words = (line ?? "").Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var rest = words.Length > 1 ? words[1].Trim() : "";
            lock (_lock)
            {
                switch (words.FirstOrDefault()?.ToLowerInvariant())
                {
                    case "kick" when rest != "":
                        var kick = rest.Split(' ', 2);
                        return ToPlayer(kick[0], MessageType.ServerKicked, new ServerKicked { Reason = kick.Length > 1 ? kick[1] : "" });
                    case "terminate" when rest != "":
                        return ToPlayer(rest, MessageType.ConnectionTerminated, new ConnectionTerminated());
                    case "ban" when rest != "":
                        _banned.Add(rest);
                        return "banned " + rest;
                    case "lockdown":
                        // An empty message lifts the lockdown.
                        _lockdown = rest;
                        return rest == "" ? "lockdown lifted" : "lockdown: " + rest;
                    case "state":
                        return ToAll(MessageType.ServerState, new ServerState { Message = rest });
                    case "integrity" when rest != "":
                        return ToAll(MessageType.IntegrityCheckRequest, new IntegrityCheckRequest { Request = rest });
                    case "time" when float.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var hour):
                        SetHour(hour);
                        return "time of day " + Hour().ToString("0.0", System.Globalization.CultureInfo.InvariantCulture);
                    default:
                        return Commands;
                }
            }
        }

        // A Spawn from a banned nickname or during a lockdown is answered with the refusal; null lets it through.
        private IEnumerable<MessageType> Refuse(Client client, string name)
        {
            if (_banned.Contains(name))
                return Send(client, MessageType.ServerBanned, new ServerBanned());
            if (_lockdown != "")
                return Send(client, MessageType.ServerLockdown, new ServerLockdown { Msg = _lockdown });
            return null;
        }

        private string ToPlayer(string who, MessageType type, IMessage message)
        {
            var client = _clients.FirstOrDefault(x => x.Player?.Name == who || x.Number.ToString() == who);
            if (client == null)
                return "no player " + who;
            Send(client, type, message);
            return $"{type} sent to client {client.Number}";
        }

        private string ToAll(MessageType type, IMessage message)
        {
            foreach (var client in _clients)
                Send(client, type, message);
            return $"{type} sent to {_clients.Count} clients";
        }
    }
}
