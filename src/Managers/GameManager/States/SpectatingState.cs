/*
 * Game state used while spectating before the player spawns. Start subscribes three server message
 * handlers on the connection manager, Tick turns on input queue processing once the scene manager
 * reports ready, and Dispose removes the same handlers. A spawn message saves the session and
 * moves to gameplay. A kick clears a stored preference and disconnects. A termination message
 * moves to the Terminate state and disconnects.
 */
using Game.Managers.AsyncManager;
using Game.Managers.ConnectionManager;
using UnityEngine;
using Zenject;

namespace Game.Managers.GameManager.States {
    public class SpectatingState : GameStateEntity {
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly GameManager _gameManager;
        private readonly SceneManager.SceneManager _sceneManager;
        private readonly SignalBus _signalBus;
        /// <summary>
        /// Stays true until a tick finds the scene ready, so input queue processing is switched on
        /// only once.
        /// </summary>
        private bool _waitForInitialization = true;

        public SpectatingState(ConnectionManager.ConnectionManager connectionManager, GameManager gameManager, SignalBus signalBus,
            SceneManager.SceneManager sceneManager) {
            _connectionManager = connectionManager;
            _gameManager = gameManager;
            _signalBus = signalBus;
            _sceneManager = sceneManager;
        }

        public override void Start() {
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.ServerKicked, OnServerKicked);
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.PlayerSpawn, OnPlayerSpawned);
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.ConnectionTerminated, OnConnectionTerminated);
            _signalBus.Fire(new SimpleAnalyticsSignal {Category = "boarding", Action = "menu_loaded", EventName = "menu_loaded"});

            // Reset on each Start, so a state that is entered again waits for the scene again
            // before enabling input.
            _waitForInitialization = true;
        }

        private void OnPlayerSpawned(ServerDefinitions.NetworkMessage obj) {
            // The message content is read as PlayerSpawn, and its Session is stored under
            // "session" and flushed before the state changes.
            var playerSpawn = obj.Content as PlayerSpawn;
            PlayerPrefs.SetString("session", playerSpawn.Session);
            PlayerPrefs.Save();

            _gameManager.ChangeState(GameState.Gameplay);
            _signalBus.Fire(new SimpleAnalyticsSignal {Category = "general", Action = "player_spawned", EventName = "player_spawned"});
        }

        public override void Tick() {
            if (_waitForInitialization && _sceneManager.IsReady()) {
                _connectionManager.ToggleInputQueueProcessing(true);
                _waitForInitialization = false;
            }
        }

        /// <summary>
        /// Removes the same handler delegates that Start registered, so they stop firing once this
        /// state is left.
        /// </summary>
        public override void Dispose() {
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.ServerKicked, OnServerKicked);
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.PlayerSpawn, OnPlayerSpawned);
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.ConnectionTerminated, OnConnectionTerminated);
        }

        private void OnServerKicked(ServerDefinitions.NetworkMessage obj) {
            // Deletes the stored "qkey" preference and flushes it before disconnecting with the
            // reason "kick".
            PlayerPrefs.DeleteKey("qkey");
            PlayerPrefs.Save();

            _connectionManager.Disconnect("kick");
        }
        
        private void OnConnectionTerminated(ServerDefinitions.NetworkMessage obj) {
            _gameManager.ChangeState(GameState.Terminate);
            _connectionManager.Disconnect("terminate");
        }

        public class Factory : PlaceholderFactory<SpectatingState> { }
    }
}
