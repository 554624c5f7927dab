/*
 * Overlay that is active while the selected building has reached its build limit. It records the
 * selected definition and compares Limit against ChildManager.GetChildCount for that type. It
 * re-checks whenever the count for that type changes or all counts are reset.
 */
namespace Game.UI.Windows.BuildingWindow
{
    using System;
    using Game.UI.Windows.BuildingWindow.Signals;
    using static Game.Managers.BuildingManager.BuildingConfiguration;
    using Game.Managers.ChildManager;
    using Game.Systems.LocalizationSystem;
    using TMPro;
    using UnityEngine;
    using Zenject;

    public class BuildingRecipeLimitLock : MonoBehaviour
    {
        private ChildManager _childManager;
        /// <summary>
        /// Stays null until the first selection, and both count handlers do nothing until then.
        /// </summary>
        private BuildingDef _currentDef;
        private LocalizationSystem _localizationSystem;
        private SignalBus _signalBus;

        [SerializeField] private TextMeshProUGUI _text;

        [Inject]
        public void Construct(ChildManager childManager, LocalizationSystem localizationSystem, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _childManager = childManager;
            _localizationSystem = localizationSystem;

            _signalBus.Subscribe<BuildingItemSelectedSignal>(OnDefChanged);
            _signalBus.Subscribe<ChildCountUpdatedSignal>(OnChildCountUpdated);
            _signalBus.Subscribe<Managers.ChildManager.ChildCountResetSignal>(ChildCountResetInternal);
        }

        private void ChildCountResetInternal()
        {
            // The reset signal carries no type, so the current definition is re-checked whichever
            // type was reset.
            if (_currentDef != null) gameObject.SetActive(_currentDef.Limit <= _childManager.GetChildCount(_currentDef.EntityType));
        }
        
        private void OnChildCountUpdated(ChildCountUpdatedSignal signal)
        {
            if (_currentDef != null)
            {
                // Count updates for other entity types are ignored, because they cannot change
                // this definition's count.
                if (_currentDef.EntityType == signal.EntityType)
                {
                    gameObject.SetActive(_currentDef.Limit <= _childManager.GetChildCount(signal.EntityType));
                }
            }
        }

        private void OnDefChanged(BuildingItemSelectedSignal signal)
        {
            _currentDef = signal.BuildingDef;
            // The lock shows once the count reaches the limit. With Limit 3, a count of 3 or more
            // activates it and a count of 2 hides it.
            gameObject.SetActive(_currentDef.Limit <= _childManager.GetChildCount(_currentDef.EntityType));
            _text.text = _localizationSystem._("ui.building.button.lock.limit");
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<BuildingItemSelectedSignal>(OnDefChanged);
            _signalBus?.TryUnsubscribe<ChildCountUpdatedSignal>(OnChildCountUpdated);
            _signalBus?.TryUnsubscribe<Managers.ChildManager.ChildCountResetSignal>(ChildCountResetInternal);
        }
    }
}
