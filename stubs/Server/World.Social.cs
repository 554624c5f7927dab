// Stand-in for the game's server: chat, teams with their join requests and map markers, the minimap, the leaderboard
// and the global statistics; plain rules, one check each.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using ServerDefinitions;

namespace Server
{
    internal sealed partial class World
    {
        // The side of the game's minimap texture in pixels, the space of ReplicateMinimap's positions.
        private const int MinimapSize = 256;
        private static readonly TimeSpan SocialInterval = TimeSpan.FromSeconds(1);
        private static readonly string[] StatisticKinds = { "kill", "build", "craft", "gather", "death" };

        private readonly List<Team> _teams = new List<Team>();
        private readonly Dictionary<ulong, (Client Asker, Team Team)> _joinRequests = new Dictionary<ulong, (Client, Team)>();
        private readonly Dictionary<string, SortedDictionary<int, int>> _statistics = StatisticKinds.ToDictionary(x => x, _ => new SortedDictionary<int, int>());
        private ulong _nextSocialId = 1;
        private DateTime _nextSocial;

        private IEnumerable<MessageType> Social(Client client, IMessage content)
        {
            var team = client.Team;
            var isAdmin = team != null && team.Admin == client;
            switch (content)
            {
                case ChatMessageInput chat when client.Player != null && !string.IsNullOrWhiteSpace(chat.Message):
                    SendAll(MessageType.ChatMessage, new ChatMessage { Id = client.Player.Id, Message = chat.Message.Trim() });
                    return new[] { MessageType.ChatMessage };
                case TeamChatMessageInput chat when team != null && !string.IsNullOrWhiteSpace(chat.Message):
                    return SendTeam(team, MessageType.TeamChatMessage, new TeamChatMessage
                    {
                        Id = client.Player.Id, Nickname = client.Player.Name, PrimaryColorIdx = client.Player.Appearance.PrimaryColorIdx.Value, Message = chat.Message.Trim(),
                    });
                case PlayerTeamListRequest:
                    return Send(client, MessageType.PlayerTeamListResponse, new PlayerTeamListResponse { TeamId = { _teams.Select(x => x.Id) }, TeamName = { _teams.Select(x => x.Name) } });
                case PlayerTeamMembersRequest request:
                    var members = _teams.FirstOrDefault(x => x.Id == request.TeamId)?.Members ?? new List<Client>();
                    return Send(client, MessageType.PlayerTeamMembersResponse, new PlayerTeamMembersResponse
                    {
                        TeamId = request.TeamId, Id = { members.Select(x => x.Player.Id) }, Name = { members.Select(x => x.Player.Name) },
                    });
                case PlayerCreateTeam create when client.Player != null && team == null && !string.IsNullOrWhiteSpace(create.Name):
                    DropRequests(x => x.Asker == client);
                    team = new Team { Id = _nextSocialId++, Name = create.Name.Trim(), Admin = client };
                    _teams.Add(team);
                    SendAll(MessageType.NotifyTeamCreated, new NotifyTeamCreated { TeamId = team.Id, TeamName = team.Name });
                    Join(client, team);
                    return new[] { MessageType.NotifyTeamCreated, MessageType.SetTeamId };
                case PlayerJoinTeam join when client.Player != null && team == null && _teams.Any(x => x.Id == join.TeamId)
                                              && !_joinRequests.Values.Any(x => x.Asker == client && x.Team.Id == join.TeamId):
                    team = _teams.First(x => x.Id == join.TeamId);
                    var id = _nextSocialId++;
                    _joinRequests[id] = (client, team);
                    var created = new NotifyJoinRequestCreated { Id = id, FromName = client.Player.Name, TeamId = team.Id };
                    Send(client, MessageType.NotifyJoinRequestCreated, created);
                    return SendTeam(team, MessageType.NotifyJoinRequestCreated, created);
                case PlayerApproveRequest approve when isAdmin && _joinRequests.TryGetValue(approve.RequestId, out var asked) && asked.Team == team:
                    DropRequests(x => x.Asker == asked.Asker);
                    SendTeam(team, MessageType.NotifyMemberJoin, new NotifyMemberJoin { TeamId = team.Id, MemberId = asked.Asker.Player.Id, MemberName = asked.Asker.Player.Name });
                    Join(asked.Asker, team);
                    return new[] { MessageType.NotifyJoinRequestRemoved, MessageType.NotifyMemberJoin, MessageType.SetTeamId };
                case PlayerDeclineRequest decline when isAdmin && _joinRequests.TryGetValue(decline.RequestId, out var declined) && declined.Team == team:
                    DropRequests(x => x.Asker == declined.Asker && x.Team == team);
                    return new[] { MessageType.NotifyJoinRequestRemoved };
                case PlayerLeaveTeam when team != null:
                    LeaveTeam(client);
                    return new[] { MessageType.SetTeamId };
                case PlayerKickRequest kick when isAdmin && team.Members.Any(x => x != client && x.Player.Id == kick.Id):
                    LeaveTeam(team.Members.First(x => x.Player.Id == kick.Id));
                    return new[] { MessageType.SetTeamId };
                case PlayerCreateTeamNavigationPoint point when isAdmin:
                    team.Points.Add(new TeamNavigationPoint { X = point.X, Y = point.Y, Name = point.Name });
                    return SendNavigation(team);
                case PlayerRemoveTeamNavigationPoint point when isAdmin:
                    team.Points.RemoveAll(x => x.X == point.X && x.Y == point.Y);
                    return SendNavigation(team);
                default:
                    return Array.Empty<MessageType>();
            }
        }

