/*
 * First visible state of a scene switch. Start asks the fade manager for alpha 1, Tick does
 * nothing, and the state completes when the fade manager reports its fade finished.
 */
using Game.Managers.FadeManager;
using Zenject;

namespace Game.Managers.SceneManager.States {
    public class CommandStateFadeIn : ISceneLoaderCommandState {
        private readonly FadeManager.FadeManager _fadeManager;

        public class Factory : PlaceholderFactory<CommandStateFadeIn> { }
        
        public CommandStateFadeIn(FadeManager.FadeManager fadeManager) {
            _fadeManager = fadeManager;
        }

        public void Tick() {
        }

        public void Start() {
            _fadeManager.SetAlpha(1f);
        }

        public bool IsComplete() {
            return _fadeManager.IsFadeCompleted();
        }
    }
}
