// Replacement for Components.UI.Controls' PriorityOrderedQueue3, written from its callers.
using System.Collections.Generic;

namespace Components.UI.Controls.Utilities
{
    /// <summary>
    /// A thread-safe queue kept in the order its comparer gives; items of equal priority keep
    /// their arrival order.
    /// </summary>
    public class PriorityOrderedQueue3<T>
    {
        private readonly List<T> _items = new List<T>();
        private readonly IComparer<T> _comparer;

        public PriorityOrderedQueue3(IComparer<T> comparer)
        {
            _comparer = comparer ?? Comparer<T>.Default;
        }

        /// <summary>
        /// With ordered, the item goes after every item that comes before or with it; otherwise
        /// it is added at the end.
        /// </summary>
        public void Enqueue(T item, bool ordered)
        {
            lock (_items)
            {
                if (!ordered)
                {
                    _items.Add(item);
                    return;
                }
                int index = _items.Count;
                while (index > 0 && _comparer.Compare(_items[index - 1], item) > 0)
                    index--;
                _items.Insert(index, item);
            }
        }

        /// <summary>The queued items in order; with remove the queue is emptied.</summary>
        public List<T> GetAllElements(bool remove)
        {
            lock (_items)
            {
                var all = new List<T>(_items);
                if (remove)
                    _items.Clear();
                return all;
            }
        }
    }
}
