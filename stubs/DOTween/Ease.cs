// Stand-in for DOTween's Ease and its ease equations (Robert Penner's), as DOTween evaluates them.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }

    static class EaseFunctions
    {
        /// <summary>
        /// S is fixed here, while DOTween reads the Back overshoot from the tween (SetEase(ease,
        /// overshoot)), which defaults to 1.70158.
        /// </summary>
        const float S = 1.70158f;

        public static float Evaluate(Ease ease, float t)
        {
            const float pi = (float)Math.PI;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * pi / 2f);
                case Ease.OutSine: return (float)Math.Sin(t * pi / 2f);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(pi * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f + (float)Math.Pow(t - 1f, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * (float)Math.Pow(t - 1f, 3);
                case Ease.InQuart: return (float)Math.Pow(t, 4);
                case Ease.OutQuart: return 1f - (float)Math.Pow(t - 1f, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8f * (float)Math.Pow(t, 4) : 1f - 8f * (float)Math.Pow(t - 1f, 4);
                case Ease.InQuint: return (float)Math.Pow(t, 5);
                case Ease.OutQuint: return 1f + (float)Math.Pow(t - 1f, 5);
                case Ease.InOutQuint: return t < 0.5f ? 16f * (float)Math.Pow(t, 5) : 1f + 16f * (float)Math.Pow(t - 1f, 5);
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0f || t >= 1f) return t;
                    return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1f - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc: return t < 0.5f ? 0.5f * (1f - (float)Math.Sqrt(1f - 4f * t * t)) : 0.5f * ((float)Math.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
                // The elastic shape is fixed here, while DOTween shapes the elastic eases with the
                // tween's amplitude and period.
                case Ease.InElastic: return t <= 0f || t >= 1f ? t : -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((t * 10 - 10.75) * (2 * Math.PI / 3)));
                case Ease.OutElastic: return t <= 0f || t >= 1f ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
                case Ease.InOutElastic: return t < 0.5f ? 0.5f * Evaluate(Ease.InElastic, 2f * t) : 0.5f + 0.5f * Evaluate(Ease.OutElastic, 2f * t - 1f);
                case Ease.InBack: return t * t * ((S + 1f) * t - S);
                case Ease.OutBack: t -= 1f; return t * t * ((S + 1f) * t + S) + 1f;
                case Ease.InOutBack: return t < 0.5f ? 0.5f * Evaluate(Ease.InBack, 2f * t) : 0.5f + 0.5f * Evaluate(Ease.OutBack, 2f * t - 1f);
                case Ease.InBounce: return 1f - Evaluate(Ease.OutBounce, 1f - t);
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * Evaluate(Ease.InBounce, 2f * t) : 0.5f + 0.5f * Evaluate(Ease.OutBounce, 2f * t - 1f);
                case Ease.INTERNAL_Zero: return 1f;
                // Flash, InFlash, OutFlash and InOutFlash also land here as OutQuad, while DOTween
                // gives them flashing curves.
                default: return -t * (t - 2f); // OutQuad, DOTween's default
            }
        }
    }
}
