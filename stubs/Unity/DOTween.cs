// Stand-in for DOTween (DG.Tweening): a tween jumps to its end value at once and calls its start and complete callbacks.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InSine
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    public class Tween
    {
        readonly Action<float> apply;
        bool endless;

        internal Tween(Action<float> apply)
        {
            this.apply = apply;
            apply?.Invoke(1f);
        }

        internal void Loop(int loops, LoopType loopType)
        {
            endless = loops < 0;
            // A yoyo that runs an even (or endless) number of times is left at its start.
            if (loopType == LoopType.Yoyo && (endless || loops % 2 == 0))
            {
                apply?.Invoke(0f);
            }
        }

        internal void Fire(TweenCallback action, bool atEnd)
        {
            if (!atEnd || !endless)
            {
                action?.Invoke();
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(Action<float> apply) : base(apply)
        {
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Ease and delay are ignored. The end value is already applied when the tween is created,
        /// whereas DOTween waits out the delay and then eases over the duration.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

        public static T SetDelay<T>(this T t, float delay) where T : Tween => t;

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.Loop(loops, LoopType.Restart);
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.Loop(loops, loopType);
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            // The start callback runs at the moment it is attached. DOTween calls it only when the
            // tween actually begins playing.
            t.Fire(action, false);
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.Fire(action, true);
            return t;
        }
    }

    public static class DOTween
    {
        public static Tweener To(Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration) => ShortcutExtensions.To(getter(), endValue, ShortcutExtensions.Lerp2, setter);
    }

    public static class ShortcutExtensions
    {
        internal static Tweener To<T>(T from, T to, Func<T, T, float, T> lerp, Action<T> set)
        {
            return new Tweener(f => set(lerp(from, to, f)));
        }

        static Vector3 Lerp3(Vector3 a, Vector3 b, float f) => f >= 1f ? b : f <= 0f ? a : Vector3.Lerp(a, b, f);
        internal static Vector2 Lerp2(Vector2 a, Vector2 b, float f) => f >= 1f ? b : f <= 0f ? a : Vector2.Lerp(a, b, f);
        static float Lerp1(float a, float b, float f) => f >= 1f ? b : f <= 0f ? a : Mathf.Lerp(a, b, f);
        static Color LerpC(Color a, Color b, float f) => f >= 1f ? b : f <= 0f ? a : Color.Lerp(a, b, f);
        static Rect LerpR(Rect a, Rect b, float f) => f >= 1f ? b : a;

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) => To(t.position, endValue, Lerp3, v => t.position = v);

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) => To(t.localPosition, endValue, Lerp3, v => t.localPosition = v);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) => To(t.localScale, endValue, Lerp3, v => t.localScale = v);

        public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) => To(t.eulerAngles, endValue, Lerp3, v => t.eulerAngles = v);

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) => To(t.localEulerAngles, endValue, Lerp3, v => t.localEulerAngles = v);

        public static Tweener DOBlendableRotateBy(this Transform t, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast) => To(t.eulerAngles, t.eulerAngles + byValue, Lerp3, v => t.eulerAngles = v);

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) => To(t.anchoredPosition, endValue, Lerp2, v => t.anchoredPosition = v);

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false) => To(t.anchoredPosition, new Vector2(t.anchoredPosition.x, endValue), Lerp2, v => t.anchoredPosition = v);

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) => To(t.sizeDelta, endValue, Lerp2, v => t.sizeDelta = v);

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) => To(g.alpha, endValue, Lerp1, v => g.alpha = v);

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            Color end = g.color;
            end.a = endValue;
            return g.DOColor(end, duration);
        }

        public static Tweener DOColor(this Graphic g, Color endValue, float duration) => To(g.color, endValue, LerpC, v => g.color = v);

        public static Tweener DOColor(this Material m, Color endValue, float duration) => To(m.color, endValue, LerpC, v => m.color = v);

        public static Tweener DOPixelRect(this Camera c, Rect endValue, float duration) => To(c.pixelRect, endValue, LerpR, v => c.pixelRect = v);

        /// <summary>
        /// Does nothing and always returns 0. DOTween's DOKill stops the target's tweens
        /// (completing them first when asked) and returns how many it killed.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false) => 0;
    }
}
