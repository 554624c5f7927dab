using Game.UI.Windows.Interfaces;
using Zenject;

namespace Game.UI.Windows.SettingsWindow {
    /// <summary>
    /// Implementation of the in game settings window.
    /// </summary>
    public class UIIngameSettingsWindow : UISettingsWindow, IWindow {
        /// <summary>
        /// Show the desired window.
        /// </summary>
        /// <param name="args">Input arguments.</param>
        public void Show(params object[] args) {
            /// Show the gameobject.
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Hide the desired window.
        /// </summary>
        public void Hide() {
            /// Hide the gameobject.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Is the window showing.
        /// </summary>
        /// <returns>True if the window is showing or false otherwise.</returns>
        public bool IsShowing() {
            // activeSelf ignores parents, so this reports true even when a parent object is
            // inactive.
            return gameObject.activeSelf;
        }

        /// <summary>
        /// Inject constructor.
        /// </summary>
        /// <param name="windowManager">WindowManager instance reference.</param>
        [Inject]
        public void SubConstruct(WindowManager windowManager) {
            /// Register the component.
            windowManager.RegisterWindow(this);
        }
    }
}
