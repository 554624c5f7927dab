/*
 * Active play. On entry it unpauses the game, hides the loading bar and fires a start-of-game
 * analytics signal. It then reacts to three server messages through the ConnectionManager. A kick
 * clears a stored PlayerPrefs key and disconnects, a termination moves to Terminate before
 * disconnecting, and a player despawn moves to GameOver and pauses. Kick and termination listeners
 * are added in the constructor and the despawn listener in Start, and Dispose removes all three.
 */
using ServerDefinitions;
using Game.Managers.AsyncManager;
using Game.Managers.ConnectionManager;
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;

namespace Game.Managers.GameManager.States
{
    public class GameplayState : GameStateEntity
    {
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly ConnectionStateChangedSignal _connectionStateChangedSignal;
        private readonly GameManager _gameManager;
        private readonly GamePauseManager _gamePauseManager;
        private readonly SignalBus _signalBus;
        private readonly UILoadingBar _uiLoadingBar;

        public GameplayState(GamePauseManager gamePauseManager,
            ConnectionManager.ConnectionManager connectionManager, GameManager gameManager, UILoadingBar uiLoadingBar,
            SignalBus signalBus) {
            _gamePauseManager = gamePauseManager;
            _connectionManager = connectionManager;
            _gameManager = gameManager;
            _uiLoadingBar = uiLoadingBar;
            _signalBus = signalBus;
            
            _connectionManager.ListenMessage(MessageType.ServerKicked, OnServerKicked);
            _connectionManager.ListenMessage(MessageType.ConnectionTerminated, OnConnectionTerminated);
        }

        private void OnServerKicked(NetworkMessage obj) {
            // PlayerPrefs.Save writes the deletion to disk now instead of waiting for application
            // quit.
            PlayerPrefs.DeleteKey("qkey");
            PlayerPrefs.Save();
            _connectionManager.Disconnect("kick");
        }

        private void OnConnectionTerminated(NetworkMessage obj)
        {
            // Entering Terminate before disconnecting matters because DisconnectionHandler ignores
            // Disconnected while the game is in Terminate. The disconnect that follows therefore
            // does not lead to DisconnectedState.
            _gameManager.ChangeState(GameState.Terminate);
            _connectionManager.Disconnect("terminate");
        }

        public override void Start()
        {
            _gamePauseManager.GamePaused = false;
            _connectionManager.ListenMessage(MessageType.PlayerDespawn, OnPlayerDespawn);
            _uiLoadingBar.Hide();
            
            _signalBus.Fire(new SimpleAnalyticsSignal
            {
                Category = "boarding",
                Action = "start_game",
                EventName = "start_game"
            });
        }

        private void OnPlayerDespawn(NetworkMessage obj)
        {
            // ChangeState disposes this state, removing its listeners, then creates and starts
            // GameOverState. GetCurrentStateEntity returns that new state right after, and it
            // receives the despawn stats. The pause flag is set last, after this entity has
            // already been disposed.
            _gameManager.ChangeState(GameState.GameOver);
            (_gameManager.GetCurrentStateEntity() as GameOverState).ShowStats((obj.Content as PlayerDespawn).Stats);
            _gamePauseManager.GamePaused = true;
        }

        public override void Tick()
        {

        }

        public override void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.PlayerDespawn, OnPlayerDespawn);
            _connectionManager.UnlistenMessage(MessageType.ServerKicked, OnServerKicked);
            _connectionManager.UnlistenMessage(MessageType.ConnectionTerminated, OnConnectionTerminated);
        }
        
        public class Factory : PlaceholderFactory<GameplayState>
        {
        }
    }
}
