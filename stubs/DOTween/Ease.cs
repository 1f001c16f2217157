// Stand-in for DOTween's Ease enum and its easing functions (the usual Penner curves, written here
// from their textbook formulas; Back takes the overshoot given to SetEase).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash,
        INTERNAL_Zero, INTERNAL_Custom
    }

    internal static class Easing
    {
        internal const float DefaultOvershoot = 1.70158f;

        internal static float Evaluate(Tween t, float x)
        {
            if (t.easeType == Ease.INTERNAL_Custom)
            {
                var c = t.easeCurve;
                if (c != null && c.keys != null && c.keys.Length > 0) return c.Evaluate(x);
                return x;
            }
            return Evaluate(t.easeType, x, t.overshoot);
        }

        internal static float Evaluate(Ease ease, float x, float s)
        {
            double v = x;
            const double PI = Math.PI;
            switch (ease)
            {
                case Ease.InSine: return (float)(1 - Math.Cos(v * PI / 2));
                case Ease.OutSine: return (float)Math.Sin(v * PI / 2);
                case Ease.InOutSine: return (float)(-(Math.Cos(PI * v) - 1) / 2);
                case Ease.InQuad: return (float)(v * v);
                case Ease.OutQuad: return (float)(1 - (1 - v) * (1 - v));
                case Ease.InOutQuad: return (float)(v < 0.5 ? 2 * v * v : 1 - Math.Pow(-2 * v + 2, 2) / 2);
                case Ease.InCubic: return (float)(v * v * v);
                case Ease.OutCubic: return (float)(1 - Math.Pow(1 - v, 3));
                case Ease.InOutCubic: return (float)(v < 0.5 ? 4 * v * v * v : 1 - Math.Pow(-2 * v + 2, 3) / 2);
                case Ease.InQuart: return (float)Math.Pow(v, 4);
                case Ease.OutQuart: return (float)(1 - Math.Pow(1 - v, 4));
                case Ease.InOutQuart: return (float)(v < 0.5 ? 8 * Math.Pow(v, 4) : 1 - Math.Pow(-2 * v + 2, 4) / 2);
                case Ease.InQuint: return (float)Math.Pow(v, 5);
                case Ease.OutQuint: return (float)(1 - Math.Pow(1 - v, 5));
                case Ease.InOutQuint: return (float)(v < 0.5 ? 16 * Math.Pow(v, 5) : 1 - Math.Pow(-2 * v + 2, 5) / 2);
                case Ease.InExpo: return v <= 0 ? 0f : (float)Math.Pow(2, 10 * v - 10);
                case Ease.OutExpo: return v >= 1 ? 1f : (float)(1 - Math.Pow(2, -10 * v));
                case Ease.InOutExpo:
                    if (v <= 0) return 0f;
                    if (v >= 1) return 1f;
                    return (float)(v < 0.5 ? Math.Pow(2, 20 * v - 10) / 2 : (2 - Math.Pow(2, -20 * v + 10)) / 2);
                case Ease.InCirc: return (float)(1 - Math.Sqrt(Math.Max(0, 1 - v * v)));
                case Ease.OutCirc: return (float)Math.Sqrt(Math.Max(0, 1 - (v - 1) * (v - 1)));
                case Ease.InOutCirc:
                    return (float)(v < 0.5
                        ? (1 - Math.Sqrt(Math.Max(0, 1 - 4 * v * v))) / 2
                        : (Math.Sqrt(Math.Max(0, 1 - Math.Pow(-2 * v + 2, 2))) + 1) / 2);
                // The elastic curves here never use s. DOTween takes the overshoot given to
                // SetEase as their amplitude.
                case Ease.InElastic:
                    if (v <= 0) return 0f;
                    if (v >= 1) return 1f;
                    return (float)(-Math.Pow(2, 10 * v - 10) * Math.Sin((v * 10 - 10.75) * (2 * PI / 3)));
                case Ease.OutElastic:
                    if (v <= 0) return 0f;
                    if (v >= 1) return 1f;
                    return (float)(Math.Pow(2, -10 * v) * Math.Sin((v * 10 - 0.75) * (2 * PI / 3)) + 1);
                case Ease.InOutElastic:
                    if (v <= 0) return 0f;
                    if (v >= 1) return 1f;
                    return (float)(v < 0.5
                        ? -(Math.Pow(2, 20 * v - 10) * Math.Sin((20 * v - 11.125) * (2 * PI / 4.5))) / 2
                        : Math.Pow(2, -20 * v + 10) * Math.Sin((20 * v - 11.125) * (2 * PI / 4.5)) / 2 + 1);
                case Ease.InBack: return (float)((s + 1) * v * v * v - s * v * v);
                case Ease.OutBack: { double u = v - 1; return (float)(1 + (s + 1) * u * u * u + s * u * u); }
                case Ease.InOutBack:
                    {
                        double s2 = s * 1.525;
                        return (float)(v < 0.5
                            ? (Math.Pow(2 * v, 2) * ((s2 + 1) * 2 * v - s2)) / 2
                            : (Math.Pow(2 * v - 2, 2) * ((s2 + 1) * (v * 2 - 2) + s2) + 2) / 2);
                    }
                case Ease.InBounce: return 1f - OutBounce(1 - v);
                case Ease.OutBounce: return OutBounce(v);
                case Ease.InOutBounce: return (float)(v < 0.5 ? (1 - OutBounce(1 - 2 * v)) / 2 : (1 + OutBounce(2 * v - 1)) / 2);
                case Ease.INTERNAL_Zero: return 1f;
                // Flash, InFlash, OutFlash and InOutFlash are plain linear in this stub, and
                // DOTween's flashing curves are not computed. Unset also gives linear here,
                // whereas DOTween's easing treats it as OutQuad.
                default: return x; // Linear, Unset, Flash family
            }
        }

        static float OutBounce(double v)
        {
            const double n1 = 7.5625, d1 = 2.75;
            if (v < 1 / d1) return (float)(n1 * v * v);
            if (v < 2 / d1) { v -= 1.5 / d1; return (float)(n1 * v * v + 0.75); }
            if (v < 2.5 / d1) { v -= 2.25 / d1; return (float)(n1 * v * v + 0.9375); }
            v -= 2.625 / d1;
            return (float)(n1 * v * v + 0.984375);
        }
    }
}
