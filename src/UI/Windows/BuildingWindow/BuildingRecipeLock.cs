/*
 * Level lock overlay, active while the selected building's required Level is above the player's
 * level. On selection it asks LevelManager for the current level. Later LevelUpdatedSignal values
 * are compared directly, without asking the manager again.
 */
namespace Game.UI.Windows.BuildingWindow
{
    using System;
    using Game.UI.Windows.BuildingWindow.Signals;
    using static Game.Managers.BuildingManager.BuildingConfiguration;
    using Game.Managers.LevelManager;
    using Game.Managers.LevelManager.Signals;
    using Game.Systems.LocalizationSystem;
    using TMPro;
    using UnityEngine;
    using Zenject;

    public class BuildingRecipeLock : MonoBehaviour
    {
        /// <summary>
        /// Null until a building is selected, so level updates that arrive before then leave the
        /// overlay unchanged.
        /// </summary>
        private BuildingDef _currentDef;
        private LevelManager _levelManager;
        private LocalizationSystem _localizationSystem;
        private SignalBus _signalBus;

        [SerializeField] private TextMeshProUGUI _text;

        [Inject]
        public void Construct(LevelManager levelManager, LocalizationSystem localizationSystem, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _localizationSystem = localizationSystem;
            _levelManager = levelManager;

            _signalBus.Subscribe<BuildingItemSelectedSignal>(OnDefChanged);
            _signalBus.Subscribe<LevelUpdatedSignal>(OnLevelUpdated);
        }

        private void OnLevelUpdated(LevelUpdatedSignal signal)
        {
            if (_currentDef != null)
            {
                // The comparison is strict. With Level 5, the lock shows at player levels 1 to 4
                // and hides from level 5 onward.
                gameObject.SetActive(_currentDef.Level > signal.Level);
            }
        }

        private void OnDefChanged(BuildingItemSelectedSignal signal)
        {
            _currentDef = signal.BuildingDef;
            gameObject.SetActive(_currentDef.Level > _levelManager.GetCurrentLevel());
            // The required level goes to the localization call as an extra argument along with the
            // lock text key.
            _text.text = _localizationSystem._("ui.building.button.lock.level", _currentDef.Level.ToString());
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<BuildingItemSelectedSignal>(OnDefChanged);
            _signalBus?.TryUnsubscribe<LevelUpdatedSignal>(OnLevelUpdated);
        }
    }
}
