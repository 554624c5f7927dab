/*
 * A text label placed on the game canvas over a world position. The nested pool passes the message
 * and position on spawn, and Reinitialize sets the text and converts the position once. The pool
 * defines no despawn hook, so a label keeps its text and position until its next spawn.
 */
using Game.Managers.CameraManager;
using Game.UI.GameCanvas;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.CriticalDamage
{
    public class UITextLabelDamage : MonoBehaviour
    {
        private RectTransform _canvas;
        private MainCamera _mainCamera;
        private RectTransform _rectTransform;

        [SerializeField] private TextMeshProUGUI _text;

        [Inject]
        public void Construct(MainCamera mainCamera, UIGameCanvas gameCanvas)
        {
            _canvas = gameCanvas.GetComponent<RectTransform>();
            _mainCamera = mainCamera;
            _rectTransform = GetComponent<RectTransform>();
        }

        /// <summary>
        /// The damage label manager tweens this transform's anchored position.
        /// </summary>
        public RectTransform GetRectTransform()
        {
            return _rectTransform;
        }

        public void SetRelativePosition(Vector3 worldPosition)
        {
            Vector2 viewportPosition = _mainCamera.GetView().WorldToViewportPoint(worldPosition);
            // The result is relative to the canvas centre. For example, viewport (0.25, 1) on an
            // 800x600 canvas gives (-200, 300).
            Vector2 proportionalPosition = new(viewportPosition.x * _canvas.sizeDelta.x - _canvas.sizeDelta.x * 0.5f, viewportPosition.y * _canvas.sizeDelta.y - _canvas.sizeDelta.y * 0.5f);
            _rectTransform.anchoredPosition = proportionalPosition;
        }

        public void Reinitialize(string message, Vector3 worldPosition)
        {
            _text.text = message;
            SetRelativePosition(worldPosition);
        }

        public class Pool : MonoMemoryPool<string, Vector3, UITextLabelDamage>
        {
            protected override void Reinitialize(string message, Vector3 worldPosition, UITextLabelDamage item)
            {
                base.Reinitialize(message, worldPosition, item);
                item.Reinitialize(message, worldPosition);
            }
        }
    }
}
