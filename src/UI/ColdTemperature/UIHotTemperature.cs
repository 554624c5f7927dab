/*
 * Mirrors the cold gauge for positive temperatures. It listens to the same
 * TemperatureChangedSignal and appears only above zero. In Update it moves its fill toward a level
 * that grows with heat, and pulses the colour above 85. At exactly zero, both gauges stay hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.ColdTemperature
{
    public class UIHotTemperature : MonoBehaviour, Windows.Interfaces.IWindow
    {
        private CanvasGroup _canvasGroup;
        private SignalBus _signalBus;
        private float _targetTemperature;
        
        public Image Fill;
        public Color NormalColor;
        public Color WarnColor;

        public void Show(params object[] args)
        {
            gameObject.SetActive(true);
            _canvasGroup.alpha = 0;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public bool IsShowing()
        {
            return gameObject.activeSelf;
        }
        
        [Inject]
        public void Construct(SignalBus signalBus, Windows.WindowManager windowManager)
        {
            _signalBus = signalBus;
            _signalBus.Subscribe<TemperatureChangedSignal>(OnTemperatureChanged);
            _canvasGroup = GetComponent<CanvasGroup>();
            windowManager.RegisterWindow(this);
        }

        private void OnTemperatureChanged(TemperatureChangedSignal signal)
        {
            _targetTemperature = signal.Temperature;

            if (signal.Temperature > 0)
            {
                _canvasGroup.alpha = 1;
                return;
            }
            _canvasGroup.alpha = 0;
        }

        private void Update()
        {
            if (_canvasGroup != null && _canvasGroup.alpha > 0)
            {
                // For example, 40 gives 0.4; 5 gives 0.05, which is clamped up to 0.1; 150 gives
                // 1.5, which is clamped to 1.
                float targetFillAmount = Mathf.Clamp(Mathf.Abs(_targetTemperature / 100), 0.1f, 1);
                if (Mathf.Abs(Fill.fillAmount - targetFillAmount) > 0.001f)
                {
                    // MoveTowards limits the change to 0.5 of the fill per second, so moving from
                    // 0.1 to 0.9 takes 1.6 seconds.
                    Fill.fillAmount = Mathf.MoveTowards(Fill.fillAmount, targetFillAmount, Time.deltaTime * 0.5f);
                }
                if (_targetTemperature > 85)
                {
                    Fill.color = Color.Lerp(NormalColor, WarnColor,Mathf.Sin(Time.realtimeSinceStartup * 2) * 0.5f + 0.5f);
                }
                else
                {
                    Fill.color = NormalColor;
                }
            }
        }

        private void OnDestroy()
        {
            // The null check and TryUnsubscribe cover an object destroyed before injection ran.
            _signalBus?.TryUnsubscribe<TemperatureChangedSignal>(OnTemperatureChanged);
        }
    }
}
