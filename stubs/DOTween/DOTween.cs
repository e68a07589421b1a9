// Stand-in for DOTween (DG.Tweening): not the real plug-in; just what the game code calls.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// This is only part of the plug-in's Ease, which also has eases such as InOutQuad and begins
    /// with Unset. The same name therefore has a different number here, so an ease stored as a
    /// number would not match between the two.
    /// </summary>
    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InCubic,
        OutCubic,
        InQuart,
        OutQuart,
        OutQuint,
        InExpo,
        OutExpo,
        InCirc,
        OutCirc,
        InElastic,
        OutElastic,
        InOutBack,
        OutBounce,
        InOutBounce
    }

    public struct Color2
    {
        public Color ca;
        public Color cb;

        public Color2(Color ca, Color cb)
        {
            this.ca = ca;
            this.cb = cb;
        }
    }

    /// A tween: after its delay it reads its start value, then moves its value to the end over game time.
    public class Tween
    {
        internal object id;
        internal object target;
        internal float duration;
        internal float delay;
        internal float delayElapsed;
        internal float elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool active = true;
        internal bool playing = true;
        internal bool started;
        internal int createdFrame;
        internal System.Action startup;
        internal System.Action<float> apply;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;

        internal Tween()
        {
        }

        // Moves the tween on by dt seconds of game time.
        internal void Advance(float dt)
        {
            if (!started)
            {
                delayElapsed += dt;
                if (delayElapsed < delay)
                {
                    return;
                }
                dt = delayElapsed - delay;
                Startup();
                if (!active)
                {
                    return;
                }
            }
            elapsed += dt;
            float f = duration <= 0f ? 1f : Mathf.Min(elapsed / duration, 1f);
            Apply(f);
            if (active && f >= 1f)
            {
                Finish();
            }
        }

        internal void Startup()
        {
            started = true;
            try
            {
                startup?.Invoke();
            }
            catch (System.Exception e)
            {
                DOTween.Captured(this, e);
                return;
            }
            DOTween.Call(onStart);
        }

        internal void Apply(float f)
        {
            try
            {
                apply(f >= 1f ? 1f : DOTween.Evaluate(ease, f));
            }
            catch (System.Exception e)
            {
                DOTween.Captured(this, e);
            }
        }

        // Jumps to the end, fires OnComplete and kills the tween (every tween here auto-kills).
        internal void Finish()
        {
            if (!started)
            {
                Startup();
            }
            if (!active)
            {
                return;
            }
            Apply(1f);
            DOTween.Call(onComplete);
            DOTween.Remove(this);
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> s_tweens = new List<Tween>();
        private static Updater s_updater;

        // The object whose Update drives every tween, as the plug-in's own component does.
        private sealed class Updater : MonoBehaviour
        {
            private void Update()
            {
                DOTween.Update(Time.deltaTime);
            }
        }

        /// <summary>
        /// Unlike the plug-in's Init, this takes no settings and returns nothing. It only makes
        /// sure the object that drives the tweens exists, which Make also does on its own.
        /// </summary>
        public static void Init()
        {
            EnsureUpdater();
        }

        public static Tween To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float from = 0f;
            return Make(null, duration, () => from = getter(), t => setter(from + (endValue - from) * t));
        }

        public static Tween To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            Vector2 from = Vector2.zero;
            return Make(null, duration, () => from = getter(), t => setter(from + (endValue - from) * t));
        }

        /// Kills every tween whose id or target is targetOrId; answers how many.
        public static int Kill(object targetOrId, bool complete = false)
        {
            return ForEach(t => Same(t.id, targetOrId) || Same(t.target, targetOrId), t => t.Kill(complete));
        }

        internal static Tween Make(object target, float duration, System.Action startup, System.Action<float> apply)
        {
            EnsureUpdater();
            Tween tween = new Tween();
            tween.target = target;
            tween.duration = duration;
            tween.startup = startup;
            tween.apply = apply;
            tween.createdFrame = Time.frameCount;
            s_tweens.Add(tween);
            return tween;
        }

        internal static int ForEach(System.Predicate<Tween> match, System.Action<Tween> action)
        {
            int count = 0;
            foreach (Tween t in s_tweens.ToArray())
            {
                if (t.active && match(t))
                {
                    action(t);
                    count++;
                }
            }
            return count;
        }

        internal static void Remove(Tween tween)
        {
            tween.active = false;
            s_tweens.Remove(tween);
        }

        internal static void Call(TweenCallback callback)
        {
            try
            {
                callback?.Invoke();
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("DOTween: an error inside a tween callback was caught: " + e);
            }
        }

        // Safe mode: a tween whose getter or setter throws is killed instead of breaking the update.
        internal static void Captured(Tween tween, System.Exception e)
        {
            Debug.LogWarning("DOTween: a tween was killed because of an error inside it: " + e.Message);
            Remove(tween);
        }

        private static bool Same(object a, object b)
        {
            return ReferenceEquals(a, b) || (a != null && !(a is Object) && a.Equals(b));
        }

        private static void EnsureUpdater()
        {
            if (s_updater != null)
            {
                return;
            }
            if (!ReferenceEquals(s_updater, null))
            {
                // The updater was destroyed (the engine was reset): the old tweens go with it.
                foreach (Tween t in s_tweens)
                {
                    t.active = false;
                }
                s_tweens.Clear();
            }
            GameObject go = new GameObject("[DOTween]");
            Object.DontDestroyOnLoad(go);
            s_updater = go.AddComponent<Updater>();
        }

        private static void Update(float dt)
        {
            int frame = Time.frameCount;
            foreach (Tween t in s_tweens.ToArray())
            {
                if (!t.active)
                {
                    continue;
                }
                // Safe mode: a tween on a destroyed object dies quietly.
                if (t.target is Object o && o == null)
                {
                    Remove(t);
                    continue;
                }
                if (t.playing && t.createdFrame != frame)
                {
                    t.Advance(dt);
                }
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float c1 = 1.70158f;
            const float c2 = c1 * 1.525f;
            const float c4 = 2f * Mathf.PI / 3f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - Mathf.Pow(1f - t, 3f);
                case Ease.InQuart: return Mathf.Pow(t, 4f);
                case Ease.OutQuart: return 1f - Mathf.Pow(1f - t, 4f);
                case Ease.OutQuint: return 1f - Mathf.Pow(1f - t, 5f);
                case Ease.InExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return 1f - Mathf.Pow(2f, -10f * t);
                case Ease.InCirc: return 1f - Mathf.Sqrt(1f - t * t);
                case Ease.OutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InElastic: return t <= 0f ? 0f : -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((10f * t - 10.75f) * c4);
                case Ease.OutElastic: return t <= 0f ? 0f : Mathf.Pow(2f, -10f * t) * Mathf.Sin((10f * t - 0.75f) * c4) + 1f;
                case Ease.InOutBack:
                    return t < 0.5f
                        ? (4f * t * t * ((c2 + 1f) * 2f * t - c2)) / 2f
                        : ((2f * t - 2f) * (2f * t - 2f) * ((c2 + 1f) * (2f * t - 2f) + c2) + 2f) / 2f;
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
            }
            return t;
        }

        private static float OutBounce(float t)
        {
            const float n1 = 7.5625f;
            const float d1 = 2.75f;
            if (t < 1f / d1)
            {
                return n1 * t * t;
            }
            if (t < 2f / d1)
            {
                t -= 1.5f / d1;
                return n1 * t * t + 0.75f;
            }
            if (t < 2.5f / d1)
            {
                t -= 2.25f / d1;
                return n1 * t * t + 0.9375f;
            }
            t -= 2.625f / d1;
            return n1 * t * t + 0.984375f;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.started)
            {
                t.delay = delay;
            }
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// Kills the tween (a null or dead one is ignored); with complete, it first jumps to its end.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active)
            {
                return;
            }
            if (complete)
            {
                t.Finish();
            }
            DOTween.Remove(t);
        }
    }
}
