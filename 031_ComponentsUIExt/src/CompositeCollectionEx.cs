/*
 * Flattens an observable list of observable collections into a single ObservableCollection, with
 * the items of collection 0 first, then those of collection 1, and so on. Each source collection
 * has a CollectionEntry that caches its count, and GetItemsOffset sums those counts to find where
 * its block starts in the flat list. Changes in a source collection are mirrored into the flat
 * list, and adding or removing source collections inserts or removes whole blocks. Removals made
 * directly on the flat list are pushed back to the source collection that owns the items. Two
 * guards, m_IgnoreSourceChanges and m_ProcessingSourceChangedLevel, keep these two directions from
 * echoing each other. Events reach the owner through weak listeners.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Components.UI.Ext
{
    public class CompositeCollectionEx<CollectionType, ItemType> 
        : ObservableCollection<ItemType> 
        where CollectionType : ObservableCollection<ItemType>
        where ItemType : class
    {
        /// <summary>
        /// Count is cached rather than read live. When a source change event arrives, the
        /// collection already has its new size, but the offsets must be computed from the flat
        /// layout as it was before the change.
        /// </summary>
        class CollectionEntry
        {
            public CollectionType Collection;

            public int Count;

            public CollectionEntry(CollectionType collection)
            {
                Collection = collection;
                Count = collection.Count;
            }
        }

        /// <summary>
        /// Forwards source events to the owner through a weak reference, so the source lists do
        /// not keep the flat list alive; once the owner is gone it detaches itself.
        /// </summary>
        private sealed class WeakListener
        {
            readonly WeakReference m_Owner;
            /// <summary>
            /// Selects which owner handler to forward to: true for changes inside a source
            /// collection, false for changes to the outer list of collections.
            /// </summary>
            readonly bool m_Sub;

            public WeakListener(CompositeCollectionEx<CollectionType, ItemType> owner, bool sub)
            {
                m_Owner = new WeakReference(owner);
                m_Sub = sub;
            }

            public void OnChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // If the owner has been collected, the listener unsubscribes itself from the
                // sender, so later events no longer reach it.
                CompositeCollectionEx<CollectionType, ItemType> owner = m_Owner.Target as CompositeCollectionEx<CollectionType, ItemType>;
                if (owner == null)
                {
                    INotifyCollectionChanged source = sender as INotifyCollectionChanged;
                    if (source != null) source.CollectionChanged -= OnChanged;
                    return;
                }
                if (m_Sub) owner.OnSubCollectionChanged(sender, e);
                else owner.OnCollectionChanged(sender, e);
            }
        }

        WeakListener m_CollectionsListener;
        WeakListener m_SubListener;

        /// <summary>
        /// Entries are kept in the same order as m_Collections, so an entry index is also a
        /// position in the outer list.
        /// </summary>
        List<CollectionEntry> m_CollectionEntries = new List<CollectionEntry>();

        ObservableCollection<CollectionType> m_Collections;
        /// <summary>
        /// While true, source change events and flat-list change callbacks are both ignored. It is
        /// set during construction and while a flat-list removal is being written back to a source
        /// collection.
        /// </summary>
        bool m_IgnoreSourceChanges = true;
        /// <summary>
        /// Greater than zero while a source change is being mirrored into the flat list. The
        /// override of OnCollectionChanged then skips writing that change back to the sources.
        /// </summary>
        int m_ProcessingSourceChangedLevel = 0;

        public CompositeCollectionEx(ObservableCollection<CollectionType> collections)
        {
            m_Collections=collections;
            m_CollectionsListener = new WeakListener(this, false);
            m_SubListener = new WeakListener(this, true);

            m_Collections.CollectionChanged += m_CollectionsListener.OnChanged;
            // The Insert calls made while the initial blocks are loaded raise flat-list changes,
            // and with this flag set those changes are not written back to the sources.
            m_IgnoreSourceChanges = true;
            for (int i = 0; i < m_Collections.Count; i++)
            {
                InsertCollection(i, m_Collections[i]);
            }
            m_IgnoreSourceChanges = false;
        }

        /// <summary>
        /// The finalizer detaches the sub-collection listener from every tracked collection and the
        /// outer listener from the list of collections.
        /// </summary>
        ~CompositeCollectionEx()
        {
            foreach (CollectionEntry collectionEntry in m_CollectionEntries)
            {
                collectionEntry.Collection.CollectionChanged -= m_SubListener.OnChanged;
            }

            m_Collections.CollectionChanged -= m_CollectionsListener.OnChanged;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The base raises the flat-list event first, so observers see the change before it is
            // written back to a source collection.
            base.OnCollectionChanged(e);

            // The guard means that changes caused by mirroring, or made during construction or a
            // write-back, never travel back to the sources. Only Remove is written back; other
            // flat-list edits stay local.
            if (m_IgnoreSourceChanges || m_ProcessingSourceChangedLevel > 0) return;
            m_IgnoreSourceChanges = true;

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems != null)
                {
                    int offset = 0;
                    for (int i = 0; i < m_CollectionEntries.Count; i++)
                    {
                        // Walks the cached counts to find the owning block. With counts 3, 2 and
                        // 4, a removal at flat index 4 skips block 0 (offset becomes 3), matches
                        // block 1 because 3 <= 4 < 5, and removes local index 1 there.
                        if (offset <= e.OldStartingIndex && e.OldStartingIndex < offset + m_CollectionEntries[i].Count)
                        {
                            offset = e.OldStartingIndex - offset;

                            // this collection corresponds with the items.
                            for (int j = 0; j < e.OldItems.Count; j++)
                            {
                                m_CollectionEntries[i].Collection.RemoveAt(offset);
                                // The source's own change event is ignored while
                                // m_IgnoreSourceChanges is set, so the cached count must be
                                // refreshed here.
                                m_CollectionEntries[i].Count = m_CollectionEntries[i].Collection.Count;

                                // When a multi-item removal runs past the end of one source
                                // collection, it continues at the start of the next one.
                                if (offset >= m_CollectionEntries[i].Count)
                                {
                                    i++;
                                    offset = 0;
                                }
                            }
                            break;
                        }
                        else
                        {
                            offset += m_CollectionEntries[i].Count;
                        }
                    }
                }
            }

            m_IgnoreSourceChanges = false;
        }

        private int GetItemsOffset(int collectionIndex)
        {
            int count=0;
            for(int i=0;i<collectionIndex;i++)
            {
                count+=m_CollectionEntries[i].Count;
            }
            return count;
        }

        private void InsertCollection(int index, CollectionType collection)
        {
            CollectionEntry entry = new CollectionEntry(collection);
            m_CollectionEntries.Insert(index, entry);

            collection.CollectionChanged += m_SubListener.OnChanged;

            // The offset is computed after the entry is inserted, so it sums only the collections
            // that come before this one.
            int offset = GetItemsOffset(index);
            for (int i = 0; i < collection.Count; i++)
            {
                Insert(offset + i, collection[i]);
            }
        }

        private void RemoveCollection(int index)
        {
            // The cached Count is the number of flat items this block occupies. Removing at the
            // same offset that many times deletes the whole block.
            int offset = GetItemsOffset(index);
            for (int i = 0; i < m_CollectionEntries[index].Count; i++)
            {
                RemoveAt(offset);
            }

            m_CollectionEntries[index].Collection.CollectionChanged -= m_SubListener.OnChanged;

            m_CollectionEntries.RemoveAt(index);
        }

        private void OnSubCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Find the collection's index
            int entryIndex = m_CollectionEntries.FindIndex(o => sender == o.Collection);
            // A sender that is not tracked is ignored, for example a collection that has already
            // been removed.
            if(entryIndex<0)return;

            // The sender was changed by a write-back from the flat list, which already updated the
            // flat list and the cached count.
            if (m_IgnoreSourceChanges) return;
            m_ProcessingSourceChangedLevel++;

            int offset;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        // With counts 3, 2 and 4, an add at local index 1 of collection 1 inserts
                        // at flat index 3 + 1 = 4.
                        offset= GetItemsOffset(entryIndex)+e.NewStartingIndex;
                        for (int i = 0; i < e.NewItems.Count; i++)
                        {
                            Insert(offset+i,e.NewItems[i] as ItemType);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Replace:
                    if (e.OldItems != null && e.NewItems != null)
                    {
                        // Move and Replace are both handled as removing the old items and then
                        // inserting the new ones. The offset is recomputed between the two steps,
                        // but it comes from the cached counts, which do not change until the end
                        // of the handler.
                        offset = GetItemsOffset(entryIndex)+e.OldStartingIndex;
                        for (int i = 0; i < e.OldItems.Count; i++)
                        {
                            RemoveAt(offset);
                        }

                        offset= GetItemsOffset(entryIndex)+e.NewStartingIndex;
                        for (int i = 0; i < e.NewItems.Count; i++)
                        {
                            Insert(offset+i,e.NewItems[i] as ItemType);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        offset = GetItemsOffset(entryIndex) + e.OldStartingIndex;
                        for (int i = 0; i < e.OldItems.Count; i++)
                        {
                            RemoveAt(offset);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // The cached Count still holds the size from before the reset, so exactly the
                    // old block is removed. Count is refreshed from the collection afterwards.
                    offset = GetItemsOffset(entryIndex);
                    for (int i = 0; i < m_CollectionEntries[entryIndex].Count; i++)
                    {
                        RemoveAt(offset);
                    }
                    break;
            }
            // Refreshing the cache after each mirrored change keeps GetItemsOffset consistent for
            // the next event.
            m_CollectionEntries[entryIndex].Count = m_CollectionEntries[entryIndex].Collection.Count;
            m_ProcessingSourceChangedLevel--;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (m_IgnoreSourceChanges)
                return;
            m_ProcessingSourceChangedLevel++;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        for (int i = 0; i < e.NewItems.Count; i++)
                        {
                            // Each new collection is inserted at consecutive outer positions, and
                            // its items are placed after the blocks that come before it.
                            InsertCollection(e.NewStartingIndex+i,e.NewItems[i] as CollectionType);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Replace:
                    if (e.OldItems != null && e.NewItems != null)
                    {
                        for (int i = 0; i < e.OldItems.Count; i++)
                        {
                            // Removing at the same outer index repeatedly works because each
                            // removal shifts the next collection down into that index.
                            RemoveCollection(e.OldStartingIndex);
                        }

                        for (int i = 0; i < e.NewItems.Count; i++)
                        {
                            InsertCollection(e.NewStartingIndex+i, e.NewItems[i] as CollectionType);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        for (int i = 0; i < e.OldItems.Count; i++)
                        {
                            RemoveCollection(e.OldStartingIndex);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Every source collection is detached before the entries and the flat list are
                    // cleared.
                    foreach (CollectionEntry collectionEntry in m_CollectionEntries)
                    {
                        collectionEntry.Collection.CollectionChanged -= m_SubListener.OnChanged;
                    }
                    m_CollectionEntries.Clear();
                    Clear();
                    break;
            }
            m_ProcessingSourceChangedLevel--;
        }
    }
}
