/*
 * Keeps a Text under this object in step with the Description of whichever ShopDef the injected
 * ShopButton holds, redrawing on each ShopDefChanged event.
 */
using static Game.Managers.ShopManager.ShopConfiguration;
using Game.Systems.LocalizationSystem;
using UnityEngine;
using Zenject;
using Text = UnityEngine.UI.Text;

namespace Game.UI.Windows.ShopWindow
{
    public class ShopButtonDescription : MonoBehaviour
    {
        private ShopButton _button;
        private LocalizationSystem _localizationSystem;
        private Text _text;

        [Inject]
        public void Construct(ShopButton button, LocalizationSystem localizationSystem)
        {
            _localizationSystem = localizationSystem;
            _button = button;
            _button.ShopDefChanged += ShopDefChanged;
            _text = GetComponentInChildren<Text>();
        }


        private void ShopDefChanged(ShopDef obj)
        {
            // The Description goes through the localization system's _ member, with false as the
            // second argument.
            _text.text = _localizationSystem._(obj.Description, false);
        }

        private void OnDestroy()
        {
            // Detaching stops the pooled button from calling into a destroyed component.
            _button.ShopDefChanged -= ShopDefChanged;
        }
    }
}