        private void Join(Client client, Team team)
        {
            team.Members.Add(client);
            client.Team = team;
            Send(client, MessageType.SetTeamId, new SetTeamId { TeamId = new UInt64Value { Value = team.Id }, IsAdmin = team.Admin == client });
            SendAll(MessageType.ReplicateUpdate, Update(client.Player, MessageType.TeamComponentRepl, TeamComponent(client.Player)));
            SendNavigation(team);
        }

        // Leaving, being kicked, dying or going away: the team hears it, an admin hands admin on, an empty team ends.
        private void LeaveTeam(Client client)
        {
            var team = client.Team;
            team.Members.Remove(client);
            client.Team = null;
            Send(client, MessageType.SetTeamId, new SetTeamId());
            SendAll(MessageType.ReplicateUpdate, Update(client.Player, MessageType.TeamComponentRepl, TeamComponent(client.Player)));
            SendTeam(team, MessageType.NotifyMemberLeave, new NotifyMemberLeave { MemberId = client.Player.Id });
            if (team.Members.Count == 0)
            {
                _teams.Remove(team);
                DropRequests(x => x.Team == team);
                SendAll(MessageType.NotifyTeamRemoved, new NotifyTeamRemoved { TeamId = team.Id });
                return;
            }
            if (team.Admin == client)
            {
                team.Admin = team.Members[0];
                Send(team.Admin, MessageType.SetTeamId, new SetTeamId { TeamId = new UInt64Value { Value = team.Id }, IsAdmin = true });
                SendAll(MessageType.ReplicateUpdate, Update(team.Admin.Player, MessageType.TeamComponentRepl, TeamComponent(team.Admin.Player)));
            }
            SendNavigation(team);
        }

        // A player that despawns leaves its team and withdraws its join requests.
        private void LeaveSocial(Client client)
        {
            DropRequests(x => x.Asker == client);
            if (client.Team != null)
                LeaveTeam(client);
        }

        private void DropRequests(Func<(Client Asker, Team Team), bool> which)
        {
            foreach (var (id, request) in _joinRequests.Where(x => which(x.Value)).ToList())
            {
                _joinRequests.Remove(id);
                var removed = new NotifyJoinRequestRemoved { Id = id };
                Send(request.Asker, MessageType.NotifyJoinRequestRemoved, removed);
                SendTeam(request.Team, MessageType.NotifyJoinRequestRemoved, removed);
            }
        }

