/*
 * Routes analytics signals from the SignalBus. Simple and business signals become GameAnalytics
 * design and business events, while the two server signals are built into protobuf messages and
 * sent through the connection manager. Subscriptions start in the constructor and end only in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using Game.Managers.AsyncManager;
using GameAnalyticsSDK;
using Google.Protobuf.Collections;
using ServerDefinitions;
using Zenject;

namespace Game.Managers.AnalyticsManager
{
    /// <summary>
    /// Sends the server analytics signals to the game server and the others to GameAnalytics.
    /// </summary>
    public class AnalyticsManager : IDisposable
    {
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly SignalBus _signalBus;

        public AnalyticsManager(ConnectionManager.ConnectionManager connectionManager, SignalBus signalBus)
        {
            _connectionManager = connectionManager;
            _signalBus = signalBus;
            _signalBus.Subscribe<SimpleAnalyticsSignal>(OnSimpleAnalytics);
            _signalBus.Subscribe<BusinessAnalyticsSignal>(OnBusinessAnalytics);
            _signalBus.Subscribe<PostServerAnalyticsSignal>(OnPostServerAnalytics);
            _signalBus.Subscribe<SetServerAnalyticsUserData>(OnSetServerAnalyticsUserData);
        }

        public void Dispose()
        {
            // TryUnsubscribe does not throw when a handler is not subscribed, so a second Dispose
            // does no harm.
            _signalBus.TryUnsubscribe<SimpleAnalyticsSignal>(OnSimpleAnalytics);
            _signalBus.TryUnsubscribe<BusinessAnalyticsSignal>(OnBusinessAnalytics);
            _signalBus.TryUnsubscribe<PostServerAnalyticsSignal>(OnPostServerAnalytics);
            _signalBus.TryUnsubscribe<SetServerAnalyticsUserData>(OnSetServerAnalyticsUserData);
        }

        public void SetCustomId(string id)
        {
            GameAnalytics.SetCustomId(id);
        }

        private void OnSimpleAnalytics(SimpleAnalyticsSignal signal)
        {
            // Design event ids are colon-separated, so category "shop" with action "open" is sent
            // as "shop:open".
            GameAnalytics.NewDesignEvent(signal.Category + ":" + signal.Action);
        }

        /// <summary>
        /// Rounding before the cast matters: a price of 4.99 can multiply to just under 499, which
        /// a bare cast would truncate to 498 cents.
        /// </summary>
        private void OnBusinessAnalytics(BusinessAnalyticsSignal signal)
        {
            // GameAnalytics takes the amount in cents.
            GameAnalytics.NewBusinessEvent(signal.Currency, (int)Math.Round(signal.Amount * 100f), signal.ItemType,
                signal.ItemId, signal.CartType);
        }

        private void OnPostServerAnalytics(PostServerAnalyticsSignal signal)
        {
            // Protobuf string fields reject null, so a missing event name is sent as empty.
            var message = new PostAnalyticsEvent { EventName = signal.EventName ?? "" };
            Copy(signal.Parameters, message.Parameters);
            _connectionManager.SendMessage(new NetworkMessage { MessageType = MessageType.PostAnalyticsEvent, Content = message });
        }

        private void OnSetServerAnalyticsUserData(SetServerAnalyticsUserData signal)
        {
            var message = new PostAnalyticsUserData();
            Copy(signal.Parameters, message.Parameters);
            // User data has no event name; only the parameter map is sent.
            _connectionManager.SendMessage(new NetworkMessage { MessageType = MessageType.PostAnalyticsUserData, Content = message });
        }

        /// <summary>
        /// Each pair overwrites any same key already in the map. A null source copies nothing, and
        /// a null value is stored as "", so {"level": null} becomes level="".
        /// </summary>
        private static void Copy(IDictionary<string, string> from, MapField<string, string> to)
        {
            // Protobuf maps take no null values.
            foreach (var pair in from ?? new Dictionary<string, string>())
                to[pair.Key] = pair.Value ?? "";
        }
    }
}
