using Game.Managers.AuthManager;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using Zenject;

// Manages a logout button for user authentication, tracking user authentication status and handling logout requests
/// <summary>
/// LogoutButton manages a logout button for user authentication. It tracks the user's authentication status
/// and handles logout requests through the AuthManager, showing or hiding the button based on the authentication state.
/// </summary>
namespace Game.UI.Windows
{
    /// <summary>
    /// Acts as an IWindow that shows or hides its own GameObject; it subscribes to no auth signals.
    /// </summary>
    public class LogoutButton : MonoBehaviour, IWindow
    {
        private AuthManager _authManager;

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
        public void Construct(AuthManager authManager)
        {
            _authManager = authManager;
        }

        private void OnDestroy()
        {
        }

        public void Logout()
        {
            // Only sends the request, and the button's visibility is left unchanged here.
            _authManager.RequestLogout();
        }
    }
}
