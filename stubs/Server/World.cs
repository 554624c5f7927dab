// Stand-in for the game's server and web backend: the game side, speaking MessageCodec frames over the websocket; plain, no game simulation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using ServerDefinitions;

namespace Server
{
    internal sealed partial class World
    {
        public const int ConnectionsLimit = 100;
        private const int MapTiles = 64;
        private const int TileSize = 100;
        private const float MapSize = MapTiles * TileSize / 100f;
        private const float Speed = 5f;
        private const float TickSeconds = 0.05f;
        private const float SecondsPerHour = 25f;
        private const float WolfReach = 2.5f;
        private const float WolfDamage = 25f;
        private static readonly TimeSpan WolfAttackInterval = TimeSpan.FromSeconds(1);

        private static readonly EntityType[] WorldTypes =
        {
            EntityType.Tree, EntityType.Stone, EntityType.Tree, EntityType.GoldStone,
            EntityType.Tree, EntityType.Stone, EntityType.Tree, EntityType.Stone,
        };

        private readonly object _lock = new object();
        private readonly MessageCodec _codec = new MessageCodec();
        private readonly List<(ConfigurationFile.Types.ConfigType, ByteString)> _configurationFiles = new List<(ConfigurationFile.Types.ConfigType, ByteString)>();
        private readonly Dictionary<int, (int[] Items, int[] Buildings)> _unlocksByLevel = new Dictionary<int, (int[], int[])>();
        private readonly List<Entity> _entities = new List<Entity>();
        private readonly List<Client> _clients = new List<Client>();
        private readonly Dictionary<string, int> _bestScores = new Dictionary<string, int>();
        private DateTime _clockTime = DateTime.UtcNow;
        private float _clockHour = 12;
        private int _lastHour = 12;
        private ulong _nextId = 1;
        private int _nextClient = 1;

