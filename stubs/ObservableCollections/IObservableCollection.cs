// Stand-in for ObservableCollections' IObservableCollection<T> and its change notification (NotifyCollectionChangedEventArgs<T>).
using System.Collections.Generic;
using System.Collections.Specialized;

namespace ObservableCollections
{
    /// <summary>
    /// Only single-item Add and Remove are built here; the library's args also carry multi-item
    /// spans and have Replace, Move and Reset forms.
    /// </summary>
    public readonly struct NotifyCollectionChangedEventArgs<T>
    {
        public readonly NotifyCollectionChangedAction Action;
        public readonly T NewItem;
        public readonly T OldItem;
        public readonly int NewStartingIndex;
        public readonly int OldStartingIndex;

        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, T newItem, T oldItem, int newStartingIndex, int oldStartingIndex)
        {
            Action = action; NewItem = newItem; OldItem = oldItem; NewStartingIndex = newStartingIndex; OldStartingIndex = oldStartingIndex;
        }

        public static NotifyCollectionChangedEventArgs<T> Add(T item, int index) =>
            new NotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Add, item, default, index, -1);

        public static NotifyCollectionChangedEventArgs<T> Remove(T item, int index) =>
            new NotifyCollectionChangedEventArgs<T>(NotifyCollectionChangedAction.Remove, default, item, -1, index);
    }

    public delegate void NotifyCollectionChangedEventHandler<T>(in NotifyCollectionChangedEventArgs<T> e);

    public interface IObservableCollection<T> : IReadOnlyCollection<T>
    {
        object SyncRoot { get; }
        event NotifyCollectionChangedEventHandler<T> CollectionChanged;
    }
}
