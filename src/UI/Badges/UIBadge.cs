/*
 * Shows a badge image whose sprite is picked from the "Badges" atlas by badge type, and whose
 * transparency can be changed. Instances come from the nested Zenject memory pool. Spawning with a
 * Badge value resets the alpha to fully opaque and swaps the sprite. SetAlpha can then fade the
 * badge by changing only the alpha of a white tint.
 */
using Game.Managers.CameraManager;
using Game.Managers.SpriteAtlasManager;
using Game.UI.GameCanvas;
using ServerDefinitions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Badges
{
    public class UIBadge : MonoBehaviour
    {
        private float _alpha;
        private Image _image;

        private SpriteLoader _spriteLoader;

        [Inject]
        public void Construct(SpriteLoader spriteLoader)
        {
            _spriteLoader = spriteLoader;
            _image = GetComponent<Image>();
        }

        /// <summary>
        /// The alpha is reset before the sprite swap so a badge faded during an earlier use comes
        /// back opaque. The atlas key is the lowercased enum name.
        /// </summary>
        private void Reinitialize(Badge t)
        {
            _alpha = 1f;
            UpdateColor();
            _image.sprite = _spriteLoader.GetSpriteFromAtlas("Badges", t.ToString()
                                                                         .ToLower());
        }

        private void Despawned()
        {

        }

        public void SetAlpha(float alpha)
        {
            _alpha = alpha;
            UpdateColor();
        }

        private void UpdateColor()
        {
            _image.color = new Color(1f, 1f, 1f, _alpha);
        }

        public class Pool : MonoMemoryPool<Badge, UIBadge>
        {
            protected override void Reinitialize(Badge p1, UIBadge item)
            {
                base.Reinitialize(p1, item);
                item.Reinitialize(p1);
            }

            protected override void OnDespawned(UIBadge item)
            {
                base.OnDespawned(item);
                item.Despawned();
            }
        }
    }
}
