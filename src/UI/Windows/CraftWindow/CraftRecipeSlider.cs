/*
 * Lets the player pick how many copies of the selected recipe to craft. The slider's upper bound
 * is the number of full batches the inventory can pay for, capped at 1000. The bound is recomputed
 * on recipe selection, on any inventory slot change, and when CraftRecipeButton calls UpdateData
 * after a craft. When not even one batch is affordable, the slider is hidden, pinned to 1 and made
 * non-interactable. CraftRecipeButton reads the chosen amount through GetCount.
 */
using Game.Managers.BuildingManager;
using Game.Managers.CraftManager;
using Game.Managers.ItemManager;
using Game.UI.Windows.CraftWindow.Signals;
using Game.UI.Windows.InventoryWindow;
using Game.UI.Windows.InventoryWindow.Signals;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.CraftWindow
{
    public class CraftRecipeSlider : MonoBehaviour
    {
        /// <summary>
        /// The definition currently shown, kept so inventory changes and UpdateData can recompute
        /// limits without a new selection.
        /// </summary>
        private CraftConfiguration.CraftDef _craftDef;
        private InventoryModel _inventoryModel;
        private SignalBus _signalBus;

        [SerializeField] private Slider _slider;

        [SerializeField] private TextMeshProUGUI _text;


        [Inject]
        public void Construct(InventoryModel inventoryModel, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _inventoryModel = inventoryModel;
            _signalBus.Subscribe<CraftItemSelectedSignal>(OnCraftDefChanged);
            _slider.onValueChanged.AddListener(OnSliderValueChanged);
            _signalBus.Subscribe<InventorySlotChangedSignal>(OnInventorySlotChanged);
        }

        private void OnInventorySlotChanged(InventorySlotChangedSignal signal)
        {
            // Inventory changes before any recipe is selected are ignored.
            if (_craftDef == null) return;
            OnCraftDefChangedExt(_craftDef);
        }

        private void OnSliderValueChanged(float arg0)
        {
            // The label shows the rounded value, the same rounding GetCount uses.
            _text.text = Mathf.RoundToInt(arg0).ToString();
        }

        public int GetCount()
        {
            return Mathf.RoundToInt(_slider.value);
        }

        private void OnCraftDefChanged(CraftItemSelectedSignal signal)
        {
            OnCraftDefChangedExt(signal.CraftDef);
        }

        private void OnCraftDefChangedExt(CraftConfiguration.CraftDef craftDef)
        {
            _craftDef = craftDef;
            // A maximum of 0 means not even one batch is affordable. That case takes the hidden
            // branch, which still keeps the value at 1.
            if (GetSliderMaxValue(_craftDef) > 0)
            {
                _slider.minValue = 1;
                // Each recompute resets the chosen amount to 1, so a change in inventory discards
                // the previous slider position.
                _slider.value = 1;
                _slider.maxValue = GetSliderMaxValue(_craftDef);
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

        private int GetSliderMaxValue(CraftConfiguration.CraftDef craftDef)
        {
            var result = int.MaxValue;
            foreach (var priceItem in craftDef.Price)
            {
                // Computes how many whole batches each ingredient allows. For example, 10 owned
                // with 3 needed gives floor(3.33) = 3.
                var count = Mathf.FloorToInt((float) _inventoryModel.GetItemCount(priceItem.ItemType) /
                                             (float) priceItem.Count);
                // The scarcest ingredient sets the limit. With 10/3 and 5/2, the limits are 3 and
                // 2, so the maximum is 2.
                if (count < result) result = count;
            }

            // Do not exceed 1000
            if (result > 1000) result = 1000;
            // A definition with an empty Price keeps int.MaxValue until the cap, so it ends at
            // 1000.
            return result;
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<CraftItemSelectedSignal>(OnCraftDefChanged);
            _signalBus?.TryUnsubscribe<InventorySlotChangedSignal>(OnInventorySlotChanged);
            // Removes the slider listener along with the signal subscriptions.
            _slider.onValueChanged.RemoveListener(OnSliderValueChanged);
        }

        /// <summary>
        /// Public entry for CraftRecipeButton to refresh the limits for the current recipe after a
        /// craft attempt.
        /// </summary>
        public void UpdateData()
        {
            if (_craftDef == null) return;
            OnCraftDefChangedExt(_craftDef);
        }
    }
}
