/*
 * Drives a heat post-processing effect from the game temperature, in parallel with the frost
 * screen. Construct finds the "hot" volume, subscribes to temperature and game-state signals and
 * seeds the intensity. Handlers store a 0–1 heat value. Tick maps it to a weight that starts only
 * above half heat, adds a slow wobble near the top, and eases the volume weight toward it. Dispose
 * removes the subscriptions.
 */
using System;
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
    public class HeatScreen : ITickable, IDisposable
    {
        /// <summary>
        /// 0 at or below 0 degrees and 1 at 100 or above. Set by the handlers and read by Tick.
        /// </summary>
        private float _heatIntensity = 0;
        private PostProcessVolume _heatEffect;
        private SignalBus _signalBus;
        private TemperatureManager _temperatureManager;

        public void Dispose()
        {
            _signalBus.Unsubscribe<TemperatureChangedSignal>(OnTemperatureChangedSignal);
            _signalBus.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        public void Tick()
        {
            // Skipped entirely when no volume was found for the "hot" hash.
            if (_heatEffect != null)
            {
                // Only the upper half of the heat range counts. Example: intensity 0.75 (75
                // degrees) gives (0.75 − 0.5) × 2 = 0.5, and anything at or below 0.5 gives 0.
                float desiredIntensity = Mathf.Clamp01(_heatIntensity - 0.5f) * 2;
                if (desiredIntensity > 0.01f && !_heatEffect.enabled) _heatEffect.enabled = true;
                if (desiredIntensity < 0.01f && _heatEffect.enabled) _heatEffect.enabled = false;
                // The enable checks above run before this, so the wobble never toggles the volume.
                // Above 0.85 (about 92.5 degrees) a sine term adds up to ±0.1, clamped to 1.
                if (desiredIntensity > 0.85)
                    desiredIntensity =
                        Mathf.Clamp01(desiredIntensity + Mathf.Sin(Time.realtimeSinceStartup) * 0.1f);
                // Eases by at most 0.05 per second, so a jump from 0 to 1 takes about 20 seconds.
                _heatEffect.weight =
                    Mathf.MoveTowards(_heatEffect.weight, desiredIntensity, Time.deltaTime * 0.05f);
            }
        }

        [Inject]
        public void Construct(TemperatureManager temperatureManager,  PostProcessingManager postProcessManager, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _heatEffect = postProcessManager.GetVolume(Animator.StringToHash("hot"));
            _temperatureManager = temperatureManager;
            _signalBus.Subscribe<TemperatureChangedSignal>(OnTemperatureChangedSignal);
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            // Seeds the intensity from the current temperature so the first Tick has a target.
            OnTemperatureChanged(_temperatureManager.GetTemperature());
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            // On game over the target falls to 0, which disables the volume on the next Tick.
            if (signal.CurrentGameState == GameState.GameOver)
                _heatIntensity = 0;
        }

        private void OnTemperatureChangedSignal(TemperatureChangedSignal signal)
        {
            OnTemperatureChanged(signal.Temperature);
        }

        private void OnTemperatureChanged(float obj)
        {
            // Example: 40 degrees gives 0.4; negative temperatures give 0.
            _heatIntensity = Mathf.Clamp(obj / 100f, 0, 1);
        }
    }
}
