/*
 * Toggles the exit-to-menu confirmation window through the window manager, hiding it when showing
 * and showing it otherwise. Click runs the same toggle from code. Unlike the quit button, this
 * button stays active after injection.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.ExitMenuWindow
{
    public class ExitMenuButton: MonoBehaviour
    {
        private WindowManager _windowManager;

        [Inject]
        public void Construct(WindowManager windowManager)
        {
            _windowManager = windowManager;
            GetComponent<Button>().onClick.AddListener(OnButtonClick);
        }

        private void OnButtonClick()
        {
            if (_windowManager.GetWindow<UIExitMenuWindow>().IsShowing())
            {
                _windowManager.Hide<UIExitMenuWindow>();
            }
            else
            {
                _windowManager.Show<UIExitMenuWindow>();
            }
        }

        public void Click()
        {
            OnButtonClick();
        }
    }
}
