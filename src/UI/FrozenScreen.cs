/*
 * Drives a full-screen frost post-processing effect from the game temperature. Zenject calls
 * Construct, which finds the "frost" volume, subscribes to temperature and game-state signals and
 * seeds the intensity from the current temperature. Signal handlers only update _coldIntensity.
 * Tick turns the volume on or off and eases its FrostAmount toward that target each frame. Dispose
 * removes both subscriptions.
 */
using System;
using Frost;
using Game.Effects;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.TemperatureManager;
using Game.UI.ColdTemperature;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Zenject;

namespace Game.UI
{
    public class FrozenScreen : ITickable, IDisposable
    {
        /// <summary>
        /// Runs from 0 (zero or above) to 1 (-100 or colder), written by the signal handlers and
        /// read by Tick.
        /// </summary>
        private float _coldIntensity = 0;
        private PostProcessVolume _frostEffect;
        private Frost.Frost _frostSettings;
        private SignalBus _signalBus;
        private TemperatureManager _temperatureManager;


        public void Dispose()
        {
            _signalBus.Unsubscribe<TemperatureChangedSignal>(OnTemperatureChangedSignal);
            _signalBus.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        public void Tick()
        {
            // Null when the volume or its profile has no Frost setting, and then the whole effect
            // is skipped.
            if (_frostSettings != null)
            {
                // At exactly 0.01 neither check matches, so the enabled state is left as it is.
                if (_coldIntensity > 0.01f && !_frostEffect.enabled) _frostEffect.enabled = true;
                if (_coldIntensity < 0.01f && _frostEffect.enabled) _frostEffect.enabled = false;
                // Target is intensity / 2.5, so full cold gives 0.4; at 0.05 per second, going
                // from 0 to 0.4 takes about 8 seconds.
                _frostSettings.FrostAmount.value =
                    Mathf.MoveTowards(_frostSettings.FrostAmount.value, _coldIntensity / 2.5f, Time.deltaTime * 0.05f);
            }
        }
        
        [Inject]
        public void Construct(TemperatureManager temperatureManager, PostProcessingManager postProcessManager, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _frostEffect = postProcessManager.GetVolume(Animator.StringToHash("frost"));
            // The null-conditional chain leaves _frostSettings null instead of throwing when the
            // volume or profile is missing.
            _frostSettings = _frostEffect?.profile?.GetSetting<Frost.Frost>();
            _temperatureManager = temperatureManager;
            _signalBus.Subscribe<TemperatureChangedSignal>(OnTemperatureChangedSignal);
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            // Reads the temperature once so the effect matches the current state before any signal
            // arrives.
            OnTemperatureChanged(_temperatureManager.GetTemperature());
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            // Dropping the intensity to 0 makes the next Tick disable the volume, whatever
            // FrostAmount currently holds.
            if (signal.CurrentGameState == GameState.GameOver)
                _coldIntensity = 0;
        }

        private void OnTemperatureChangedSignal(TemperatureChangedSignal signal)
        {
            OnTemperatureChanged(signal.Temperature);
        }

        private void OnTemperatureChanged(float obj)
        {
            // Example: -50 gives -0.5, which negated is 0.5. Anything at or above 0 clamps to 0,
            // and anything below -100 clamps to 1.
            _coldIntensity = -Mathf.Clamp(obj / 100f, -1, 0);
        }
    }
}
