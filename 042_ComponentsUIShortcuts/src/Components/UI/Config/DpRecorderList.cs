/*
 * Keeps a resizable list of DpSerializer items, each built with its parameterless constructor and
 * then given a save name made from the list's lowercased SaveName, "_lindex_" and the item's
 * position. The constructor and Resize both add an item first and then pass it to InitItem, which
 * finds the item's position with IndexOf to build that name. Growing appends and initializes new
 * items at the end. Shrinking calls Cleanup on the trailing items before dropping them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Components.UI.Config
{
    public class DpRecorderList<T> : IEnumerable<T> where T : DpSerializer, new()
    {
        public string SaveName { get; set; }
        private List<T> aggList = new List<T>();
        public DpRecorderList(string saveName, int count)
        {
            // The name is lowercased once here, so every item's save name is lowercase; a null
            // saveName throws at this call.
            SaveName = saveName.ToLower();
            for (int itemIndex = 0; itemIndex < count; itemIndex++)
            {
                var item = new T();
                aggList.Add(item);
                // InitItem must run after Add, because it finds the position through IndexOf and
                // does nothing while the item is not yet in the list; e.g. saveName "Rec" at
                // position 2 gives "rec_lindex_2".
                InitItem(item);
            }
        }

        public T this[int index]
        {
            get
            {
                return aggList[index];
            }
        }

        public int IndexOf(T item)
        {
            return aggList.IndexOf(item);
        }

        public int Count
        {
            get
            {
                return aggList.Count();
            }
        }

        public void Resize(int ncount)
        {
            if (ncount > aggList.Count)
            {
                int itemsToAdd = ncount - aggList.Count;
                for (int i = 0; i < itemsToAdd; ++i)
                {
                    var item = new T();
                    aggList.Add(item);
                    InitItem(item);
                }
            }
            else if (ncount >= 0)
            {
                // Walks down from the end so a removal never shifts an index still to be visited,
                // and each item gets Cleanup before it leaves; an ncount equal to Count or a
                // negative ncount removes nothing.
                for (int i = aggList.Count - 1; i >= ncount; --i)
                {
                    aggList[i].Cleanup();
                    aggList.Remove(aggList[i]);
                }
            }
        }

        /// <summary>
        /// Unlike shrinking through Resize, this drops every item without calling Cleanup.
        /// </summary>
        public void Clear()
        {
            aggList.Clear();
        }

        public bool Contains(T item)
        {
            return aggList.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            aggList.CopyTo(array, arrayIndex);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach (var item in aggList)
            {
                yield return item;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (var item in aggList)
            {
                yield return item;
            }
        }

        private void InitItem(T item)
        {
            if (item == null)
            {
                return;
            }

            int index = IndexOf(item);
            // With an empty SaveName the item is kept but never initialized.
            if (index >= 0 && index < aggList.Count() && !string.IsNullOrEmpty(SaveName))
            {
                aggList[index].Initialize(SaveName + "_lindex_" + index);
            }
        }
    }
}
