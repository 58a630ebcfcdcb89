// Stand-in for ObservableCollections' ObservableDictionary<TKey, TValue>: a dictionary that raises CollectionChanged on Add/Remove.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ObservableCollections
{
    public sealed class ObservableDictionary<TKey, TValue> : IObservableCollection<KeyValuePair<TKey, TValue>>
    {
        readonly Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();

        public object SyncRoot { get; } = new object();

        public event NotifyCollectionChangedEventHandler<KeyValuePair<TKey, TValue>> CollectionChanged;

        public int Count { get { lock (SyncRoot) return _dictionary.Count; } }

        public void Add(TKey key, TValue value)
        {
            lock (SyncRoot) _dictionary.Add(key, value);
            // The event is raised after the lock is released, here and in Remove, while
            // ObservableCollections raises CollectionChanged while it still holds SyncRoot.
            CollectionChanged?.Invoke(NotifyCollectionChangedEventArgs<KeyValuePair<TKey, TValue>>.Add(new KeyValuePair<TKey, TValue>(key, value), -1));
        }

        public bool Remove(TKey key)
        {
            TValue value;
            lock (SyncRoot)
            {
                if (!_dictionary.Remove(key, out value)) return false;
            }
            CollectionChanged?.Invoke(NotifyCollectionChangedEventArgs<KeyValuePair<TKey, TValue>>.Remove(new KeyValuePair<TKey, TValue>(key, value), -1));
            return true;
        }

        public bool ContainsKey(TKey key) { lock (SyncRoot) return _dictionary.ContainsKey(key); }

        public bool TryGetValue(TKey key, out TValue value) { lock (SyncRoot) return _dictionary.TryGetValue(key, out value); }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            KeyValuePair<TKey, TValue>[] snapshot;
            lock (SyncRoot) snapshot = _dictionary.ToArray();
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)snapshot).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
