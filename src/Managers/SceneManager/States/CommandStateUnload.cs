/*
 * Fires SceneUnloadSignal when started, so subscribers can react before loading. It reports
 * complete at once, and the command moves to loading on its next tick.
 */
using Game.Managers.SceneManager.Signals;
using Zenject;

namespace Game.Managers.SceneManager.States {
    public class CommandStateUnload : ISceneLoaderCommandState {
        private readonly SignalBus _signalBus;

        public class Factory : PlaceholderFactory<CommandStateUnload> {}

        public CommandStateUnload(SignalBus signalBus) {
            _signalBus = signalBus;
        }

        public void Tick() {
        }

        public void Start() {
            _signalBus.Fire<SceneUnloadSignal>();
        }

        public bool IsComplete() {
            return true;
        }
    }
}
