// Replacement for Framework.UI's ThreadSafeList, written from its callers.
using System.Collections;
using System.Collections.Generic;

namespace Framework.UI
{
    /// <summary>
    /// A list whose every operation holds a lock, so several threads can use it; enumeration goes
    /// over a copy taken at its start. It is a plain IList too, as the view models' list bindings
    /// (018) fill it through that.
    /// </summary>
    public class ThreadSafeList<T> : IList<T>, IList
    {
        private readonly List<T> m_items = new List<T>();

        public T this[int index]
        {
            get { lock (m_items) { return m_items[index]; } }
            set { lock (m_items) { m_items[index] = value; } }
        }

        public int Count
        {
            get { lock (m_items) { return m_items.Count; } }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(T item)
        {
            lock (m_items) { m_items.Add(item); }
        }

        public void Clear()
        {
            lock (m_items) { m_items.Clear(); }
        }

        public bool Contains(T item)
        {
            lock (m_items) { return m_items.Contains(item); }
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (m_items) { m_items.CopyTo(array, arrayIndex); }
        }

        public int IndexOf(T item)
        {
            lock (m_items) { return m_items.IndexOf(item); }
        }

        public void Insert(int index, T item)
        {
            lock (m_items) { m_items.Insert(index, item); }
        }

        public bool Remove(T item)
        {
            lock (m_items) { return m_items.Remove(item); }
        }

        public void RemoveAt(int index)
        {
            lock (m_items) { m_items.RemoveAt(index); }
        }

        public IEnumerator<T> GetEnumerator()
        {
            List<T> copy;
            lock (m_items) { copy = new List<T>(m_items); }
            return copy.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        bool ICollection.IsSynchronized
        {
            get { return true; }
        }

        object ICollection.SyncRoot
        {
            get { return m_items; }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (T)value; }
        }

        int IList.Add(object value)
        {
            lock (m_items)
            {
                m_items.Add((T)value);
                return m_items.Count - 1;
            }
        }

        bool IList.Contains(object value)
        {
            return value is T item && Contains(item);
        }

        int IList.IndexOf(object value)
        {
            return value is T item ? IndexOf(item) : -1;
        }

        void IList.Insert(int index, object value)
        {
            Insert(index, (T)value);
        }

        void IList.Remove(object value)
        {
            if (value is T item)
            {
                Remove(item);
            }
        }

        void ICollection.CopyTo(System.Array array, int index)
        {
            lock (m_items) { ((ICollection)m_items).CopyTo(array, index); }
        }
    }
}
