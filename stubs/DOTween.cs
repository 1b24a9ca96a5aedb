// Stand-in for the DOTween plug-in (DG.Tweening): a small tween engine for a Transform's scale and a
// CanvasGroup's alpha, advanced on scaled time each frame by an updater object that survives scene loads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { OutQuad, InQuad }

    /// <summary>
    /// Only Vector3 values can be tweened here; there are no loops, pausing or per-tween Kill as in
    /// DOTween.
    /// </summary>
    public class Tweener
    {
        internal Component target;
        internal Func<Vector3> getter;
        internal Action<Vector3> setter;
        internal Vector3 to;
        internal float duration;
        Vector3 from;
        float delay, elapsed;
        bool started;
        Ease ease = Ease.OutQuad;
        TweenCallback onStart, onComplete;

        public Tweener SetDelay(float delay) { this.delay = delay; return this; }
        public Tweener SetEase(Ease ease) { this.ease = ease; return this; }
        public Tweener OnStart(TweenCallback action) { onStart = action; return this; }
        public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }

        // Moves the tween on by dt; true once it has ended.
        internal bool Step(float dt)
        {
            if (target == null)
                return true;
            elapsed += dt;
            if (elapsed < delay)
                return false;
            if (!started)
            {
                started = true;
                from = getter();
                if (onStart != null) onStart();
            }
            float t = duration > 0 ? Math.Min(1, (elapsed - delay) / duration) : 1;
            if (t >= 1)
            {
                Complete();
                return true;
            }
            // Only two curves exist here, InQuad t² and OutQuad t(2 - t), so t = 0.5 gives 0.25 or
            // 0.75; DOTween itself offers many more.
            float e = ease == Ease.InQuad ? t * t : t * (2 - t);
            setter(new Vector3(from.x + (to.x - from.x) * e, from.y + (to.y - from.y) * e, from.z + (to.z - from.z) * e));
            return false;
        }

        internal void Complete()
        {
            setter(to);
            if (onComplete != null) onComplete();
        }
    }

    public static class DOTween
    {
        static GameObject updater;
        static List<Tweener> tweens = new List<Tweener>();

        class Updater : MonoBehaviour
        {
            void Update()
            {
                foreach (Tweener t in tweens.ToList())
                    if (tweens.Contains(t) && t.Step(Time.deltaTime)) tweens.Remove(t);
            }
        }

        public static void Init()
        {
            if (updater != null)
                return;
            updater = new GameObject("[DOTween]");
            updater.AddComponent<Updater>();
            GameObject.DontDestroyOnLoad(updater);
        }

        public static void KillAll(bool complete)
        {
            List<Tweener> all = tweens.ToList();
            tweens.Clear();
            if (complete)
                foreach (Tweener t in all.Where(t => t.target != null)) t.Complete();
        }

        internal static Tweener Add(Component target, Func<Vector3> getter, Action<Vector3> setter, Vector3 to, float duration)
        {
            Init();
            Tweener t = new Tweener { target = target, getter = getter, setter = setter, to = to, duration = duration };
            tweens.Add(t);
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Add(target, () => new Vector3(target.alpha, 0, 0), v => target.alpha = v.x, new Vector3(endValue, 0, 0), duration);
        }
    }
}
