/*
 * Payload classes for analytics events sent through Zenject's SignalBus, plus an installer asset
 * that declares them and binds AnalyticsManager as a single service built at startup. Senders fill
 * a signal's fields and fire it. BusinessAnalyticsSignal carries currency, amount and item fields
 * instead of a parameter map.
 */
using System.Collections.Generic;
using Game.Managers.AnalyticsManager;
using UnityEngine;
using Zenject;

namespace Game.Managers.AsyncManager
{
    public class SimpleAnalyticsSignal
    {
        public string Action;
        public string Category;
        public string EventName;
        /// <summary>
        /// Starts as an empty dictionary so senders can add entries without creating one first.
        /// </summary>
        public Dictionary<string, string> Parameters = new Dictionary<string, string>();
    }


    public class PostServerAnalyticsSignal
    {
        public string EventName;
        public Dictionary<string, string> Parameters = new Dictionary<string, string>();
    }

    public class SetServerAnalyticsUserData
    {
        public Dictionary<string, string> Parameters = new Dictionary<string, string>();
    }

    public class BusinessAnalyticsSignal
    {
        public string Currency;
        public float Amount;
        public string ItemType;
        public string ItemId;
        public string CartType;
    }

    [CreateAssetMenu(fileName = "AnalyticsManagerInstaller", menuName = "Installers/AnalyticsManagerInstaller")]
    public class AnalyticsManagerInstaller : ScriptableObjectInstaller<AnalyticsManagerInstaller>
    {
        public override void InstallBindings()
        {
            // Zenject signals must be declared before they can be fired or subscribed; these four
            // match the payload classes above.
            Container.DeclareSignal<PostServerAnalyticsSignal>();
            Container.DeclareSignal<SetServerAnalyticsUserData>();
            Container.DeclareSignal<SimpleAnalyticsSignal>();
            Container.DeclareSignal<BusinessAnalyticsSignal>();
            // AsSingle shares one instance for the class and all its interfaces; NonLazy builds it
            // when the container starts instead of on first injection.
            Container.BindInterfacesAndSelfTo<Game.Managers.AnalyticsManager.AnalyticsManager>().AsSingle().NonLazy();
        }
    }
}
