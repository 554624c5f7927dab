/*
 * Keeps a text label in step with its button's recipe. Each time the button raises
 * CraftDefChanged, the recipe's Description goes through the localization system and is written to
 * the first child Text. The handler is detached on destroy.
 */
using static Game.Managers.CraftManager.CraftConfiguration;
using Game.Systems.LocalizationSystem;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.CraftWindow
{
    public class CraftButtonDescription : UnityEngine.MonoBehaviour
    {
        private CraftButton _button;
        private LocalizationSystem _localizationSystem;
        private Text _text;

        [Inject]
        public void Construct(CraftButton button, LocalizationSystem localizationSystem)
        {
            _localizationSystem = localizationSystem;
            _button = button;
            // The injected button is the one bound in this button's own installer, so the label
            // reacts only to its own button.
            _button.CraftDefChanged += CraftDefChanged;
            _text = GetComponentInChildren<Text>();
        }

        private void CraftDefChanged(CraftDef obj)
        {
            _text.text = _localizationSystem._(obj.Description, false);
        }

        private void OnDestroy()
        {
            _button.CraftDefChanged -= CraftDefChanged;
        }
    }
}
