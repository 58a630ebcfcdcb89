// Stand-in for DOTween (DG.Tweening): Tween, Tweener and Sequence, advanced by the engine's frames (EngineLoop.Update).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum UpdateType { Normal, Late, Fixed, Manual }
    public enum LinkBehaviour { KillOnDestroy, KillOnDisable }

    public abstract class Tween
    {
        public object target;
        internal float duration, delay, elapsedDelay, elapsed; // elapsed: time played after the delay, all loops
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal AnimationCurve curve;
        internal bool isUnscaled, started, playing = true, completed, autoKill = true;
        internal bool active = true;
        internal GameObject link;
        internal LinkBehaviour linkBehaviour;
        internal Sequence parent;
        internal TweenCallback onComplete, onUpdate, onKill, onStart, onPlay;
        TaskCompletionSource<bool> _done;

        internal float FullDuration => loops < 0 || loops == int.MaxValue ? float.PositiveInfinity : duration * loops;

        internal Task WaitTask()
        {
            if (!active || completed) return Task.CompletedTask;
            return (_done ??= new TaskCompletionSource<bool>()).Task;
        }

        /// <summary>Captures the start values (DOTween does it when the tween first plays, after its delay).</summary>
        protected abstract void Startup();
        /// <summary>Shows the state at time t (0..duration) of the current loop.</summary>
        protected abstract void Render(int loop, float t);

        internal void Advance(float dt)
        {
            if (!active || !playing) return;
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
            }
            Goto(elapsed + dt);
        }

        /// <summary>Moves to the given time after the delay (all loops) and fires the callbacks passed.</summary>
        internal void Goto(float time)
        {
            if (!active) return;
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
                onPlay?.Invoke();
            }
            float full = FullDuration;
            elapsed = Math.Min(time, full);
            bool end = elapsed >= full - 1e-5f; // frame times summed in floats fall a hair short
            int loop; float t;
            if (duration <= 0f) { loop = Math.Max(0, (loops < 0 ? 1 : loops) - 1); t = 0f; end = true; }
            else if (end) { loop = loops - 1; t = duration; }
            else { loop = (int)(elapsed / duration); t = elapsed - loop * duration; }
            Render(loop, t);
            onUpdate?.Invoke();
            if (end && !completed) Finish();
        }

        void Finish()
        {
            completed = true;
            onComplete?.Invoke();
            _done?.TrySetResult(true);
            if (autoKill && parent == null) DoKill();
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            DOTween.Active.Remove(this);
            onKill?.Invoke();
            _done?.TrySetResult(false);
            if (this is Sequence s) foreach (var c in s.Children) c.tween.DoKill();
        }

        internal void DoComplete()
        {
            if (!active || completed) return;
            if (!started) elapsedDelay = delay;
            Goto(float.IsInfinity(FullDuration) ? duration : FullDuration);
        }

        /// <summary>Eased 0..1 position for the time t within a loop.</summary>
        internal float Eased(int loop, float t)
        {
            float p = duration <= 0f ? 1f : t / duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1f - p;
            if (curve != null && ease == Ease.INTERNAL_Custom)
            {
                float len = curve.length > 0 ? curve[curve.length - 1].time : 1f;
                return curve.Evaluate(p * len);
            }
            return EaseFunctions.Evaluate(ease, p);
        }
    }

    public abstract class Tweener : Tween { }

    /// <summary>A tween of one value from its value at start to an end value.</summary>
    public sealed class TweenerCore<T> : Tweener
    {
        readonly Core.DOGetter<T> _getter;
        readonly Core.DOSetter<T> _setter;
        readonly Func<T, T, float, T> _lerp;
        readonly T _end;
        readonly bool _hasFrom;
        T _start;

        internal TweenerCore(Core.DOGetter<T> getter, Core.DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp, bool hasFrom = false, T from = default)
        {
            _getter = getter; _setter = setter; _end = end; this.duration = duration; _lerp = lerp;
            _hasFrom = hasFrom; _start = from;
            ease = DOTween.defaultEaseType;
        }

        protected override void Startup() { if (!_hasFrom) _start = _getter(); }

        protected override void Render(int loop, float t)
        {
            float e = Eased(loop, t);
            if (loopType == LoopType.Incremental) e += loop; // each loop goes on from where the last ended
            _setter(_lerp(_start, _end, e));
        }
    }

    /// <summary>Tweens and callbacks placed on a timeline.</summary>
    public sealed class Sequence : Tween
    {
        internal readonly List<(float at, Tween tween, TweenCallback callback)> Children = new List<(float, Tween, TweenCallback)>();
        float _lastInsert;
        float _lastTime = -1f;

        internal Sequence() { ease = Ease.Linear; }

        internal Sequence Insert(float at, Tween t)
        {
            DOTween.Active.Remove(t);
            at += t.delay;
            t.delay = t.elapsedDelay = 0f;
            t.parent = this;
            if (t.loops < 0 || t.loops == int.MaxValue) t.loops = 1;
            Children.Add((at, t, null));
            _lastInsert = at;
            duration = Math.Max(duration, at + t.FullDuration);
            return this;
        }

        internal Sequence InsertCallback(float at, TweenCallback cb)
        {
            Children.Add((at, null, cb));
            duration = Math.Max(duration, at);
            return this;
        }

        internal float LastInsert => _lastInsert;

        internal void Shift(float by)
        {
            for (int i = 0; i < Children.Count; i++) Children[i] = (Children[i].at + by, Children[i].tween, Children[i].callback);
            duration += by;
        }

        protected override void Startup() { }

        protected override void Render(int loop, float t)
        {
            float time = duration <= 0f ? 0f : Eased(loop, t) * duration;
            foreach (var (at, tween, cb) in Children.ToArray())
            {
                if (cb != null)
                {
                    if (at <= time && at > _lastTime) cb();
                    continue;
                }
                if (time < at && !tween.started) continue;
                tween.Goto(Math.Max(0f, time - at));
            }
            _lastTime = time;
        }
    }

    /// <summary>The tween manager: plays the active tweens each frame.</summary>
    public static partial class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        internal static readonly List<Tween> Active = new List<Tween>();

        static DOTween()
        {
            EngineLoop.Update += UpdateAll;
            EngineLoop.WorldReset += () => Active.Clear();
        }

        internal static T Add<T>(T t) where T : Tween { Active.Add(t); return t; }

        static void UpdateAll()
        {
            foreach (var t in Active.ToArray())
            {
                if (!t.active) continue;
                if (t.link is object && (t.link == null || (t.linkBehaviour == LinkBehaviour.KillOnDisable && !t.link.activeInHierarchy))) { t.DoKill(); continue; }
                t.Advance(t.isUnscaled ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        public static Sequence Sequence() => Add(new Sequence());

        public static TweenerCore<float> To(Core.DOGetter<float> getter, Core.DOSetter<float> setter, float endValue, float duration)
            => Add(new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        public static TweenerCore<double> To(Core.DOGetter<double> getter, Core.DOSetter<double> setter, double endValue, float duration)
            => Add(new TweenerCore<double>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        public static TweenerCore<int> To(Core.DOGetter<int> getter, Core.DOSetter<int> setter, int endValue, float duration)
            => Add(new TweenerCore<int>(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * (double)t)));
        public static TweenerCore<Vector2> To(Core.DOGetter<Vector2> getter, Core.DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => Add(new TweenerCore<Vector2>(getter, setter, endValue, duration, Vector2.LerpUnclamped));
        public static TweenerCore<Vector3> To(Core.DOGetter<Vector3> getter, Core.DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, Vector3.LerpUnclamped));
        public static TweenerCore<Vector4> To(Core.DOGetter<Vector4> getter, Core.DOSetter<Vector4> setter, Vector4 endValue, float duration)
            => Add(new TweenerCore<Vector4>(getter, setter, endValue, duration, Vector4.LerpUnclamped));
        public static TweenerCore<Color> To(Core.DOGetter<Color> getter, Core.DOSetter<Color> setter, Color endValue, float duration)
            => Add(new TweenerCore<Color>(getter, setter, endValue, duration, Color.LerpUnclamped));

        internal static TweenerCore<T> From<T>(T from, T to, float duration, TweenCallback<T> onUpdate, Func<T, T, float, T> lerp)
            => Add(new TweenerCore<T>(() => from, v => onUpdate(v), to, duration, lerp, true, from));

        /// <summary>Kills the tweens whose target is the given object.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in Active.ToArray())
                if (t.active && Equals(t.target, targetOrId)) { if (complete) t.DoComplete(); t.DoKill(); n++; }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            int n = Active.Count;
            foreach (var t in Active.ToArray()) { if (complete) t.DoComplete(); t.DoKill(); }
            return n;
        }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
            => DOTween.From(from, to, duration, onVirtualUpdate, (a, b, t) => a + (b - a) * t);
    }
}
