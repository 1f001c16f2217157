// Stand-in for DOTween's shortcut extensions (Transform, Light, Camera, DOKill by target) and its UI
// module (CanvasGroup, Image, Text, RectTransform). Each shortcut tweens its target's property and has
// that object as its target, so DOKill on it kills it and a destroyed target stops it silently.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // Transform position
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Tweener.Make(target, () => target.position, v => target.position = v, endValue, duration, Tweener.LerpV3);

        /// <summary>
        /// The snapping argument is ignored by every shortcut in this stub. DOTween rounds the
        /// tweened values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Tweener.Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Tweener.LerpV3);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Tweener.Make(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, Tweener.LerpF);

        // Transform rotation (Euler angles; Fast takes the shortest way on each axis)
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, endValue, duration, mode, false);
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, endValue, duration, mode, true);

        static Tweener Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local)
        {
            var t = new Tweener();
            t.target = target;
            t.duration = Math.Max(duration, 0f);
            Vector3 s = default(Vector3), e = default(Vector3);
            t.startup = () =>
            {
                s = local ? target.localEulerAngles : target.eulerAngles;
                switch (mode)
                {
                    case RotateMode.Fast:
                        e = new Vector3(s.x + DeltaAngle(s.x, endValue.x), s.y + DeltaAngle(s.y, endValue.y), s.z + DeltaAngle(s.z, endValue.z));
                        break;
                    case RotateMode.FastBeyond360: e = endValue; break;
                    // Both WorldAxisAdd and LocalAxisAdd just add endValue to the starting Euler
                    // angles here. DOTween adds the rotation about the world or local axes
                    // instead.
                    default: e = new Vector3(s.x + endValue.x, s.y + endValue.y, s.z + endValue.z); break;
                }
            };
            t.apply = f =>
            {
                var v = Tweener.LerpV3(s, e, f);
                if (local) target.localEulerAngles = v; else target.eulerAngles = v;
            };
            TweenManager.Add(t);
            return t;
        }

        static float DeltaAngle(float from, float to)
        {
            double d = ((to - from) % 360.0 + 540.0) % 360.0 - 180.0;
            return (float)d;
        }

        // Transform scale
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Tweener.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Tweener.LerpV3);
        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => Tweener.Make(target, () => target.localScale.y, y => { var p = target.localScale; p.y = y; target.localScale = p; }, endValue, duration, Tweener.LerpF);

        // Light and Camera
        public static Tweener DOColor(this Light target, Color endValue, float duration)
            => Tweener.Make(target, () => target.color, c => target.color = c, endValue, duration, Tweener.LerpC);
        public static Tweener DOColor(this Camera target, Color endValue, float duration)
            => Tweener.Make(target, () => target.backgroundColor, c => target.backgroundColor = c, endValue, duration, Tweener.LerpC);

        /// <summary>Kills every tween whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => Tweener.Make(target, () => target.alpha, a => target.alpha = a, endValue, duration, Tweener.LerpF);

        public static Tweener DOFade(this Image target, float endValue, float duration)
            => Tweener.Make(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, Tweener.LerpF);
        public static Tweener DOColor(this Image target, Color endValue, float duration)
            => Tweener.Make(target, () => target.color, c => target.color = c, endValue, duration, Tweener.LerpC);
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
            => Tweener.Make(target, () => target.fillAmount, v => target.fillAmount = v, Math.Min(Math.Max(endValue, 0f), 1f), duration, Tweener.LerpF);

        public static Tweener DOFade(this Text target, float endValue, float duration)
            => Tweener.Make(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, Tweener.LerpF);
        public static Tweener DOColor(this Text target, Color endValue, float duration)
            => Tweener.Make(target, () => target.color, c => target.color = c, endValue, duration, Tweener.LerpC);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => Tweener.Make(target, () => target.anchoredPosition.x, x => { var p = target.anchoredPosition; p.x = x; target.anchoredPosition = p; }, endValue, duration, Tweener.LerpF);
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => Tweener.Make(target, () => target.anchoredPosition.y, y => { var p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration, Tweener.LerpF);
    }
}
