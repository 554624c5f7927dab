/*
 * On entry, if the scene manager is initialized, hides the loading bar, switches to the game scene
 * and moves straight on to Spectating. Otherwise it stays in this state, since Tick does nothing
 * and nothing retries the check.
 */
using Game.Managers.SceneManager;
using Game.UI.GlobalCanvas;

namespace Game.Managers.GameManager.States
{
    public class LevelLoadingState : GameStateEntity
    {
        private readonly GameManager _gameManager;
        private readonly SceneManager.SceneManager _sceneManager;
        private readonly UILoadingBar _uiLoadingBar;

        public LevelLoadingState(SceneManager.SceneManager sceneManager, GameManager gameManager,
            UILoadingBar uiLoadingBar) {
            _sceneManager = sceneManager;
            _gameManager = gameManager;
            _uiLoadingBar = uiLoadingBar;
        }

        public override void Start()
        {
            if (_sceneManager.IsInitialized())
            {
                _uiLoadingBar.Hide();
                
                _sceneManager.SwitchScene("game");
                // This call runs inside GameManager.ChangeState's call to Start. This entity is
                // therefore disposed and replaced before its own Start returns.
                _gameManager.ChangeState(GameState.Spectating);
            }
        }

        public override void Tick()
        { }
        
        public class Factory : Zenject.PlaceholderFactory<LevelLoadingState>
        {
        }
    }
}
