/*
 * Runs the post-death sequence as a coroutine on the AsyncManager. It turns on the death
 * post-processing effect, waits a set delay and shows the respawn window with a countdown. It then
 * waits for the respawn button or six seconds, and for the server list to be ready, before moving
 * to Spectating. Window updates go out as ExecuteCommandInGameContext signals that carry a lambda
 * taking a container. The button press arrives through a signal subscribed in the constructor, and
 * Dispose stops the sequence through a flag.
 */
using System;
using System.Collections;
using Game.Effects;
using Game.Managers.AsyncManager;
using Game.Managers.ConnectionManager;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows;
using Game.UI.Windows.RespawnWindowStandalone;
using UnityEngine;
using Zenject;

namespace Game.Managers.GameManager.States
{
    public class GameOverState : GameStateEntity
    {
        private readonly AsyncManager.AsyncManager _asyncProcessor;
        private readonly GameManager _gameManager;
        private readonly PostProcessingManager _postProcessingManager;
        private readonly ServerList _serverList;
        private readonly LocalizationSystem _localizationSystem;
        private readonly SignalBus _signalBus;
        private readonly Settings _settings;
        /// <summary>
        /// Set by the RespawnButtonWasPressed signal. It is cleared after the WebRespawnDelay wait,
        /// so presses during that wait are discarded, while presses during the countdown still
        /// count.
        /// </summary>
        private bool _respawnButtonWasPressed;
        /// <summary>
        /// RunUntilDisposed checks this before each step, so the sequence stops at its next step
        /// once Dispose runs.
        /// </summary>
        private bool _disposed;

        public GameOverState(AsyncManager.AsyncManager asyncProcessor, Settings settings,
            GameManager gameManager, PostProcessingManager postProcessingManager, ServerList serverList,
            LocalizationSystem localizationSystem, SignalBus signalBus) {
            _asyncProcessor = asyncProcessor;
            _settings = settings;
            _gameManager = gameManager;
            _postProcessingManager = postProcessingManager;
            _serverList = serverList;
            _localizationSystem = localizationSystem;
            _signalBus = signalBus;
            // Each entry into GameOver creates a new instance, so each instance holds its own
            // subscription, and Dispose removes it.
            _signalBus.Subscribe<RespawnButtonWasPressed>(OnRespawnButtonWasPressed);
        }

        private void OnRespawnButtonWasPressed()
        {
            _respawnButtonWasPressed = true;
        }

        public override void Start() {
            _asyncProcessor.StartCoroutine(RunUntilDisposed(ProceedToMenu()));
        }

        /// <summary>
        /// Advances the wrapped routine one step at a time and yields each value it produces, so
        /// Unity still honours WaitForSeconds. After Dispose, the next MoveNext is skipped; the
        /// step already in progress is not interrupted.
        /// </summary>
        private IEnumerator RunUntilDisposed(IEnumerator routine)
        {
            while (!_disposed && routine.MoveNext())
            {
                yield return routine.Current;
            }
        }

        private IEnumerator ProceedToMenu()
        {
            _serverList.Refresh();
            // The effect is keyed by the hash of "death". The same key is disabled at the end and
            // again in Dispose, so the effect goes off whether the sequence finishes or is cut
            // short.
            _postProcessingManager.Enable(Animator.StringToHash("death"));

            yield return new WaitForSeconds(_settings.WebRespawnDelay);
            
            _respawnButtonWasPressed = false;
            // secondsInt is the whole number shown on the button. With WaitingTime 5.0 the first
            // label shows 5.
            var seconds = _settings.WaitingTime;
            var secondsInt = Mathf.FloorToInt(seconds);
            
            _signalBus.Fire(new ExecuteCommandInGameContext()
            {
                Command = (container) =>
                {
                    container.Resolve<WindowManager>().Show<UIRespawnWindow>();
                    container.Resolve<WindowManager>().GetWindow<UIRespawnWindow>().SetButtonText(_localizationSystem._("ui.continue.progress", new []{secondsInt.ToString()}));
                }
            });
            
            while (seconds > 0){
                seconds -= Time.deltaTime;
                var newSecondsInt = Mathf.FloorToInt(seconds);
                if (newSecondsInt != secondsInt) {
                    secondsInt = newSecondsInt;
                    _signalBus.Fire(new ExecuteCommandInGameContext()
                    {
                        Command = (container) =>
                        {
                            // The label shows floor plus one. Example with WaitingTime 5.0: at
                            // 4.98 it still shows 5, at 3.99 it shows 4, at 0.99 it shows 1, and
                            // at -0.01 it shows 0 just before the loop ends. With WaitingTime 4.5
                            // the first label and the one after both show 4.
                            container.Resolve<WindowManager>().GetWindow<UIRespawnWindow>().SetButtonText(_localizationSystem._("ui.continue.progress", new[]{(secondsInt + 1).ToString()}));
                        }
                    });
                }
                
                // Yielding null waits one frame, so each Time.deltaTime subtracted is the real
                // time between iterations.
                yield return null;
            }
            
            _signalBus.Fire(new ExecuteCommandInGameContext()
            {
                Command = (container) =>
                {
                    var uiRespawnWindow = container.Resolve<WindowManager>().GetWindow<UIRespawnWindow>();
                    uiRespawnWindow.SetButtonText(_localizationSystem._("ui.continue", false));
                    uiRespawnWindow.ToggleButton(true); 
                }
            });
            
            var waitTimer = 0f;
            // Waits up to six seconds of frame time after the button is enabled. A press ends the
            // wait early, and a press made during the countdown ends it at once, since the flag
            // was cleared before the countdown began.
            while (!_respawnButtonWasPressed && waitTimer < 6)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }
            // Waits until the server list refreshed at the start is ready. Each frame in which it
            // reports an error triggers another Refresh, so this loop has no time limit.
            while (!_serverList.IsReady())
            {
                if (_serverList.IsError())
                {
                    _serverList.Refresh();
                }
                yield return null;
            }

            _postProcessingManager.Disable(Animator.StringToHash("death"));
            _gameManager.ChangeState(GameState.Spectating);
        }

        public override void Tick()
        {
        }

        public override void Dispose()
        {
            _disposed = true;
            // Covers leaving the state before ProceedToMenu reaches its own Disable call.
            _postProcessingManager.Disable(Animator.StringToHash("death"));
            _signalBus.Unsubscribe<RespawnButtonWasPressed>(OnRespawnButtonWasPressed);
        }

        public void ShowStats(string stats) {
        }

        public class Factory : PlaceholderFactory<GameOverState>
        {
        }

        /// <summary>
        /// Supplied by GameManagerInstaller's settings asset. Both values are in seconds, as used
        /// with WaitForSeconds and Time.deltaTime.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public float WebRespawnDelay;
            public float WaitingTime;
        }
    }
}
