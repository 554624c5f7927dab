/*
 * Opens the community invite link when clicked and reports the click twice: once as a "menu_click"
 * analytics event targeting "discord", and once as a server analytics event named "click_discord".
 */
using System.Collections.Generic;
using Game.Managers.AsyncManager;
using UnityEngine;
using Zenject;

namespace Game.UI
{
    public class UIDiscordButton : MonoBehaviour
    {
        private SignalBus _signalBus;

        [Inject]
        public void Construct(SignalBus signalBus)
        {
            _signalBus = signalBus;
        }

        public void OnClick()
        {
            Application.OpenURL("https://discord.gg/invite-code");
            // Category, action and target parameter all name the same click for menu analytics.
            _signalBus.Fire(new SimpleAnalyticsSignal
            {
                Category = "menu_click", Action = "discord", EventName = "menu_click",
                Parameters = new Dictionary<string, string>
                {
                    {"target", "discord"}
                }
            });
            _signalBus.Fire(new PostServerAnalyticsSignal {EventName = "click_discord", Parameters = new Dictionary<string, string>()});
        }
    }
}
