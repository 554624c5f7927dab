/*
 * Builds the premium market page from the store service and handles purchases. On every login
 * token change, the page sets the store token, loads the user's inventory and then the catalog,
 * and rebuilds one widget per catalog item, so the inventory is known before buy buttons are
 * enabled. A buy click sends an analytics signal and shows the auth window if the user is not
 * authenticated. Otherwise it creates an order, opens the payment UI and polls the order status
 * every two seconds until it is paid or done. It then fires purchase analytics and disables the
 * buy button of non-consumable items.
 */
using System.Collections;
using System.Linq;
using Game.Helpers;
using Game.Managers.AsyncManager;
using Game.Managers.AuthManager;
using Game.Managers.CurrencyManager;
using Game.Managers.GameManager;
using Game.UI.Windows;
using Game.UI.Windows.AuthWindow;
using UnityEngine;
using Xsolla.Core;
using Xsolla.Login;
using Xsolla.Store;
using Zenject;

namespace Game.UI.PremiumMarket
{
    public class PremiumMarketItemsPage : MonoBehaviour 
    {
        public Transform WidgetsContainer;
        public GameObject WidgetPrefab;

        private AuthManager _authManager;

        private CurrencyManager _currencyManager;

        private GameManager _gameManager;

        private InventoryItems _inventoryItems;

        private SignalBus _signalBus;

        private WindowManager _windowManager;

        void Start() 
        {
            // The handler is added in Start and removed in OnDestroy, so the catalog reloads on
            // every token change while this page exists. Nothing loads before the first change.
            XsollaLogin.Instance.TokenChanged += OnTokenChanged;
        }

        void OnDestroy() 
        {
            XsollaLogin.Instance.TokenChanged -= OnTokenChanged;
        }

        [Inject]
        public void Construct(AuthManager authManager, WindowManager windowManager, SignalBus signalBus, GameManager gameManager, CurrencyManager currencyManager)
        {
            _currencyManager = currencyManager;
            _gameManager = gameManager;
            _signalBus = signalBus;
            _windowManager = windowManager;
            _authManager = authManager;
        }

        private void OnTokenChanged()
        {
            Debug.Log("Request shop..");
            OnAuthenticationSuccess(XsollaLogin.Instance.Token.ToString());
        }

        private void OnAuthenticationSuccess(string token)
        {
            // The store token is taken from the login token before the inventory request is made.
            XsollaStore.Instance.Token = new Token(token, true);
            XsollaStore.Instance.GetInventoryItems(XsollaSettings.StoreProjectId, OnGetInventoryItems, OnError);
        }

        private void OnGetInventoryItems(InventoryItems obj)
        {
            // Kept for the buy-button check in OnItemsRequestSuccess. The catalog is requested
            // only from here, so this field is set before widgets are built.
            _inventoryItems = obj;

            XsollaStore.Instance.GetCatalog(
                XsollaSettings.StoreProjectId,
                OnItemsRequestSuccess,
                OnError,
                50,
                0,
                null,
                "long_description",
                null);
        }

