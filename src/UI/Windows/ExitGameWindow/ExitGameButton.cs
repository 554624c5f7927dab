/*
 * Toggles the quit-game confirmation window through the window manager. A click hides the window
 * when it is showing and shows it otherwise. The button itself is deactivated right after
 * injection, and Click lets other code trigger the same toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.ExitGameWindow
{
    public class ExitGameButton: MonoBehaviour
    {
        private WindowManager _windowManager;

        [Inject]
        public void Construct(WindowManager windowManager)
        {
            _windowManager = windowManager;
            GetComponent<Button>().onClick.AddListener(OnButtonClick);
            gameObject.SetActive(false);
        }

        private void OnButtonClick()
        {
            if (_windowManager.GetWindow<UIExitGameWindow>().IsShowing())
            {
                _windowManager.Hide<UIExitGameWindow>();
            }
            else
            {
                _windowManager.Show<UIExitGameWindow>();
            }
        }

        public void Click()
        {
            OnButtonClick();
        }
    }
}
