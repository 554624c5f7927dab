/*
 * Shows a lock label while the selected recipe needs a higher level than the player has. It sets
 * its own active state from the definition's Level, compared with LevelManager on selection and
 * with the signal's level on LevelUpdatedSignal. SignalBus subscriptions hold while the object is
 * inactive, so a hidden lock can show itself again.
 */
using Game.Managers.CraftManager;
using Game.Managers.LevelManager;
using Game.Managers.LevelManager.Signals;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows.CraftWindow.Signals;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.CraftWindow
{
    public class CraftRecipeLock : MonoBehaviour
    {
        private CraftConfiguration.CraftDef _currentDef;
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
            _signalBus.Subscribe<CraftItemSelectedSignal>(OnDefChanged);
            _signalBus.Subscribe<LevelUpdatedSignal>(OnLevelUpdated);
        }

        private void OnLevelUpdated(LevelUpdatedSignal signal)
        {
            // Ignores level changes until a recipe is selected. For example, a recipe at level 5
            // stays locked at level 4, and reaching level 5 hides the lock, since 5 > 5 is false.
            if (_currentDef != null) gameObject.SetActive(_currentDef.Level > signal.Level);
        }

        private void OnDefChanged(CraftItemSelectedSignal signal)
        {
            _currentDef = signal.CraftDef;
            // The lock shows only when the recipe level is strictly above the current level.
            gameObject.SetActive(_currentDef.Level > _levelManager.GetCurrentLevel());
            // The level number goes as an argument to the localized lock message.
            _text.text = _localizationSystem._("ui.building.button.lock.level", _currentDef.Level.ToString());
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<CraftItemSelectedSignal>(OnDefChanged);
            _signalBus?.TryUnsubscribe<LevelUpdatedSignal>(OnLevelUpdated);
        }
    }
}
