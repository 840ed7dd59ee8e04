// Stands in for DOTween (Pro) here: tweens that change their target over their duration, after
// their delay, then call OnComplete; advanced each frame by a hidden updater object.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutBounce
    }

    public class Tween
    {
        internal UnityEngine.Object target;
        internal float duration;
        internal float delay;
        internal float elapsed;
        internal Func<Action<float>> begin;
        internal Action<float> apply;
        internal TweenCallback onComplete;
        internal bool finished;

        public bool IsPlaying()
        {
            return !finished;
        }

        internal void Advance(float dt)
        {
            if (finished) return;
            if (!target)
            {
                finished = true;
                return;
            }
            elapsed += dt;
            if (elapsed < delay) return;
            if (apply == null) apply = begin();
            float progress = duration <= 0 ? 1 : Math.Min(1, (elapsed - delay) / duration);
            apply(progress);
            if (progress >= 1)
            {
                finished = true;
                if (onComplete != null) onComplete();
            }
        }
    }

    public class Tweener : Tween
    {
    }

    internal class TweenUpdater : MonoBehaviour
    {
        private static TweenUpdater instance;
        private readonly List<Tween> tweens = new List<Tween>();

        internal static T Add<T>(T tween) where T : Tween
        {
            if (!instance) instance = new GameObject("[DOTween]").AddComponent<TweenUpdater>();
            instance.tweens.Add(tween);
            return tween;
        }

        private void Update()
        {
            foreach (var tween in tweens.ToArray()) tween.Advance(Time.deltaTime);
            tweens.RemoveAll(t => t.finished);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        /// <summary>
        /// The ease is ignored in this stub, so every tween moves linearly, unlike DOTween, which
        /// shapes progress by the given ease.
        /// </summary>
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        internal static Tweener To(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            return TweenUpdater.Add(new Tweener { target = target, duration = duration, begin = begin });
        }

        private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * t;
        }

        private static Color Lerp(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return To(target, duration, () =>
            {
                Vector3 start = target.localScale;
                return t => target.localScale = Lerp(start, new Vector3(endValue, endValue, endValue), t);
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, duration, () =>
            {
                Vector3 start = target.localPosition;
                return t => target.localPosition = Lerp(start, endValue, t);
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return To(target, duration, () =>
            {
                float start = target.localPosition.y;
                return t => target.localPosition = new Vector3(target.localPosition.x, start + (endValue - start) * t, target.localPosition.z);
            });
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            return Shake(target, duration, strength, vibrato);
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            return Shake(target, duration, strength, vibrato);
        }

        /// <summary>
        /// This stub shakes only along local x with a sine that fades to zero and ignores
        /// randomness, snapping and fadeOut, unlike DOTween, whose shake uses random directions.
        /// </summary>
        private static Tweener Shake(Transform target, float duration, float strength, int vibrato)
        {
            return To(target, duration, () =>
            {
                Vector3 start = target.localPosition;
                return t =>
                {
                    float wave = t >= 1 ? 0 : (float)Math.Sin(t * vibrato * Math.PI) * strength * (1 - t);
                    target.localPosition = start + new Vector3(wave, 0, 0);
                };
            });
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return To(target, duration, () =>
            {
                Color start = target.color;
                return t => target.color = Lerp(start, endValue, t);
            });
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return To(target, duration, () =>
            {
                Color start = target.color;
                return t => target.color = new Color(start.r, start.g, start.b, start.a + (endValue - start.a) * t);
            });
        }
    }

    public class DOTweenAnimation : MonoBehaviour
    {
        public float duration = 1;
        public AnimationCurve easeCurve;
        [NonSerialized] public Tween tween;

        public void DOPlay()
        {
            if (tween != null && tween.IsPlaying()) return;
            // Here the tween changes nothing and only runs for its duration, unlike DOTween, where
            // DOPlay animates the component's configured target.
            tween = ShortcutExtensions.To(this, duration, () => t => { });
        }

        public void DORewind()
        {
            // This stub only ends the tween and does not reset the target, unlike DOTween, which
            // rewinds the target to its start state.
            if (tween != null) tween.finished = true;
        }
    }

    public class DOTweenPath : DOTweenAnimation
    {
    }
}
