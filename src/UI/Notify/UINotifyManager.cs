/*
 * Shows server system and error messages as a stack of pooled notification items. The constructor
 * subscribes to both message types and Dispose removes those subscriptions. Each message goes
 * through PushNotify, with yellow text for system messages and red for errors. New items go in at
 * index 0 of _currentItems and slide into place, so the list runs newest first and each index is
 * one row 40 units lower. Tick returns expired items to the pool.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Game.UI.Notify
{
    public class UINotifyManager : ITickable
    {
        /// <summary>
        /// Newest first: an item's index sets its vertical slot in ForceRealign and SoftRealign.
        /// </summary>
        private readonly List<UINotifyItem> _currentItems = new List<UINotifyItem>();

        private readonly UINotifyItem.Pool _itemPool;

        private readonly Managers.ConnectionManager.ConnectionManager _connectionManager;

        public UINotifyManager(UINotifyItem.Pool itemPool, Managers.ConnectionManager.ConnectionManager connectionManager)
        {
            _itemPool = itemPool;
            _connectionManager = connectionManager;
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.SystemMessage, OnSystemMessage);
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.ErrorMessage, OnErrorMessage);
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.SystemMessage, OnSystemMessage);
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.ErrorMessage, OnErrorMessage);
        }

        public void Tick()
        {
            foreach (var item in _currentItems)
            {
                if (!(item.GetTimeout() <= 0)) continue;

                // At most one expired item is removed per frame. The break is needed because
                // removing from the list inside foreach would make the enumerator throw on its
                // next step.
                _itemPool.Despawn(item);
                _currentItems.Remove(item);

                break;
            }
            
        }

        private void OnErrorMessage(ServerDefinitions.NetworkMessage obj)
        {
            var message = (ServerDefinitions.ErrorMessage) obj.Content;
            PushNotify(message.Message, Color.red);
        }

        private void OnSystemMessage(ServerDefinitions.NetworkMessage obj)
        {
            var message = (ServerDefinitions.SystemMessage) obj.Content;
            PushNotify(message.Message, Color.yellow);
        }

        public void PushNotify(string p1, Color p2)
        {
            var check = _itemPool.Spawn(p1, p2);
            _currentItems.Insert(0, check);
            
            // Starts 100 units left of its slot, so the SoftRealign tween slides it in sideways
            // while the older items each move down one row.
            check.GetRectTransform().anchoredPosition = new Vector2(-100, 0);
            SoftRealign();
        }

        public void ForceRealign()
        {
            for (var i = 0; i < _currentItems.Count; i++)
            {
                _currentItems[i].GetRectTransform().anchoredPosition = Vector2.down * 40 * i;
            }
        }

        public void SoftRealign()
        {
            for (var i = 0; i < _currentItems.Count; i++)
            {
                var entity = _currentItems[i];
                entity.GetRectTransform().DOAnchorPosY(-40 * i, 0.3f);
                entity.GetRectTransform().DOAnchorPosX(0, 0.3f);

            }
        }
    }
}
