// Stand-in for Unity's coroutines and yield instructions, resumed on the engine's frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float _until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (_until < 0) _until = Time.unscaledTime + waitTime;
                if (Time.unscaledTime < _until) return true;
                _until = -1;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Now, Update, FixedUpdate, EndOfFrame }

        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal bool Done;
        internal bool survivesDisable;
        readonly List<Coroutine> _waiters = new();
        Phase _resumeIn;
        int _yieldFrame;
        Func<bool> _ready;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { Owner = owner; Routine = routine; }

        internal void Stop()
        {
            if (Done) return;
            Done = true;
            Owner.Coroutines.Remove(this);
        }

        internal bool Poll(Phase phase)
        {
            if (Done || phase != _resumeIn) return false;
            if (phase == Phase.Update && Time.frameCount <= _yieldFrame) return false;
            if (_ready != null && !_ready()) return false;
            Step(phase);
            return true;
        }

        internal void Step(Phase phase)
        {
            if (Done) return;
            bool more;
            try { more = Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more)
            {
                Stop();
                foreach (var w in _waiters.ToArray()) if (!w.Done) w.Step(phase);
                _waiters.Clear();
                return;
            }
            _yieldFrame = Time.frameCount;
            _ready = null;
            _resumeIn = Phase.Update;
            switch (Routine.Current)
            {
                case null: break;
                case WaitForEndOfFrame _: _resumeIn = Phase.EndOfFrame; _yieldFrame = -1; break;
                case WaitForFixedUpdate _: _resumeIn = Phase.FixedUpdate; _yieldFrame = -1; break;
                case WaitForSeconds w:
                    float until = Time.time + w.Seconds;
                    _ready = () => Time.time >= until - 1e-5f;
                    break;
                case Coroutine other:
                    if (other.Done) { _ready = null; break; }
                    other._waiters.Add(this); _resumeIn = (Phase)(-1);
                    break;
                case CustomYieldInstruction cy:
                    _ready = () => !cy.keepWaiting;
                    break;
                case IEnumerator nested:
                    var child = new Coroutine(Owner, nested);
                    Owner.Coroutines.Add(child);
                    child._waiters.Add(this); _resumeIn = (Phase)(-1);
                    child.Step(phase);
                    break;
                case AsyncOperation op:
                    _ready = () => op.isDone;
                    break;
                default: break;
            }
        }
    }
}
