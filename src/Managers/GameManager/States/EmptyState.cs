/*
 * Initial state. It makes sure a save profile is active, creating one with music and sound enabled
 * when none exists, then polls each frame until the scene manager is ready and initialized before
 * moving to LoadingAddressables.
 */
using Game.Managers.SaveManager.Interfaces;
using Zenject;

namespace Game.Managers.GameManager.States
{
    public class EmptyState : GameStateEntity
    {
        private readonly GameManager _gameManager;
        private readonly ISaveManager _saveManager;
        private readonly SceneManager.SceneManager _sceneManager;

        public EmptyState(GameManager gameManager, SceneManager.SceneManager sceneManager, ISaveManager saveManager) {
            _gameManager = gameManager;
            _sceneManager = sceneManager;
            _saveManager = saveManager;
        }

        public override void Start() {
            // An existing active storage is left untouched, so entering Empty again, for example
            // after DisconnectedState, keeps the current profile.
            if (_saveManager.GetActiveStorage() == null)
            {
                _saveManager.CreateStorage("Profile", "Profile.dat");
                _saveManager.SetActiveStorage("Profile.dat");
                _saveManager.GetActiveStorage().SetMusicEnabled(true);
                _saveManager.GetActiveStorage().SetSoundEnabled(true);
            }
        }

        public override void Tick() {
            // Both checks must pass in the same frame. Until then this state stays current, and
            // GameManager.Update polls it again on the next frame.
            if (_sceneManager.IsReady() && _sceneManager.IsInitialized())
            {
                _gameManager.ChangeState(GameState.LoadingAddressables);
            }
        }

        public override void Dispose()
        {

        }

        public class Factory : PlaceholderFactory<EmptyState>
        {
        }
    }
}
