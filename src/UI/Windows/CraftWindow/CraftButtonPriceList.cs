/*
 * Shows the price of one craft recipe inside a craft button. It subscribes to the button's
 * CraftDefChanged event and rebuilds its children from the new definition's Price list. The item
 * views come from a Zenject pool, so each change first returns the old views before spawning new
 * ones.
 */
using System.Collections.Generic;
using Game.Managers.BuildingManager;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.CraftWindow
{
    public class CraftButtonPriceList : MonoBehaviour
    {
        /// <summary>
        /// Holds the views spawned for the current definition, so they can all be given back to the
        /// pool on the next change.
        /// </summary>
        private readonly List<CraftButtonPriceItem> _currentItems = new List<CraftButtonPriceItem>();
        private CraftButton _button;
        private CraftButtonPriceItem.Pool _priceItemPool;

        [Inject]
        public void Construct(CraftButton button, CraftButtonPriceItem.Pool priceItemPool)
        {
            _priceItemPool = priceItemPool;
            _button = button;
            _button.CraftDefChanged += DefChanged;
        }

        private void DefChanged(Managers.CraftManager.CraftConfiguration.CraftDef obj)
        {
            // Returns the previous price views first, so that views from two definitions never
            // pile up.
            Clear();
            foreach (var priceItem in obj.Price)
            {
                _currentItems.Add(_priceItemPool.Spawn(priceItem));
            }

            // Forces the RectTransform to recalculate right away, so the layout reflects the
            // freshly spawned children in this frame.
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
            _button.CraftDefChanged -= DefChanged;
        }
    }
}
