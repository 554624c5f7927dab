/*
 * Shows the selected building's description. Each BuildingItemSelectedSignal passes the
 * definition's Description through the localization system's `_` call and writes the result into
 * the TextMeshProUGUI on this GameObject.
 */
namespace Game.UI.Windows.BuildingWindow
{
    using Game.UI.Windows.BuildingWindow.Signals;
    using Game.Systems.LocalizationSystem;
    using TMPro;
    using UnityEngine;
    using Zenject;

    public class BuildingRecipeDescription : MonoBehaviour
    {
        private LocalizationSystem _localizationManager;
        private SignalBus _signalBus;
        private TextMeshProUGUI _text;

        [Inject]
        public void Construct(LocalizationSystem localizationManager, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _localizationManager = localizationManager;

            _signalBus.Subscribe<BuildingItemSelectedSignal>(OnDefChanged);

            // The text component is looked up once, during injection, so it must already be on
            // this GameObject when the container injects it.
            _text = GetComponent<TextMeshProUGUI>();
        }

        private void OnDefChanged(BuildingItemSelectedSignal signal)
        {
            _text.text = _localizationManager._(signal.BuildingDef.Description);
        }
        
        private void OnDestroy()
        {
            // The null-conditional covers destruction before injection ran, when no bus was ever
            // assigned.
            _signalBus?.TryUnsubscribe<BuildingItemSelectedSignal>(OnDefChanged);
        }
    }
}
