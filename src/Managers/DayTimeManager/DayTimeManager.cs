/*
 * Tracks the server's in-game clock and turns it into night visuals. The constructor subscribes to
 * day-time messages and Dispose removes that subscription; Initialize asks the server for the
 * current time if the connection is already up. Each message may post a night notification,
 * restarts a three-second tween of the camera night renderer when the whole hour changes, and
 * always fires DayTimeHourUpdatedSignal for other listeners.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Game.Effects;
using Game.Managers.CameraManager;
using Game.Managers.ConnectionManager;
using Game.Systems.LocalizationSystem;
using Game.UI.InventoryNotify;
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.Managers.DayTimeManager
{
    public class DayTimeHourUpdatedSignal
    {
    }

    public class DayTimeManager : System.IDisposable, IInitializable
    {
        private readonly CameraNightRenderer           _cameraLightRenderer;
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly DayTimeHourUpdatedSignal            _dayTimeHourUpdatedSignal;
        private readonly int                                 _hash = Animator.StringToHash("night");

        private readonly Game.Systems.LocalizationSystem.LocalizationSystem _localizationSystem;
        private readonly NotifySignal                          _notifySignal;
        private readonly PostProcessingManager                 _postProcessingManager;
        private readonly SignalBus                             _signalBus;
        private          TweenerCore<float, float, FloatOptions>   _currentNightTween;
        private          float                                 _currentWeight;
        private          float                                 _needWeight;
        /// <summary>
        /// Starts far outside 0 to 24 so the first message always counts as a new hour, and as
        /// entering hour 23 if it lands there.
        /// </summary>
        private          float                                 _currentHour     = -100f;

        public DayTimeManager(PostProcessingManager                   postProcessingManager,
                              ConnectionManager.ConnectionManager     connectionManager,
                              SignalBus                               signalBus,
                              Game.Systems.LocalizationSystem.LocalizationSystem localizationSystem,
                              MainCamera                              mainCamera,
                              CameraNightRenderer                     cameraNightRenderer)
        {
            _postProcessingManager = postProcessingManager;
            _connectionManager     = connectionManager;
            _signalBus             = signalBus;
            _localizationSystem    = localizationSystem;
            _connectionManager.ListenMessage(MessageType.DayTimeMessage, OnDayTimeMessage);
            _cameraLightRenderer = cameraNightRenderer;
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.DayTimeMessage, OnDayTimeMessage);
        }

        public void Initialize()
        {
            // When not yet connected no request is sent; the clock is then set by whichever
            // day-time message the server sends next.
            if (_connectionManager.GetState() == ConnectionManager.ConnectionManager.EState.Connected)
            {
                _connectionManager.SendMessage(new NetworkMessage
                {
                    Content     = new PlayerRequestDayTime(),
                    MessageType = MessageType.PlayerRequestDayTime
                });
            }
        }

        private void OnDayTimeMessage(NetworkMessage obj)
        {
            var dayTimeMessage = (DayTimeMessage)obj.Content;
            // Rounding makes the notice appear once the hour reaches 22.5, and only on the
            // transition, so a run of 23.x updates posts it a single time.
            if (Mathf.RoundToInt(_currentHour) != 23 && Mathf.RoundToInt(dayTimeMessage.Hour) == 23)
            {
                _signalBus.Fire(new NotifySignal
                {
                    Color  = Color.white,
                    Notify = _localizationSystem._("notify.night", false)
                });
            }

            var previousHour = _currentHour;
            _currentHour = dayTimeMessage.Hour;

            // Casting to int compares whole hours: going from 21.2 to 21.8 leaves the tween alone,
            // while 21.8 to 22.1 restarts it.
            if ((int)previousHour != (int)_currentHour)
            {
                UpdateWeight();
            }

            // Fired on every message, even when the whole hour is unchanged.
            _signalBus.Fire<DayTimeHourUpdatedSignal>();
        }

        private void UpdateWeight()
        {
            // Killing the running tween first keeps two tweens from writing the renderer value at
            // once.
            _currentNightTween?.Kill();
            // The getter reads the renderer's current value as the start, so a new target
            // continues smoothly from wherever the killed tween stopped.
            _currentNightTween = DOTween.To(() =>
                {
                    return _cameraLightRenderer.GetValue();
                },
                x =>
                {
                    _cameraLightRenderer.SetValue(x);
                },
                GetWeight(_currentHour), 3f);
        }

        /// <summary>
        /// Checks run top-down, so 23.5 gives 0.8, 22.2 gives 0.5, 0.5 gives 1, 2 gives 0.8, 4.9
        /// gives 0.5, and anything from 5 up to just under 22 gives 0.
        /// </summary>
        private float GetWeight(float currentHour)
        {
            if (currentHour >= 23f)
            {
                return 0.8f;
            }

            if (currentHour >= 22f)
            {
                return 0.5f;
            }

            if (currentHour < 1f)
            {
                return 1f;
            }

            if (currentHour < 3f)
            {
                return 0.8f;
            }

            if (currentHour < 5f)
            {
                return 0.5f;
            }

            return 0f;
        }

        public bool IsNight()
        {
            // Night runs from just above 23 through 4 inclusive; exactly 23.0 is not night yet,
            // and the -100 starting value counts as night.
            return _currentHour > 23f || _currentHour <= 4f;
        }
    }

    [CreateAssetMenu(fileName = "DayTimeManagerInstaller", menuName = "Installers/DayTimeManagerInstaller")]
    public class DayTimeManagerInstaller : ScriptableObjectInstaller<DayTimeManagerInstaller>
    {
        public override void InstallBindings()
        {
            // The signal must be declared in the container for DayTimeManager to fire it.
            Container.DeclareSignal<DayTimeHourUpdatedSignal>();
            Container.BindInterfacesAndSelfTo<DayTimeManager>().AsSingle().NonLazy();
        }
    }
}
