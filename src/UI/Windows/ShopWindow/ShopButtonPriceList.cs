/*
 * Rebuilds the price rows of the injected ShopButton on every ShopDefChanged. It returns its
 * previous rows to the pool and spawns a single coin row whose required Count is the def's Price.
 */
using System.Collections.Generic;
using static Game.Managers.BuildingManager.BuildingConfiguration;
using static Game.Managers.ShopManager.ShopConfiguration;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.ShopWindow
{
    public class ShopButtonPriceList : MonoBehaviour
    {
        private readonly List<ShopButtonPriceItem> _currentItems = new List<ShopButtonPriceItem>();
        private ShopButton _button;
        private ShopButtonPriceItem.Pool _priceItemPool;

        [Inject]
        public void Construct(ShopButton button, ShopButtonPriceItem.Pool priceItemPool)
        {
            _priceItemPool = priceItemPool;
            _button = button;
            _button.ShopDefChanged += DefChanged;
        }

        private void DefChanged(ShopDef obj)
        {
            Clear();
            _currentItems.Add(_priceItemPool.Spawn(new PriceItem
                {Count = obj.Price, ItemType = ServerDefinitions.ItemType.Coin}));
            // Forcing the rect update makes layout account for the newly spawned child right away
            // rather than at the next layout pass.
            GetComponent<RectTransform>().ForceUpdateRectTransforms();
        }

        private void Clear()
        {
            foreach (ShopButtonPriceItem t in _currentItems)
            {
                _priceItemPool.Despawn(t);
            }

            // The list is emptied only after the loop, since removing entries while enumerating it
            // would throw.
            _currentItems.Clear();
        }

        private void OnDestroy()
        {
            _button.ShopDefChanged -= DefChanged;
        }
    }
}
