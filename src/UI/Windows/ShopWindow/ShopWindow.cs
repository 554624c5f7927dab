/*
 * Controls the shop window's visibility. It registers with WindowManager at injection and hides
 * itself on Initialize. Showing and hiding toggle the GameObject together with the CanvasGroup's
 * input flags. While shown, the window is slightly transparent and turns fully opaque while the
 * pointer is over it.
 */
using Game.UI.Windows.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Game.UI.Windows.ShopWindow
{
    public class ShopWindow : MonoBehaviour, IWindow, IInitializable, IPointerEnterHandler, IPointerExitHandler
    {
        private CanvasGroup _canvasGroup;

        public void Initialize()
        {
            Hide();
        }

        public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
        {
            _canvasGroup.alpha = 1f;
        }

        public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
        {
            _canvasGroup.alpha = 0.8f;
        }

        public void Show(params object[] args)
        {
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            gameObject.SetActive(true);
            // Starts at the 0.8 alpha of the pointer-outside state; OnPointerExit ignores its
            // argument, so null is passed.
            OnPointerExit(null);
        }

        public void Hide()
        {
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            gameObject.SetActive(false);
        }

        public bool IsShowing()
        {
            // Uses activeSelf, so the window counts as showing even when a parent is inactive.
            return gameObject.activeSelf;
        }

        private void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
        }

        [Inject]
        public void Construct(WindowManager windowManager)
        {
            windowManager.RegisterWindow(this);
        }
    }
}
