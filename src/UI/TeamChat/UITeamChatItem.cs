/*
 * A pooled team chat line that shows "nickname: message" for ten seconds, fading in at the start
 * and out over the last half second. The pool's Reinitialize resets the text, timer and alpha on
 * each spawn. The chat manager despawns the line once GetTimeout reaches zero.
 */
using Game.Managers.ItemManager;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.TeamChat
{
    public class UITeamChatItem : MonoBehaviour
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


        private void Reinitialize(string p1, string p2, Color p3)
        {
            _timeout = 10;
            _canvasGroup.alpha = 0;

            _text.text = $"{p1}: {p2}";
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
        /// In the last half second, alpha is twice the remaining time, so 0.25 s left gives 0.5.
        /// Before that, alpha rises by 2 per second until it reaches 1, so the fade-in takes half a
        /// second.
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

        public class Pool : MonoMemoryPool<string, string, Color, UITeamChatItem>
        {
            protected override void Reinitialize(string p1, string p2, Color p3, UITeamChatItem item)
            {
                base.Reinitialize(p1, p2, p3, item);
                item.Reinitialize(p1, p2, p3);
            }
        }
    }
}
