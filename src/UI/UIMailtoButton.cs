/*
 * Opens the contact e-mail link when clicked and reports the click twice: once as a "menu_click"
 * analytics event targeting "mailto", and once as a server analytics event named "click_mailto".
 */
using System.Collections.Generic;
using Game.Managers.AsyncManager;
using UnityEngine;
using Zenject;

namespace Game.UI
{
    public class UIMailtoButton : MonoBehaviour
    {
        private SignalBus _signalBus;

        [Inject]
        public void Construct(SignalBus signalBus)
        {
            _signalBus = signalBus;
        }

        public void OnClick()
        {
            Application.OpenURL("mailto:contact@studio.example");
            // Category, action and target parameter all name the same click for menu analytics.
            _signalBus.Fire(new SimpleAnalyticsSignal
            {
                Category = "menu_click", Action = "mailto", EventName = "menu_click",
                Parameters = new Dictionary<string, string>
                {
                    {"target", "mailto"}
                }
            });
            _signalBus.Fire(new PostServerAnalyticsSignal {EventName = "click_mailto", Parameters = new Dictionary<string, string>()});
        }
    }
}
