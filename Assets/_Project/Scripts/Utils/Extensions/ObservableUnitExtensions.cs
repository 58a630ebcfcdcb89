using System;
using R3;

public static class ObservableUnitExtensions
{
    /// <summary>Subscribes a parameterless handler (a UnityEvent's Invoke) to a Unit stream.</summary>
    public static IDisposable Subscribe(this Observable<Unit> source, Action onNext) => source.Subscribe(_ => onNext());
}
