/*
 * Entered from LoadingAddressablesState. It switches to the connecting scene and shows the loading
 * bar, then stays idle with nothing to tick or dispose, so the next transition must come from
 * elsewhere.
 */
using Game.Managers.SceneManager;
using Game.UI.GlobalCanvas;
using Zenject;

namespace Game.Managers.GameManager.States
{
    public class ConnectionState : GameStateEntity
    {
        private readonly SceneManager.SceneManager _sceneManager;
        private readonly UILoadingBar _uiLoadingBar;
        
        public ConnectionState(SceneManager.SceneManager sceneManager, UILoadingBar uiLoadingBar) {
            _sceneManager = sceneManager;
            _uiLoadingBar = uiLoadingBar;
        }
        
        public override void Start()
        {
            _sceneManager.SwitchScene("connecting");
            _uiLoadingBar.Show();
        }

        public override void Tick()
        {
        }

        public override void Dispose()
        {
        }
        
        public class Factory : PlaceholderFactory<ConnectionState>
        {
        }
    }
}