        private void OnItemsRequestSuccess(StoreItems storeItems)
        {
            // Old widgets are destroyed first so that repeated token changes don't stack duplicate
            // entries. Destroy takes effect at the end of the frame, after the new widgets have
            // been created.
            foreach (var widget in WidgetsContainer.GetComponentsInChildren<PremiumItemWidget>())
            {
                Destroy(widget.gameObject);
            }

            foreach (var storeItem in storeItems.items)
            {
                var widgetObject = Instantiate(WidgetPrefab, WidgetsContainer, false);
                var widget = widgetObject.GetComponent<PremiumItemWidget>();
                widget.Sku = storeItem.sku;
                widget.NameText.text = storeItem.name;

                if (storeItem.price != null)
                {
                    var price = storeItem.price;
                    widget.PriceText.text = $"{price.amount} {price.currency}";
                    // The discount is the fraction saved against the undiscounted price. For
                    // example, 10.00 reduced to 7.50 gives 0.25, shown as -25%. A value of 1% or
                    // less counts as no discount and hides both discount elements.
                    var discount = (price.GetAmountWithoutDiscount() - price.GetAmount())/price.GetAmountWithoutDiscount();
                    if (discount > 0.01f)
                    {
                        var discountInt = Mathf.RoundToInt(discount*100);
                        widget.Discount.SetActive(true);
                        widget.DiscountText.text = $"-{discountInt}%";
                        widget.WithoutDiscount.SetActive(true);
                        widget.WithoutDiscountText.text = $"{price.amount_without_discount} {price.currency}";
                    }
                    else
                    {
                        widget.Discount.SetActive(false);
                        widget.WithoutDiscount.SetActive(false);                        
                    }
                }
                else if (storeItem.virtual_prices != null)
                {
                    // Items without a real-money price show their default virtual price by name
                    // and amount. If neither kind of price exists, the price text keeps the
                    // prefab's value.
                    var price = storeItem.virtual_prices.First(x => x.is_default);
                    widget.PriceText.text = $"{price.name}: {price.amount}";
                }

                // Consumables can always be bought; any other item can be bought only while no
                // inventory entry has the same SKU.
                widget.BuyButton.interactable = storeItem.IsConsumable() || _inventoryItems.items.All(x=>x.sku != storeItem.sku);
                // foreach gives each iteration its own storeItem, so every button's lambda buys
                // and reports its own item.
                widget.BuyButton.onClick.AddListener(() =>
                {
                    _signalBus.Fire(new SimpleAnalyticsSignal
                    {
                        Category = "market",
                        Action = "press_buy_button",
                        EventName = "press_buy_button",
                        Parameters = new System.Collections.Generic.Dictionary<string, string>() { { "target", storeItem.sku } }
                    });

                    // The analytics signal fires before the auth check, so the press is recorded
                    // even when the auth window is shown instead of a purchase starting.
                    if (!_authManager.IsAuthenticated())
                    {
                        _windowManager.Show<AuthWindow>();
                        return;
                    }

                    XsollaStore.Instance.ItemPurchase(
                        XsollaSettings.StoreProjectId,
                        storeItem.sku,
                        data => OnOrderCreateSuccess(data, storeItem),
                        OnError);
                });

                ImageLoader.Instance.GetImageAsync(
                    storeItem.image_url,
                    (url, sprite) =>
                    {
                        widget.IconImage.sprite = sprite;
                    }
                );
            }
        }

        private void OnOrderCreateSuccess(PurchaseData purchaseData, StoreItem storeItem)
        {
            XsollaStore.Instance.OpenPurchaseUi(purchaseData);

            // The poll runs as a coroutine on this component, so it stops if the page's GameObject
            // is destroyed or deactivated.
            StartCoroutine(TrackOrderStatus(purchaseData, storeItem));
        }

        private IEnumerator TrackOrderStatus(PurchaseData purchaseData, StoreItem storeItem)
        {
            // This flag is set inside the status callback. The loop checks it again only after
            // each two-second wait, so a status request goes out every two seconds until a paid or
            // done status arrives.
            var isDone = false;

            while (!isDone)
            {
                XsollaStore.Instance.CheckOrderStatus(
                    XsollaSettings.StoreProjectId,
                    purchaseData.order_id,
                    status =>
                    {
                        if (status.status == "paid" || status.status == "done")
                        {
                            isDone = true;

                            _signalBus.Fire(new BusinessAnalyticsSignal
                            {
                                Currency = storeItem.price.currency, Amount = storeItem.price.GetAmount(), ItemType = storeItem.virtual_item_type, ItemId = storeItem.sku, CartType = "default_cart"
                            });

                            // Parses the price currency code into CurrencyType, ignoring case. A
                            // code with no matching enum name makes Enum.Parse throw.
                            var currencyType = (CurrencyManager.CurrencyType)System.Enum.Parse(typeof(CurrencyManager.CurrencyType), storeItem.price.currency, true);

                            // The reported price is the item amount converted by the currency
                            // manager for its currency type, sent as a string.
                            _signalBus.Fire(new PostServerAnalyticsSignal
                            {
                                EventName = "purchase",
                                Parameters = new System.Collections.Generic.Dictionary<string, string>()
                                {
                                    {"productId", storeItem.sku},
                                    {"revenueType", "purchase" },
                                    {"price", _currencyManager.GetValue(currencyType, storeItem.price.GetAmount()).ToString() },
                                    {"quantity", "1"}
                                }
                            });

                            OnPurchaseSuccess(storeItem);
                        }
                    },
                    error => OnError(error));

                yield return new WaitForSeconds(2.0f);
            }
        }

        private void OnPurchaseSuccess(StoreItem storeItem)
        {
            Debug.Log("Purchase successful");

            // Consumables stay buyable. For any other item, every widget under this page with the
            // same SKU has its button disabled, which matches the inventory rule used when the
            // widgets are built.
            if (!storeItem.IsConsumable())
            {
                GetComponentsInChildren<PremiumItemWidget>()
                    .Where(x => x.Sku == storeItem.sku)
                    .ForEach(x => x.BuyButton.interactable = false);
            }
        }

        private void OnError(Error error)
        {
            // Errors from every store request on this page only produce a log entry.
            Debug.LogError($"Error message: {error.errorMessage}");
        }


    }
}
