// Stand-in for Spine's SkeletonData, Animation, TranslateTimeline, EventData and Event (spine-csharp). The art is missing,
// so placeholder data is built in code: named animations with a duration, their timed events and bone translations.
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
    public class SkeletonData
    {
        public List<BoneData> Bones { get; } = new();
        public List<SlotData> Slots { get; } = new();
        public List<EventData> Events { get; } = new();
        public List<Animation> Animations { get; } = new();

        public Animation FindAnimation(string animationName) => Animations.FirstOrDefault(a => a.Name == animationName);
    }

    public class Animation
    {
        public Animation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; }
        public float Duration { get; set; }
        /// <summary>The animation's keyed events, each with its Time.</summary>
        public List<Event> Events { get; } = new();
        public List<TranslateTimeline> Timelines { get; } = new();
        public override string ToString() => Name;
    }

    /// <summary>A bone's local translation keyed over time (linear between keys, held before the first and after the last).</summary>
    public class TranslateTimeline
    {
        readonly List<(float time, float x, float y)> _frames = new();
        public TranslateTimeline(string boneName) { BoneName = boneName; }
        public string BoneName { get; }

        public void SetFrame(float time, float x, float y)
        {
            _frames.Add((time, x, y));
            _frames.Sort((a, b) => a.time.CompareTo(b.time));
        }

        public void Evaluate(float time, out float x, out float y)
        {
            x = y = 0f;
            if (_frames.Count == 0) return;
            var i = _frames.FindIndex(f => f.time > time);
            if (i == 0 || i < 0)
            {
                var f = _frames[i == 0 ? 0 : _frames.Count - 1];
                x = f.x; y = f.y;
                return;
            }
            var (t0, x0, y0) = _frames[i - 1];
            var (t1, x1, y1) = _frames[i];
            float k = t1 > t0 ? (time - t0) / (t1 - t0) : 1f;
            x = x0 + (x1 - x0) * k;
            y = y0 + (y1 - y0) * k;
        }
    }

    public class EventData
    {
        public EventData(string name) { Name = name; }
        public string Name { get; }
        public int Int { get; set; }
    }

    public class Event
    {
        public Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }

        public EventData Data { get; }
        /// <summary>The time within its animation at which the event fires.</summary>
        public float Time { get; }
        public override string ToString() => Data.Name;
    }
}
