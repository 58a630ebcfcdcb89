// Stand-in for Spine's AnimationState and TrackEntry (spine-csharp): tracks of animations advanced by Update(delta) and
// applied by Apply(skeleton). Apply fires each keyed event whose time the track passed, Complete at the end of each loop
// (once for a non-looping entry), and poses the bones; End fires when an entry is replaced, cleared or followed by the
// next queued one. No mixing: a new entry takes over at once.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
    public class TrackEntry
    {
        internal float? _applied;   // track time at the last Apply; null until first applied
        internal float _start;      // track time the entry starts playing from (set before the first Apply)
        internal float _trackTime;

        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            TrackIndex = trackIndex;
            Animation = animation ?? throw new ArgumentNullException(nameof(animation));
            Loop = loop;
        }

        public int TrackIndex { get; }
        public Animation Animation { get; }
        public bool Loop { get; set; }
        /// <summary>Seconds before the entry starts playing (counted down by Update).</summary>
        public float Delay { get; set; }
        /// <summary>The entry queued by AddAnimation to follow this one.</summary>
        public TrackEntry Next { get; internal set; }

        /// <summary>Seconds this entry has played; set before its first Apply, it is where the animation starts.</summary>
        public float TrackTime
        {
            get => _trackTime;
            set { _trackTime = value; if (_applied == null) _start = value; }
        }

        /// <summary>The time within the animation: wrapped when looping, held at the end otherwise.</summary>
        public float AnimationTime
        {
            get
            {
                float d = Animation.Duration;
                if (d <= 0) return 0;
                return Loop ? _trackTime % d : Math.Min(_trackTime, d);
            }
        }

        public event AnimationState.TrackEntryDelegate End, Complete;
        public event AnimationState.TrackEntryEventDelegate Event;

        internal void OnEnd() => End?.Invoke(this);
        internal void OnComplete() => Complete?.Invoke(this);
        internal void OnEvent(Event e) => Event?.Invoke(this, e);
        public override string ToString() => Animation.Name;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        readonly SkeletonData _data;
        readonly List<TrackEntry> _tracks = new();

        public AnimationState(SkeletonData data) { _data = data; }

        public event TrackEntryDelegate End, Complete;
        public event TrackEntryEventDelegate Event;

        public TrackEntry GetCurrent(int trackIndex) => trackIndex < _tracks.Count ? _tracks[trackIndex] : null;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) => SetAnimation(trackIndex, Find(animationName), loop);

        /// <summary>Plays the animation now on the track: the current entry ends and the queued ones are dropped.</summary>
        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            var entry = new TrackEntry(trackIndex, animation, loop);
            var current = GetCurrent(trackIndex);
            SetCurrent(trackIndex, entry);
            if (current != null) Ended(current);
            return entry;
        }

        /// <summary>Queues the animation after the track's last entry. A delay of 0 or less counts from the end of that
        /// entry (its next loop end when looping); on an empty track it plays after the delay.</summary>
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            var entry = new TrackEntry(trackIndex, animation, loop);
            var last = GetCurrent(trackIndex);
            if (last == null)
            {
                SetCurrent(trackIndex, entry);
                entry.Delay = Math.Max(delay, 0f);
                return entry;
            }
            while (last.Next != null) last = last.Next;
            if (delay <= 0) delay = Math.Max(delay + CompleteTime(last), 0f);
            entry.Delay = delay;
            last.Next = entry;
            return entry;
        }

        /// <summary>Ends the track's current entry and empties the track.</summary>
        public void ClearTrack(int trackIndex)
        {
            var current = GetCurrent(trackIndex);
            if (current == null) return;
            _tracks[trackIndex] = null;
            Ended(current);
        }

        /// <summary>Advances each track by delta seconds; a queued entry takes over once its delay is reached.</summary>
        public void Update(float delta)
        {
            for (int i = 0; i < _tracks.Count; i++)
            {
                var current = _tracks[i];
                if (current == null) continue;
                float d = delta;
                if (current.Delay > 0)
                {
                    current.Delay -= d;
                    if (current.Delay > 0) continue;
                    d = -current.Delay;
                    current.Delay = 0;
                }
                current._trackTime += d;
                var next = current.Next;
                if (next != null && current._trackTime >= next.Delay)
                {
                    float over = current._trackTime - next.Delay;
                    current._trackTime = next.Delay;
                    Fire(current);
                    if (GetCurrent(i) != current) continue;
                    next.Delay = 0;
                    next.TrackTime = over;
                    SetCurrent(i, next);
                    current.Next = null;
                    Ended(current);
                }
            }
        }

        /// <summary>Fires the events and completions the tracks passed since the last Apply and poses the skeleton's bones.</summary>
        public bool Apply(Skeleton skeleton)
        {
            bool applied = false;
            for (int i = 0; i < _tracks.Count; i++)
            {
                var entry = _tracks[i];
                if (entry == null || entry.Delay > 0) continue;
                applied = true;
                Fire(entry);
                if (GetCurrent(i) != entry || skeleton == null) continue;
                foreach (var timeline in entry.Animation.Timelines)
                {
                    var bone = skeleton.FindBone(timeline.BoneName);
                    if (bone == null) continue;
                    timeline.Evaluate(entry.AnimationTime, out float x, out float y);
                    bone.X = bone.Data.X + x;
                    bone.Y = bone.Data.Y + y;
                }
            }
            return applied;
        }

        void Fire(TrackEntry entry)
        {
            float now = entry.TrackTime, duration = entry.Animation.Duration;
            float? last = entry._applied;
            entry._applied = now;
            bool Passed(float t) => (last == null ? t >= entry._start : t > last.Value) && t <= now;

            // (time, event or null for Complete), in time order; a completion after the events at the same time.
            var due = new List<(float time, Event e)>();
            if (duration <= 0)
            {
                if (last == null) due.AddRange(entry.Animation.Events.Select(e => (0f, e)).Append((0f, (Event)null)));
            }
            else
            {
                int firstLoop = entry.Loop ? (int)(Math.Max(last ?? entry._start, 0) / duration) : 0;
                int lastLoop = entry.Loop ? (int)(now / duration) : 0;
                for (int k = firstLoop; k <= lastLoop; k++)
                {
                    foreach (var e in entry.Animation.Events.OrderBy(e => e.Time))
                        if (Passed(k * duration + e.Time)) due.Add((k * duration + e.Time, e));
                    if (Passed((k + 1) * duration)) due.Add(((k + 1) * duration, null));
                }
            }
            foreach (var (_, e) in due.OrderBy(x => x.time).ThenBy(x => x.e == null ? 1 : 0))
            {
                if (GetCurrent(entry.TrackIndex) != entry) return;
                if (e == null)
                {
                    entry.OnComplete();
                    Complete?.Invoke(entry);
                }
                else
                {
                    entry.OnEvent(e);
                    Event?.Invoke(entry, e);
                }
            }
        }

        void Ended(TrackEntry entry)
        {
            entry.OnEnd();
            End?.Invoke(entry);
        }

        void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (_tracks.Count <= trackIndex) _tracks.Add(null);
            _tracks[trackIndex] = entry;
        }

        static float CompleteTime(TrackEntry entry)
        {
            float d = entry.Animation.Duration;
            if (d <= 0) return entry.TrackTime;
            if (entry.Loop) return d * (1 + (int)(entry.TrackTime / d));
            return Math.Max(d, entry.TrackTime);
        }

        Animation Find(string animationName) =>
            _data?.FindAnimation(animationName) ?? throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
    }
}
