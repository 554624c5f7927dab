/*
 * Opens a "more games" page when clicked, using the link from custom server settings or a built-in
 * address when that link is null or empty. It then reports the click as a "menu_click" analytics
 * event targeting "more_games" and as a server analytics event named "click_moregames".
 */
using System.Collections.Generic;
using Game.Managers.AsyncManager;
using Game.Managers.CustomServerSettingsManager;
using UnityEngine;
using Zenject;

namespace Game.UI
{
    public class UIMoreGamesButton : MonoBehaviour
    {
        private CustomServerSettingsManager _customServerSettingsManager;
        private SignalBus _signalBus;

        [Inject]
        public void Construct(CustomServerSettingsManager customServerSettingsManager, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _customServerSettingsManager = customServerSettingsManager;
        }

        public void OnClick()
        {
            // Read on every click, so a change in the server settings applies to the next click.
            var link = _customServerSettingsManager.GetMoreGamesButtonLink();
            // An empty string counts as unset, the same as null.
            if (string.IsNullOrEmpty(link))
            {
                link = "http://iogames.space";
            }
            Application.OpenURL(link);
            // Analytics fire whichever link was used.
            _signalBus.Fire(new SimpleAnalyticsSignal
            {
                Category = "menu_click", Action = "more_games", EventName = "menu_click",
                Parameters = new Dictionary<string, string>
                {
                    {"target", "more_games"}
                }
            });
            _signalBus.Fire(new PostServerAnalyticsSignal {EventName = "click_moregames", Parameters = new Dictionary<string, string>()});
        }
    }
}
