/*
 * Shows the selected recipe's name. On each CraftItemSelectedSignal it localizes the definition's
 * Header key into the TextMeshPro text on this object.
 */
using Game.Systems.LocalizationSystem;
using Game.UI.Windows.CraftWindow.Signals;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.CraftWindow
{
    public class CraftRecipeName : MonoBehaviour
    {
        private LocalizationSystem _localizationManager;
        private SignalBus _signalBus;
        private TextMeshProUGUI _text;

        [Inject]
        public void Construct(LocalizationSystem localizationManager, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _localizationManager = localizationManager;
            _signalBus.Subscribe<CraftItemSelectedSignal>(OnCraftDefChanged);
            // The text component is fetched once, at injection, and reused for every selection.
            _text = GetComponent<TextMeshProUGUI>();
        }

        private void OnCraftDefChanged(CraftItemSelectedSignal signal)
        {
            // Header is a localization key, the same key the craft buttons use for their titles.
            _text.text = _localizationManager._(signal.CraftDef.Header);
        }

        private void OnDestroy()
        {
            // The null-conditional call and TryUnsubscribe cover destruction before injection.
            _signalBus?.TryUnsubscribe<CraftItemSelectedSignal>(OnCraftDefChanged);
        }
    }
}
