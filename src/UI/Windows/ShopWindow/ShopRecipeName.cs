/*
 * Shows the localized header of the selected shop item in this object's TextMeshPro text. It
 * updates on every ShopItemSelectedSignal and unsubscribes when destroyed.
 */
using Game.Systems.LocalizationSystem;
using Game.UI.Windows.ShopWindow.Signals;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.ShopWindow
{
    public class ShopRecipeName : MonoBehaviour
    {
        private LocalizationSystem _localizationManager;
        private SignalBus _signalBus;
        private TextMeshProUGUI _text;

        [Inject]
        public void Construct(LocalizationSystem localizationManager, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _localizationManager = localizationManager;
            _signalBus.Subscribe<ShopItemSelectedSignal>(OnShopDefChanged);
            _text = GetComponent<TextMeshProUGUI>();
        }

        private void OnShopDefChanged(ShopItemSelectedSignal signal)
        {
            // The header is localized with false as the second argument, unlike the description,
            // which passes true.
            _text.text = _localizationManager._(signal.ShopDef.Header, false);
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<ShopItemSelectedSignal>(OnShopDefChanged);
        }
    }
}
