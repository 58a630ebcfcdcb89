using System;
using R3;

/// <summary>Edges and hold durations of an action's state stream, in the time provider's time (game time by default).</summary>
public static class UniRxExtensions
{
    /// <summary>Emits when the action goes from Up to Down.</summary>
    public static Observable<Unit> Pressed(this Observable<ActionButtonState> source)
    {
        // Pairwise needs two values, so a stream whose first value is Down does not emit Pressed.
        return source.Pairwise()
            .Where(p => p.Previous == ActionButtonState.Up && p.Current == ActionButtonState.Down)
            .AsUnitObservable();
    }

    /// <summary>Emits when the action goes from Down to Up.</summary>
    public static Observable<Unit> Released(this Observable<ActionButtonState> source)
    {
        return source.Pairwise()
            .Where(p => p.Previous == ActionButtonState.Down && p.Current == ActionButtonState.Up)
            .AsUnitObservable();
    }

    /// <summary>Emits each time the action reports Up.</summary>
    public static Observable<Unit> WhenUp(this Observable<ActionButtonState> source)
    {
        return source.Where(s => s == ActionButtonState.Up).AsUnitObservable();
    }

    public static bool IsDown(this ReadOnlyReactiveProperty<ActionButtonState> source)
    {
        return source.CurrentValue == ActionButtonState.Down;
    }

    public static Observable<bool> IsDownObservable(this Observable<ActionButtonState> source)
    {
        return source.Select(s => s == ActionButtonState.Down);
    }

    /// <summary>Emits once when the action has been held Down for the given seconds.</summary>
    public static Observable<Unit> HeldForDuration(this Observable<ActionButtonState> source, float seconds, TimeProvider timeProvider = null)
    {
        // A null provider falls back to ObservableSystem.DefaultTimeProvider.
        var time = timeProvider ?? ObservableSystem.DefaultTimeProvider;
        // DistinctUntilChanged keeps a repeated Down from restarting the timer. Switch drops the
        // pending timer on Up, so a release before the given seconds emits nothing, and each hold
        // emits at most once.
        return source.DistinctUntilChanged()
            .Select(s => s == ActionButtonState.Down
                ? Observable.Timer(TimeSpan.FromSeconds(seconds), time)
                : Observable.Empty<Unit>())
            .Switch();
    }

    /// <summary>Emits on release when the action was held Down for less than the given seconds.</summary>
    public static Observable<Unit> HeldForLessThanDuration(this Observable<ActionButtonState> source, float seconds, TimeProvider timeProvider = null)
    {
        var time = timeProvider ?? ObservableSystem.DefaultTimeProvider;
        // Defer gives each subscriber its own downAt, so separate subscriptions don't share a
        // press timestamp.
        return Observable.Defer(() =>
        {
            long? downAt = null;
            return source.DistinctUntilChanged()
                .Where(s =>
                {
                    if (s == ActionButtonState.Down)
                    {
                        downAt = time.GetTimestamp();
                        return false;
                    }
                    // An Up with no recorded Down, such as the initial Up, never counts. With
                    // seconds = 0.3, a 0.2 s hold emits and a 0.5 s hold does not.
                    var wasShort = downAt.HasValue && time.GetElapsedTime(downAt.Value).TotalSeconds < seconds;
                    downAt = null;
                    return wasShort;
                })
                .AsUnitObservable();
        });
    }

    /// <summary>Each frame while the stream equals value: the seconds it has; 0 when it changes away.</summary>
    public static Observable<float> HeldSeconds(this Observable<bool> source, bool value, TimeProvider timeProvider = null)
    {
        var time = timeProvider ?? ObservableSystem.DefaultTimeProvider;
        return source.DistinctUntilChanged()
            .Select(b =>
            {
                // On a change away from value this emits a single 0, and Switch ends the per-frame
                // stream of the previous hold.
                if (b != value) return Observable.Return(0f);
                var start = time.GetTimestamp();
                // The timestamp is taken when the matching value arrives, so the first frame
                // reports roughly zero.
                return Observable.EveryUpdate().Select(_ => (float)time.GetElapsedTime(start).TotalSeconds);
            })
            .Switch();
    }

    /// <summary>The stream with each value inverted.</summary>
    public static Observable<bool> Negate(this Observable<bool> source)
    {
        return source.Select(b => !b);
    }
}
