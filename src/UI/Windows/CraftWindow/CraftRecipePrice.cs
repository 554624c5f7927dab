/*
 * Lists the ingredients of the selected recipe in the detail panel. On each
 * CraftItemSelectedSignal it returns the current price views to their pool and spawns one
 * CraftRecipePriceItem per entry of the definition's Price. Each spawned item then keeps its own
 * owned/needed count current.
 */
using System.Collections.Generic;
using Game.Managers.BuildingManager;
using Game.UI.Windows.CraftWindow.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.CraftWindow
{
    public class CraftRecipePrice : MonoBehaviour
    {
        private readonly List<CraftRecipePriceItem> _currentItems = new List<CraftRecipePriceItem>();
        private CraftItemSelectedSignal _craftItemSelectedSignal;
        private CraftRecipePriceItem.Pool _priceItemPool;
        private SignalBus _signalBus;

        [Inject]
        public void Construct(CraftRecipePriceItem.Pool priceItemPool, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _priceItemPool = priceItemPool;
            _signalBus.Subscribe<CraftItemSelectedSignal>(DefChanged);
        }

        private void DefChanged(CraftItemSelectedSignal signal)
        {
            // Returns the old views first, so the panel never mixes ingredients of two recipes.
            Clear();
            foreach (var priceItem in signal.CraftDef.Price)
            {
                _currentItems.Add(_priceItemPool.Spawn(priceItem));
            }

            // Forces the RectTransform to recalculate right away, so the layout includes the new
            // children in this frame.
            GetComponent<RectTransform>().ForceUpdateRectTransforms();
        }

        private void Clear()
        {
            foreach (var currentItem in _currentItems)
            {
                _priceItemPool.Despawn(currentItem);
            }

            // Empties the list only after every item is despawned, so no pooled view is lost
            // without being returned.
            _currentItems.Clear();
        }

        private void OnDestroy()
        {
            _signalBus.Unsubscribe<CraftItemSelectedSignal>(DefChanged);
        }
    }
}
