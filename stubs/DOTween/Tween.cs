// Stand-in for DOTween (DG.Tweening): the tween core. Tweens are run by UnityEngine.Engine.Tick once a
// frame, with Time.deltaTime, or Time.unscaledDeltaTime after SetUpdate(true). A tween starts on the
// first tick after it is made, waits its delay, then moves from the value it read at start to the end
// value; its callbacks come after its duration, never at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        public object target;
        /// <summary>
        /// Only onUpdate and onComplete exist here. DOTween's Tween also has onStart, onPlay,
        /// onPause, onRewind, onStepComplete and onKill, and a per-tween timeScale, and this stub
        /// has none of them. So starting, pausing, rewinding, finishing a loop or killing a tween
        /// calls no callback here, and every tween runs at the global time rate.
        /// </summary>
        public TweenCallback onUpdate, onComplete;

        internal float duration, delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal float overshoot = Easing.DefaultOvershoot;
        internal AnimationCurve easeCurve;
        internal bool independentUpdate, autoKill = true;

        internal bool isActive = true, isPlaying = true, startedUp, isCompleted;
        internal Sequence parent;
        internal float elapsedDelay, fullPos, loopPos;
        internal int completedLoops;

        public bool active => isActive;
        public bool playedOnce { get; internal set; }
        /// <summary>Time inside the current loop (delay excluded).</summary>
        public float position => loopPos;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal abstract void Startup();
        internal abstract void ApplyAt(float loopTime, int loopIndex, bool fire);
        internal virtual void Rewind() { if (startedUp) ApplySafe(0f, 0, false); }

        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        // One frame for a tween that is not inside a sequence.
        internal void Step(float dt)
        {
            if (!isActive || !isPlaying || parent != null) return;
            if (TargetGone) { KillSilently(); return; }
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            EnsureStarted();
            if (!isActive) return;
            Goto(fullPos + dt, true);
        }

        internal void EnsureStarted()
        {
            if (startedUp) return;
            startedUp = true;
            playedOnce = true;
            try { Startup(); }
            catch (Exception e) { Debug.LogWarning("[DOTween] tween start failed, killed: " + e.Message); KillSilently(); }
        }

        // Moves to time t (delay excluded, all loops), applies the value and fires the callbacks.
        internal void Goto(float t, bool fire)
        {
            float total = FullDuration;
            bool complete = t >= total;
            if (complete) t = total;
            int prevLoops = completedLoops;
            int loopIndex;
            float lt;
            if (duration <= 0f)
            {
                lt = 0f;
                if (loops < 0) { loopIndex = completedLoops; completedLoops++; }
                else { complete = true; loopIndex = Math.Max(loops - 1, 0); completedLoops = loops; }
            }
            else if (complete)
            {
                loopIndex = loops - 1; lt = duration; completedLoops = loops;
            }
            else
            {
                loopIndex = (int)(t / duration);
                lt = t - loopIndex * duration;
                completedLoops = loopIndex;
            }
            if (completedLoops > prevLoops && duration > 0f && loopIndex > prevLoops)
            {
                // Finish the loop just left, so values and sequence callbacks at its end are not skipped.
                if (!ApplySafe(duration, prevLoops, fire)) return;
            }
            fullPos = t;
            loopPos = lt;
            if (!complete) isCompleted = false;
            if (!ApplySafe(lt, loopIndex, fire)) return;
            if (!fire) return;
            TweenManager.Fire(onUpdate);
            if (complete && !isCompleted && isActive)
            {
                isCompleted = true;
                if (parent == null) isPlaying = false;
                TweenManager.Fire(onComplete);
                if (autoKill && isCompleted && isActive && parent == null) DoKill(false);
            }
        }

        internal bool ApplySafe(float lt, int loopIndex, bool fire)
        {
            try { ApplyAt(lt, loopIndex, fire); return isActive; }
            catch (Exception e)
            {
                Debug.LogWarning("[DOTween] tween target failed, killed: " + e.Message);
                KillSilently();
                return false;
            }
        }

        /// <summary>
        /// A kill here notifies nothing, while DOTween fires the tween's onKill callback when it
        /// kills a tween.
        /// </summary>
        internal void KillSilently()
        {
            isActive = false;
            isPlaying = false;
            TweenManager.Remove(this);
            OnKilled();
        }

        internal virtual void OnKilled() { }

        internal void DoKill(bool complete)
        {
            if (!isActive) return;
            if (complete) DoComplete();
            if (!isActive) return;
            KillSilently();
        }

        internal void DoComplete()
        {
            if (!isActive || loops < 0 || isCompleted) return;
            EnsureStarted();
            if (!isActive) return;
            elapsedDelay = delay;
            Goto(FullDuration, true);
        }

        internal void DoRestart(bool includeDelay, float changeDelayTo)
        {
            if (!isActive || parent != null) return;
            if (changeDelayTo >= 0f) delay = changeDelayTo;
            elapsedDelay = includeDelay ? 0f : delay;
            if (startedUp) Rewind();
            if (!isActive) return;
            fullPos = 0f; loopPos = 0f; completedLoops = 0;
            isCompleted = false;
            isPlaying = true;
            ResetPositions();
        }

        internal virtual void ResetPositions() { }

        internal void DoPause()
        {
            if (!isActive || !isPlaying) return;
            isPlaying = false;
        }

        internal void DoPlay()
        {
            if (!isActive || isPlaying || isCompleted) return;
            isPlaying = true;
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply;   // eased fraction (may pass 1 for back eases; + loop index when incremental)

        internal override void Startup() { if (startup != null) startup(); }

        internal override void ApplyAt(float loopTime, int loopIndex, bool fire)
        {
            if (TargetGone) { KillSilently(); return; }
            float f = duration > 0f ? loopTime / duration : 1f;
            if (loopType == LoopType.Yoyo && (loopIndex & 1) == 1) f = 1f - f;
            float e = Easing.Evaluate(this, f);
            if (loopType == LoopType.Incremental) e += loopIndex;
            apply(e);
        }

        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            var t = new Tweener();
            t.target = target;
            t.duration = Math.Max(duration, 0f);
            T start = default(T);
            t.startup = () => start = getter();
            t.apply = f => setter(lerp(start, endValue, f));
            TweenManager.Add(t);
            return t;
        }

        internal static float LerpF(float a, float b, float t) => a + (b - a) * t;
        internal static int LerpI(int a, int b, float t) => (int)Math.Round(a + (b - a) * (double)t);
        internal static Vector2 LerpV2(Vector2 a, Vector2 b, float t) => new Vector2(LerpF(a.x, b.x, t), LerpF(a.y, b.y, t));
        internal static Vector3 LerpV3(Vector3 a, Vector3 b, float t) => new Vector3(LerpF(a.x, b.x, t), LerpF(a.y, b.y, t), LerpF(a.z, b.z, t));
        internal static Color LerpC(Color a, Color b, float t) => new Color(LerpF(a.r, b.r, t), LerpF(a.g, b.g, t), LerpF(a.b, b.b, t), LerpF(a.a, b.a, t));
    }

    public sealed class Sequence : Tween
    {
        class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Item> items = new List<Item>();
        float lastStart;
        int callbackLoop = -1;

        internal Sequence() { easeType = Ease.Linear; }

        internal override void Startup() { }

        internal void Add(float at, Tween t)
        {
            if (t == null || !isActive || !t.isActive || t.parent != null) return;
            TweenManager.Remove(t);
            t.parent = this;
            if (t.loops < 0) t.loops = 1;
            var item = new Item { at = at + t.delay, tween = t };
            items.Add(item);
            lastStart = at;
            duration = Math.Max(duration, item.at + t.FullDuration);
        }

        internal void AddInterval(float interval)
        {
            if (!isActive) return;
            lastStart = duration;
            duration += Math.Max(interval, 0f);
        }

        internal void AddCallback(float at, TweenCallback cb)
        {
            if (!isActive || cb == null) return;
            items.Add(new Item { at = at, callback = cb });
            duration = Math.Max(duration, at);
        }

        internal float Duration => duration;
        internal float LastStart => lastStart;

        internal override void ApplyAt(float loopTime, int loopIndex, bool fire)
        {
            float p = loopType == LoopType.Yoyo && (loopIndex & 1) == 1 ? duration - loopTime : loopTime;
            if (loopIndex != callbackLoop)
            {
                callbackLoop = loopIndex;
                foreach (var it in items) it.fired = false;
            }
            // Children not reached yet go back to their start (a new loop), last ones first.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var it = items[i];
                if (it.tween == null || p >= it.at) continue;
                var c = it.tween;
                if (c.isActive && c.startedUp && (c.fullPos > 0f || c.isCompleted))
                {
                    c.Goto(0f, false);
                    c.isCompleted = false;
                }
            }
            foreach (var it in items.ToArray())
            {
                if (!isActive) return;
                if (p < it.at) continue;
                if (it.callback != null)
                {
                    if (!it.fired && fire) { it.fired = true; TweenManager.Fire(it.callback); }
                    continue;
                }
                var c = it.tween;
                if (!c.isActive) continue;
                if (c.TargetGone) { c.KillSilently(); continue; }
                float local = Math.Min(p - it.at, c.FullDuration);
                if (c.isCompleted && local >= c.FullDuration) continue;
                c.EnsureStarted();
                if (c.isActive) c.Goto(local, fire);
            }
        }

        internal override void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var c = items[i].tween;
                if (c != null && c.isActive && c.startedUp) c.Goto(0f, false);
            }
        }

        internal override void ResetPositions()
        {
            callbackLoop = -1;
            foreach (var it in items)
            {
                it.fired = false;
                if (it.tween == null) continue;
                it.tween.fullPos = 0f; it.tween.loopPos = 0f; it.tween.completedLoops = 0; it.tween.isCompleted = false;
            }
        }

        internal override void OnKilled()
        {
            foreach (var it in items)
                if (it.tween != null && it.tween.isActive) { it.tween.isActive = false; it.tween.isPlaying = false; }
        }
    }

    // Keeps the running tweens and steps them from Engine.Tick.
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static IEnumerable<Tween> All => tweens.ToArray();

        internal static void Add(Tween t)
        {
            tweens.Add(t);
            Engine.Tick -= Update;
            Engine.Tick += Update;
        }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        internal static void Clear() { tweens.Clear(); }

        static void Update()
        {
            if (tweens.Count == 0) return;
            float dt = Time.deltaTime, udt = Time.unscaledDeltaTime;
            foreach (var t in tweens.ToArray())
            {
                if (!t.isActive || t.parent != null) continue;
                t.Step(t.independentUpdate ? udt : dt);
            }
        }

        internal static void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
