/*
 * Shows a pooled progress fill with an item icon that tracks an entity on screen. Spawning from
 * the nested pool sets the target, LateUpdate projects the target's position into canvas
 * coordinates each frame, and despawning clears the target. Callers drive the fill with
 * SetProgress and change the icon with either SetIcon overload.
 */
using Game.Managers.CameraManager;
using Game.Managers.EntityManager.Entities;
using Game.Managers.SpriteAtlasManager;
using Game.UI.GameCanvas;
using Game.UI.Health;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using ItemType = ServerDefinitions.ItemType;

namespace Game.UI.Consume
{
    public class UIConsume : MonoBehaviour
    {
        private RectTransform _canvas;
        [SerializeField] private Image _fill;
        [SerializeField] private Image _icon;
        private MainCamera _mainCamera;
        private RectTransform _rectTransform;
        private IEntity? _target;
        
        private SpriteLoader _spriteLoader;
        
        [Inject]
        public void Construct(MainCamera mainCamera, UIGameCanvas gameCanvas, SpriteLoader spriteLoader)
        {
            _spriteLoader = spriteLoader;
            _canvas = gameCanvas.GetComponent<RectTransform>();
            _mainCamera = mainCamera;
            _rectTransform = GetComponent<RectTransform>();
            // The default icon is the log sprite, looked up in the "Inventory" atlas by the
            // lowercased enum name "log". SetIcon(ItemType) builds its key the same way.
            _icon.sprite = spriteLoader.GetSpriteFromAtlas("Inventory", ItemType.Log.ToString().ToLower());
        }

        private void LateUpdate()
        {
            if (_target != null)
            {
                // Uses the health position provider when the entity implements it; otherwise uses
                // a point half a unit below the transform.
                Vector3 targetPos = (_target as IHealthPositionProvider)?.GetHealthPosition() ?? _target.GetTransform().position - Vector3.up * 0.5f;
                Vector2 viewportPosition = _mainCamera.GetView().WorldToViewportPoint(targetPos);
                // Positions are taken relative to the canvas centre, so viewport (0.5, 0.5) maps
                // to (0, 0).
                Vector2 proportionalPosition = new(viewportPosition.x * _canvas.sizeDelta.x - _canvas.sizeDelta.x * 0.5f, viewportPosition.y * _canvas.sizeDelta.y - _canvas.sizeDelta.y * 0.5f);
                _rectTransform.anchoredPosition = proportionalPosition;
            }
        }

        public void SetProgress(float f)
        {
            // Sets the fill immediately, with no easing.
            _fill.fillAmount = f;
        }

        private void OnDespawned()
        {
            _target = null;
        }

        public void SetIcon(Sprite sprite)
        {
            _icon.sprite = sprite;
        }

        public void SetIcon(ItemType itemType)
        {
            _icon.sprite = _spriteLoader.GetSpriteFromAtlas("Inventory", itemType.ToString().ToLower());
        }

        public class Pool : MonoMemoryPool<IEntity, UIConsume>
        {
            protected override void Reinitialize(IEntity p1, UIConsume item)
            {
                base.Reinitialize(p1, item);
                item.Reinitialize(p1);
            }

            protected override void OnDespawned(UIConsume item)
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
