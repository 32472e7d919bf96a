using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Application.UI.NDIRouting
{
    public static class ListExtensions
    {
        /// <summary>
        /// Searches a list sorted by the selected key (ordinal order, as the routing server sorts
        /// names). Gives the index of the first entry with that key, or the bitwise complement of
        /// the index where it would be inserted.
        /// </summary>
        public static int BinarySearch<T>(this IList<T> list, Func<T, string> keySelector, string key)
        {
            int low = 0;
            int high = list.Count;
            while (low < high)
            {
                int mid = low + ((high - low) / 2);
                if (string.CompareOrdinal(keySelector(list[mid]), key) < 0)
                {
                    low = mid + 1;
                }
                else
                {
                    high = mid;
                }
            }
            return (low < list.Count && string.CompareOrdinal(keySelector(list[low]), key) == 0) ? low : ~low;
        }

        /// <summary>
        /// Makes the shown items follow the items of a newer tree, in their order: an item that
        /// is shown already stays (and is updated from the new one), the others are inserted, and
        /// shown items that are no longer there are removed.
        /// </summary>
        internal static void MergeFrom<T>(this ObservableCollection<T> shown, IList<T> items, Func<T, T, bool> isSame, Action<T, T> update)
        {
            for (int i = shown.Count - 1; i >= 0; --i)
            {
                bool found = false;
                foreach (T item in items)
                {
                    if (isSame(shown[i], item))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    shown.RemoveAt(i);
                }
            }

            for (int i = 0; i < items.Count; ++i)
            {
                if ((i < shown.Count) && isSame(shown[i], items[i]))
                {
                    update(shown[i], items[i]);
                }
                else
                {
                    shown.Insert(i, items[i]);
                }
            }

            while (shown.Count > items.Count)
            {
                shown.RemoveAt(shown.Count - 1);
            }
        }
    }
}
