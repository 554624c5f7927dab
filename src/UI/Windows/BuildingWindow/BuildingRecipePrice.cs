/*
 * Builds the cost list for the selected building. On each selection it returns the previous rows
 * to the pool and spawns one pooled BuildingRecipePriceItem per PriceItem in the definition's
 * Price. It then forces a transform refresh.
 */
namespace Game.UI.Windows.BuildingWindow
{
    using System.Collections.Generic;
    using Game.UI.Windows.BuildingWindow.Signals;
    using static Game.Managers.BuildingManager.BuildingConfiguration;
    using UnityEngine;
    using Zenject;

    public class BuildingRecipePrice : MonoBehaviour
    {
        /// <summary>
        /// Holds the rows spawned for the current selection so the next selection can despawn them.
        /// </summary>
        private readonly List<BuildingRecipePriceItem> _currentItems = new();
        private BuildingRecipePriceItem.Pool _priceItemPool;
        private SignalBus _signalBus;

        [Inject]
        public void Construct(BuildingRecipePriceItem.Pool priceItemPool, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _priceItemPool = priceItemPool;

            _signalBus.Subscribe<BuildingItemSelectedSignal>(DefChanged);
        }

        private void DefChanged(BuildingItemSelectedSignal signal)
        {
            // Clearing first stops rows from piling up. Switching from a three-item price to a
            // two-item price despawns three rows, then spawns two.
            Clear();
            foreach(PriceItem item in signal.BuildingDef.Price) _currentItems.Add(_priceItemPool.Spawn(item));
            
            GetComponent<RectTransform>().ForceUpdateRectTransforms();
        }

        private void Clear()
        {
            foreach (BuildingRecipePriceItem item in _currentItems) _priceItemPool.Despawn(item);
            _currentItems.Clear();
        }
        
        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<BuildingItemSelectedSignal>(DefChanged);
        }
    }
}
