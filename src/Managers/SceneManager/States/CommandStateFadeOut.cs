/*
 * Last visible state of a scene switch. Start asks the fade manager for alpha 0 after loading, and
 * the state completes once the fade manager reports its fade finished.
 */
using Game.Managers.FadeManager;
using Zenject;

namespace Game.Managers.SceneManager.States {
    public class CommandStateFadeOut : ISceneLoaderCommandState {
        private readonly FadeManager.FadeManager _fadeManager;
        
        public class Factory : PlaceholderFactory<CommandStateFadeOut> { }

        public CommandStateFadeOut(FadeManager.FadeManager fadeManager) {
            _fadeManager = fadeManager;
        }

        public void Tick() {
        }

        public void Start() {
            _fadeManager.SetAlpha(0f);
        }

        public bool IsComplete() {
            return _fadeManager.IsFadeCompleted();
        }
    }
}
