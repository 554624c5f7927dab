/*
 * A pooled on-screen notification line that shows coloured text for eight seconds, fading in at
 * the start and out over the last half second. The pool's Reinitialize resets the text, colour,
 * timer and alpha each time the item is spawned. The notify manager reads GetTimeout on every tick
 * and despawns the item once the timer reaches zero.
 */
using Game.Managers.ItemManager;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.Notify
{
    public class UINotifyItem : MonoBehaviour
    {
        private CanvasGroup _canvasGroup;

        private RectTransform _rectTransform;
        [SerializeField]
        private TextMeshProUGUI _text;

        private float _timeout;


        [Inject]
        public void Construct(ItemManager itemManager)
        {
            _rectTransform = GetComponent<RectTransform>();
            _canvasGroup = GetComponent<CanvasGroup>();
        }


        private void Reinitialize(string p1, Color p2)
        {
            _timeout = 8;
            _canvasGroup.alpha = 0;
            _text.color = p2;
            _text.text = p1;
        }

        public RectTransform GetRectTransform()
        {
            return _rectTransform;
        }
        
        public float GetTimeout()
        {
            return _timeout;
        }

        /// <summary>
        /// In the last half second, alpha is twice the remaining time, so 0.3 s left gives 0.6 and
        /// zero left gives 0. Before that, alpha rises by 2 per second from the 0 set on spawn, so
        /// the fade-in takes half a second.
        /// </summary>
        public void Update()
        {
            _timeout -= Time.deltaTime;

            if (_timeout < 0.5f)
            {
                _canvasGroup.alpha = _timeout * 2;
            }
            else if (_canvasGroup.alpha < 1)
            {
                _canvasGroup.alpha = Mathf.Clamp01(_canvasGroup.alpha+Time.deltaTime*2);
            }
        }

        public class Pool : MonoMemoryPool<string, Color, UINotifyItem>
        {
            protected override void Reinitialize(string p1, Color p2, UINotifyItem item)
            {
                base.Reinitialize(p1, p2, item);
                item.Reinitialize(p1, p2);
            }
        }
    }
}
