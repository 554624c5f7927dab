using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Crypto;
using Game.Managers.ConnectionManager;
using Game.Managers.InputManager;
using Game.Managers.ItemManager;
using Game.Managers.ItemManager.Bus;
using Game.Managers.LevelManager;
using Game.Managers.LevelManager.Signals;
using Game.Managers.PingManager;
using Game.Managers.SaveManager;
using Game.Managers.SaveManager.Interfaces;
using Google.Protobuf;
using ServerDefinitions;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    [Collection("Unity")]
    public class ManagersTests : IDisposable
    {
        private ConnectionStub _connection;

        public ManagersTests()
        {
            PlayerLoopDriver.Reset();
        }

        public void Dispose()
        {
            PlayerLoopDriver.Reset();
        }

        [Fact]
        public void LevelManagerTurnsReplicateLocalLevelIntoLevelUpdatedSignal()
        {
            var container = Start(null, ScriptableObject.CreateInstance<LevelManagerInstaller>());
            var levels = new List<int>();
            container.Resolve<SignalBus>().Subscribe<LevelUpdatedSignal>(x => levels.Add(x.Level));

            _connection.Receive(MessageType.ReplicateLocalLevel, new ReplicateLocalLevel { Level = 7 });
            PlayerLoopDriver.Frame();

            Assert.Equal(new[] { 7 }, levels);
            Assert.Equal(7, container.Resolve<LevelManager>().GetCurrentLevel());
        }

        [Fact]
        public void ItemManagerReadsTheItemsConfigurationFile()
        {
            var container = Start(null, ScriptableObject.CreateInstance<ItemManagerInstaller>());
            var itemManager = container.Resolve<ItemManager>();
            var loaded = 0;
            container.Resolve<SignalBus>().Subscribe<ItemConfigurationLoadedSignal>(() => loaded++);
            Assert.NotNull(itemManager.GetDefinition((ItemType)0));
            Assert.NotNull(itemManager.GetEquipmentAssetForItem(ItemType.Hand));

            const string json = "{\"items\":{\"snowball\":{\"ty\":\"snowball\",\"durability\":3,\"action\":\"RangedWeapon\"," +
                                "\"bullet\":\"Snowball\",\"animation_length\":0.4,\"equip\":\"snowball\",\"attack_animation\":2}," +
                                "\"shield\":{\"ty\":\"Shield\",\"durability\":100,\"shield\":\"wood\"},\"log\":{\"ty\":\"Log\"}}}";
            _connection.Receive(MessageType.ConfigurationFile, new ConfigurationFile
            {
                ConfigType = ConfigurationFile.Types.ConfigType.Items,
                Data = ByteString.CopyFrom(Ionic.Zlib.DeflateStream.CompressBuffer(Encoding.UTF8.GetBytes(json))),
            });
            PlayerLoopDriver.Frame();

            Assert.Equal(1, loaded);
            Assert.Equal(3, itemManager.GetDurability(ItemType.Snowball));
            Assert.Equal(100, itemManager.GetDurability(ItemType.Shield));
            var snowball = itemManager.GetDefinition(ItemType.Snowball);
            Assert.Equal(ItemManager.ItemActionType.RangedWeapon, snowball.ItemActionType);
            Assert.Equal(ItemType.Snowball, snowball.BulletItemType);
            Assert.Equal(0.4f, snowball.AnimationLength);
            Assert.Equal(2, itemManager.GetEquipmentAssetForItem(ItemType.Snowball).AttackAnimation);
            Assert.Null(itemManager.GetEquipmentAssetForItem(ItemType.Log));
            Assert.NotNull(itemManager.GetEquipmentAssetForItem(ItemType.Hand));
            Assert.Equal("wood", itemManager.GetShieldAssetForItem(ItemType.Shield).Sprite);
            Assert.Equal(ItemManager.ItemActionType.None, itemManager.GetDefinition(ItemType.Log).ItemActionType);
        }

        [Fact]
        public void PlayerPrefsSaveManagerKeepsTheActiveStorageAcrossARestart()
        {
            var prefs = Path.Combine(Path.GetTempPath(), "managers-tests-" + Guid.NewGuid().ToString("N") + ".json");
            var previous = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefs);
            try
            {
                PlayerLoopDriver.Reset();
                var saveManager = Start(null, ScriptableObject.CreateInstance<SaveManagerInstaller>()).Resolve<ISaveManager>();
                Assert.Null(saveManager.GetActiveStorage());
                saveManager.CreateStorage("Profile", "Profile.dat");
                saveManager.SetActiveStorage("Profile.dat");
                saveManager.GetActiveStorage().SetMusicEnabled(false);
                saveManager.GetActiveStorage().SetSoundVolume(0.25f);
                saveManager.Save();

                PlayerLoopDriver.Reset();
                saveManager = Start(null, ScriptableObject.CreateInstance<SaveManagerInstaller>()).Resolve<ISaveManager>();
                Assert.Equal("Profile", saveManager.GetActiveStorageReference().DisplayName);
                Assert.False(saveManager.GetActiveStorage().GetMusicEnabled());
                Assert.True(saveManager.GetActiveStorage().GetSoundEnabled());
                Assert.Equal(0.25f, saveManager.GetActiveStorage().GetSoundVolume());
                Assert.Single(saveManager.GetAvailableStorageReferences());
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", previous);
                File.Delete(prefs);
            }
        }

        [Fact]
        public void NetworkInputManagerSendsTheInputItPolls()
        {
            var input = DispatchProxy.Create<IInputManager, InputStub>();
            var stub = (InputStub)(object)input;
            Start(c => c.BindInstance(input), ScriptableObject.CreateInstance<NetworkInputManagerInstaller>());
            stub.Move = new Vector2(1f, 0f);
            stub.Look = new Vector2(0f, -2f);
            stub.Action = true;

            PlayerLoopDriver.Frame();
            PlayerLoopDriver.Frame();

            var sent = _connection.Sent.Select(x => x.Content).OfType<InputMsg>().ToList();
            Assert.Single(sent);
            Assert.Equal((1f, 0f), (sent[0].Move.X, sent[0].Move.Y));
            Assert.Equal((0f, -2f), (sent[0].Look.X, sent[0].Look.Y));
            Assert.True(sent[0].PrimaryAction);

            stub.Action = false;
            PlayerLoopDriver.Frame();
            Assert.False(_connection.Sent.Select(x => x.Content).OfType<InputMsg>().Last().PrimaryAction);
        }

        [Fact]
        public void PingManagerAnswersAnIntegrityRequestAndMeasuresThePing()
        {
            var container = Start(null, ScriptableObject.CreateInstance<PingManagerInstaller>());
            var pingManager = container.Resolve<PingManager>();
            var pings = new List<int>();
            container.Resolve<SignalBus>().Subscribe<PingUpdateSignal>(x => pings.Add(x.Ping));

            _connection.Receive(MessageType.IntegrityCheckRequest, new IntegrityCheckRequest { Request = "abc" });
            PlayerLoopDriver.Frame();

            var response = _connection.Sent.Select(x => x.Content).OfType<IntegrityCheckResponse>().Single();
            Assert.Equal("abc", response.Request);
            Assert.Equal(NortenoCryptoPlugin.GenerateResponse("abc"), response.Response);
            Assert.Equal("abc", pingManager.GetIntegrity());

            var ping = _connection.Sent.Select(x => x.Content).OfType<Ping>().First();
            for (var i = 0; i < 6; i++)
                PlayerLoopDriver.Frame(0.01f);
            _connection.Receive(MessageType.Ping, ping);
            PlayerLoopDriver.Frame(0.01f);

            Assert.InRange(pingManager.Ping, 0.06f, 0.08f);
            Assert.Equal(new[] { Mathf.RoundToInt(pingManager.Ping * 1000f) }, pings);
        }

        // Builds a project context from the game's installer and a connection whose server is the test.
        private DiContainer Start(Action<DiContainer> bind, ScriptableObjectInstaller installer)
        {
            var connectionInstaller = ScriptableObject.CreateInstance<ConnectionStubInstaller>();
            connectionInstaller.Bind = bind;
            var context = ProjectContext.Create(new ScriptableObjectInstaller[] { connectionInstaller, installer }, null);
            _connection = context.Container.Resolve<ConnectionStub>();
            _connection.Open();
            return context.Container;
        }

        public class ConnectionStubInstaller : ScriptableObjectInstaller<ConnectionStubInstaller>
        {
            public Action<DiContainer> Bind { get; set; }

            public override void InstallBindings()
            {
                SignalBusInstaller.Install(Container);
                Container.DeclareSignal<ConnectionStateChangedSignal>();
                Container.Bind<MessageCodec>().AsCached();
                Container.BindInterfacesAndSelfTo<ConnectionStub>().AsSingle();
                Container.BindInterfacesAndSelfTo<ConnectionManager>().AsSingle();
                Bind?.Invoke(Container);
            }
        }

        public class ConnectionStub : IConnection
        {
            private readonly MessageCodec _codec = new MessageCodec();
            private Action _onConnect;
            private Action<NetworkMessage> _onMessage;

            public List<NetworkMessage> Sent { get; } = new List<NetworkMessage>();

            public void Open() => _onConnect();
            public void Receive(MessageType type, IMessage content) => _onMessage(new NetworkMessage { MessageType = type, Content = content });
            public void Connect(string url) { }
            public eConnectionState GetStatus() => eConnectionState.Connected;
            public void AddConnectListener(Action action) => _onConnect += action;
            public void AddDisconnectListener(Action<string> action) { }
            public void AddMessageListener(Action<NetworkMessage> action) => _onMessage += action;
            public void SendMessage(byte[] msg) => Sent.Add(_codec.Decode(msg));
            public void ForceDisconnect(string reason) { }
            public int GetReceivedBytes() => 0;
            public int GetSendedBytes() => 0;
        }

        public class InputStub : DispatchProxy
        {
            public Vector2 Move;
            public Vector2 Look;
            public bool Action;

            protected override object Invoke(MethodInfo method, object[] args) => method.Name switch
            {
                nameof(IInputManager.GetMovementDirection) => Move,
                nameof(IInputManager.GetLookDirection) => Look,
                nameof(IInputManager.IsActionPressed) => Action,
                _ => method.ReturnType == typeof(void) ? null : Activator.CreateInstance(method.ReturnType),
            };
        }
    }
}
