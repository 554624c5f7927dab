/*
 * Keeps an icon in step with its button's recipe. On each CraftDefChanged it loads a sprite from
 * the "Inventory" atlas, named after the lowercased item type, and detaches the handler on
 * destroy.
 */
using static Game.Managers.CraftManager.CraftConfiguration;
using Game.Managers.SpriteAtlasManager;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.CraftWindow
{
    public class CraftButtonIcon : UnityEngine.MonoBehaviour
    {
        private CraftButton _button;
        private Image _image;
        private SpriteLoader _spriteLoader;

        [Inject]
        public void Construct(CraftButton button, SpriteLoader spriteLoader)
        {
            _spriteLoader = spriteLoader;
            _button = button;
            _button.CraftDefChanged += DefChanged;
            _image = GetComponentInChildren<Image>();
        }

        private void DefChanged(CraftDef obj)
        {
            // With no child Image found, recipe changes are ignored rather than failing. An item
            // type named Axe would look up the sprite axe.
            if (_image != null)
                _image.sprite = _spriteLoader.GetSpriteFromAtlas("Inventory", obj.ItemType.ToString().ToLower());
        }

        private void OnDestroy()
        {
            _button.CraftDefChanged -= DefChanged;
        }
    }
}
