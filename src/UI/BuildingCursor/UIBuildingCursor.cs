/*
 * Positions the building cursor element over a world point and shows or hides it by toggling its
 * GameObject. Its close, build and build-and-enable buttons are public fields.
 */
using Game.Managers.CameraManager;
using Game.UI.GameCanvas;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.BuildingCursor
{
    public class UIBuildingCursor : MonoBehaviour, IInitializable
    {
        private MainCamera _mainCamera;
        private RectTransform _rectTransform;
        private RectTransform _canvas;

        public Button ButtonClose;
        public Button ButtonBuild;
        public Button ButtonBuildAndEnable;
        
        [Inject]
        public void Construct(MainCamera mainCamera)
        {
            _mainCamera = mainCamera;
            // UpdatePosition converts using the parent's size, so the cursor is placed relative to
            // its parent rather than to the game canvas.
            _canvas = transform.parent.GetComponent<RectTransform>();
            _rectTransform = transform.GetComponent<RectTransform>();
        }

        public void UpdatePosition(Vector2 position)
        {
            // The 2D position is widened with z = 0 before projecting. The result is an offset
            // from the parent's centre, in the parent's units.
            Vector2 viewportPosition = _mainCamera.GetView().WorldToViewportPoint(position);
            Vector2 proportionalPosition = new(viewportPosition.x * _canvas.sizeDelta.x - _canvas.sizeDelta.x * 0.5f, viewportPosition.y * _canvas.sizeDelta.y - _canvas.sizeDelta.y * 0.5f);
            _rectTransform.anchoredPosition = proportionalPosition;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Initialize()
        {

        }

        private void OnDestroy()
        {

        }

        public bool IsShowing()
        {
            // activeSelf reflects only this object's own flag, so it can report true while an
            // inactive parent hides the cursor.
            return gameObject.activeSelf;
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }
    }
}
