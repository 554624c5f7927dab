// Stand-in for DOTween's shortcuts (DG.Tweening.ShortcutExtensions): DO* tweens on Unity components, run by the DOTween stand-in.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Float(target, () => target.alpha, x => target.alpha = x, endValue, duration);
        }

        public static int DOComplete(this Component target)
        {
            return DOTween.Complete(target);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return Float(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Float(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localPosition.y, y =>
            {
                var p = target.localPosition;
                target.localPosition = new Vector3(p.x, y, p.z);
            }, endValue, duration);
        }

        /// <summary>
        /// Unlike DOTween, there are no vibrato or elasticity options: the punch is always five
        /// sine swings fading linearly to the start.
        /// </summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration)
        {
            var from = Vector3.zero;
            var tween = new Tweener();
            tween.begin = () => from = target.localPosition;
            tween.apply = t => target.localPosition = from + punch * (MathF.Sin(t * MathF.PI * 10f) * (1f - t));
            return DOTween.Add(tween, target, duration);
        }

        private static Tweener Float(Component target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            var from = 0f;
            var tween = new Tweener();
            tween.begin = () => from = getter();
            tween.apply = t => setter(from + (endValue - from) * DOTween.OutQuad(t));
            return DOTween.Add(tween, target, duration);
        }
    }
}
