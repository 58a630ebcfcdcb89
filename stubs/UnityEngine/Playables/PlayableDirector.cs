// Stand-in for UnityEngine.Playables (PlayableDirector, PlayableAsset, PlayableBinding) and UnityEngine.Timeline
// (TimelineAsset, TrackAsset): nothing is animated, but a playing director's time runs on the engine's frames in game time,
// and at its duration it stops (raising stopped), as a timeline with wrap mode None does. The bindings of the asset's
// tracks are kept per track.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public struct PlayableBinding
    {
        public Object sourceObject { get; internal set; }
        public Type outputTargetType { get; internal set; }
    }

    public class PlayableAsset : ScriptableObject
    {
        public virtual double duration => 0;
        public virtual IEnumerable<PlayableBinding> outputs => Enumerable.Empty<PlayableBinding>();
    }

    public partial class PlayableDirector : Behaviour
    {
        double _duration;
        readonly Dictionary<Object, Object> _bindings = new();

        public PlayableAsset playableAsset;
        public double time { get; set; }
        public double duration { get => playableAsset != null ? playableAsset.duration : _duration; set => _duration = value; }
        public PlayState state { get; set; }

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> paused;
        public event Action<PlayableDirector> stopped;

        public void SetGenericBinding(Object key, Object value) => _bindings[key] = value;
        public Object GetGenericBinding(Object key) => key != null && _bindings.TryGetValue(key, out var v) ? v : null;

        public void Play()
        {
            if (state == PlayState.Playing) return;
            state = PlayState.Playing;
            played?.Invoke(this);
        }

        public void Pause()
        {
            if (state != PlayState.Playing) return;
            state = PlayState.Paused;
            paused?.Invoke(this);
        }

        public void Stop()
        {
            bool was = state == PlayState.Playing || time > 0;
            state = PlayState.Paused;
            time = 0;
            if (was) stopped?.Invoke(this);
        }

        [ModuleInitializer]
        internal static void Hook() => EngineLoop.PreLateUpdate += () =>
        {
            foreach (var d in FindObjectsOfType<PlayableDirector>().Where(d => d.state == PlayState.Playing && d.isActiveAndEnabled))
            {
                d.time += Time.deltaTime;
                if (d.time >= d.duration) d.Stop();
            }
        };
    }
}

namespace UnityEngine.Timeline
{
    using UnityEngine.Playables;

    public class TrackAsset : PlayableAsset
    {
        /// <summary>The type of object the track drives (Unity reads it from the track's TrackBindingType attribute).</summary>
        public virtual Type outputTargetType => null;
    }

    public class TimelineAsset : PlayableAsset
    {
        readonly List<TrackAsset> _tracks = new();
        public double fixedDuration;

        public override double duration => fixedDuration;
        public override IEnumerable<PlayableBinding> outputs =>
            _tracks.Select(t => new PlayableBinding { sourceObject = t, outputTargetType = t.outputTargetType });

        public T CreateTrack<T>(string name) where T : TrackAsset
        {
            var track = CreateInstance<T>();
            track.name = name;
            _tracks.Add(track);
            return track;
        }
    }
}
