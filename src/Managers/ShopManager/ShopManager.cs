/*
 * Handles purchases. Initialize registers a ShopResponse handler and asks the server for unlocked
 * items. IsCanShop reads the cached affordability from ShopAviabilityHandler. RequestShop sends an
 * InputShopRequest only when the item is affordable and fires an analytics signal. It returns
 * whether the request was sent and does not wait for the server's answer. Dispose removes the
 * handler.
 */
using System;
using System.Collections.Generic;
using Game.Managers.AsyncManager;
using Game.Managers.ConnectionManager;
using ServerDefinitions;
using Zenject;

namespace Game.Managers.ShopManager
{
    public class ShopManager : IInitializable, IDisposable
    {
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly ShopAviabilityHandler _ShopAviabilityHandler;
        private readonly SignalBus _signalBus;

        public ShopManager(ConnectionManager.ConnectionManager connectionManager,
            ShopAviabilityHandler ShopAviabilityHandler, SignalBus signalBus)
        {
            _connectionManager = connectionManager;
            _ShopAviabilityHandler = ShopAviabilityHandler;
            _signalBus = signalBus;
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.ShopResponse, OnShopResponse);
        }

        public void Initialize()
        {
            _connectionManager.ListenMessage(MessageType.ShopResponse, OnShopResponse);
            _connectionManager.SendMessage(new NetworkMessage()
            {
                MessageType = MessageType.RequestUnlockedItems,
                Content = new RequestUnlockedItems()
            });
        }

        /// <summary>
        /// Throws for an item not in the loaded configuration, through the dictionary lookup in
        /// IsAviable.
        /// </summary>
        public bool IsCanShop(ItemType itemType)
        {
            return _ShopAviabilityHandler.IsAviable(itemType);
        }

        public bool IsCanShop(ShopConfiguration.ShopDef ShopDef)
        {
            return IsCanShop(ShopDef.ItemType);
        }

        public bool RequestShop(ShopConfiguration.ShopDef def)
        {
            return RequestShop(def, 1);
        }

        public bool RequestShop(ShopConfiguration.ShopDef def, int count)
        {
            if (IsCanShop(def))
            {
                // Id is always 0. The count is cast to uint unchecked, so -1 would become
                // 4294967295.
                _connectionManager.SendMessage(new NetworkMessage()
                {
                    Content = new InputShopRequest()
                    {
                        Id = 0,
                        ItemType = (uint)def.ItemType,
                        Count = (uint) count
                    },
                    MessageType = MessageType.InputShopRequest
                });
                // Action carries the lowercased item type name, while the "target" parameter keeps
                // the name's original casing.
                _signalBus.Fire(new SimpleAnalyticsSignal()
                {
                    Category = "shop",
                    Action = def.ItemType.ToString().ToLower(),
                    EventName = "buy_item",
                    Parameters = new Dictionary<string, string>()
                    {
                        {"target", def.ItemType.ToString()}
                    },
                });
                // True means only that the request was sent, not that the purchase succeeded.
                return true;
            }

            return false;
        }

        private void OnShopResponse(NetworkMessage obj)
        {
            ShopResponse response = (ShopResponse) obj.Content;
        }
    }
}
