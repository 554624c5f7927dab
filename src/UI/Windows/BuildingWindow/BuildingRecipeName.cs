/*
 * Shows the selected building's title. Each BuildingItemSelectedSignal runs the definition's
 * Header through the localization system and writes it into the TextMeshProUGUI on this
 * GameObject.
 */
namespace Game.UI.Windows.BuildingWindow
{
    using Game.UI.Windows.BuildingWindow.Signals;
    using Game.Systems.LocalizationSystem;
    using TMPro;
    using UnityEngine;
    using Zenject;

    public class BuildingRecipeName : MonoBehaviour
    {
        private LocalizationSystem _localizationManager;
        private SignalBus _signalBus;
        private TextMeshProUGUI _text;
        
        [Inject]
        public void Construct(SignalBus signalBus, LocalizationSystem localizationManager)
        {
            _signalBus = signalBus;
            _localizationManager = localizationManager;

            _signalBus.Subscribe<BuildingItemSelectedSignal>(OnDefChanged);
            // Looked up once at injection, so the text component must already sit on this
            // GameObject.
            _text = GetComponent<TextMeshProUGUI>();
        }
        
        private void OnDefChanged(BuildingItemSelectedSignal signal)
        {
            _text.text = _localizationManager._(signal.BuildingDef.Header);
        }
        
        private void OnDestroy()
        {
            // The null-conditional handles destruction before injection, when no bus was assigned.
            _signalBus?.TryUnsubscribe<BuildingItemSelectedSignal>(OnDefChanged);
        }
    }
}
