/*
 * Window shell for building selection. It registers with WindowManager on injection and starts
 * hidden through Initialize. Show and Hide switch both its activity and its CanvasGroup input
 * settings. Pointer enter and exit move it between full and reduced opacity, and three methods
 * pass a provider name to AuthManager.Auth.
 */
namespace Game.UI.Windows.BuildingWindow
{
    using Game.Managers.AuthManager;
    using Game.UI.Windows.Interfaces;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using Zenject;

    public class BuildingWindow : MonoBehaviour, IWindow, IInitializable, IPointerEnterHandler, IPointerExitHandler
    {
        private AuthManager _authManager;
        private CanvasGroup _canvasGroup;

        public void Initialize()
        {
            // Hide uses _canvasGroup, which Awake sets.
            Hide();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _canvasGroup.alpha = 1f;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // When the pointer leaves, alpha drops to 0.8, so the window is slightly see-through
            // unless it is hovered.
            _canvasGroup.alpha = 0.8f;
        }

        public void Show(params object[] args)
        {
            // Re-enables the input that Hide turns off, so only a shown window takes clicks and
            // raycasts.
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            gameObject.SetActive(false);
        }

        public bool IsShowing()
        {
            // activeSelf reads only this object's own flag, not whether its parents are active.
            return gameObject.activeSelf;
        }

        private void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
        }
        
        [Inject]
        public void Construct(WindowManager windowManager, AuthManager authManager)
        {
            _authManager = authManager;

            windowManager.RegisterWindow(this);
        }

        public void FacebookAuthRequest()
        {
            _authManager.Auth("facebook");
        }

        public void DiscordAuthRequest()
        {
            _authManager.Auth("discord");
        }

        public void GoogleAuthRequest()
        {
            _authManager.Auth("google");
        }
    }
}
