// Replacement for Framework.UI's ToiletQueue, written from its callers.
using System.Collections.Generic;

namespace Framework.UI
{
    /// <summary>
    /// A queue that is emptied all at once: Flush hands out everything enqueued since the last
    /// flush, oldest first. Safe to use from several threads.
    /// </summary>
    public class ToiletQueue<T>
    {
        private List<T> m_items = new List<T>();
        private readonly object m_lock = new object();

        public void Enqueue(T item)
        {
            lock (m_lock)
            {
                m_items.Add(item);
            }
        }

        public List<T> Flush()
        {
            lock (m_lock)
            {
                List<T> items = m_items;
                m_items = new List<T>();
                return items;
            }
        }
    }
}
