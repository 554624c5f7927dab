/*
 * One row of a building's price: the item's icon and an "owned/required" count, tinted red when
 * the player owns too few. The Pool passes each spawned row its PriceItem through Reinitialize,
 * which sets the icon from the "Inventory" atlas and fills the text. After that, inventory slot
 * signals for the same item type refresh the count.
 */
using Game.Managers.SpriteAtlasManager;
using Game.UI.Windows.InventoryWindow;
using Game.UI.Windows.InventoryWindow.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using PriceItem = Game.Managers.BuildingManager.BuildingConfiguration.PriceItem;

namespace Game.UI.Windows.BuildingWindow
{
	public class BuildingButtonPriceItem : MonoBehaviour
	{
		private InventoryModel   _inventoryModel;
		private Image            _image;
		private PriceItem            _priceItem;
		private SpriteLoader     _spriteLoader;
		private Text             _text;
		private SignalBus _signalBus;

		[Inject]
		public void Construct(InventoryModel inventoryModel, SpriteLoader spriteLoader, SignalBus signalBus)
		{
			_signalBus = signalBus;
			_spriteLoader   = spriteLoader;
			_inventoryModel = inventoryModel;
			_text           = GetComponentInChildren<Text>();
			_image          = GetComponentInChildren<Image>();
			_signalBus.Subscribe<InventorySlotChangedSignal>(OnInventorySlotChanged);
		}

		private void OnInventorySlotChanged(InventorySlotChangedSignal signal)
		{
			// A row with no PriceItem yet skips the update. Signals for other item types are
			// ignored.
			if (_priceItem != null && signal.ItemType == _priceItem.ItemType)
			{
				UpdatePrice();
			}
		}

		private void OnDestroy()
		{
			_signalBus.Unsubscribe<InventorySlotChangedSignal>(OnInventorySlotChanged);
		}

		private void Reinitialize(PriceItem p1)
		{
			_priceItem   = p1;
			_image.sprite = _spriteLoader.GetSpriteFromAtlas("Inventory", p1.ItemType.ToString().ToLower());
			UpdatePrice();
		}

		private void UpdatePrice()
		{
			var curCount = _inventoryModel.GetItemCount(_priceItem.ItemType);
			_text.text = $"{curCount}/{_priceItem.Count}";
			// Example: 3 owned of 5 required shows "3/5" in red, while 5 or more owned shows it in
			// white.
			_text.color = curCount >= _priceItem.Count ? Color.white : new Color(1f, 0.2f, 0.2f);
		}

		public class Pool : MonoMemoryPool<PriceItem, BuildingButtonPriceItem>
		{
			/// <summary>
			/// The pool's own reset runs first, and then the row binds to the new price and
			/// redraws.
			/// </summary>
			protected override void Reinitialize(PriceItem p1, BuildingButtonPriceItem item)
			{
				base.Reinitialize(p1, item);
				item.Reinitialize(p1);
			}
		}
	}
}
