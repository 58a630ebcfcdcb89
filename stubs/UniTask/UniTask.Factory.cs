// Stand-in for UniTask's static factory (UniTask.CompletedTask, Yield, NextFrame, DelayFrame, Delay, WaitUntil, WhenAll): waits counted on the engine's frames and game time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public readonly partial struct UniTask
    {
        public static readonly UniTask CompletedTask = default;

        internal static UniTask FromCanceled(CancellationToken token)
        {
            var source = new UniTaskSource();
            source.TrySetCanceled(token);
            return new UniTask(source);
        }

        /// <summary>Adds a step to the timing's hook; the task ends when the step says so or the token is cancelled (checked each tick).</summary>
        static UniTask Loop(PlayerLoopTiming timing, CancellationToken token, Func<bool> isDone)
        {
            if (token.IsCancellationRequested) return FromCanceled(token);
            var source = new UniTaskSource();
            PlayerLoopHelper.AddAction(timing, () =>
            {
                if (token.IsCancellationRequested) { source.TrySetCanceled(token); return false; }
                bool done;
                try { done = isDone(); }
                catch (Exception e) { source.TrySetException(e); return false; }
                if (done) source.TrySetResult();
                return !done;
            });
            return new UniTask(source);
        }

        /// <summary>Resumes at the next tick of the timing (Update by default).</summary>
        public static UniTask Yield() => Yield(PlayerLoopTiming.Update, CancellationToken.None);

        public static UniTask Yield(PlayerLoopTiming timing, CancellationToken cancellationToken = default) =>
            Loop(timing, cancellationToken, () => true);

        /// <summary>Resumes at the timing in a later frame than the current one.</summary>
        public static UniTask NextFrame(PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            int frame = Time.frameCount;
            return Loop(timing, cancellationToken, () => Time.frameCount != frame);
        }

        /// <summary>Resumes after the timing has ticked in <paramref name="delayFrameCount"/> later frames.</summary>
        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            if (delayFrameCount < 0) throw new ArgumentOutOfRangeException(nameof(delayFrameCount));
            if (delayFrameCount == 0) return Yield(delayTiming, cancellationToken);
            int lastFrame = Time.frameCount, counted = 0;
            return Loop(delayTiming, cancellationToken, () =>
            {
                if (Time.frameCount == lastFrame) return false;
                lastFrame = Time.frameCount;
                return ++counted >= delayFrameCount;
            });
        }

        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) =>
            Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale, delayTiming, cancellationToken);

        /// <summary>Resumes once that much game time (Time.deltaTime, or unscaled when ignoreTimeScale) has passed in frames after this one.</summary>
        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            if (delayTimeSpan < TimeSpan.Zero) throw new ArgumentOutOfRangeException(nameof(delayTimeSpan));
            double seconds = delayTimeSpan.TotalSeconds, elapsed = 0;
            int startFrame = Time.frameCount;
            return Loop(delayTiming, cancellationToken, () =>
            {
                if (Time.frameCount == startFrame) return false; // the frame it started in does not count
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                return elapsed + 1e-6 >= seconds;
            });
        }

        /// <summary>Resumes at the first tick (from the next one) where the predicate holds.</summary>
        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            if (predicate == null) throw new ArgumentNullException(nameof(predicate));
            return Loop(timing, cancellationToken, predicate);
        }

        public static UniTask WhenAll(params UniTask[] tasks) => WhenAll((IEnumerable<UniTask>)tasks);

        /// <summary>Completes when every task has; faults or cancels as soon as one does.</summary>
        public static UniTask WhenAll(IEnumerable<UniTask> tasks)
        {
            var list = tasks.ToArray();
            if (list.All(t => t.Status == UniTaskStatus.Succeeded)) return CompletedTask;
            var source = new UniTaskSource();
            int remaining = list.Length;
            foreach (var task in list)
            {
                var awaiter = task.GetAwaiter();
                void Done()
                {
                    try { awaiter.GetResult(); }
                    catch (Exception e) { source.TrySetException(e); return; }
                    if (--remaining == 0) source.TrySetResult();
                }
                if (awaiter.IsCompleted) Done();
                else awaiter.UnsafeOnCompleted(Done);
            }
            return new UniTask(source);
        }
    }
}
