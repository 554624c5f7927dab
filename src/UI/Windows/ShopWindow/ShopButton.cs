/*
 * Represents one pooled entry of the shop list. The pool hands it a ShopDef; it stores the def,
 * raises ShopDefChanged so the components listening on it redraw their parts, and tints an
 * availability image from ShopManager.IsCanShop. It refreshes that tint when a
 * ShopAviabilityChangedSignal names its item type. It reports pointer-down as OnButtonClick and
 * toggles its own Image to show selection.
 */
using System;
using Game.Managers.ShopManager;
using static Game.Managers.ShopManager.ShopConfiguration;
using Game.Managers.ShopManager.Signals;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.ShopWindow
{
    public class ShopButton : MonoBehaviour,
        IPointerDownHandler
    {
        private bool _isAviable;
        /// <summary>
        /// Image on this same GameObject, used only as the selection highlight by Select and
        /// Deselect.
        /// </summary>
        private Image _selectionImage;
        private ShopDef _ShopDef;
        private ShopList _ShopList;
        private ShopManager _ShopManager;
        private SignalBus _signalBus;
        [SerializeField] private Image AviabilityImage = null;
        [SerializeField] private Color AviableColor;
        [SerializeField] private Color UnaviableColor;

        /// <summary>
        /// Fires on press rather than on release, so the click is reported as soon as the pointer
        /// goes down.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            OnOnButtonClick(this);
        }

        public event Action<ShopButton> OnButtonClick;


        [Inject]
        public void Construct(SignalBus signalBus, ShopManager ShopManager, ShopList ShopList)
        {
            _ShopList = ShopList;
            _signalBus = signalBus;
            _ShopManager = ShopManager;
            _selectionImage = GetComponent<Image>();
            _signalBus.Subscribe<ShopAviabilityChangedSignal>(OnAviabilityChanged);
        }

        private void OnAviabilityChanged(ShopAviabilityChangedSignal signal)
        {
            // Signals for other item types are ignored, as are signals that arrive before the pool
            // has assigned a def.
            if (_ShopDef != null && _ShopDef.ItemType == signal.ItemType)
            {
                UpdateAviability();
            }
        }

        private void UpdateAviability()
        {
            if (_ShopDef != null)
            {
                AviabilityImage.color = _ShopManager.IsCanShop(_ShopDef.ItemType) ? AviableColor : UnaviableColor;
            }
        }

        private void OnDestroy()
        {
            // The null-conditional covers an instance destroyed before Construct ever ran.
            _signalBus?.TryUnsubscribe<ShopAviabilityChangedSignal>(OnAviabilityChanged);
        }

        public event Action<ShopDef> ShopDefChanged;


        /// <summary>
        /// _ShopDef is set before the event fires so listeners that call GetShopDef see the new
        /// def; the tint is updated last.
        /// </summary>
        private void Reinitialize(ShopDef p1)
        {
            _ShopDef = p1;
            InvokeOnShopDefChanged(p1);
            UpdateAviability();
        }

        protected virtual void InvokeOnShopDefChanged(ShopDef obj)
        {
            ShopDefChanged?.Invoke(obj);
        }

        protected virtual void OnOnButtonClick(ShopButton obj)
        {
            OnButtonClick?.Invoke(obj);
        }

        public void Select()
        {
            _selectionImage.enabled = true;
        }

        public void Deselect()
        {
            _selectionImage.enabled = false;
        }

        public ShopDef GetShopDef()
        {
            return _ShopDef;
        }

        #region Nested type: Pool

        public class Pool : MonoMemoryPool<ShopDef, ShopButton>
        {
            protected override void Reinitialize(ShopDef p1, ShopButton item)
            {
                base.Reinitialize(p1, item);
                // Spawn routes its ShopDef here, which pushes it into the button and through
                // ShopDefChanged to every subscribed component.
                item.Reinitialize(p1);
            }
        }

        #endregion
    }
}
