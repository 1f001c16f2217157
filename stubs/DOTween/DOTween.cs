// Stand-in for DOTween's static entry (DOTween.To / Sequence / Kill) and its settings and control
// extension methods (TweenSettingsExtensions, TweenExtensions).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Tweener.Make(null, getter, setter, endValue, duration, Tweener.LerpF);

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => Tweener.Make(null, getter, setter, endValue, duration, Tweener.LerpI);

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Tweener.Make(null, getter, setter, endValue, duration, Tweener.LerpV3);

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => Tweener.Make(null, getter, setter, endValue, duration, Tweener.LerpV2);

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => Tweener.Make(null, getter, setter, endValue, duration, Tweener.LerpC);

        public static Sequence Sequence()
        {
            var s = new Sequence();
            TweenManager.Add(s);
            return s;
        }

        /// <summary>Kills every tween whose target is target; returns how many.</summary>
        public static int Kill(object target, bool complete = false)
        {
            if (target == null) return 0;
            int n = 0;
            foreach (var t in TweenManager.All)
            {
                if (!t.isActive || t.parent != null) continue;
                if (ReferenceEquals(t.target, target))
                {
                    t.DoKill(complete);
                    n++;
                }
            }
            return n;
        }

        /// <summary>Drops every tween without any callback (for a fresh start between runs).</summary>
        public static void Clear(bool destroy = false)
        {
            // The destroy argument is ignored in this stub. In DOTween, true also destroys
            // DOTween's own GameObject and resets its settings.
            foreach (var t in TweenManager.All) { t.isActive = false; t.isPlaying = false; t.OnKilled(); }
            TweenManager.Clear();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        { if (t != null) t.autoKill = autoKillOnCompletion; return t; }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            // DOTween ignores SetLoops once a tween has started. This stub only refuses a tween
            // with a parent, so it still changes the loops of a started tween.
            if (t == null || t.parent != null) return t;
            t.loops = loops < 0 ? -1 : Math.Max(loops, 1);
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || t.parent != null) return t;
            t.loops = loops < 0 ? -1 : Math.Max(loops, 1);
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t == null) return t;
            t.easeType = ease; t.overshoot = Easing.DefaultOvershoot; t.easeCurve = null;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            if (t == null) return t;
            t.easeType = ease; t.overshoot = overshoot; t.easeCurve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t == null) return t;
            t.easeType = Ease.INTERNAL_Custom; t.easeCurve = animCurve;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        { if (t != null) t.independentUpdate = isIndependentUpdate; return t; }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        { if (t != null && !t.startedUp) t.delay = Math.Max(delay, 0f); return t; }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { if (s != null) s.Add(s.Duration, t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { if (s != null) s.Add(s.LastStart, t); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { if (s != null) s.Add(atPosition, t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { if (s != null) s.AddInterval(interval); return s; }
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) { if (s != null) s.AddCallback(atPosition, callback); return s; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.DoKill(complete); }
        public static void Complete(this Tween t) { if (t != null) t.DoComplete(); }
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f) { if (t != null) t.DoRestart(includeDelay, changeDelayTo); }
        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.DoPause(); return t; }
        public static T Play<T>(this T t) where T : Tween { if (t != null) t.DoPlay(); return t; }
        public static bool IsPlaying(this Tween t) => t != null && t.isActive && t.isPlaying;
        public static bool IsComplete(this Tween t) => t != null && t.isActive && t.isCompleted;
        public static int CompletedLoops(this Tween t) => t == null ? 0 : t.completedLoops;
        public static float Duration(this Tween t, bool includeLoops = true) => t == null ? 0f : includeLoops ? t.FullDuration : t.duration;
    }
}