        public World(string dataDir)
        {
            // One file per configuration type: build.json, craft.json, items.json, unlocked.json, shop.json, skin.json.
            foreach (var type in System.Enum.GetValues<ConfigurationFile.Types.ConfigType>())
            {
                var text = File.ReadAllText(Path.Combine(dataDir, type.ToString().ToLowerInvariant() + ".json"));
                _configurationFiles.Add((type, ByteString.CopyFrom(Ionic.Zlib.DeflateStream.CompressBuffer(Encoding.UTF8.GetBytes(text)))));
            }
            _skins = LoadSkins(dataDir);
            foreach (var (_, level) in JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "unlocked.json")))["unlocked"].AsObject())
            {
                _unlocksByLevel[level["ty"].GetValue<int>()] = (
                    level["craft"].AsArray().Select(x => (int)System.Enum.Parse<ItemType>(x.GetValue<string>(), true)).ToArray(),
                    level["buildings"].AsArray().Select(x => (int)System.Enum.Parse<EntityType>(x.GetValue<string>(), true)).ToArray());
            }
            for (var i = 0; i < WorldTypes.Length; i++)
            {
                var angle = i * 2 * MathF.PI / WorldTypes.Length;
                _entities.Add(new Entity { Id = _nextId++, Type = WorldTypes[i], X = MapSize / 2 + 7 * MathF.Cos(angle), Y = MapSize / 2 + 7 * MathF.Sin(angle), Health = 100, MaxHealth = 100 });
            }
            // A door and a chest beside the spawn, out of reach from it.
            _entities.Add(new Entity { Id = _nextId++, Type = EntityType.WoodDoor, X = MapSize / 2 - 4, Y = MapSize / 2, Health = 100, MaxHealth = 100 });
            _entities.Add(new Entity { Id = _nextId++, Type = EntityType.Chest, X = MapSize / 2 + 4, Y = MapSize / 2, Health = 100, MaxHealth = 100 });
            // A wolf keeps its place away from the spawn and bites whoever comes within its reach.
            _entities.Add(new Entity { Id = _nextId++, Type = EntityType.Wolf, X = MapSize / 2 + 12, Y = MapSize / 2, Health = 100, MaxHealth = 100 });
            LoadItems(dataDir);
        }

        public int ClientCount
        {
            get { lock (_lock) return _clients.Count; }
        }

        public List<KeyValuePair<string, int>> BestScores()
        {
            lock (_lock)
            {
                var scores = new Dictionary<string, int>(_bestScores);
                foreach (var client in _clients.Where(x => x.Player != null))
                    scores[client.Player.Name] = Math.Max(scores.GetValueOrDefault(client.Player.Name), client.Score);
                return scores.OrderByDescending(x => x.Value).ThenBy(x => x.Key).Take(10).ToList();
            }
        }

        public async Task RunClient(System.Net.WebSockets.WebSocket socket, CancellationToken token)
        {
            var client = new Client { Socket = socket };
            var writer = Task.Run(() => WriteLoop(client, token));
            lock (_lock)
            {
                client.Number = _nextClient++;
                _clients.Add(client);
                var sent = new List<MessageType>(Send(client, MessageType.ClientConnected, new ClientConnected()));
                sent.AddRange(Send(client, MessageType.PaystationToken, new PaystationToken { Token = NewKey() }));
                foreach (var (type, data) in _configurationFiles)
                    sent.AddRange(Send(client, MessageType.ConfigurationFile, new ConfigurationFile { ConfigType = type, Data = data }));
                sent.AddRange(Send(client, MessageType.MapData, MapData()));
                foreach (var entity in _entities)
                    sent.AddRange(Send(client, MessageType.ReplicateAdd, Add(entity)));
                Log(client, "connected", sent);
            }
            try
            {
                var buffer = new byte[64 * 1024];
                var frame = new MemoryStream();
                while (true)
                {
                    var result = await socket.ReceiveAsync(buffer, token);
                    if (result.MessageType == WebSocketMessageType.Close)
                        break;
                    frame.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                        continue;
                    NetworkMessage message = null;
                    try
                    {
                        message = frame.Length > 0 ? _codec.Decode(frame.ToArray()) : null;
                    }
                    catch (InvalidProtocolBufferException)
                    {
                    }
                    frame.SetLength(0);
                    if (message == null)
                    {
                        StandInServer.Log($"client {client.Number}: unreadable frame");
                        continue;
                    }
                    lock (_lock)
                        Log(client, Describe(message), Handle(client, message));
                }
            }
            catch (Exception e) when (e is WebSocketException || e is IOException || e is OperationCanceledException || e is ObjectDisposedException)
            {
            }
            finally
            {
                lock (_lock)
                {
                    _clients.Remove(client);
                    if (client.Player != null)
                        Despawn(client);
                    client.Outbox.Writer.TryComplete();
                }
                StandInServer.Log($"client {client.Number}: disconnected");
            }
            await writer;
            if (socket.State == WebSocketState.CloseReceived)
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
        }

        private IEnumerable<MessageType> Handle(Client client, NetworkMessage message)
        {
            switch (message.Content)
            {
                case Spawn spawn:
                    return OnSpawn(client, spawn);
                case InputMsg input:
                    client.Move = (input.Move?.X ?? 0, input.Move?.Y ?? 0);
                    client.Look = (input.Look?.X ?? 0, input.Look?.Y ?? 0);
                    var attacks = input.PrimaryAction && !client.PrimaryAction && client.Player != null;
                    client.PrimaryAction = input.PrimaryAction;
                    return attacks ? Attack(client) : Array.Empty<MessageType>();
                case InputInteract:
                    return Interact(client);
                case Ping ping:
                    return Send(client, MessageType.Ping, ping);
                case PlayerRequestDayTime:
                    return Send(client, MessageType.DayTimeMessage, new DayTimeMessage { Hour = Hour() });
                case RequestUnlockedItems:
                    return Send(client, MessageType.UnlockItems, new UnlockItems { Items = { Unlocks(client.Level).SelectMany(x => x.Items) } });
                case RequestUnlockedBuildings:
                    return Send(client, MessageType.UnlockBuildings, new UnlockBuildings { Buildings = { Unlocks(client.Level).SelectMany(x => x.Buildings) } });
                case RequestUnlockedSkins:
                    return Send(client, MessageType.UnlockSkins, new UnlockSkins());
                case RequestAuthenticationData request:
                    return OnRequestAuthenticationData(client, request);
                case RequestKeyAuthentication request:
                    return OnKeyAuthentication(client, request);
                case RequestLogout:
                    return Send(client, MessageType.LoggedOut, new LoggedOut());
                default:
                    return HandleItems(client, message.Content).Concat(Social(client, message.Content));
            }
        }


        private IEnumerable<MessageType> OnSpawn(Client client, Spawn spawn)
        {
            var sent = new List<MessageType>();
            if (client.Player != null)
                Despawn(client);
            var name = string.IsNullOrWhiteSpace(spawn.Nickname) ? "Player" + client.Number : spawn.Nickname.Trim();
            var refused = Refuse(client, name);
            if (refused != null)
                return refused;
            client.Player = new Entity
            {
                Id = _nextId++, Type = EntityType.Player, Name = name, X = MapSize / 2, Y = MapSize / 2, Health = 100, MaxHealth = 100,
                Appearance = new AppearanceComponentRepl
                {
                    SkinIdx = new Int32Value { Value = SkinAt(spawn.SkinIdx) },
                    PrimaryColorIdx = new Int32Value { Value = spawn.PrimaryColorIdx },
                    SecondaryColorIdx = new Int32Value { Value = spawn.SecondaryColorIdx },
                },
            };
            client.SpawnTime = DateTime.UtcNow;
            client.Move = client.Look = (0, 0);
            client.Condition = new Condition();
            var session = string.IsNullOrEmpty(spawn.Session) ? Guid.NewGuid().ToString("N") : spawn.Session;
            sent.AddRange(Send(client, MessageType.PlayerSpawn, new PlayerSpawn { Session = session }));
            sent.AddRange(GiveStartingKit(client));
            sent.AddRange(Send(client, MessageType.AssignId, new AssignId { Id = client.Player.Id }));
            sent.AddRange(StartLevel(client));
            sent.AddRange(Send(client, MessageType.RPCSystemMessage, new RPCSystemMessage { Message = "notify.welcome" }));
            sent.AddRange(Send(client, MessageType.DayTimeMessage, new DayTimeMessage { Hour = Hour() }));
            // AssignId makes the game drop every entity, so this client gets the whole world again.
            foreach (var entity in _entities)
                sent.AddRange(Send(client, MessageType.ReplicateAdd, Add(entity)));
            _entities.Add(client.Player);
            foreach (var other in _clients)
            {
                var added = Send(other, MessageType.ReplicateAdd, Add(client.Player));
                if (other == client)
                    sent.AddRange(added);
            }
            return sent;
        }

        private void Despawn(Client client)
        {
            LeaveSocial(client);
            _bestScores[client.Player.Name] = Math.Max(_bestScores.GetValueOrDefault(client.Player.Name), client.Score);
            _entities.Remove(client.Player);
            foreach (var other in _clients)
                Send(other, MessageType.ReplicateRemove, new ReplicateRemove { Id = client.Player.Id });
            client.Player = null;
        }

        private float Hour()
        {
            return (float)((_clockHour + (DateTime.UtcNow - _clockTime).TotalSeconds / SecondsPerHour) % 24);
        }

        // An operator sets the time of day (the console's time command); every client hears the new hour.
        private void SetHour(float hour)
        {
            (_clockHour, _clockTime) = (hour % 24, DateTime.UtcNow);
            _lastHour = (int)Hour();
            SendAll(MessageType.DayTimeMessage, new DayTimeMessage { Hour = Hour() });
        }

        public async Task TickLoop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                await Task.Delay(TimeSpan.FromSeconds(TickSeconds), token).ContinueWith(_ => { });
                lock (_lock)
                {
                    if ((int)Hour() != _lastHour)
                    {
                        _lastHour = (int)Hour();
                        SendAll(MessageType.DayTimeMessage, new DayTimeMessage { Hour = Hour() });
                    }
                    foreach (var client in _clients.Where(x => x.Player != null))
                    {
                        var player = client.Player;
                        var (mx, my) = client.Move;
                        var length = MathF.Sqrt(mx * mx + my * my);
                        var rotation = client.Look == (0, 0) ? player.Rotation : MathF.Atan2(client.Look.Y, client.Look.X);
                        var step = Speed * TickSeconds / Math.Max(1f, length);
                        // A player may stray a little past the map's edge, into the border zone.
                        var x = Math.Clamp(player.X + mx * step, -BorderZone, MapSize + BorderZone);
                        var y = Math.Clamp(player.Y + my * step, -BorderZone, MapSize + BorderZone);
                        if (x == player.X && y == player.Y && rotation == player.Rotation)
                            continue;
                        (player.X, player.Y, player.Rotation) = (x, y, rotation);
                        SendAll(MessageType.ReplicateUpdate, Update(player, MessageType.TransformComponentRepl, Transform(player)));
                    }
                    foreach (var wolf in _entities.Where(x => x.Type == EntityType.Wolf).ToList())
                        Bite(wolf);
                    foreach (var client in _clients.Where(x => x.Player != null))
                    {
                        SearchInteract(client);
                        UpdateCondition(client);
                    }
                    SocialTick();
                }
            }
        }

        // The wolf's area attack on the nearest player in its reach, once a second.
        private void Bite(Entity wolf)
        {
            var target = _entities.Where(x => x.Type == EntityType.Player && Distance(x, wolf) <= WolfReach).OrderBy(x => Distance(x, wolf)).FirstOrDefault();
            if (target == null || DateTime.UtcNow < wolf.NextAttack)
                return;
            wolf.NextAttack = DateTime.UtcNow + WolfAttackInterval;
            wolf.Rotation = MathF.Atan2(target.Y - wolf.Y, target.X - wolf.X);
            SendAll(MessageType.ReplicateUpdate, Update(wolf, MessageType.TransformComponentRepl, Transform(wolf)));
            SendAll(MessageType.RPCPlayerAttack, new RPCPlayerAttack { Id = wolf.Id, PreTimeout = 0.3f, PostTimeout = 0.3f, AttackType = 1 });
            Damage(target, WolfDamage, wolf);
        }

        private void Damage(Entity target, float amount, Entity from)
        {
            target.Health = Math.Max(0, target.Health - ShieldBlow(target, amount));
            SendAll(MessageType.RPCDamageReceive, new RPCDamageReceive { To = target.Id, From = from.Id });
            SendAll(MessageType.ReplicateUpdate, Update(target, MessageType.HealthComponentRepl, new HealthComponentRepl { Health = new FloatValue { Value = target.Health } }));
            if (target.Health > 0)
                return;
            CountKill(target, from);
            SendAll(MessageType.RPCObjectDeath, new RPCObjectDeath { Id = target.Id });
            var victim = _clients.FirstOrDefault(x => x.Player == target);
            if (victim == null)
            {
                _entities.Remove(target);
                SendAll(MessageType.ReplicateRemove, new ReplicateRemove { Id = target.Id });
                return;
            }
            Send(victim, MessageType.PlayerDespawn, new PlayerDespawn { Stats = new JsonObject { ["score"] = victim.Score }.ToJsonString() });
            Despawn(victim);
        }

        private static float Distance(Entity a, Entity b)
        {
            return MathF.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
        }

        private ReplicateUpdate Update(Entity entity, MessageType type, IMessage component)
        {
            var update = new ReplicateUpdate { Id = entity.Id };
            update.Messages.Add(new ReplicateUpdate.Types.Message { Msg = Component(type, component) });
            return update;
        }

        private void SendAll(MessageType type, IMessage message)
        {
            foreach (var client in _clients)
                Send(client, type, message);
        }

        private MapData MapData()
        {
            var map = new MapData { Width = MapTiles, Height = MapTiles, TileWidth = TileSize, TileHeight = TileSize };
            foreach (var entity in _entities.Where(x => x.Type != EntityType.Player && x.Type != EntityType.Wolf))
            {
                // The game reads map y downwards from the top edge.
                map.X.Add((int)(entity.X * 100));
                map.Y.Add(MapTiles * TileSize - (int)(entity.Y * 100));
                map.Ty.Add((uint)entity.Type);
            }
            return map;
        }

        private MessageType[] Send(Client client, MessageType type, IMessage message)
        {
            client.Outbox.Writer.TryWrite(Encode(type, message));
            return new[] { type };
        }

        private byte[] Encode(MessageType type, IMessage message)
        {
            var stream = new MemoryStream();
            return _codec.Encode(type, message, stream, new CodedOutputStream(stream));
        }

        private ByteString Component(MessageType type, IMessage message)
        {
            return ByteString.CopyFrom(Encode(type, message));
        }

        private static TransformComponentRepl Transform(Entity entity)
        {
            return new TransformComponentRepl { Position = { entity.X, entity.Y }, Rotation = new FloatValue { Value = entity.Rotation } };
        }

        private ReplicateAdd Add(Entity entity)
        {
            var add = new ReplicateAdd { Id = entity.Id, Type = (uint)entity.Type };
            add.Messages.Add(new ReplicateAdd.Types.Message { Msg = Component(MessageType.TransformComponentRepl, Transform(entity)) });
            var health = new HealthComponentRepl { Health = new FloatValue { Value = entity.Health }, MaxHealth = new FloatValue { Value = entity.MaxHealth } };
            add.Messages.Add(new ReplicateAdd.Types.Message { Msg = Component(MessageType.HealthComponentRepl, health) });
            if (entity.Name != null)
                add.Messages.Add(new ReplicateAdd.Types.Message { Msg = Component(MessageType.NameComponentRepl, new NameComponentRepl { Name = new StringValue { Value = entity.Name } }) });
            if (entity.Appearance != null)
                add.Messages.Add(new ReplicateAdd.Types.Message { Msg = Component(MessageType.AppearanceComponentRepl, entity.Appearance) });
            if (entity.Type == EntityType.WoodDoor)
                add.Messages.Add(new ReplicateAdd.Types.Message { Msg = Component(MessageType.DoorComponentRepl, new DoorComponentRepl { IsOpened = new BoolValue { Value = entity.IsOpened } }) });
            if (entity.Chest != null)
                add.Messages.Add(new ReplicateAdd.Types.Message { Msg = Component(MessageType.ChestComponentRepl, ChestGrid(entity)) });
            if (entity.Type == EntityType.Player)
                add.Messages.Add(new ReplicateAdd.Types.Message { Msg = Component(MessageType.VisibilityComponentRepl, new VisibilityComponentRepl { Visibility = new FloatValue { Value = 1 } }) });
            if (entity.Type == EntityType.Player)
                add.Messages.Add(new ReplicateAdd.Types.Message { Msg = Component(MessageType.TeamComponentRepl, TeamComponent(entity)) });
            return add;
        }

        private static async Task WriteLoop(Client client, CancellationToken token)
        {
            try
            {
                await foreach (var frame in client.Outbox.Reader.ReadAllAsync(token))
                    await client.Socket.SendAsync(frame, WebSocketMessageType.Binary, true, token);
            }
            catch (Exception)
            {
                client.Socket.Abort();
            }
        }

        // The log names a message by its type; an integrity answer adds its request and response, an analytics event its
        // name.
        private static string Describe(NetworkMessage message)
        {
            switch (message.Content)
            {
                case IntegrityCheckResponse integrity:
                    return $"{message.MessageType} {integrity.Request} = {integrity.Response}";
                case PostAnalyticsEvent analytics:
                    return $"{message.MessageType} {analytics.EventName}";
                default:
                    return message.MessageType.ToString();
            }
        }

        private static void Log(Client client, string received, IEnumerable<MessageType> answers)
        {
            var sent = answers.ToList();
            var text = string.Join(", ", sent.GroupBy(x => x).Select(x => x.Count() > 1 ? $"{x.Key} x{x.Count()}" : x.Key.ToString()));
            StandInServer.Log($"client {client.Number}: {received}" + (sent.Count > 0 ? " -> " + text : ""));
        }

        private sealed class Client
        {
            public int Number;
            public System.Net.WebSockets.WebSocket Socket;
            public readonly Channel<byte[]> Outbox = Channel.CreateUnbounded<byte[]>();
            public Entity Player;
            public DateTime SpawnTime;
            public (float X, float Y) Move;
            public (float X, float Y) Look;
            public bool PrimaryAction;
            public int Experience;
            public Condition Condition = new Condition();
            public int Level;
            public Entity InteractTarget;
            public DateTime InteractSent;
            public Team Team;
            public Inventory Items;

            public int Score => (int)(DateTime.UtcNow - SpawnTime).TotalSeconds;
        }

        private sealed class Entity
        {
            public ulong Id;
            public EntityType Type;
            public float X, Y, Rotation, Health, MaxHealth;
            public DateTime NextAttack;
            public bool IsOpened;
            public string Name;
            public AppearanceComponentRepl Appearance;
            public Slot[] Chest;
        }
    }
}
