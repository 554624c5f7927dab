/*
 * Opens the privacy policy when clicked, choosing the https or http form of the address from
 * SslDetector. It then reports the click as a "menu_click" analytics event targeting "privacy" and
 * as a server analytics event named "click_privacy".
 */
using System.Collections.Generic;
using Game.Helpers;
using Game.Managers.AsyncManager;
using UnityEngine;
using Zenject;

namespace Game.UI
{
    public class UIPrivacyButton : MonoBehaviour
    {
        private SignalBus _signalBus;

        [Inject]
        public void Construct(SignalBus signalBus)
        {
            _signalBus = signalBus;
        }

        public void OnClick()
        {
            // The scheme is decided at click time, so it follows the page's current connection
            // type.
            Application.OpenURL(SslDetector.IsSecureConnection()
                ? "https://studio.example/privacy.txt"
                : "http://studio.example/privacy.txt");
            _signalBus.Fire(new SimpleAnalyticsSignal
            {
                Category = "menu_click", Action = "privacy", EventName = "menu_click",
                Parameters = new Dictionary<string, string>
                {
                    {"target", "privacy"}
                }
            });
            _signalBus.Fire(new PostServerAnalyticsSignal {EventName = "click_privacy", Parameters = new Dictionary<string, string>()});
        }
    }
}
