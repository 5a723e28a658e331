// Stand-in for DOTween (DG.Tweening), which no registry serves here: the tweens the scripts start
// move their value from where it is to the target, evenly over the duration, as Engine.Frame runs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        private static readonly List<Tween> running = new List<Tween>();

        public TweenCallback onComplete;

        private readonly Action<float> apply;
        private readonly double startTime;
        private readonly float duration;

        internal Tween(Action<float> apply, float duration)
        {
            this.apply = apply;
            this.duration = duration;
            startTime = Engine.now;
            running.Add(this);
        }

        internal static void UpdateAll()
        {
            foreach (var tween in running.ToArray())
            {
                // Progress here is linear in elapsed time, while DOTween's default ease is
                // OutQuad.
                var t = tween.duration <= 0 ? 1f : (float)Math.Min(1, (Engine.now - tween.startTime) / tween.duration);
                tween.apply(t);
                if (t >= 1)
                {
                    running.Remove(tween);
                    tween.onComplete?.Invoke();
                }
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(Action<float> apply, float duration) : base(apply, duration)
        {
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var from = target.localScale;
            return new Tweener(t => target.localScale = Vector3.Lerp(from, endValue, t), duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        /// <summary>
        /// snapping is ignored here, unlike DOTween, which rounds positions to whole numbers when
        /// it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var from = target.position;
            return new Tweener(t => target.position = Vector3.Lerp(from, endValue, t), duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            var from = target.alpha;
            return new Tweener(t => target.alpha = from + (endValue - from) * t, duration);
        }
    }
}
