/*
 * Draws a progress fill that follows an entity on screen. The nested pool assigns the entity on
 * spawn and clears it on despawn. While a target is set, LateUpdate moves the element to the
 * entity's projected position and eases the fill toward the value given to SetLerpProgress;
 * SetProgress jumps straight to its value.
 */
using Game.Managers.CameraManager;
using Game.Managers.EntityManager.Entities;
using Game.UI.GameCanvas;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.BuildTimer
{
    public class UIBuildTimer : MonoBehaviour
    {
        [SerializeField] private Image _fill;
        private RectTransform _canvas;
        private MainCamera _mainCamera;
        
        private RectTransform _rectTransform;
        private IEntity? _target;
        private float _targetProgress;
        private void LateUpdate()
        {
            if (_target != null)
            {
                // Entities implementing IBuildTimerPositionProvider choose their own anchor point;
                // all others use their transform position.
                Vector3 targetPos = (_target as IBuildTimerPositionProvider)?.GetBuildTimerPosition() ?? _target.GetTransform().position;
                Vector2 viewportPosition = _mainCamera.GetView().WorldToViewportPoint(targetPos);
                // Viewport coordinates run from 0 to 1. Scaling by the canvas size and subtracting
                // half of it gives an offset from the canvas centre, e.g. viewport (0.75, 0.5) on
                // a 1920x1080 canvas gives (480, 0).
                Vector2 proportionalPosition = new(viewportPosition.x * _canvas.sizeDelta.x - _canvas.sizeDelta.x * 0.5f, viewportPosition.y * _canvas.sizeDelta.y - _canvas.sizeDelta.y * 0.5f);
                _rectTransform.anchoredPosition = proportionalPosition;
                
                if (Mathf.Abs(_targetProgress - _fill.fillAmount) > Mathf.Epsilon)
                {
                    // Lerp by deltaTime closes that fraction of the remaining gap each frame,
                    // about 1.7% at 60 frames per second, so the fill slows as it nears the
                    // target.
                    _fill.fillAmount = Mathf.Lerp(_fill.fillAmount, _targetProgress, Time.deltaTime);
                }
            }
        }

        [Inject]
        public void Construct(MainCamera mainCamera, UIGameCanvas gameCanvas)
        {
            _mainCamera = mainCamera;
            _canvas = gameCanvas.GetComponent<RectTransform>();
            _rectTransform = GetComponent<RectTransform>();
        }

        public void SetImage(Sprite sprite)
        {
            _fill.sprite = sprite;
        }

        public void SetLerpProgress(float f)
        {
            _targetProgress = f;
        }

        public void SetProgress(float f)
        {
            _targetProgress = f;
            _fill.fillAmount = f;
        }

        private void OnDespawned()
        {
            _target = null;
        }

        public class Pool : MonoMemoryPool<IEntity, UIBuildTimer>
        {
            protected override void Reinitialize(IEntity p1, UIBuildTimer item)
            {
                base.Reinitialize(p1, item);
                item.Reinitialize(p1);
            }

            protected override void OnDespawned(UIBuildTimer item)
            {
                base.OnDespawned(item);
                item.OnDespawned();
            }
        }

        private void Reinitialize(IEntity p1)
        {
            _target = p1;
        }
    }
}
