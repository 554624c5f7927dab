/*
 * Lets the player choose how many of the selected shop item to buy, from 1 up to what the current
 * coins can pay for. The range is recomputed on each item selection, on each coin update, and when
 * the buy button calls UpdateData after a purchase. GetCount gives the buy button the rounded
 * slider value.
 */
using System;
using Game.Managers.CoinsManager;
using Game.Managers.ShopManager;
using Game.UI.Windows.InventoryWindow;
using Game.UI.Windows.ShopWindow.Signals;
using ServerDefinitions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.ShopWindow
{
    public class ShopRecipeSlider : MonoBehaviour
    {
        private ShopConfiguration.ShopDef _ShopDef;

        private InventoryModel _inventoryModel;
        private SignalBus _signalBus;

        [SerializeField] private Slider _slider;

        [SerializeField] private TextMeshProUGUI _text;
        private CoinsManager _coinsManager;

        [Inject]
        public void Construct(InventoryModel inventoryModel, SignalBus signalBus, CoinsManager coinsManager)
        {
            _coinsManager = coinsManager;
            _signalBus = signalBus;
            _inventoryModel = inventoryModel;
            _signalBus.Subscribe<ShopItemSelectedSignal>(OnShopDefChanged);
            _slider.onValueChanged.AddListener(OnSliderValueChanged);
            _signalBus.Subscribe<CoinsUpdatedSignal>(OnCoinsUpdated);
        }

        private void OnCoinsUpdated(CoinsUpdatedSignal signal)
        {
            if (_ShopDef != null) OnShopDefChangedExt(_ShopDef);
        }

        private void OnSliderValueChanged(float arg0)
        {
            // The label and GetCount both round, so the number shown matches the number bought
            // even when the slider value is not whole.
            _text.text = Mathf.RoundToInt(arg0).ToString();
        }

        public int GetCount()
        {
            return Mathf.RoundToInt(_slider.value);
        }

        private void OnShopDefChanged(ShopItemSelectedSignal signal)
        {
            OnShopDefChangedExt(signal.ShopDef);
        }

        private void OnShopDefChangedExt(ShopConfiguration.ShopDef ShopDef)
        {
            _ShopDef = ShopDef;
            // A maximum of 0 means not even one unit is affordable, so the slider is hidden and
            // the count stays at 1.
            if (GetSliderMaxValue(_ShopDef) > 0)
            {
                _slider.minValue = 1;
                // Every recompute resets the choice to 1, so a coin update or a purchase drops a
                // larger choice back to 1.
                _slider.value = 1;
                _slider.maxValue = GetSliderMaxValue(_ShopDef);
                _slider.interactable = true;
                _slider.gameObject.SetActive(true);
            }
            else
            {
                _slider.minValue = 1;
                _slider.value = 1;
                _slider.maxValue = 1;
                _slider.interactable = false;
                _slider.gameObject.SetActive(false);
            }
        }

        private int GetSliderMaxValue(ShopConfiguration.ShopDef ShopDef)
        {
            // Float division, then floored: 250 coins at a price of 100 gives 2.5, so at most 2
            // units.
            return Mathf.FloorToInt(_coinsManager.GetCoins() / (float) ShopDef.Price);
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<ShopItemSelectedSignal>(OnShopDefChanged);
            _signalBus?.TryUnsubscribe<CoinsUpdatedSignal>(OnCoinsUpdated);
            _slider.onValueChanged.RemoveListener(OnSliderValueChanged);
        }

        public void UpdateData()
        {
            OnShopDefChangedExt(_ShopDef);
        }
    }
}
