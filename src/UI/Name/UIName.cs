/*
 * Pooled nameplate that follows an entity on screen. The nested Pool passes the entity in on spawn
 * and clears it on despawn. While a target is set, each LateUpdate projects the name anchor
 * through the main camera into game-canvas coordinates. Callers set the text and color through
 * SetName and SetColor, and neither is reset between spawns.
 */
using Game.Managers.CameraManager;
using Game.Managers.EntityManager.Entities;
using Zenject;
using TMPro;
using UnityEngine;
using Game.UI.GameCanvas;

namespace Game.UI.Name
{
    public class UIName : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;
        private RectTransform _canvas;
        private MainCamera _mainCamera;
        private RectTransform _rectTransform;
        private IEntity _target;

        [Inject]
        public void Construct(MainCamera mainCamera, UIGameCanvas gameCanvas)
        {
            _canvas = gameCanvas.GetComponent<RectTransform>();
            _mainCamera = mainCamera;
            _rectTransform = GetComponent<RectTransform>();
        }

        private void LateUpdate()
        {
            if (_target != null) {
                // Entities that implement INamePositionProvider choose the point. Otherwise the
                // name sits half a unit above the transform.
                Vector3 targetWorldPosition = (_target as INamePositionProvider)?.GetNamePosition() ?? (_target.GetTransform().position + Vector3.up * 0.5f);

                var viewportPosition = (Vector2)_mainCamera.GetView().WorldToViewportPoint(targetWorldPosition);
                // Viewport 0..1 maps to -size/2..+size/2 of the canvas. For example, on a
                // 1920x1080 canvas, viewport (0.25, 1) becomes (-480, 540).
                var targetUiPosition = new Vector2(
                    ((viewportPosition.x * _canvas.sizeDelta.x) - (_canvas.sizeDelta.x * 0.5f)),
                    ((viewportPosition.y * _canvas.sizeDelta.y) - (_canvas.sizeDelta.y * 0.5f)));
                _rectTransform.anchoredPosition = targetUiPosition;
            }
        }
        
        public void SetName(string nickname)
        {
            _text.text = nickname;
        }

        public void SetColor(Color currentColor)
        {
            _text.color = currentColor;
        }

        /// <summary>
        /// Passes the pool's spawn and despawn calls on to the view's private Reinitialize and
        /// OnDespawned, after the base handling.
        /// </summary>
        public class Pool : MonoMemoryPool<IEntity, UIName>
        {
            protected override void Reinitialize(IEntity p1, UIName item)
            {
                base.Reinitialize(p1, item);
                item.Reinitialize(p1);
            }
            
            protected override void OnDespawned(UIName item)
            {
                base.OnDespawned(item);
                item.OnDespawned();
            }
        }

        private void Reinitialize(IEntity p1)
        {
            _target = p1;
        }

        private void OnDespawned()
        {
            // With no target, LateUpdate leaves the position alone.
            _target = null;
        }
    }
}
