// Stand-in for DOTween (DG.Tweening): tweens that advance in the player loop and call back on completion.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only Normal and Late exist in this stub; DOTween also has Fixed and Manual.
    /// </summary>
    public enum UpdateType
    {
        Normal,
        Late
    }

    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal float duration;
        internal float elapsed;
        internal UpdateType updateType;
        internal TweenCallback onComplete;
        internal bool started;
        internal bool active = true;

        internal abstract void Begin();

        internal abstract void Apply(float t);

        public void Complete()
        {
            if (!active)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            active = false;
            Apply(1f);
            onComplete?.Invoke();
        }

        public void Kill(bool complete = false)
        {
            if (complete)
            {
                Complete();
            }
            active = false;
        }

        internal void Advance(float deltaTime)
        {
            if (target is UnityEngine.Object o && o == null)
            {
                active = false;
                return;
            }
            elapsed += deltaTime;
            if (elapsed < delay)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            var t = duration <= 0f ? 1f : Math.Min(1f, (elapsed - delay) / duration);
            if (t >= 1f)
            {
                Complete();
            }
            else
            {
                Apply(t);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Action begin;
        internal Action<float> apply;

        internal override void Begin()
        {
            begin?.Invoke();
        }

        internal override void Apply(float t)
        {
            apply(t);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween
        {
            t.updateType = updateType;
            return t;
        }
    }

    public static class DOTween
    {
        private static TweenRunner _runner;

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var from = 0f;
            var tween = new TweenerCore<float, float, FloatOptions>();
            tween.begin = () => from = getter();
            tween.apply = t => setter(from + (endValue - from) * OutQuad(t));
            return Add(tween, null, duration);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            var from = default(Color);
            var tween = new Tweener();
            tween.begin = () => from = getter();
            tween.apply = t =>
            {
                var e = OutQuad(t);
                setter(new Color(from.r + (endValue.r - from.r) * e, from.g + (endValue.g - from.g) * e,
                    from.b + (endValue.b - from.b) * e, from.a + (endValue.a - from.a) * e));
            };
            return Add(tween, null, duration);
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            var count = 0;
            foreach (var tween in Live(targetOrId))
            {
                tween.Kill(complete);
                count++;
            }
            return count;
        }

        public static bool IsTweening(object targetOrId)
        {
            return Live(targetOrId).Count > 0;
        }

        internal static int Complete(object target)
        {
            var tweens = Live(target);
            foreach (var tween in tweens)
            {
                tween.Complete();
            }
            return tweens.Count;
        }

        internal static T Add<T>(T tween, object target, float duration) where T : Tween
        {
            if (_runner == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<TweenRunner>();
            }
            tween.target = target;
            tween.duration = duration;
            _runner.tweens.Add(tween);
            return tween;
        }

        /// <summary>
        /// Every tween here eases OutQuad, DOTween's default, but this stub has no SetEase to
        /// change it.
        /// </summary>
        internal static float OutQuad(float t)
        {
            return t * (2f - t);
        }

        /// <summary>
        /// Only targets match here; DOTween also matches ids set with SetId, which this stub lacks.
        /// </summary>
        private static List<Tween> Live(object targetOrId)
        {
            var found = new List<Tween>();
            if (_runner != null && targetOrId != null)
            {
                foreach (var tween in _runner.tweens)
                {
                    if (tween.active && Equals(tween.target, targetOrId))
                    {
                        found.Add(tween);
                    }
                }
            }
            return found;
        }
    }

    internal class TweenRunner : MonoBehaviour
    {
        internal readonly List<Tween> tweens = new List<Tween>();

        private void Update()
        {
            Step(UpdateType.Normal);
        }

        private void LateUpdate()
        {
            Step(UpdateType.Late);
        }

        private void Step(UpdateType updateType)
        {
            foreach (var tween in tweens.ToArray())
            {
                if (tween.active && tween.updateType == updateType)
                {
                    try
                    {
                        tween.Advance(Time.deltaTime);
                    }
                    catch (Exception e)
                    {
                        tween.active = false;
                        Debug.LogWarning("DOTween: a tween's callback threw and the tween was killed: " + e);
                    }
                }
            }
            tweens.RemoveAll(x => !x.active);
        }
    }
}
