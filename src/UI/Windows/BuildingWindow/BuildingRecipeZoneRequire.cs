/*
 * Zone requirement line for the selected building. If the definition lists required zone tags, it
 * shows a localized message for the first tag, coloured by BuildingAviabilityHandler.IsAviable. If
 * there are no tags, the text is hidden. It recomputes on selection and on availability changes
 * for the selected entity type.
 */
namespace Game.UI.Windows.BuildingWindow
{
    using Game.UI.Windows.BuildingWindow.Signals;
    using Game.Managers.BuildingManager;
    using static Game.Managers.BuildingManager.BuildingConfiguration;
    using Game.Managers.BuildingManager.Signals;
    using Game.Systems.LocalizationSystem;
    using TMPro;
    using UnityEngine;
    using Zenject;

    public class BuildingRecipeZoneRequire : MonoBehaviour
    {
        private BuildingAviabilityHandler _buildingAviability;
        private BuildingDef _currentDef;
        private LocalizationSystem _localizationManager;
        private SignalBus _signalBus;
        private TextMeshProUGUI _text;

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<BuildingItemSelectedSignal>(OnDefChanged);
            _signalBus?.TryUnsubscribe<BuildingAviabilityChangedSignal>(OnAviabilityChanged);
        }

        private void OnAviabilityChanged(BuildingAviabilityChangedSignal obj)
        {
            if (_currentDef != null)
            {
                // Availability changes for other entity types are ignored.
                if (obj.EntityType == _currentDef.EntityType)
                {
                    UpdateState();
                }
            }
        }
        
        [Inject]
        public void Construct(SignalBus signalBus, LocalizationSystem localizationManager, BuildingAviabilityHandler buildingAviability)
        {
            _buildingAviability = buildingAviability;
            _signalBus = signalBus;
            _localizationManager = localizationManager;

            _signalBus.Subscribe<BuildingItemSelectedSignal>(OnDefChanged);
            _signalBus.Subscribe<BuildingAviabilityChangedSignal>(OnAviabilityChanged);
            _text = GetComponent<TextMeshProUGUI>();
        }

        private void OnDefChanged(BuildingItemSelectedSignal signal)
        {
            _currentDef = signal.BuildingDef;
            UpdateState();
        }

        private void UpdateState()
        {
            if (_currentDef != null)
            {
                // Only RequireZoneTags[0] is used. With tags [A, B], the message key is built from
                // A alone.
                if (_currentDef.RequireZoneTags.Length > 0)
                {
                    _text.gameObject.SetActive(true);
                    // This is the same colour pair the price rows use: the first colour when the
                    // building is available, the second when it is not.
                    _text.color = _buildingAviability.IsAviable(_currentDef.EntityType) ? new Color(0.48f, 1f, 0.52f) : new Color(1f, 0.66f, 0.61f);
                    // The key is "ui.build.require_zone." followed by the tag name in lower case,
                    // so each tag needs its own localization entry.
                    _text.text = _localizationManager._("ui.build.require_zone." + _currentDef.RequireZoneTags[0].ToString().ToLower());
                    return;
                }
                
                // _text comes from GetComponent, so this deactivates this component's own
                // GameObject. The signal subscriptions stay in place, so a later selection that
                // has tags turns it back on.
                _text.gameObject.SetActive(false);
            }
        }
    }
}
