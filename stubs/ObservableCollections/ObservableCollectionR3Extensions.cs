// Stand-in for ObservableCollections' R3 integration (ObserveCountChanged): collection changes as R3 Observables.
using R3;

namespace ObservableCollections
{
    public static class ObservableCollectionR3Extensions
    {
        /// <summary>Emits the new Count each time a change alters it (and the current Count on subscribe if asked).</summary>
        public static Observable<int> ObserveCountChanged<T>(this IObservableCollection<T> source, bool notifyCurrentCount = false)
        {
            return Observable.Create<int>(observer =>
            {
                int last = source.Count;
                if (notifyCurrentCount) observer.OnNext(last);
                NotifyCollectionChangedEventHandler<T> handler = (in NotifyCollectionChangedEventArgs<T> e) =>
                {
                    int count = source.Count;
                    if (count == last) return;
                    last = count;
                    observer.OnNext(count);
                };
                source.CollectionChanged += handler;
                return Disposable.Create(() => source.CollectionChanged -= handler);
            });
        }
    }
}
