/*
 * A pooled crown icon that tracks a world entity on screen. The pool's Reinitialize sets the
 * target. On every LateUpdate, the entity's crown anchor, or a point half a unit above its
 * transform, is projected through the main camera into coordinates measured from the canvas
 * centre. SetAlpha changes only the icon's opacity and keeps its colour.
 */
using Game.Managers.CameraManager;
using Game.Managers.EntityManager.Entities;
using Game.UI.GameCanvas;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.TeamCrown
{
    public class UITeamCrown : MonoBehaviour
    {
        private RectTransform _canvas;

        [SerializeField]
        private Image _icon;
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
            if (_target == null) return;

            var targetPosition = (_target as ITeamCrownPositionProvider)?.GetTeamCrownPosition() ?? _target.GetTransform().position + Vector3.up * 0.5f;
            var viewportPosition = (Vector2)(_mainCamera.GetView().WorldToViewportPoint(targetPosition));
            // For example, on a 1600x900 canvas, viewport (0.5, 1) becomes (0, 450), which is the
            // top centre.
            var canvasPosition = new Vector2(viewportPosition.x * _canvas.sizeDelta.x - (_canvas.sizeDelta.x * 0.5f), viewportPosition.y * _canvas.sizeDelta.y - (_canvas.sizeDelta.y * 0.5f));
            _rectTransform.anchoredPosition = canvasPosition;
        }

        private void Reinitialize(IEntity p1)
        {
            _target = p1;

        }

        public void SetAlpha(float alpha)
        {
            // Color is a struct, so the code edits a copy and assigns it back for the change to
            // take effect.
            var color = _icon.color;
            color.a = alpha;
            _icon.color = color;
        }


        public class Pool : MonoMemoryPool<IEntity,UITeamCrown>
        {
            protected override void Reinitialize(IEntity p1, UITeamCrown item)
            {
                base.Reinitialize(p1, item);
                item.Reinitialize(p1);
            }
        }
    }
}
