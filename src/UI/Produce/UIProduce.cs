/*
 * A pooled screen-space marker that follows a world entity and shows an item icon with a
 * current/max count. On every LateUpdate it projects the entity's anchor point through the main
 * camera into canvas coordinates. The pool assigns the target on spawn and clears it on despawn,
 * which stops the tracking. SetupIcon and UpdateProgress fill in the content.
 */
using Game.Managers.CameraManager;
using Game.Managers.EntityManager.Entities;
using Game.Managers.SpriteAtlasManager;
using Game.UI.GameCanvas;
using Game.UI.Health;
using ServerDefinitions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Produce
{
    public class UIProduce : MonoBehaviour
    {
        private RectTransform _canvas;
        [SerializeField]
        private Image _icon;
        private MainCamera _mainCamera;

        private RectTransform _rectTransform;
        private SpriteLoader _spriteLoader;

        private IEntity _target;

        [SerializeField]
        private TextMeshProUGUI _text;


        [Inject]
        public void Construct(MainCamera mainCamera, UIGameCanvas gameCanvas, SpriteLoader spriteLoader)
        {
            _spriteLoader = spriteLoader;
            _canvas = gameCanvas.GetComponent<RectTransform>();
            _mainCamera = mainCamera;
            _rectTransform = GetComponent<RectTransform>();
        }

        /// <summary>
        /// Runs in LateUpdate so the position is read after the frame's Update movement has been
        /// applied.
        /// </summary>
        private void LateUpdate()
        {
            if (_target == null) return;

            // Uses the entity's own health anchor when it provides one, and otherwise a point half
            // a unit below its transform.
            var targetPosition = (_target as IHealthPositionProvider)?.GetHealthPosition() ?? _target.GetTransform().position - Vector3.up * 0.5f;
            var healthPositionInViewport = (Vector2)(_mainCamera.GetView().WorldToViewportPoint(targetPosition));
            // Maps the 0..1 viewport to canvas units measured from the centre. For example, on a
            // 1920x1080 canvas, viewport (0.75, 0.5) becomes (480, 0).
            var healthPositionInCanvas = new Vector2(healthPositionInViewport.x * _canvas.sizeDelta.x - (_canvas.sizeDelta.x * 0.5f), healthPositionInViewport.y * _canvas.sizeDelta.y - (_canvas.sizeDelta.y * 0.5f));
            _rectTransform.anchoredPosition = healthPositionInCanvas;
        }

        private void OnDespawned()
        {
            _target = null;
        }

        private void Reinitialize(IEntity p1)
        {
            _target = p1;
        }

        public void SetupIcon(ItemType itemType)
        {
            // The sprite name is the enum value's name in lowercase, so a value named Wood would
            // look up "wood".
            _icon.sprite = _spriteLoader.GetSpriteFromAtlas("Inventory", itemType.ToString().ToLower());
        }

        public void UpdateProgress(int current, int max)
        {
            _text.text = string.Format("{0}/{1}", current, max);
        }


        public class Pool : MonoMemoryPool<IEntity,UIProduce>
        {
            protected override void Reinitialize(IEntity p1, UIProduce item)
            {
                base.Reinitialize(p1, item);
                item.Reinitialize(p1);
            }

            protected override void OnDespawned(UIProduce item)
            {
                base.OnDespawned(item);
                item.OnDespawned();
            }

        }
    }
}
