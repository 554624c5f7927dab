/*
 * Heartstone indicator that the window manager treats as a window. Construct registers it and
 * subscribes to child-count signals. The indicator shows while the Heartstone count is above zero
 * and hides when that count drops to zero or all counts are reset. OnDestroy removes the
 * subscriptions.
 */
using Game.Managers.ChildManager;
using Game.UI.Windows;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.UI
{
    public class UIHeartstoneDisplay : MonoBehaviour, IWindow
    {
        private SignalBus _signalBus;

        public void Show(params object[] args)
        {
            // The arguments are ignored; showing only activates the object.
            gameObject.SetActive(true);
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
        public void Construct(WindowManager windowManager, SignalBus signalBus)
        {
            _signalBus = signalBus;
            // Registration happens before the subscriptions, so the manager knows the window
            // before any count signal can show it.
            windowManager.RegisterWindow(this);
            _signalBus.Subscribe<ChildCountUpdatedSignal>(OnChildCountUpdated);
            // Subscribed with a parameterless handler because the reset signal's contents are not
            // needed.
            _signalBus.Subscribe<ChildCountResetSignal>(OnChildCountReset);
        }

        private void OnChildCountReset()
        {
            Hide();
        }

        private void OnChildCountUpdated(ChildCountUpdatedSignal signal)
        {
            // Updates for other entity types are ignored and leave visibility unchanged.
            if (signal.RealEntityType == ServerDefinitions.EntityType.Heartstone)
            {
                if (signal.Count > 0)
                {
                    Show();
                    return;
                }

                // A count of zero or below hides the indicator only if it is currently shown.
                if (IsShowing()) Hide();
            }
        }

        public void OnDestroy()
        {
            // TryUnsubscribe plus ?. keep teardown from failing when injection never happened.
            _signalBus?.TryUnsubscribe<ChildCountUpdatedSignal>(OnChildCountUpdated);
            _signalBus?.TryUnsubscribe<ChildCountResetSignal>(OnChildCountReset);
        }
    }
}
