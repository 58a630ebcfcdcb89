// Stand-in for ObservableCollections' ObservableList<T>: a list that raises CollectionChanged on Add/Remove.
using System.Collections;
using System.Collections.Generic;

namespace ObservableCollections
{
    public sealed class ObservableList<T> : IReadOnlyList<T>, IObservableCollection<T>
    {
        readonly List<T> _list = new List<T>();

        public object SyncRoot { get; } = new object();

        public event NotifyCollectionChangedEventHandler<T> CollectionChanged;

        public int Count { get { lock (SyncRoot) return _list.Count; } }

        public T this[int index] { get { lock (SyncRoot) return _list[index]; } }

        public void Add(T item)
        {
            int index;
            lock (SyncRoot)
            {
                index = _list.Count;
                _list.Add(item);
            }
            // The event is raised outside the lock, as in Remove, while ObservableCollections
            // raises CollectionChanged inside its lock on SyncRoot.
            CollectionChanged?.Invoke(NotifyCollectionChangedEventArgs<T>.Add(item, index));
        }

        public bool Remove(T item)
        {
            int index;
            lock (SyncRoot)
            {
                index = _list.IndexOf(item);
                if (index < 0) return false;
                item = _list[index];
                _list.RemoveAt(index);
            }
            CollectionChanged?.Invoke(NotifyCollectionChangedEventArgs<T>.Remove(item, index));
            return true;
        }

        /// <summary>Enumerates a snapshot, so handlers may change the list while it is enumerated.</summary>
        public IEnumerator<T> GetEnumerator()
        {
            T[] snapshot;
            lock (SyncRoot) snapshot = _list.ToArray();
            return ((IEnumerable<T>)snapshot).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
