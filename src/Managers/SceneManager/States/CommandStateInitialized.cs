/*
 * No-op first state of a scene loader command. It reports complete immediately, so the first Tick
 * advances to fade in.
 */
using Zenject;

namespace Game.Managers.SceneManager.States {
    public class CommandStateInitialized : ISceneLoaderCommandState {
        public class Factory : PlaceholderFactory<CommandStateInitialized> { }
        
        public void Tick() { }

        public void Start() { }

        public bool IsComplete() {
            return true;
        }
    }
}
