/*
 * Shows the localized description of the selected shop item, rewriting this object's TextMeshPro
 * text on every ShopItemSelectedSignal. Construct subscribes and caches the text component, and
 * OnDestroy unsubscribes.
 */
using System;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows.ShopWindow.Signals;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.ShopWindow
{
    public class ShopRecipeDescription : MonoBehaviour
    {
        private LocalizationSystem _localizationManager;
        private SignalBus _signalBus;

        private TextMeshProUGUI _text;

        [Inject]
        public void Construct(SignalBus signalBus, LocalizationSystem localizationManager)
        {
            _signalBus = signalBus;
            _localizationManager = localizationManager;
            _signalBus.Subscribe<ShopItemSelectedSignal>(OnShopDefChanged);
            _text = GetComponent<TextMeshProUGUI>();
        }

        private void OnShopDefChanged(ShopItemSelectedSignal signal)
        {
            // The description passes true as the second argument, while ShopRecipeName passes
            // false for the header.
            _text.text = _localizationManager._(signal.ShopDef.Description, true);
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<ShopItemSelectedSignal>(OnShopDefChanged);
        }
    }
}
