/*
 * Offers login buttons, each of which starts authentication with one provider and closes the
 * window. Construct registers the window with the window manager and hides it right away, so it
 * only appears when shown through that manager.
 */
using Game.Managers.AuthManager;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.AuthWindow
{
	public class AuthWindow : MonoBehaviour, IWindow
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

		/// <summary>
		/// The provider name goes to the auth manager, then the window closes without waiting for
		/// the result.
		/// </summary>
		public void FacebookLogin()
		{
			_authManager.Auth("facebook");
			Hide();
		}

		public void DiscordLogin()
		{
			_authManager.Auth("discord");
			Hide();
		}

		public void GoogleLogin()
		{
			_authManager.Auth("google");
			Hide();
		}

		[Inject]
		public void Construct(WindowManager windowManager, AuthManager authManager)
		{
			_authManager = authManager;
			windowManager.RegisterWindow(this);
			Hide();
		}
	}
}
