/*
 * Buy button for the selected shop item. It tracks the current item from ShopItemSelectedSignal
 * and enables itself through ShopManager.IsCanShop. On click it asks ShopManager to buy the
 * slider's count, and a successful request plays a short fill animation while the button stays
 * disabled. Availability signals for the current item's type also toggle it. The slider is
 * refreshed after each click so its range matches the new coin total.
 */
using System;
using DG.Tweening;
using Game.Managers.ShopManager;
using Game.Managers.ShopManager.Signals;
using Game.UI.Windows.ShopWindow.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.ShopWindow
{
    public class ShopRecipeButton : MonoBehaviour
    {
        private Button _button;
        private ShopConfiguration.ShopDef _currentDef;

        [SerializeField] private Image _fill;
        private ShopManager _ShopManager;
        private ShopRecipeSlider _ShopRecipeSlider;

        private SignalBus _signalBus;

        [Inject]
        public void Construct(ShopManager ShopManager,
            ShopRecipeSlider ShopSlider, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _ShopRecipeSlider = ShopSlider;
            _ShopManager = ShopManager;
            _signalBus.Subscribe<ShopItemSelectedSignal>(OnShopItemSelected);
            _signalBus.Subscribe<ShopAviabilityChangedSignal>(OnShopAviabilityChanged);
            _button = GetComponent<Button>();
            _button.onClick.AddListener(OnShopButtonClick);
        }

        private void OnShopButtonClick()
        {
            // The interactable check blocks clicks during the fill animation, when the button is
            // disabled.
            if (_button.interactable)
            {
                if (_ShopManager.RequestShop(_currentDef, _ShopRecipeSlider.GetCount())) ShowFillAnimation();
                _ShopRecipeSlider.UpdateData();
            }
        }

        private void ShowFillAnimation()
        {
            _button.interactable = false;
            // Tweens the fill from its current amount to 1 over 0.2 seconds, then resets it to 0
            // and rechecks availability, so the button comes back on only if another purchase is
            // allowed.
            DOTween.To(() => _fill.fillAmount, x => _fill.fillAmount = x, 1f, 0.2f)
                .OnComplete(() =>
                {
                    _fill.fillAmount = 0;
                    CheckAviability();
                });
        }

        private void OnShopAviabilityChanged(ShopAviabilityChangedSignal signal)
        {
            if (_currentDef != null)
            {
                // Signals for other item types are ignored. With no item selected yet, any
                // availability signal disables the button.
                if (signal.ItemType == _currentDef.ItemType) _button.interactable = signal.Aviable;
            }
            else
            {
                _button.interactable = false;
            }
        }

        private void OnShopItemSelected(ShopItemSelectedSignal signal)
        {
            _currentDef = signal.ShopDef;
            CheckAviability();
        }

        private void CheckAviability()
        {
            _button.interactable = _ShopManager.IsCanShop(_currentDef);
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<ShopItemSelectedSignal>(OnShopItemSelected);
            _signalBus?.TryUnsubscribe<ShopAviabilityChangedSignal>(OnShopAviabilityChanged);
        }
    }
}
