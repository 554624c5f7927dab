/*
 * A single inventory cell that draws an item sprite, a stack count and a durability bar, and
 * reports pointer input. Pressing it fires InventorySlotDownSignal and then raises OnClick, which
 * owners such as InventoryView and InventoryShieldView attach to. Hovering fires the same signal
 * without raising OnClick. Instances come from the nested Zenject memory pools.
 */
using System;
using Game.Managers.SpriteAtlasManager;
using Game.UI.Windows.InventoryWindow.Signals;
using Game.UI.Windows.Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.InventoryWindow.Views
{
	internal class InventorySlotView : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IWindow
	{
		public event Action OnClick;

		private SpriteLoader _spriteLoader;
		private WindowManager _windowManager;

		public TextMeshProUGUI Count;
		public GameObject DurabilityContent;
		public Image DurabilityFiller;
		public Gradient DurabilityGradient;
		public Image Image;
		public Image SelectableRectangle;
		private SignalBus _signalBus;

		public void OnPointerDown(PointerEventData eventData)
		{
			// The signal carries the current OnClick delegate. With no SignalBus injected, the
			// signal is skipped but OnClick still runs.
			this._signalBus?.Fire(new InventorySlotDownSignal() { Exit = OnClick });
			OnClick?.Invoke();
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			this._signalBus?.Fire(new InventorySlotDownSignal() { Exit = OnClick });
		}

		[Inject]
		// Esta declaración es necesaria por Zenject
		public void Construct(SpriteLoader spriteLoader, WindowManager windowManager, SignalBus signalBus)
		{
			this._windowManager = windowManager;
			this._spriteLoader = spriteLoader;
			this._signalBus = signalBus;
			this._windowManager.RegisterWindow(this);
		}

		public void Awake()
		{
			// The selection frame is optional, so SetSelected runs only when it is assigned;
			// SetSelected itself needs the frame.
			if (this.SelectableRectangle != null)
			{
				this.SetSelected(false);
			}

			this.Clear();
		}

		public void Clear()
		{
			this.Count.enabled = false;
			this.Image.enabled = false;

			if (this.DurabilityContent != null)
			{
				this.DurabilityContent.SetActive(false);
			}
		}

		public void Set(int count, ServerDefinitions.ItemType itemType, int durability, int durabilityMax)
		{
			this.Image.enabled = true;
			this.Count.enabled = true;
			// The sprite name is the item type name in lower case, looked up in the Inventory
			// atlas.
			this.Image.sprite = this._spriteLoader.GetSpriteFromAtlas("Inventory", itemType.ToString().ToLower());
			this.Count.text = count.ToString();

			if (this.DurabilityContent != null)
			{
				// The bar is shown only for a positive max durability. Its fill is the durability
				// ratio clamped to 0.05..1, so 30 of 200 gives 0.15 and 0 gives 0.05, and its
				// colour is taken from the gradient at that fill.
				this.DurabilityContent.SetActive(durabilityMax > 0);
				this.DurabilityFiller.fillAmount = Mathf.Clamp(durability / (float)durabilityMax, 0.05f, 1f);
				this.DurabilityFiller.color = this.DurabilityGradient.Evaluate(this.DurabilityFiller.fillAmount);
			}
		}

		public void Show(params object[] args)
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public bool IsShowing()
		{
			return gameObject.activeSelf;
		}

		public void SetSelected(bool flag)
		{
			this.SelectableRectangle.enabled = flag;
		}

		public class PoolPanel : MonoMemoryPool<InventorySlotView> { }

		public class PoolInventory : MonoMemoryPool<InventorySlotView> { }
	}
}
