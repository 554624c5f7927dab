/*
 * Shows the selected shop item's picture. On each ShopItemSelectedSignal it loads a sprite from
 * the "Inventory" atlas and puts it on the Image attached to this object. The injected ItemManager
 * is not stored.
 */
using Game.Managers.ItemManager;
using Game.Managers.SpriteAtlasManager;
using Game.UI.Windows.ShopWindow.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.ShopWindow
{
    public class ShopRecipeIcon : MonoBehaviour
    {
        private Image _image;

        private SignalBus _signalBus;
        private SpriteLoader _spriteLoader;

        [Inject]
        public void Construct(SignalBus signalBus, ItemManager itemManager, SpriteLoader spriteLoader)
        {
            _signalBus = signalBus;
            _spriteLoader = spriteLoader;
            _signalBus.Subscribe<ShopItemSelectedSignal>(OnShopDefChanged);

            _image = GetComponent<Image>();
        }

        private void OnShopDefChanged(ShopItemSelectedSignal signal)
        {
            // The sprite is looked up under the item type's enum name in lower case, the same
            // lookup ShopRecipePriceItem uses for its icons.
            _image.sprite = _spriteLoader.GetSpriteFromAtlas("Inventory", signal.ShopDef.ItemType.ToString().ToLower());
        }

        private void OnDestroy()
        {
            _signalBus.Unsubscribe<ShopItemSelectedSignal>(OnShopDefChanged);
        }
    }
}
