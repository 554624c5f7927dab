/*
 * Stacks item-change notifications in a vertical list. Coin changes arrive as CoinsUpdatedSignal
 * and become pooled rows through PushNotify. The newest row goes to index 0, and rows slide into
 * place with DOTween. Tick returns expired rows to the pool. The constructor subscribes and
 * Dispose unsubscribes.
 */
using System;
using System.Collections.Generic;
using Game.Managers.CoinsManager;
using ServerDefinitions;
using Zenject;
using UnityEngine;
using DG.Tweening;

namespace Game.UI.InventoryNotify
{
    public class UIInventoryNotifyManager : ITickable, IDisposable
    {
        private readonly List<UIInventoryNotifyItem> _currentItems = new List<UIInventoryNotifyItem>();
        private readonly UIInventoryNotifyItem.Pool _itemPool;
        private readonly SignalBus _signalBus;

        public UIInventoryNotifyManager(UIInventoryNotifyItem.Pool itemPool, SignalBus signalBus)
        {
            _itemPool = itemPool;
            _signalBus = signalBus;
            
            _signalBus.Subscribe<CoinsUpdatedSignal>(OnCoinsUpdated);
        }

        private void OnCoinsUpdated(CoinsUpdatedSignal obj)
        {
            // An unchanged total produces no row. Otherwise the difference is shown, so going from
            // 120 to 150 pushes +30.
            if (obj.Coins != obj.PreviousCoins)
            {
                PushNotify(ItemType.Coin, obj.Coins - obj.PreviousCoins);
            }
        }

        public void Tick()
        {
            // At most one expired row is removed per frame. Returning right after Remove keeps the
            // foreach from going on over a changed list, which would throw. The remaining rows
            // keep their positions until the next push realigns them.
            foreach (var item in _currentItems)
            {
                if (item.GetTimeout() <= 0f)
                {
                    _itemPool.Despawn(item);
                    _currentItems.Remove(item);

                    return;
                }
            }
        }
        
        public void PushNotify(ItemType itemType, int count)
        {
            var item = _itemPool.Spawn(itemType, count);
            
            _currentItems.Insert(0, item);
            // New rows start 100 units to the right, and SoftRealign then slides them to x 0.
            item.GetRectTransform().anchoredPosition = new Vector2(100f, 0f);
            SoftRealign();
        }

        public void ForceRealign()
        {
            for (var j = 0; j < _currentItems.Count; j++)
            {
                // Snaps to the same slots that SoftRealign targets, without animation.
                _currentItems[j].GetRectTransform().anchoredPosition = Vector2.down * 40f * j; 
            }
        }

        /// <summary>
        /// Animates row j to y = -40*j over 0.3 s. Each push therefore moves older rows down 40
        /// units, and the third row ends at -80.
        /// </summary>
        public void SoftRealign()
        {
            for (var j = 0; j < _currentItems.Count; j++)
            {
                var item = _currentItems[j];
                item.GetRectTransform().DOAnchorPosY(-40 * j, 0.3f);
                item.GetRectTransform().DOAnchorPosX(0f, 0.3f);
            }
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<CoinsUpdatedSignal>(OnCoinsUpdated);
        }
    }
}
