// Stand-in for UnityEngine.Animator, AnimatorStateInfo, AnimationClip, AnimationEvent and RuntimeAnimatorController: the
// animator keeps the parameters set on it (a trigger reads as a set bool) and the state asked for. Its controller's state
// machine is reduced to this: Play enters the named state, a trigger the state whose clip bears the trigger's name; a state's
// clip (the clip of its name) plays for the clip's length (scaled game time, after the scripts' Update); each AnimationEvent
// calls its function by name on the animator's GameObject when the clip reaches its time.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        static readonly List<Animator> _playing = new();

        static Animator()
        {
            EngineLoop.PreLateUpdate += () => { foreach (var a in _playing.ToList()) a.Step(); };
            EngineLoop.WorldReset += _playing.Clear;
        }

        readonly Dictionary<string, bool> _bools = new();
        AnimationClip _clip;
        float _time;
        string _state;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetTrigger(string name)
        {
            _bools[name] = true;
            if (Clip(name) != null) Play(name);
        }

        public void Play(string stateName)
        {
            _state = stateName;
            _clip = Clip(stateName);
            _time = 0f;
            if (_clip == null) _playing.Remove(this);
            else if (!_playing.Contains(this)) _playing.Add(this);
        }

        public void SetBool(string name, bool value) => _bools[name] = value;

        public bool GetBool(string name) => _bools.TryGetValue(name, out var v) && v;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(_state);

        AnimationClip Clip(string name) => runtimeAnimatorController?.animationClips?.FirstOrDefault(c => c != null && c.name == name);

        /// <summary>Advances the playing clip by a frame, calling the events in [before, now) (and those at its end when it ends).</summary>
        void Step()
        {
            if (this == null) { _playing.Remove(this); return; }
            if (!isActiveAndEnabled) return;
            var clip = _clip;
            var from = _time;
            _time = Mathf.Min(_time + Time.deltaTime, clip.length);
            bool ended = _time >= clip.length;
            foreach (var e in clip.events.Where(e => e.time >= from && (e.time < _time || ended && e.time <= _time)).ToList())
                foreach (var mb in GetComponents<MonoBehaviour>()) Lifecycle.Send(mb, e.functionName);
            if (ended && _clip == clip) _playing.Remove(this);
        }
    }

    public readonly struct AnimatorStateInfo
    {
        readonly string _name;
        public AnimatorStateInfo(string name) { _name = name; }
        public bool IsName(string name) => _name == name;
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }

        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];

        public void AddEvent(AnimationEvent evt) => events = events.Append(evt).ToArray();
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
}
