/*
 * Ties a game state change handler to the signal bus for the object's lifetime. Initialize
 * subscribes the handler and Dispose unsubscribes it.
 */
using System;
using Game.Managers.GameManager.Signals;
using Game.Systems.LocalizationSystem;
using Zenject;

namespace Game.Managers.CloseWarningManager
{
    public class CloseWarningManager : IInitializable, IDisposable
    {
        private readonly SignalBus _signalBus;
        private readonly LocalizationSystem _localizationSystem;

        public CloseWarningManager(
            SignalBus signalBus,
            LocalizationSystem localizationSystem)
        {
            _signalBus = signalBus;
            _localizationSystem = localizationSystem;
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
        }


        public void Initialize()
        {
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        public void Dispose()
        {
            // This must name the same method that Initialize subscribed so the bus can match and
            // remove it; otherwise the bus keeps a reference to this instance.
            _signalBus.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }
    }
}
