/*
 * Shows a lock overlay over the recipe when the selected building needs authentication and the
 * user isn't signed in. Each BuildingItemSelectedSignal stores the definition and sets the
 * overlay's visibility from AuthManager. Signing in hides the overlay, and logging out shows it
 * again for definitions with RequireAuth. The localized text is set once in Construct, on the
 * serialized _text field.
 */
using Game.Managers.AuthManager;
using Game.Managers.AuthManager.Signals;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows.BuildingWindow.Signals;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.BuildingWindow
{
	public class BuildingRecipeAuthLock : MonoBehaviour
	{
		private AuthManager                            _authManager;
		private Managers.BuildingManager.BuildingConfiguration.BuildingDef _currentDef;
		private LocalizationSystem   _localizationSystem;
		private SignalBus            _signalBus;
		
		[SerializeField]
		private TextMeshProUGUI _text;
		
		[Inject]
		public void Construct(LocalizationSystem localizationSystem,AuthManager authManager, SignalBus signalBus)
		{
			_signalBus    = signalBus;
			_authManager  = authManager;
			_localizationSystem = localizationSystem;
			_signalBus.Subscribe<BuildingItemSelectedSignal>(OnDefChanged);
			_signalBus.Subscribe<UserAuthenticatedSignal>(OnUserAuthenticated);
			_signalBus.Subscribe<UserLoggedOutSignal>(OnUserLoggedOut);
			_text.text = _localizationSystem._("ui.building.button.lock.auth");
		}
		
		private void OnUserLoggedOut()
		{
			// Before any building has been selected, auth changes leave the overlay as it is.
			if (_currentDef != null)
			{
				gameObject.SetActive(_currentDef.RequireAuth);
			}
		}

		private void OnUserAuthenticated(UserAuthenticatedSignal signal)
		{
			if (_currentDef != null)
			{
				gameObject.SetActive(false);
			}
		}

		private void OnDefChanged(BuildingItemSelectedSignal signal)
		{
			_currentDef = signal.BuildingDef;
			// Example: with RequireAuth true and the user signed out, the overlay shows. If the
			// user is signed in, or RequireAuth is false, it is hidden.
			gameObject.SetActive(!_authManager.IsAuthenticated() && _currentDef.RequireAuth);
		}
		
		private void OnDestroy()
		{
			_signalBus?.TryUnsubscribe<BuildingItemSelectedSignal>(OnDefChanged);
			_signalBus?.TryUnsubscribe<UserAuthenticatedSignal>(OnUserAuthenticated);
			_signalBus?.TryUnsubscribe<UserLoggedOutSignal>(OnUserLoggedOut);
		}
	}
}
