// Stand-in for DOTween (DG.Tweening): not the real plug-in; just what the game code calls.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// The DO* shortcuts: each tweens one property of its target from the value it has when the tween starts.
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Unlike the plug-in, this takes no snapping argument. The same is true of DOMoveX,
        /// DOMoveY, DOLocalMove and DOLocalMoveY here; only DOLocalMoveX has one.
        /// </summary>
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Make(target, duration, () => from = target.position, t => target.position = from + (endValue - from) * t);
        }

        public static Tween DOMoveX(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.Make(target, duration, () => from = target.position.x, t =>
            {
                Vector3 p = target.position;
                p.x = from + (endValue - from) * t;
                target.position = p;
            });
        }

        public static Tween DOMoveY(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.Make(target, duration, () => from = target.position.y, t =>
            {
                Vector3 p = target.position;
                p.y = from + (endValue - from) * t;
                target.position = p;
            });
        }

        public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Make(target, duration, () => from = target.localPosition, t => target.localPosition = from + (endValue - from) * t);
        }

        public static Tween DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return DOTween.Make(target, duration, () => from = target.localPosition.x, t =>
            {
                Vector3 p = target.localPosition;
                p.x = from + (endValue - from) * t;
                if (snapping)
                {
                    p.x = Mathf.Round(p.x);
                }
                target.localPosition = p;
            });
        }

        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.Make(target, duration, () => from = target.localPosition.y, t =>
            {
                Vector3 p = target.localPosition;
                p.y = from + (endValue - from) * t;
                target.localPosition = p;
            });
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Make(target, duration, () => from = target.localScale, t => target.localScale = from + (endValue - from) * t);
        }

        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tween DOScaleX(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.Make(target, duration, () => from = target.localScale.x, t =>
            {
                Vector3 s = target.localScale;
                s.x = from + (endValue - from) * t;
                target.localScale = s;
            });
        }

        public static Tween DOScaleY(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.Make(target, duration, () => from = target.localScale.y, t =>
            {
                Vector3 s = target.localScale;
                s.y = from + (endValue - from) * t;
                target.localScale = s;
            });
        }

        /// Shakes the scale towards punch and back, vibrato times, dying away to the start scale.
        public static Tween DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Make(target, duration, () => from = target.localScale, t =>
            {
                float s = Mathf.Sin(Mathf.PI * 2f * Mathf.Max(1, vibrato) * t) * (1f - t);
                target.localScale = from + punch * (s < 0f ? s * elasticity : s);
            });
        }

        // Rotations take the shortest way round on each axis.
        public static Tween DORotate(this Transform target, Vector3 endValue, float duration)
        {
            // There is no RotateMode argument here or in DOLocalRotate. In the plug-in, that
            // optional mode can make a turn go beyond 360 degrees or add to the current angle.
            Vector3 from = Vector3.zero;
            Vector3 delta = Vector3.zero;
            return DOTween.Make(target, duration, () =>
            {
                from = target.eulerAngles;
                delta = new Vector3(Mathf.DeltaAngle(from.x, endValue.x), Mathf.DeltaAngle(from.y, endValue.y), Mathf.DeltaAngle(from.z, endValue.z));
            }, t => target.eulerAngles = from + delta * t);
        }

        public static Tween DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            Vector3 delta = Vector3.zero;
            return DOTween.Make(target, duration, () =>
            {
                from = target.localEulerAngles;
                delta = new Vector3(Mathf.DeltaAngle(from.x, endValue.x), Mathf.DeltaAngle(from.y, endValue.y), Mathf.DeltaAngle(from.z, endValue.z));
            }, t => target.localEulerAngles = from + delta * t);
        }

        public static Tween DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 from = Vector2.zero;
            return DOTween.Make(target, duration, () => from = target.anchoredPosition, t => target.anchoredPosition = from + (endValue - from) * t);
        }

        public static Tween DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.Make(target, duration, () => from = target.anchoredPosition.x, t =>
            {
                Vector2 p = target.anchoredPosition;
                p.x = from + (endValue - from) * t;
                target.anchoredPosition = p;
            });
        }

        public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.Make(target, duration, () => from = target.anchoredPosition.y, t =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = from + (endValue - from) * t;
                target.anchoredPosition = p;
            });
        }

        public static Tween DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 from = Vector2.zero;
            return DOTween.Make(target, duration, () => from = target.sizeDelta, t => target.sizeDelta = from + (endValue - from) * t);
        }

        public static Tween DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.Make(target, duration, () => from = target.verticalNormalizedPosition, t => target.verticalNormalizedPosition = from + (endValue - from) * t);
        }

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.Make(target, duration, () => from = target.alpha, t => target.alpha = from + (endValue - from) * t);
        }

        public static Tween DOFade(this Graphic target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.Make(target, duration, () => from = target.color.a, t =>
            {
                Color c = target.color;
                c.a = from + (endValue - from) * t;
                target.color = c;
            });
        }

        public static Tween DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.Make(target, duration, () => from = target.color.a, t =>
            {
                Color c = target.color;
                c.a = from + (endValue - from) * t;
                target.color = c;
            });
        }

        public static Tween DOColor(this Graphic target, Color endValue, float duration)
        {
            Color from = Color.clear;
            return DOTween.Make(target, duration, () => from = target.color, t => target.color = from + (endValue - from) * t);
        }

        public static Tween DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            Color from = Color.clear;
            return DOTween.Make(target, duration, () => from = target.color, t => target.color = from + (endValue - from) * t);
        }

        /// Tweens the line's start and end colours from startValue to endValue.
        public static Tween DOColor(this LineRenderer target, Color2 startValue, Color2 endValue, float duration)
        {
            return DOTween.Make(target, duration, null, t =>
            {
                target.startColor = startValue.ca + (endValue.ca - startValue.ca) * t;
                target.endColor = startValue.cb + (endValue.cb - startValue.cb) * t;
            });
        }

        public static Tween DOIntensity(this Light target, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.Make(target, duration, () => from = target.intensity, t => target.intensity = from + (endValue - from) * t);
        }

        /// Kills the tweens on this target; answers how many.
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.ForEach(t => ReferenceEquals(t.target, target), t => t.Kill(complete));
        }

        public static int DOPause(this Component target)
        {
            return DOTween.ForEach(t => ReferenceEquals(t.target, target) && t.playing, t => t.playing = false);
        }

        public static int DOPlay(this Component target)
        {
            return DOTween.ForEach(t => ReferenceEquals(t.target, target) && !t.playing, t => t.playing = true);
        }
    }
}
