using DG.Tweening;
using R3;

/// <summary>Ties a tween to a CompositeDisposable: disposing or clearing it kills the tween (as DistortionUI relies on).</summary>
public static class TweenDisposableExtensions
{
    /// <summary>
    /// Returns the same tween so the call can end a tween chain.
    /// </summary>
    public static Tween AddTo(this Tween tween, CompositeDisposable disposables)
    {
        disposables.Add(Disposable.Create(() => tween.Kill()));
        return tween;
    }
}
