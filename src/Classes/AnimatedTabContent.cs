/*
 * Fades and slides one tab panel in or out with DOTween, using the CanvasGroup and RectTransform
 * cached in Awake. Show and Hide first kill any tweens still running on both, so a half-finished
 * Hide cannot deactivate the panel after a later Show.
 */
using DG.Tweening;
using UnityEngine;

namespace Game.Classes
{
    public class AnimatedTabContent : MonoBehaviour
    {
        private CanvasGroup _canvasGroup;
        private RectTransform _rectTransform;

        public void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            _rectTransform = GetComponent<RectTransform>();
        }

        public void Show()
        {
            DOTween.Kill(_canvasGroup);
            DOTween.Kill(_rectTransform);
            gameObject.SetActive(true);
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            _canvasGroup.DOFade(1f, 0.2f);
            // Assigning the whole vector also zeroes x and z; the panel then drops from y 50 to 0
            // over 0.2 seconds while it fades in.
            _rectTransform.localPosition = Vector3.up * 50f;
            _rectTransform.DOLocalMoveY(0f, 0.2f);
        }

        public void Hide()
        {
            DOTween.Kill(_canvasGroup);
            DOTween.Kill(_rectTransform);
            if (_canvasGroup != null)
            {
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;
                _canvasGroup.DOFade(0f, 0.2f);
                // Deactivation waits for the slide to end; a Kill from Show skips this callback,
                // because DOTween.Kill does not complete tweens by default.
                _rectTransform.DOLocalMoveY(-50f, 0.2f).OnComplete(() =>
                {
                    gameObject.SetActive(false);
                });
            }
        }
    }
}
