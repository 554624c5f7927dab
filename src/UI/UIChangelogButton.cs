/*
 * Opens the changelog page in a browser when clicked and reports the click twice: once as a
 * "menu_click" analytics event targeting "changelog", and once as a server analytics event named
 * "click_changelog".
 */
using System.Collections.Generic;
using Game.Managers.AsyncManager;
using UnityEngine;
using Zenject;

namespace Game.UI
{
    public class UIChangelogButton : MonoBehaviour
    {
        private SignalBus _signalBus;

        [Inject]
        public void Construct(SignalBus signalBus)
        {
            _signalBus = signalBus;
        }

        public void OnClick()
        {
            Application.OpenURL("http://studio.example/changelog.txt");
            // Category, action and target parameter all identify the same click so it can be
            // grouped under menu clicks.
            _signalBus.Fire(new SimpleAnalyticsSignal
            {
                Category = "menu_click", Action = "changelog", EventName = "menu_click",
                Parameters = new Dictionary<string, string>
                {
                    {"target", "changelog"}
                }
            });
            _signalBus.Fire(new PostServerAnalyticsSignal {EventName = "click_changelog", Parameters = new Dictionary<string, string>()});
        }
    }
}
