/*
 * Generic link button whose Url and AnalyticsTag are set per instance. A click opens the Url and
 * fires one "menu_click" analytics event whose action is "link:" plus the tag and whose target is
 * the tag.
 */
using System.Collections.Generic;
using Game.Managers.AsyncManager;
using UnityEngine;
using Zenject;

namespace Game.UI
{
    public class UILinkButton : MonoBehaviour
    {
        /// <summary>
        /// Passed unchanged to Application.OpenURL.
        /// </summary>
        public string Url;
        public string AnalyticsTag;
        private SignalBus _signalBus;

        [Inject]
        public void Construct(SignalBus signalBus)
        {
            _signalBus = signalBus;
        }

        public void OnClick()
        {
            Application.OpenURL(Url);
            _signalBus.Fire(new SimpleAnalyticsSignal
            {
                Category = "menu_click", Action = $"link:{AnalyticsTag}", EventName = "menu_click",
                Parameters = new Dictionary<string, string>
                {
                    {"target", AnalyticsTag}
                }
            });
        }
    }
}
