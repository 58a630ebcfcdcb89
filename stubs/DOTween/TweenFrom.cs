// Stand-in for DOTween's From(fromValue) setting: the tween starts at the given value instead of the getter's.
namespace DG.Tweening
{
    public static class TweenFromExtensions
    {
        public static TweenerCore<T> From<T>(this TweenerCore<T> t, T fromValue, bool setImmediately = true)
        {
            t.SetFrom(fromValue, setImmediately);
            return t;
        }
    }
}
