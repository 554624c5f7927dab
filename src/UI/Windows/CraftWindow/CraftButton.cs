/*
 * Shows one craftable recipe as a pooled list button. The pool hands it a recipe, and it passes
 * that recipe to its child views through CraftDefChanged. It then recolors itself and shows or
 * hides itself based on the craft manager. Availability signals for the same item type refresh it
 * later, and pointer presses are passed on as OnButtonClick.
 */
using System;
using DG.Tweening;
using Game.Managers.CraftManager;
using static Game.Managers.CraftManager.CraftConfiguration;
using Game.Managers.CraftManager.Signals;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.CraftWindow
{
    public class CraftButton : MonoBehaviour, IPointerDownHandler
    {
        /// <summary>
        /// Zenject calls Reinitialize on each spawn, so a reused button takes its new recipe
        /// through the same path as a fresh one.
        /// </summary>
        public class Pool : MonoMemoryPool<CraftDef, CraftButton>
        {
            protected override void Reinitialize(CraftDef p1, CraftButton item)
            {
                base.Reinitialize(p1, item);
                item.Reinitialize(p1);
            }
        }
        private CraftDef _craftDef;
        private CraftManager _craftManager;
        private bool _isAviable;
        private Image _selectionImage;
        private SignalBus _signalBus;
        [SerializeField]
        private Image AviabilityImage;
        [SerializeField]
        private Color AviableColor;
        [SerializeField]
        private Color UnaviableColor;



        public void OnPointerDown(PointerEventData eventData)
        {
            OnOnButtonClick(this);
        }

        public event Action<CraftDef> CraftDefChanged;
        public event Action<CraftButton> OnButtonClick;
        private CraftList _craftList;

        [Inject]
        public void Construct(SignalBus signalBus, CraftManager craftManager, CraftList craftList)
        {
            _craftList = craftList;
            _signalBus = signalBus;
            _craftManager = craftManager;
            // Select and Deselect toggle this Image, so the button's own GameObject must carry an
            // Image.
            _selectionImage = GetComponent<Image>();
            _signalBus.Subscribe<CraftAviabilityChangedSignal>(OnAviabilityChanged);
        }

        private void OnAviabilityChanged(CraftAviabilityChangedSignal signal)
        {
            // Ignores signals for other item types and signals that arrive before the pool has
            // assigned a recipe.
            if (_craftDef != null && _craftDef.ItemType == signal.ItemType)
                UpdateAviability();
        }

        private void UpdateAviability()
        {
            if (_craftDef != null)
            {
                // Visibility follows IsHidden only while the recipe's category is the one the list
                // currently shows. Buttons of other categories keep their active state, but their
                // availability color is still updated.
                if (_craftDef.Category == _craftList.GetCurrentCategory())
                {
                    gameObject.SetActive(!_craftManager.IsHidden(_craftDef));
                }

                AviabilityImage.color = _craftManager.IsCanCraft(_craftDef.ItemType) ? AviableColor : UnaviableColor;
            }
        }

        private void OnDestroy()
        {
            // The null-conditional covers an object destroyed before Construct ran, when no
            // subscription exists.
            _signalBus?.TryUnsubscribe<CraftAviabilityChangedSignal>(OnAviabilityChanged);
        }
        private void Reinitialize(CraftDef p1)
        {
            _craftDef = p1;
            // Listeners such as the description and icon views update before the availability
            // check runs.
            InvokeOnCraftDefChanged(p1);
            UpdateAviability();
        }

        protected virtual void InvokeOnCraftDefChanged(CraftDef obj)
        {
            CraftDefChanged?.Invoke(obj);
        }

        protected virtual void OnOnButtonClick(CraftButton obj)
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

        public CraftDef GetCraftDef()
        {
            return _craftDef;
        }
    }
}
