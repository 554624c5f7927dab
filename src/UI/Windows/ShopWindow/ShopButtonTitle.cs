/*
 * Sets the TextMeshPro title of the injected ShopButton each time its ShopDef changes, adding a
 * quantity prefix when the def sells more than one unit.
 */
using static Game.Managers.ShopManager.ShopConfiguration;
using Game.Systems.LocalizationSystem;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.ShopWindow
{
    public class ShopButtonTitle : MonoBehaviour
    {
        private ShopButton _button;
        private LocalizationSystem _localizationSystem;
        private TextMeshProUGUI _text;

        [Inject]
        public void Construct(ShopButton button, LocalizationSystem localizationSystem)
        {
            _localizationSystem = localizationSystem;
            _button = button;
            _button.ShopDefChanged += DefChanged;
            _text = GetComponentInChildren<TextMeshProUGUI>();
        }

        private void DefChanged(ShopDef obj)
        {
            // For Count 3 the text is "3 x " followed by the localized Header; a Count of 1 or
            // less shows the Header alone.
            if (obj.Count > 1)
            {
                _text.text = string.Format("{0} x {1}", obj.Count, _localizationSystem._(obj.Header, false));
            }
            else
            {
                _text.text = _localizationSystem._(obj.Header, false);
            }
        }

        private void OnDestroy()
        {
            _button.ShopDefChanged -= DefChanged;
        }
    }
}
