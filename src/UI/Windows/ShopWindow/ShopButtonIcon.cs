/*
 * Shows the icon for the injected ShopButton's current item and reloads the sprite from the
 * Inventory atlas whenever the button raises ShopDefChanged.
 */
using static Game.Managers.ShopManager.ShopConfiguration;
using Game.Managers.SpriteAtlasManager;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.ShopWindow
{
    public class ShopButtonIcon : MonoBehaviour
    {
        private ShopButton _button;
        private Image _image;
        private SpriteLoader _spriteLoader;

        [Inject]
        public void Construct(ShopButton button, SpriteLoader spriteLoader)
        {
            _spriteLoader = spriteLoader;
            _button = button;
            _button.ShopDefChanged += DefChanged;
            _image = GetComponentInChildren<Image>();
        }

        private void DefChanged(ShopDef obj)
        {
            // An object with no child Image keeps no icon instead of failing.
            if (_image != null)
            {
                // The sprite name is the item type's enum name in lower case, so a value named Abc
                // looks up abc.
                _image.sprite = _spriteLoader.GetSpriteFromAtlas("Inventory", obj.ItemType.ToString().ToLower());
            }
        }

        private void OnDestroy()
        {
            _button.ShopDefChanged -= DefChanged;
        }
    }
}
