/*
 * Swaps between locked and unlocked content according to login state, and registers itself with
 * the window manager as a window. Construct starts it in the locked state. Authentication and
 * logout signals then switch which child is active. Show and Hide only toggle the whole object.
 */
using Game.Managers.AuthManager;
using Game.Managers.AuthManager.Signals;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.AuthWindow
{
	public class AuthWidget : MonoBehaviour, IWindow
	{
		public GameObject LockContent;
		public GameObject UnlockContent;

		private AuthManager _authManager;
		private SignalBus _signalBus;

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
		/// The null checks cover destruction before injection ever ran.
		/// </summary>
		private void OnDestroy()
		{
			_signalBus?.Unsubscribe<UserAuthenticatedSignal>(OnUserAuthenticated);
			_signalBus?.Unsubscribe<UserLoggedOutSignal>(OnUserLoggedOut);
		}

		[Inject]
		public void Construct(WindowManager windowManager, SignalBus signalBus)
		{
			_signalBus = signalBus;
			windowManager.RegisterWindow(this);

			_signalBus.Subscribe<UserAuthenticatedSignal>(OnUserAuthenticated);
			_signalBus.Subscribe<UserLoggedOutSignal>(OnUserLoggedOut);

			// Starts locked until an authentication signal arrives.
			UnlockContent.gameObject.SetActive(false);
			LockContent.gameObject.SetActive(true);
		}

		private void OnUserLoggedOut()
		{
			UnlockContent.gameObject.SetActive(false);
			LockContent.gameObject.SetActive(true);
		}

		private void OnUserAuthenticated()
		{
			LockContent.gameObject.SetActive(false);
			UnlockContent.gameObject.SetActive(true);
		}
	}
}
