/*
 * Acts as the craft window's top-level panel. It registers itself with WindowManager at injection,
 * starts hidden when Zenject calls Initialize, and toggles a CanvasGroup together with the
 * GameObject's active state. The hover handlers dim the window to 0.8 alpha when the pointer
 * leaves and restore full opacity when it enters.
 */
using Game.UI.Windows.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Game.UI.Windows.CraftWindow
{
    public class CraftWindow : MonoBehaviour, IWindow, IInitializable, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Fetched in Awake, so Show and Hide depend on Awake having run.
        /// </summary>
        private CanvasGroup _canvasGroup;

        public void Initialize()
        {
            Hide();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Full opacity while the pointer is over the window.
            _canvasGroup.alpha = 1.0f;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Partial opacity while the pointer is outside, which is also the resting look after
            // Show.
            _canvasGroup.alpha = 0.8f;
        }

        public void Show(params object[] args)
        {
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            gameObject.SetActive(true);
            // Reuses the exit handler with a null event to start at 0.8 alpha. The handler does
            // not read its argument.
            OnPointerExit(null);
        }

        public void Hide()
        {
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            // Turning off interactable and blocksRaycasts along with deactivation stops the hidden
            // window from taking input.
            gameObject.SetActive(false);
        }

        public bool IsShowing()
        {
            // Reports only this object's own active flag, not whether its parents are active.
            return gameObject.activeSelf;
        }

        private void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
        }

        [Inject]
        public void Construct(WindowManager windowManager)
        {
            // Registration happens during injection, so WindowManager knows the window before it
            // is first shown.
            windowManager.RegisterWindow(this);
        }
    }
}
