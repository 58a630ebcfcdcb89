// Stand-in for DOTween's shortcut extensions (DOFade, DOScale, DOPunchScale, DOLocalRotate, DOLocalMoveY, DOFillAmount, DOColor, DOIntensity, DOKill…):
// each is a DOTween.To on the component's value with the component as its target.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<float> DOFade(this CanvasGroup target, float endValue, float duration)
            => DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration).SetTarget(target);

        public static TweenerCore<Color> DOColor(this Graphic target, Color endValue, float duration)
            => DOTween.To(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);

        public static TweenerCore<Color> DOColor(this Light target, Color endValue, float duration)
            => DOTween.To(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);

        public static TweenerCore<float> DOIntensity(this Light target, float endValue, float duration)
            => DOTween.To(() => target.intensity, x => target.intensity = x, endValue, duration).SetTarget(target);

        public static TweenerCore<float> DOFade(this Graphic target, float endValue, float duration)
            => DOTween.To(() => target.color.a, x => { var c = target.color; c.a = x; target.color = c; }, endValue, duration).SetTarget(target);

        public static TweenerCore<float> DOFade(this SpriteRenderer target, float endValue, float duration)
            => DOTween.To(() => target.color.a, x => { var c = target.color; c.a = x; target.color = c; }, endValue, duration).SetTarget(target);

        public static TweenerCore<float> DOFillAmount(this Image target, float endValue, float duration)
            => DOTween.To(() => target.fillAmount, x => target.fillAmount = x, Mathf.Clamp01(endValue), duration).SetTarget(target);

        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
            => DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration).SetTarget(target);

        public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<float> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => DOTween.To(() => target.localPosition.y, y => { var p = target.localPosition; p.y = snapping ? Mathf.Round(y) : y; target.localPosition = p; }, endValue, duration).SetTarget(target);

        /// <summary>Fast: each angle takes the short way round to its end value (FastBeyond360 goes the full way).</summary>
        public static TweenerCore<Vector3> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => DOTween.Add(new TweenerCore<Vector3>(() => target.localEulerAngles, x => target.localEulerAngles = x, endValue, duration,
                (a, b, t) => mode == RotateMode.Fast
                    ? a + new Vector3(Mathf.DeltaAngle(a.x, b.x), Mathf.DeltaAngle(a.y, b.y), Mathf.DeltaAngle(a.z, b.z)) * t
                    : Vector3.LerpUnclamped(a, b, t))).SetTarget(target);

        /// <summary>Kicks the scale by punch and swings it back to where it started: vibrato swings over the duration, each one
        /// smaller, those past the start scaled by elasticity (0..1); it ends at the start scale.</summary>
        public static TweenerCore<Vector3> DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
            => DOTween.Add(new TweenerCore<Vector3>(() => target.localScale, x => target.localScale = x, target.localScale, duration,
                (a, _, t) =>
                {
                    float swing = Mathf.Sin(t * Mathf.PI * vibrato);
                    return a + punch * ((1f - t) * (swing < 0f ? swing * Mathf.Clamp01(elasticity) : swing));
                })).SetTarget(target);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

    }
}
