/*
 * Shows or hides itself by toggling its own GameObject, and Show ignores its arguments. On
 * injection it registers with the window manager and starts hidden.
 */
using Game.UI.Windows.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.DeadWindow
{
    public class UIDeadWindow : MonoBehaviour, IWindow
    {
        public void Show(params object[] args)
        {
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
        public void Construct(WindowManager windowManager)
        {
            windowManager.RegisterWindow(this);
            Hide();
        }
    }
}
