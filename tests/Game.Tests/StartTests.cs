using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Game.Managers.EntityManager;
using Game.Managers.GameManager;
using Game.UI.Windows.BuildingWindow;
using Game.UI.Windows.LoginWindow;
using Server;
using ServerDefinitions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Unity")]
    public class StartTests : IDisposable
    {
        // The game reaches the web hosts and the websocket through the standard proxy settings, read once per process.
        private static readonly int Port = FreePort();

        static StartTests()
        {
            Environment.SetEnvironmentVariable("HTTP_PROXY", $"http://127.0.0.1:{Port}");
            Environment.SetEnvironmentVariable("HTTPS_PROXY", $"http://127.0.0.1:{Port}");
            Environment.SetEnvironmentVariable("NO_PROXY", null);
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Path.GetTempPath(), $"playerprefs-{Port}.json"));
        }

        private Player.Player _player;

        public void Dispose()
        {
            _player?.Dispose();
            PlayerLoopDriver.Reset();
        }

        [Fact]
        public void TheGameSpectatesThenALoginEntersGameplayWithThePlayersEntity()
        {
            using (var server = new StandInServer(Port))
            {
                server.Start();
                _player = Player.Player.Setup();
                Login("Tester");

                var entityManager = _player.Context.Container.Resolve<EntityManager>();
                RunUntil(() => entityManager.PlayerEntity != null);
                Assert.Equal(EntityType.Player, entityManager.PlayerEntity.GetEntityType());
                Assert.True(entityManager.PlayerEntity.GetIsLocalPlayer());
                Assert.Equal(1, server.ClientCount);
            }
        }

        [Fact]
        public void ABuildingCategoryListsItsBuildingsFromTheServersConfiguration()
        {
            using (var server = new StandInServer(Port))
            {
                server.Start();
                _player = Player.Player.Setup();
                Login("Builder");

                var game = _player.SceneContexts["game"].Container;
                game.Resolve<BuildingsWindowButton>().GetComponent<Button>().onClick.Invoke();
                Assert.True(game.Resolve<BuildingWindow>().IsShowing());
                var walls = game.Resolve<BuildingCategoryList>().GetComponentsInChildren<BuildingCategoryButton>(true)
                    .Single(b => Field<string>(b, "_categoryName") == "walls");
                walls.GetComponent<Button>().onClick.Invoke();
                _player.Frame();

                var content = game.Resolve<BuildingList>().transform.Find("Scroll View/Viewport/Content");
                // The wall and the door are listed; the door is locked and not unlocked at level 1, so it is hidden.
                Assert.Equal(2, content.GetComponentsInChildren<BuildingButton>(true).Length);
                Assert.Single(content.GetComponentsInChildren<BuildingButton>());
            }
        }

        // Waits for the login window as a person would, types the nickname and presses the button.
        private void Login(string nickname)
        {
            var gameManager = _player.Context.Container.Resolve<GameManager>();
            RunUntil(() => gameManager.GetCurrentState() == GameState.Spectating && _player.SceneContexts.ContainsKey("game"));
            var login = _player.SceneContexts["game"].Container.Resolve<UILoginWindow>();
            var button = Field<Button>(login, "_button");
            RunUntil(() => login.IsShowing() && button.interactable);
            Field<TMP_InputField>(login, "_inputField").text = nickname;
            button.onClick.Invoke();
            RunUntil(() => gameManager.GetCurrentState() == GameState.Gameplay);
        }

        [Fact]
        public void WhenTheServerGoesAwayTheGameShowsDisconnectedAndReconnectsWhenItIsBack()
        {
            GameManager gameManager;
            using (var server = new StandInServer(Port))
            {
                server.Start();
                _player = Player.Player.Setup();
                gameManager = _player.Context.Container.Resolve<GameManager>();
                RunUntil(() => gameManager.GetCurrentState() == GameState.Spectating);
            }
            RunUntil(() => gameManager.GetCurrentState() == GameState.Disconnected);
            using (var server = new StandInServer(Port))
            {
                server.Start();
                RunUntil(() => gameManager.GetCurrentState() == GameState.Spectating && server.ClientCount == 1);
            }
        }

        [Fact]
        public void AServerListWithoutTheGamesVersionLeadsToDisconnected()
        {
            string assets = Path.Combine(Path.GetTempPath(), $"assets-{Port}");
            Directory.CreateDirectory(assets);
            foreach (string file in Directory.GetFiles(Player.Player.AssetsFolder))
            {
                File.Copy(file, Path.Combine(assets, Path.GetFileName(file)), true);
            }
            File.WriteAllText(Path.Combine(assets, "VersionManagerInstaller.json"), "{\"Version\": \"0.0.0-other\"}");
            using (var server = new StandInServer(Port))
            {
                server.Start();
                _player = Player.Player.Setup(assets);
                var gameManager = _player.Context.Container.Resolve<GameManager>();
                RunUntil(() => gameManager.GetCurrentState() == GameState.Disconnected);
                Assert.Equal(0, server.ClientCount);
            }
        }

        private void RunUntil(Func<bool> condition)
        {
            for (int frame = 0; !condition(); frame++)
            {
                Assert.True(frame < 3000, "the game did not get there in 3000 frames");
                _player.Frame();
                Thread.Sleep(5);
            }
        }

        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
