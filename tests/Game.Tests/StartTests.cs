/*
 * Tests how the game starts up and connects, with each test starting a StandInServer on Port and
 * then running the game until a state it expects is reached. The first test logs in and checks
 * that the local player entity appears and that exactly one client is connected. The second test
 * removes the server and then brings it back. The third gives the game a version the server does
 * not list and expects it to stay Disconnected.
 */
using System.IO;
using Game.Managers.EntityManager;
using Game.Managers.GameManager;
using Server;
using ServerDefinitions;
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
                // PlayerEntity is null until the server has spawned the login, so the checks below
                // wait for it first.
                RunUntil(() => entityManager.PlayerEntity != null);
                Assert.Equal(EntityType.Player, entityManager.PlayerEntity.GetEntityType());
                Assert.True(entityManager.PlayerEntity.GetIsLocalPlayer());
                // Exactly one client is expected, which shows that the login reused the game's
                // existing connection and did not open a second one.
                Assert.Equal(1, server.ClientCount);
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
                // Spectating is reached without any login, so the first server is known to have
                // been in use before the using block disposes it.
                RunUntil(() => gameManager.GetCurrentState() == GameState.Spectating);
            }
            // The first server is gone at this point, and nothing listens on Port until the next
            // block starts.
            RunUntil(() => gameManager.GetCurrentState() == GameState.Disconnected);
            using (var server = new StandInServer(Port))
            {
                server.Start();
                // Both conditions are needed: the state alone could return to Spectating before
                // the new server counts the connection.
                RunUntil(() => gameManager.GetCurrentState() == GameState.Spectating && server.ClientCount == 1);
            }
        }

        [Fact]
        public void AServerListWithoutTheGamesVersionLeadsToDisconnected()
        {
            // The copy is keyed by Port, so tests running at the same time do not share or
            // overwrite one folder.
            string assets = Path.Combine(Path.GetTempPath(), $"assets-{Port}");
            Directory.CreateDirectory(assets);
            foreach (string file in Directory.GetFiles(Player.Player.AssetsFolder))
            {
                File.Copy(file, Path.Combine(assets, Path.GetFileName(file)), true);
            }
            // Only this one file differs from the shipped assets, so any change in outcome comes
            // from the version alone.
            File.WriteAllText(Path.Combine(assets, "VersionManagerInstaller.json"), "{\"Version\": \"0.0.0-other\"}");
            using (var server = new StandInServer(Port))
            {
                server.Start();
                _player = Player.Player.Setup(assets);
                var gameManager = _player.Context.Container.Resolve<GameManager>();
                RunUntil(() => gameManager.GetCurrentState() == GameState.Disconnected);
                // Zero clients shows that the game gave up before connecting at all, and did not
                // connect and then drop.
                Assert.Equal(0, server.ClientCount);
            }
        }
    }
}
