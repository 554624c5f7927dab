/*
 * A confirmation window for leaving to the menu. On injection it registers and hides itself
 * through the window manager and wires its Yes and No buttons. Both buttons hide the window first.
 * Yes then runs YesAction, which subclasses can override to replace the exit steps.
 */
using Game.Managers.ConnectionManager;
using Game.Managers.GameManager;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.ExitMenuWindow
{
    public class UIExitMenuWindow : MonoBehaviour, IWindow
    {
        private WindowManager _windowManager;
        private GameManager _gameManager;
        private ConnectionManager _connectionManager;
        public Button YesButton;
        public Button NoButton;

        public void Show(params object[] args)
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void OnYesButton()
        {
            _windowManager.Hide(this);
            // Hiding comes first, so the window is already closed when the action disconnects or
            // quits.
            YesAction();
        }

        private void OnNoButton()
        {
            _windowManager.Hide(this);
        }

        protected virtual void YesAction()
        {
            PlayerPrefs.DeleteKey("session"); // Remove session key
            // Save writes the key deletion to storage at once, before the connection is dropped.
            PlayerPrefs.Save();
            _connectionManager.Disconnect("exit_menu");
        }

        public bool IsShowing()
        {
            return gameObject.activeSelf;
        }

        [Inject]
        public void Construct(ConnectionManager connectionManager, GameManager gameManager, WindowManager windowManager)
        {
            _connectionManager = connectionManager;
            _gameManager = gameManager;
            _windowManager = windowManager;
            _windowManager.RegisterWindow(this);
            _windowManager.Hide(this);
            YesButton.onClick.AddListener(OnYesButton);
            NoButton.onClick.AddListener(OnNoButton);
        }
    }
}