        private TeamComponentRepl TeamComponent(Entity player)
        {
            var team = _teams.FirstOrDefault(x => x.Members.Any(m => m.Player == player));
            return team == null ? new TeamComponentRepl() : new TeamComponentRepl
            {
                TeamId = new UInt64Value { Value = team.Id }, TeamName = new StringValue { Value = team.Name }, IsAdmin = new BoolValue { Value = team.Admin.Player == player },
            };
        }

        private MessageType[] SendTeam(Team team, MessageType type, IMessage message)
        {
            foreach (var member in team.Members)
                Send(member, type, message);
            return new[] { type };
        }

        // The team's markers and where its members are.
        private MessageType[] SendNavigation(Team team)
        {
            var data = new TeamNavigationData { Points = { team.Points } };
            foreach (var member in team.Members)
            {
                data.Members.Add(new TeamNavigationMember
                {
                    Member = member.Player.Id, Flags = 1, PrimaryColor = member.Player.Appearance.PrimaryColorIdx.Value, X = member.Player.X, Y = member.Player.Y,
                });
            }
            return SendTeam(team, MessageType.TeamNavigationData, data);
        }

        // A player's kill and a player's death are counted by the type of the one killed and of the killer.
        private void CountKill(Entity target, Entity from)
        {
            if (from.Type == EntityType.Player)
                CountStatistic("kill", (int)target.Type, 1);
            if (target.Type == EntityType.Player)
                CountStatistic("death", (int)from.Type, 1);
        }

        // What the players gathered, crafted and built is counted by the item or building type.
        private void CountStatistic(string kind, int type, int amount)
        {
            _statistics[kind][type] = _statistics[kind].GetValueOrDefault(type) + amount;
        }

        // Once a second: the teams' navigation, each player's minimap, the leaderboard and the global statistics.
        private void SocialTick()
        {
            if (DateTime.UtcNow < _nextSocial)
                return;
            _nextSocial = DateTime.UtcNow + SocialInterval;
            foreach (var team in _teams)
                SendNavigation(team);
            var players = _clients.Where(x => x.Player != null).OrderByDescending(x => x.Score).ThenBy(x => x.SpawnTime).ToList();
            foreach (var client in players)
            {
                var positions = new List<byte>();
                foreach (var other in players)
                {
                    var x = (int)Math.Clamp(other.Player.X / MapSize * MinimapSize, 0, MinimapSize);
                    var y = (int)Math.Clamp(other.Player.Y / MapSize * MinimapSize, 0, MinimapSize);
                    var size = other == client ? 16 : client.Team != null && client.Team == other.Team ? 1 : 0;
                    var leader = client.Team != null && client.Team.Admin == other ? 1 : 0;
                    positions.AddRange(new[] { (byte)(x >> 8), (byte)x, (byte)(y >> 8), (byte)y, (byte)EntityType.Player, (byte)size, (byte)leader });
                }
                Send(client, MessageType.ReplicateMinimap, new ReplicateMinimap { Positions = ByteString.CopyFrom(positions.ToArray()) });
                Send(client, MessageType.LeaderboardRank, new LeaderboardRank { Rank = (uint)players.IndexOf(client), Nickname = client.Player.Name, Score = client.Score });
            }
            SendAll(MessageType.Leaderboard, new Leaderboard
            {
                Ids = { players.Select(x => x.Player.Id) }, Names = { players.Select(x => x.Player.Name) }, Scores = { players.Select(x => x.Score) },
            });
            var statistics = new JsonObject();
            foreach (var (kind, counts) in _statistics)
                statistics[kind] = new JsonObject(counts.Select(x => KeyValuePair.Create(x.Key.ToString(), (JsonNode)x.Value)));
            SendAll(MessageType.GlobalStatistics, new GlobalStatistics { Json = statistics.ToJsonString() });
        }

        private sealed class Team
        {
            public ulong Id;
            public string Name;
            public Client Admin;
            public readonly List<Client> Members = new List<Client>();
            public readonly List<TeamNavigationPoint> Points = new List<TeamNavigationPoint>();
        }
    }
}
