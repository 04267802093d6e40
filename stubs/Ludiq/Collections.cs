// Stand-in for the Ludiq base framework: a small working replacement written from the plug-in's callers; not the framework.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Ludiq
{
    /// <summary>
    /// An ordered collection keyed by <see cref="GetKeyForItem"/> that owns its items: it sets each item's
    /// parent on add and clears it on remove, calling <see cref="INotifiedCollectionChild{TParent}"/> around
    /// both. Every storage change goes through <see cref="RawInsertItem"/>, <see cref="RawRemoveItem"/> and
    /// <see cref="RawSetItem"/>.
    /// </summary>
    public abstract class ParentCollection<TParent, TKey, TItem> : IReadOnlyList<TItem>
        where TItem : ICollectionChild<TParent>
    {
        private readonly TParent parent;

        private readonly List<TItem> items = new List<TItem>();

        private readonly Dictionary<TKey, TItem> itemsByKey = new Dictionary<TKey, TItem>();

        // The item being replaced by the index setter: its key does not count as taken for the new item.
        private TItem replacedItem;

        private bool replacing;

        protected ParentCollection(TParent parent)
        {
            this.parent = parent;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Raised with the item as sender when an item in the collection raises PropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler ItemPropertyChanged;

        public int Count => items.Count;

        public TItem this[int index]
        {
            get => items[index];
            set => SetItem(index, value);
        }

        public TItem this[TKey key] => itemsByKey[key];

        protected abstract TKey GetKeyForItem(TItem item);

        public bool Contains(TKey key) => itemsByKey.ContainsKey(key);

        public bool TryGetValue(TKey key, out TItem value) => itemsByKey.TryGetValue(key, out value);

        public int IndexOf(TItem item) => items.IndexOf(item);

        public void Add(TItem item) => Insert(items.Count, item);

        public void Add(IEnumerable<TItem> items)
        {
            Ensure.That(nameof(items)).IsNotNull(items);

            foreach (var item in items)
            {
                Add(item);
            }
        }

        public void Insert(int index, TItem item)
        {
            if (index < 0 || index > items.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            EnsureItemValid(item);
            (item as INotifiedCollectionChild<TParent>)?.BeforeAdd(parent);
            RawInsertItem(index, item);
            Attach(item);
            (item as INotifiedCollectionChild<TParent>)?.AfterAdd(parent);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        public bool Remove(TItem item)
        {
            var index = IndexOf(item);

            if (index < 0)
            {
                return false;
            }

            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            var item = RemoveItemAt(index);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        /// <summary>
        /// Removes every item the way <see cref="RemoveAt"/> does, last first, then raises one Reset.
        /// </summary>
        public void Clear()
        {
            for (var index = items.Count - 1; index >= 0; index--)
            {
                RemoveItemAt(index);
            }

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Moves <paramref name="item"/> from <paramref name="oldKey"/> to <paramref name="newKey"/> and writes
        /// the new key into the caller's field, so that <see cref="GetKeyForItem"/> reads it from then on.
        /// </summary>
        public void UpdateItemKey(TItem item, ref TKey oldKey, TKey newKey)
        {
            if (!itemsByKey.TryGetValue(oldKey, out var current) || !ReferenceEquals(current, item))
            {
                throw new ArgumentException($"The item is not in the collection under the key '{oldKey}'.", nameof(item));
            }

            if (EqualityComparer<TKey>.Default.Equals(oldKey, newKey))
            {
                return;
            }

            if (itemsByKey.ContainsKey(newKey))
            {
                throw new ArgumentException($"An item with the key '{newKey}' is already in the collection.", nameof(newKey));
            }

            itemsByKey.Remove(oldKey);
            itemsByKey.Add(newKey, item);
            oldKey = newKey;
        }

        /// <summary>
        /// Refuses null items and items whose key another item already has.
        /// </summary>
        protected virtual void EnsureItemValid(TItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            var key = GetKeyForItem(item);

            if (itemsByKey.TryGetValue(key, out var existing) && !(replacing && ReferenceEquals(existing, replacedItem)))
            {
                throw new ArgumentException($"An item with the key '{key}' is already in the collection.", nameof(item));
            }
        }

        protected virtual void RawInsertItem(int index, TItem item)
        {
            itemsByKey.Add(GetKeyForItem(item), item);
            items.Insert(index, item);
        }

        protected virtual void RawRemoveItem(int index, TItem item)
        {
            items.RemoveAt(index);
            itemsByKey.Remove(GetKeyForItem(item));
        }

        protected virtual void RawSetItem(int index, TItem oldItem, TItem newItem)
        {
            itemsByKey.Remove(GetKeyForItem(oldItem));
            itemsByKey.Add(GetKeyForItem(newItem), newItem);
            items[index] = newItem;
        }

        public IEnumerator<TItem> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void SetItem(int index, TItem item)
        {
            var oldItem = items[index];

            if (ReferenceEquals(oldItem, item))
            {
                // The same item stays: only the storage primitive runs, the item keeps its parent.
                RawSetItem(index, oldItem, item);
            }
            else
            {
                replacing = true;
                replacedItem = oldItem;

                try
                {
                    EnsureItemValid(item);
                }
                finally
                {
                    replacing = false;
                    replacedItem = default;
                }

                (oldItem as INotifiedCollectionChild<TParent>)?.BeforeRemove(parent);
                (item as INotifiedCollectionChild<TParent>)?.BeforeAdd(parent);
                RawSetItem(index, oldItem, item);
                Detach(oldItem);
                Attach(item);
                (oldItem as INotifiedCollectionChild<TParent>)?.AfterRemove(parent);
                (item as INotifiedCollectionChild<TParent>)?.AfterAdd(parent);
            }

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index));
        }

        private TItem RemoveItemAt(int index)
        {
            var item = items[index];
            (item as INotifiedCollectionChild<TParent>)?.BeforeRemove(parent);
            RawRemoveItem(index, item);
            Detach(item);
            (item as INotifiedCollectionChild<TParent>)?.AfterRemove(parent);
            return item;
        }

        private void Attach(TItem item)
        {
            item.parent = parent;

            if (item is INotifyPropertyChanged notifier)
            {
                notifier.PropertyChanged += OnItemPropertyChanged;
            }
        }

        private void Detach(TItem item)
        {
            if (item is INotifyPropertyChanged notifier)
            {
                notifier.PropertyChanged -= OnItemPropertyChanged;
            }

            item.parent = default;
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs args) => ItemPropertyChanged?.Invoke(sender, args);

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs args) => CollectionChanged?.Invoke(this, args);
    }

    /// <summary>
    /// One view over the collections given to <see cref="Include{TSubItem}"/>, in the order they were included.
    /// Single items go to the first included collection whose item type takes them.
    /// </summary>
    public abstract class ParentMergedCollection<TParent, TKey, TItem> : IEnumerable<TItem>
    {
        private readonly List<IncludedCollection> collections = new List<IncludedCollection>();

        private bool paused;

        private bool changedWhilePaused;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler ItemPropertyChanged;

        public void Include<TSubItem>(ParentCollection<TParent, TKey, TSubItem> collection)
            where TSubItem : TItem, ICollectionChild<TParent>
        {
            Ensure.That(nameof(collection)).IsNotNull(collection);

            collections.Add(new IncludedCollection<TSubItem>(collection));
            collection.CollectionChanged += (sender, args) => OnCollectionChanged(this, args);
            collection.ItemPropertyChanged += (sender, args) => ItemPropertyChanged?.Invoke(sender, args);
        }

        public bool TryGetValue(TKey key, out TItem value)
        {
            foreach (var collection in collections)
            {
                if (collection.TryGetValue(key, out value))
                {
                    return true;
                }
            }

            value = default;
            return false;
        }

        public bool Contains(TItem item) => collections.Any(collection => collection.Contains(item));

        public void Add(TItem item)
        {
            foreach (var collection in collections)
            {
                if (collection.Takes(item))
                {
                    collection.Add(item);
                    return;
                }
            }

            throw NoCollectionFor(item);
        }

        /// <summary>
        /// Removes the item from the included collection that holds it; throws when no included collection
        /// takes its type.
        /// </summary>
        public bool Remove(TItem item)
        {
            var taken = false;

            foreach (var collection in collections)
            {
                if (collection.Takes(item))
                {
                    taken = true;

                    if (collection.Remove(item))
                    {
                        return true;
                    }
                }
            }

            if (!taken)
            {
                throw NoCollectionFor(item);
            }

            return false;
        }

        public virtual void Add(IEnumerable<TItem> items)
        {
            Ensure.That(nameof(items)).IsNotNull(items);

            foreach (var item in items)
            {
                Add(item);
            }
        }

        public virtual void Clear()
        {
            foreach (var collection in collections)
            {
                collection.Clear();
            }
        }

        /// <summary>
        /// Clears every included collection, then routes each item to its collection by type.
        /// </summary>
        public void Replace(IEnumerable<TItem> items)
        {
            Ensure.That(nameof(items)).IsNotNull(items);

            Clear();
            Add(items);
        }

        protected void PauseCollectionChangeNotifications()
        {
            paused = true;
            changedWhilePaused = false;
        }

        /// <summary>
        /// Returns whether a change happened while paused; raises one Reset for it only when
        /// <paramref name="raise"/> is true.
        /// </summary>
        protected bool ResumeCollectionChangeNotifications(bool raise)
        {
            var changed = changedWhilePaused;
            paused = false;
            changedWhilePaused = false;

            if (raise && changed)
            {
                OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            return changed;
        }

        protected void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (paused)
            {
                changedWhilePaused = true;
                return;
            }

            CollectionChanged?.Invoke(sender, args);
        }

        public IEnumerator<TItem> GetEnumerator() => collections.SelectMany(collection => collection.Items()).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private static InvalidOperationException NoCollectionFor(TItem item)
            => new InvalidOperationException($"No included collection takes an item of type '{item?.GetType().ToString() ?? "null"}'.");

        private abstract class IncludedCollection
        {
            public abstract bool Takes(TItem item);

            public abstract IEnumerable<TItem> Items();

            public abstract bool TryGetValue(TKey key, out TItem value);

            public abstract bool Contains(TItem item);

            public abstract void Add(TItem item);

            public abstract bool Remove(TItem item);

            public abstract void Clear();
        }

        private sealed class IncludedCollection<TSubItem> : IncludedCollection
            where TSubItem : TItem, ICollectionChild<TParent>
        {
            private readonly ParentCollection<TParent, TKey, TSubItem> collection;

            public IncludedCollection(ParentCollection<TParent, TKey, TSubItem> collection) => this.collection = collection;

            public override bool Takes(TItem item) => item is TSubItem;

            public override IEnumerable<TItem> Items() => collection.Select(item => (TItem)item);

            public override bool TryGetValue(TKey key, out TItem value)
            {
                var found = collection.TryGetValue(key, out var subItem);
                value = subItem;
                return found;
            }

            public override bool Contains(TItem item) => item is TSubItem subItem && collection.IndexOf(subItem) >= 0;

            public override void Add(TItem item) => collection.Add((TSubItem)item);

            public override bool Remove(TItem item) => item is TSubItem subItem && collection.Remove(subItem);

            public override void Clear() => collection.Clear();
        }
    }
}
