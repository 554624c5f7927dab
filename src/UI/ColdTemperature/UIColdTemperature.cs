/*
 * Defines the temperature signal and a cold gauge that becomes visible only for negative
 * temperatures. The gauge registers with the window manager and subscribes to the signal at
 * injection. Each signal stores the target temperature and sets the canvas group alpha to 1 or 0.
 * While the gauge is visible, Update moves the fill toward a level derived from the temperature
 * and pulses its colour in extreme cold.
 */
using Game.UI.Windows;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.ColdTemperature
{
    public class TemperatureChangedSignal
    {
        public float Temperature;
    }

    public class UIColdTemperature : MonoBehaviour, IWindow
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
            // Showing activates the object but keeps it invisible until a signal with a negative
            // temperature arrives.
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
        public void Construct(SignalBus signalBus, WindowManager windowManager)
        {
            _signalBus = signalBus;
            _signalBus.Subscribe<TemperatureChangedSignal>(OnTemperatureChanged);
            _canvasGroup = GetComponent<CanvasGroup>();
            windowManager.RegisterWindow(this);
        }

        private void OnTemperatureChanged(TemperatureChangedSignal signal)
        {
            _targetTemperature = signal.Temperature;

            if (signal.Temperature < 0)
            {
                _canvasGroup.alpha = 1;
                return;
            }
            _canvasGroup.alpha = 0;
        }

        private void Update()
        {
            if (_canvasGroup != null && _canvasGroup?.alpha > 0)
            {
                // The fill shrinks as it gets colder. For example, -40 gives 0.6, while -90 would
                // give 0.1 and is clamped to 0.15, so some fill always remains.
                float targetFillAmount = Mathf.Clamp(1 - Mathf.Abs(_targetTemperature / 100), 0.15f, 1);
                if (Mathf.Abs(Fill.fillAmount - targetFillAmount) > 0.001f)
                {
                    Fill.fillAmount = Mathf.MoveTowards(Fill.fillAmount, targetFillAmount, Time.deltaTime * 0.5f);
                }
                if (_targetTemperature < -85)
                {
                    // The sine term swings between 0 and 1 about every 3.14 seconds, blending the
                    // two colours. It uses real time, so it is unaffected by the time scale.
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
            _signalBus?.TryUnsubscribe<TemperatureChangedSignal>(OnTemperatureChanged);
        }
    }
}
