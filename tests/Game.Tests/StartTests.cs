using System.IO;
using System.Linq;
using Game.Managers.EntityManager;
using Game.Managers.GameManager;
using Game.UI.Windows.BuildingWindow;
using Server;
using ServerDefinitions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void TheGameSpectatesThenALoginEntersGameplayWithThePlayersEntity()
        {
            using (var server = new StandInServer(Port))
            {
                server.Start();
                _player = Player.Player.Setup();
                Login("Tester");

                var entityManager = Game.Resolve<EntityManager>();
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

                var game = Game;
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
    }
}
