/*
 * Game state for the main menu: on start it switches to the scene named "menu" and fires a
 * boarding analytics signal, with no per-frame work or cleanup.
 */
using Game.Managers.AsyncManager;
using Zenject;

namespace Game.Managers.GameManager.States {
    public class MenuState : GameStateEntity {
        private readonly SceneManager.SceneManager _sceneManager;
        private readonly SignalBus _signalBus;

        public MenuState(SceneManager.SceneManager sceneManager, SignalBus signalBus) {
            _sceneManager = sceneManager;
            _signalBus = signalBus;
        }

        public override void Start() {
            _sceneManager.SwitchScene("menu");
            _signalBus.Fire(new SimpleAnalyticsSignal {Category = "boarding", Action = "menu_loaded", EventName = "menu_loaded"});
        }

        public override void Tick() { }

        public override void Dispose() { }

        /// <summary>
        /// Zenject placeholder factory through which instances of this state are created with their
        /// dependencies injected.
        /// </summary>
        public class Factory : PlaceholderFactory<MenuState> { }
    }
}
