using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.SettingsWindow {
    /// <summary>
    /// Requests settings window toggle requests.
    /// </summary>
    public class IngameSettingsButton : MonoBehaviour {
        /// <summary>
        /// Single window manager.
        /// </summary>
        private WindowManager _windowManager;

        /// <summary>
        /// Inject constructor.
        /// </summary>
        /// <param name="windowManager">Injected window manager instance.</param>
        [Inject]
        public void Construct(WindowManager windowManager) {
            _windowManager = windowManager;

            // Listener is added once per injection; injecting twice would toggle twice per click.
            GetComponent<Button>().onClick.AddListener(OnButtonClick);
        }

        /// <summary>
        /// On button click toggle settings window.
        /// </summary>
        private void OnButtonClick() {
            // Toggles on the window's current active state; GetWindow needs the settings window
            // already registered with the manager.
            if (_windowManager.GetWindow<UIIngameSettingsWindow>().IsShowing()) {
                _windowManager.Hide<UIIngameSettingsWindow>();
            } else {
                _windowManager.Show<UIIngameSettingsWindow>();
            }
        }

        /// <summary>
        /// Public entry so other code can toggle the window as if the button were pressed.
        /// </summary>
        public void Click() {
            OnButtonClick();
        }
    }
}
