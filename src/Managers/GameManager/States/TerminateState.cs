/*
 * Game state entered when the connection ends: on start it switches to the scene named
 * "disconnected", but only while the async manager's GameObject is active in the hierarchy;
 * otherwise it does nothing. It has no per-frame work or cleanup.
 */
using Zenject;

namespace Game.Managers.GameManager.States {
    public class TerminateState : GameStateEntity {
        private readonly AsyncManager.AsyncManager _asyncManager;
        private readonly GameManager _gameManager;
        private readonly SceneManager.SceneManager _sceneManager;

        public TerminateState(AsyncManager.AsyncManager asyncManager, SceneManager.SceneManager sceneManager, GameManager gameManager) {
            _asyncManager = asyncManager;
            _sceneManager = sceneManager;
            _gameManager = gameManager;
        }

        public override void Start() {
            if (_asyncManager.gameObject.activeInHierarchy) _sceneManager.SwitchScene("disconnected");
        }

        public override void Tick() { }

        public override void Dispose() { }

        public class Factory : PlaceholderFactory<TerminateState> { }
    }
}
