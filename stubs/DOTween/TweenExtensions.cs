// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions: the settings, callbacks and controls the scripts call.
using System.Threading.Tasks;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Unlike DOTween's setters, these do not skip a null or killed tween: a null tween throws,
        /// and a killed tween is still changed.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.ease = Ease.INTERNAL_Custom; t.curve = curve; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween => t.SetLoops(loops, t.loopType);
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops < 0 ? int.MaxValue : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.isUnscaled = isIndependentUpdate; return t; }
        /// <summary>
        /// The UpdateType is ignored here, while DOTween moves the tween to that update loop
        /// (Normal, Late, Fixed or Manual).
        /// </summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween { t.isUnscaled = isIndependentUpdate; return t; }
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween => t.SetLink(gameObject, LinkBehaviour.KillOnDestroy);
        public static T SetLink<T>(this T t, GameObject gameObject, LinkBehaviour behaviour) where T : Tween { t.link = gameObject; t.linkBehaviour = behaviour; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween { t.autoKill = autoKill; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) => s.Insert(s.duration, t);
        public static Sequence Join(this Sequence s, Tween t) => s.Insert(s.LastInsert, t);
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s.Insert(atPosition, t);
        public static Sequence Prepend(this Sequence s, Tween t) { float d = t.delay + t.FullDuration; s.Shift(d); return s.Insert(0f, t); }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }
        public static Sequence PrependInterval(this Sequence s, float interval) { s.Shift(interval); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.InsertCallback(s.duration, callback);
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) => s.InsertCallback(atPosition, callback);
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete) t.DoComplete();
            t.DoKill();
        }

        public static void Complete(this Tween t) => t?.DoComplete();
        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.playing = false; return t; }
        public static T Play<T>(this T t) where T : Tween { if (t != null) t.playing = true; return t; }
        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing && !t.completed;
        public static bool IsComplete(this Tween t) => t != null && t.completed;
        public static float Duration(this Tween t, bool includeLoops = true) => includeLoops ? t.FullDuration : t.duration;

        /// <summary>A task that ends when the tween completes or is killed.</summary>
        public static Task AsyncWaitForCompletion(this Tween t) => t.WaitTask();
    }
}
