/*
 * Shows the selected recipe's item icon. On each CraftItemSelectedSignal it loads a sprite from
 * the "Inventory" atlas and puts it on this object's Image. The injected ItemManager is not
 * stored.
 */
using Game.Managers.ItemManager;
using Game.Managers.SpriteAtlasManager;
using Game.UI.Windows.CraftWindow.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.CraftWindow
{
    public class CraftRecipeIcon : MonoBehaviour
    {
        private Image _image;
        private SignalBus _signalBus;
        private SpriteLoader _spriteLoader;

        [Inject]
        public void Construct(SignalBus signalBus, ItemManager itemManager, SpriteLoader spriteLoader)
        {
            _signalBus = signalBus;
            _spriteLoader = spriteLoader;
            _signalBus.Subscribe<CraftItemSelectedSignal>(OnCraftDefChanged);
            // The Image is fetched once, at injection, and reused for each selection.
            _image = GetComponent<Image>();
        }

        private void OnCraftDefChanged(CraftItemSelectedSignal signal)
        {
            // The sprite name is the item type's name lowercased, so a type named Plank looks up
            // plank. The inventory views use the same naming.
            _image.sprite = _spriteLoader.GetSpriteFromAtlas("Inventory",
                signal.CraftDef.ItemType.ToString().ToLower());
        }

        private void OnDestroy()
        {
            _signalBus.Unsubscribe<CraftItemSelectedSignal>(OnCraftDefChanged);
        }
    }
}
