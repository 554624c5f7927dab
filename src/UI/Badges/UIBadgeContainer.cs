/*
 * Keeps a row of badges on screen above an entity. The factory creates one container per entity.
 * Construct stores that target along with the camera, the game canvas and the shared badge pool,
 * and LateUpdate moves the container to follow the target each frame after movement. AddBadge
 * takes badges from the pool and parents them here, SetAlpha fades them, and Clear returns them
 * all to the pool.
 */
using System.Collections.Generic;
using Game.Managers.CameraManager;
using Game.Managers.EntityManager.Entities;
using Game.UI.Badges;
using Game.UI.GameCanvas;
using Game.UI.Health;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace Game.UI.Badges
{
    public class UIBadgeContainer : MonoBehaviour
    {
        public class Factory : PlaceholderFactory<IEntity, UIBadgeContainer>
        {
            
        }
        
        private readonly List<UIBadge> _currentBadges = new List<UIBadge>();

        private UIBadge.Pool _badgeMemoryPool;
        private RectTransform _canvas;
        private MainCamera _mainCamera;
        private RectTransform _rectTransform;

        private IEntity _target;
        

        [Inject]
        public void Construct(IEntity target, MainCamera mainCamera, UIGameCanvas gameCanvas, UIBadge.Pool badgeMemoryPool)
        {
            _badgeMemoryPool = badgeMemoryPool;
            _canvas = gameCanvas.GetComponent<RectTransform>();
            
            _mainCamera = mainCamera;
            _target = target;
            _rectTransform = GetComponent<RectTransform>();
        }

        private void LateUpdate()
        {
            if (_target != null)
            {
                // Uses the target's own health position when it provides one; otherwise uses a
                // point half a unit below its transform.
                Vector3 position = (_target as IHealthPositionProvider)?.GetHealthPosition() ??
                                   (_target.GetTransform().position - Vector3.up * 0.5f);
                Vector2 viewportPosition = _mainCamera.GetView().WorldToViewportPoint(position);
                // Maps the 0..1 viewport position to offsets from the canvas centre, e.g. a
                // 1920x1080 canvas and viewport (0.75, 0.25) give (480, -270), then 50 lower,
                // (480, -320).
                Vector2 targetPosition = new Vector2(
                    viewportPosition.x * _canvas.sizeDelta.x - _canvas.sizeDelta.x * 0.5f,
                    viewportPosition.y * _canvas.sizeDelta.y - _canvas.sizeDelta.y * 0.5f);
                _rectTransform.anchoredPosition = targetPosition + Vector2.down * 50f;
            }
        }

        public void Clear()
        {
            foreach (UIBadge badge in _currentBadges)
            {
                _badgeMemoryPool.Despawn(badge);
            }
            // Emptying the list after despawning keeps SetAlpha and a later Clear from touching
            // badges that the pool now owns.
            _currentBadges.Clear();
        }

        public void AddBadge(ServerDefinitions.Badge badgeType)
        {
            UIBadge badge = _badgeMemoryPool.Spawn(badgeType);
            badge.transform.SetParent(transform);
            _currentBadges.Add(badge);
        }

        /// <summary>
        /// Only the badges present now are changed; badges added later keep whatever alpha they
        /// spawn with.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            foreach (UIBadge badge in _currentBadges)
            {
                badge.SetAlpha(alpha);
            }
        }
    }
}
