/*
 * Shows the signed-in user's name and clears it on logout. Construct subscribes to the
 * authenticated and logged-out signals and takes the text component. Each authentication
 * overwrites the name, and OnDestroy removes the subscriptions.
 */
using Game.Managers.AuthManager.Signals;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI
{
    public class UIUserNameDisplay : MonoBehaviour
    {
        private SignalBus _signalBus;
        private TextMeshProUGUI _text;

        [Inject]
        public void Construct(SignalBus signalBus)
        {
            _signalBus = signalBus;
            _signalBus.Subscribe<UserAuthenticatedSignal>(OnUserAuthenticated);
            _signalBus.Subscribe<UserLoggedOutSignal>(OnUserLoggedOut);
            // Fetched after subscribing, so a signal handled before this point would find _text
            // still null.
            _text = GetComponent<TextMeshProUGUI>();
        }

        private void OnUserLoggedOut()
        {
            _text.text = "";
        }

        private void OnUserAuthenticated(UserAuthenticatedSignal signal)
        {
            // The name comes from the signal's user data, so the label updates with every
            // authentication, including one for a different user.
            _text.text = signal.UserData.Name;
        }

        private void OnDestroy()
        {
            // TryUnsubscribe plus ?. keep teardown from failing when injection never happened.
            _signalBus?.TryUnsubscribe<UserAuthenticatedSignal>(OnUserAuthenticated);
            _signalBus?.TryUnsubscribe<UserLoggedOutSignal>(OnUserLoggedOut);
        }
    }
}
