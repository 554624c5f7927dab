/*
 * Keeps a craft button's label in step with its recipe. It listens to the button's CraftDefChanged
 * event and writes the localized Header of the new definition into a child TextMeshPro text.
 */
using Game.Systems.LocalizationSystem;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.CraftWindow
{
    public class CraftButtonTitle : MonoBehaviour
    {
        private CraftButton _button;
        private LocalizationSystem _localizationSystem;
        private TextMeshProUGUI _text;

        [Inject]
        public void Construct(CraftButton button, LocalizationSystem localizationSystem)
        {
            _localizationSystem = localizationSystem;
            _button = button;
            _button.CraftDefChanged += DefChanged;
            // Finds the text in this object or its children once, at injection, before any
            // definition change can arrive.
            _text = GetComponentInChildren<TextMeshProUGUI>();
        }

        private void DefChanged(Managers.CraftManager.CraftConfiguration.CraftDef obj)
        {
            // The header is a localization key, and the display string comes from
            // LocalizationSystem.
            _text.text = _localizationSystem._(obj.Header);
        }

        private void OnDestroy()
        {
            // Unhooks from the button so a destroyed label is not called on later definition
            // changes.
            _button.CraftDefChanged -= DefChanged;
        }
    }
}
