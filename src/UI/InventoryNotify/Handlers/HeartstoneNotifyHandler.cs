/*
 * Turns a child-count update into a player notification. When a ChildCountUpdatedSignal reports
 * zero remaining children of type Heartstone, it fires a white NotifySignal. The signal carries
 * the localized "notify.heartstone_destroyed" text. It subscribes in its constructor and
 * unsubscribes in Dispose.
 */
using System;
using Game.Managers.ChildManager;
using Game.Systems.LocalizationSystem;
using Game.UI.InventoryNotify;
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.UI.InventoryNotify.Handlers
{
    public class HeartstoneNotifyHandler : IDisposable
    {
        private readonly ChildCountUpdatedSignal _childCountUpdatedSignal;
        private readonly LocalizationSystem _localizationSystem;
        private readonly NotifySignal _notifySignal;
        private readonly SignalBus _signalBus;

        public HeartstoneNotifyHandler(SignalBus signalBus, LocalizationSystem localizationSystem)
        {
            _signalBus = signalBus;
            _localizationSystem = localizationSystem;
            
            _signalBus.Subscribe<ChildCountUpdatedSignal>(OnChildCountUpdated);
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<ChildCountUpdatedSignal>(OnChildCountUpdated);
        }

        private void OnChildCountUpdated(ChildCountUpdatedSignal signal)
        {
            // Both conditions must hold. Other entity types, and any count above zero, are
            // ignored.
            if (signal.RealEntityType == EntityType.Heartstone && signal.Count == 0)
            {
                _signalBus.Fire(new NotifySignal
                {
                    Color = Color.white,
                    Notify = _localizationSystem._("notify.heartstone_destroyed")
                });
            }
        }
    }
}
