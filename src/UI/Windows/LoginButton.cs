using System;
using Game.Managers.AuthManager.Signals;
using Game.UI.Windows.AuthWindow;
using Game.UI.Windows.Interfaces;
using Zenject;
using UnityEngine;

// LoginButton class manages a login button's display and actions, responding to various authentication signals
/// <summary>
/// LoginButton class handles the display and functionality of a login button.
/// It subscribes to authentication signals to show or hide itself accordingly,
/// and opens the authentication window when the user attempts to log in.
/// </summary>
namespace Game.UI.Windows
{
    /// <summary>
    /// Acts as an IWindow whose shown state is just whether its GameObject is active.
    /// </summary>
    public class LoginButton : MonoBehaviour, IWindow
    {
        private SignalBus _signalBus;

        private UserAuthenticatedSignal _userAuthenticatedSignal;
        private WindowManager _windowManager;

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
        public void Construct(WindowManager   windowManager,
                              SignalBus signalBus)
        {
            // Only the scene's active state decides visibility at start, because being connected
            // does not mean being authenticated.
            _signalBus     = signalBus;
            _windowManager = windowManager;

            // Can't show on start, because may be not authenticated, but connected.
            _signalBus.Subscribe<UserAuthenticatedSignal>(OnAuthenticated);
            _signalBus.Subscribe<UserLoggedOutSignal>(OnLoggedOut);
        }

        private void OnLoggedOut()
        {
            Show();
        }

        /// <summary>
        /// The signal payload is not used, since any successful authentication hides the button.
        /// </summary>
        private void OnAuthenticated(UserAuthenticatedSignal userAuthenticatedSignal)
        {
            Hide();
        }

        private void OnDestroy()
        {
            // Must pair with the Subscribe calls in Construct, or the SignalBus keeps calling into
            // a destroyed object.
            _signalBus.Unsubscribe<UserAuthenticatedSignal>(OnAuthenticated);
            _signalBus.Unsubscribe<UserLoggedOutSignal>(OnLoggedOut);
        }

        public void Login()
        {
            // Goes through the WindowManager so that opening the auth window also pauses the game.
            _windowManager.Show<AuthWindow.AuthWindow>();
        }
    }
}
