/*
 * Pooled row that shows an item icon and a signed amount, fading in, staying a while and fading
 * out. Reinitialize runs from the nested Pool on every spawn. It resets the 3-second timer, makes
 * the row transparent, and fills in the sprite and text. Update then counts the timer down and
 * drives the canvas group alpha. The owning manager reads GetTimeout to decide when to despawn the
 * row.
 */
using Game.Managers.SpriteAtlasManager;
using UnityEngine;
using TMPro;
using ServerDefinitions;
using UnityEngine.UI;
using Zenject;
using Game.Systems.LocalizationSystem;

namespace Game.UI.InventoryNotify
{
    public class UIInventoryNotifyItem : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private Image _image;
        private CanvasGroup _canvasGroup;
        private LocalizationSystem _localizationSystem;
        private RectTransform _rectTransform;
        private SpriteLoader _spriteLoader;
        private float _timeout;

        [Inject]
        public void Construct(SpriteLoader spriteLoader, LocalizationSystem localizationSystem)
        {
            _spriteLoader = spriteLoader;
            _localizationSystem = localizationSystem;
            _rectTransform = GetComponent<RectTransform>();
            _canvasGroup = GetComponent<CanvasGroup>();
        }

        private void Reinitialize(ItemType p1, int p2)
        {
            _timeout = 3f;
            _canvasGroup.alpha = 0f;
            _image.sprite = _spriteLoader.GetSpriteFromAtlas("Inventory",
                p1.ToString().ToLower());
            // Positive counts get a '+' and all others a space, since a negative number already
            // carries its minus. So 5 gives "+5 ", -3 gives " -3 " and 0 gives " 0 ". The name
            // comes from the key "item." plus the lower-case type.
            _text.text = $"{(p2 > 0 ? '+' : ' ')}{p2} {_localizationSystem._("item." + p1.ToString().ToLower())}";
        }

        public RectTransform GetRectTransform()
        {
            return _rectTransform;
        }

        public float GetTimeout()
        {
            return _timeout;
        }

        public void Update()
        {
            _timeout -= Time.deltaTime;

            // In the last half second, alpha equals twice the remaining time, so 0.25 s left gives
            // 0.5. Before that, alpha rises by 2 per second from 0 and is full after 0.5 s.
            if (_timeout < 0.5f)
            {
                _canvasGroup.alpha = _timeout * 2f;
            }
            else if (_canvasGroup.alpha < 1f)
            {
                _canvasGroup.alpha = Mathf.Clamp01(_canvasGroup.alpha + Time.deltaTime * 2f);
            }
        }
        
        public class Pool : MonoMemoryPool<ItemType, int, UIInventoryNotifyItem>
        {
            protected override void Reinitialize(ItemType p1, int p2, UIInventoryNotifyItem item)
            {
                base.Reinitialize(p1, p2, item);
                item.Reinitialize(p1, p2);
            }
        }
    }
}
