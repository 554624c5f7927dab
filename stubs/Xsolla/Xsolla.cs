// Stand-in for the Xsolla SDK (Xsolla.Core, Login, Store, Catalog): sign-in token and billing service; no purchase is ever paid unless a test marks it so.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xsolla.Core;

namespace Xsolla.Core
{
    public class Token
    {
        private readonly string _token;

        /// <summary>
        /// The isMasterAccount argument is ignored in this stub, which keeps only the encoded
        /// string that ToString gives back.
        /// </summary>
        public Token(string encodedToken, bool isMasterAccount = false)
        {
            _token = encodedToken;
        }

        public override string ToString()
        {
            return _token;
        }
    }

    public class Error
    {
        public string errorMessage;
    }

    public static class XsollaSettings
    {
        public static string StoreProjectId { get; set; } = "";
    }

    public class ImageLoader
    {
        public static ImageLoader Instance { get; } = new ImageLoader();

        /// <summary>
        /// In this stub the callback runs at once with a blank sprite and the URL is never loaded,
        /// unlike the Xsolla SDK, which downloads the image before calling back.
        /// </summary>
        public void GetImageAsync(string url, Action<string, Sprite> callback)
        {
            callback?.Invoke(url, (Sprite)Activator.CreateInstance(typeof(Sprite), true));
        }
    }
}

namespace Xsolla.Login
{
    public class XsollaLogin
    {
        private Token _token;

        public static XsollaLogin Instance { get; } = new XsollaLogin();

        public event Action TokenChanged;

        public Token Token
        {
            get => _token;
            set
            {
                _token = value;
                TokenChanged?.Invoke();
            }
        }
    }
}

namespace Xsolla.Catalog
{
    // The game imports this namespace without using it; the catalog calls are on XsollaStore.
    public static class XsollaCatalog
    {
    }
}

namespace Xsolla.Store
{
    public class Price
    {
        public string amount;
        public string amount_without_discount;
        public string currency;

        public float GetAmount()
        {
            return float.Parse(amount, CultureInfo.InvariantCulture);
        }

        public float GetAmountWithoutDiscount()
        {
            return float.Parse(amount_without_discount, CultureInfo.InvariantCulture);
        }
    }

    public class VirtualPrice
    {
        public string name;
        public int amount;
        public bool is_default;
    }

    public class StoreItem
    {
        public string sku;
        public string name;
        public string image_url;
        public string virtual_item_type;
        public Price price;
        public VirtualPrice[] virtual_prices;
        public bool consumable;

        public bool IsConsumable()
        {
            return consumable;
        }
    }

    public class StoreItems
    {
        public StoreItem[] items;
    }

    public class InventoryItem
    {
        public string sku;
    }

    public class InventoryItems
    {
        public InventoryItem[] items;
    }

    public class PurchaseData
    {
        public int order_id;
    }

    public class OrderStatus
    {
        public int order_id;
        public string status;
    }

    public static class XsollaStandIn
    {
        private static readonly HashSet<int> _orders = new HashSet<int>();
        private static readonly HashSet<int> _paid = new HashSet<int>();
        private static int _lastOrderId;

        // A small catalog: a consumable coin pack and a discounted non-consumable pack.
        public static List<StoreItem> Catalog { get; } = new List<StoreItem>
        {
            new StoreItem
            {
                sku = "coins_100", name = "100 coins", image_url = "coins.png", virtual_item_type = "virtual_currency", consumable = true,
                price = new Price { amount = "0.99", amount_without_discount = "0.99", currency = "USD" },
            },
            new StoreItem
            {
                sku = "premium_pack", name = "Premium pack", image_url = "premium.png", virtual_item_type = "non_consumables",
                price = new Price { amount = "4.99", amount_without_discount = "9.99", currency = "USD" },
            },
        };

        public static List<InventoryItem> Inventory { get; } = new List<InventoryItem>();

        public static void MarkOrderPaid(int orderId)
        {
            if (!_orders.Contains(orderId))
            {
                throw new ArgumentException("No such order: " + orderId);
            }
            _paid.Add(orderId);
        }

        internal static int CreateOrder()
        {
            _orders.Add(++_lastOrderId);
            return _lastOrderId;
        }

        internal static bool OrderExists(int orderId)
        {
            return _orders.Contains(orderId);
        }

        internal static bool IsPaid(int orderId)
        {
            return _paid.Contains(orderId);
        }
    }

    public class XsollaStore
    {
        public static XsollaStore Instance { get; } = new XsollaStore();

        public Token Token { get; set; }

        /// <summary>
        /// In this stub the project id and token are ignored and onError is never called; the local
        /// Inventory list comes back in full.
        /// </summary>
        public void GetInventoryItems(string projectId, Action<InventoryItems> onSuccess, Action<Error> onError)
        {
            onSuccess?.Invoke(new InventoryItems { items = XsollaStandIn.Inventory.ToArray() });
        }

        public void GetCatalog(string projectId, Action<StoreItems> onSuccess, Action<Error> onError, int limit, int offset,
            string locale, string additionalFields, string country)
        {
            var items = XsollaStandIn.Catalog;
            var start = Math.Min(offset, items.Count);
            onSuccess?.Invoke(new StoreItems { items = items.GetRange(start, Math.Min(limit, items.Count - start)).ToArray() });
        }

        public void ItemPurchase(string projectId, string itemSku, Action<PurchaseData> onSuccess, Action<Error> onError)
        {
            if (Token == null)
            {
                onError?.Invoke(new Error { errorMessage = "unauthorized" });
            }
            else if (!XsollaStandIn.Catalog.Exists(x => x.sku == itemSku))
            {
                onError?.Invoke(new Error { errorMessage = "item not found: " + itemSku });
            }
            else
            {
                onSuccess?.Invoke(new PurchaseData { order_id = XsollaStandIn.CreateOrder() });
            }
        }

        /// <summary>
        /// This stub only logs the order id, unlike the Xsolla SDK, which opens the payment page
        /// for the order.
        /// </summary>
        public void OpenPurchaseUi(PurchaseData purchaseData)
        {
            Debug.Log("Xsolla stand-in: no payment page is opened for order " + purchaseData.order_id);
        }

        /// <summary>
        /// In this stub an order reads as paid only after a test calls XsollaStandIn.MarkOrderPaid
        /// for it; until then every known order reads as new.
        /// </summary>
        public void CheckOrderStatus(string projectId, int orderId, Action<OrderStatus> onSuccess, Action<Error> onError)
        {
            if (!XsollaStandIn.OrderExists(orderId))
            {
                onError?.Invoke(new Error { errorMessage = "order not found: " + orderId });
                return;
            }
            onSuccess?.Invoke(new OrderStatus { order_id = orderId, status = XsollaStandIn.IsPaid(orderId) ? "paid" : "new" });
        }
    }
}
