// Replacement for Framework.UI's bounded queue (QueueSizeLimited), written from its callers.
using System.Collections.Generic;

namespace Framework.UI
{
    /// <summary>
    /// A queue that holds at most its limit of items: enqueuing past it drops the oldest.
    /// </summary>
    public class QueueSizeLimited<T> : Queue<T>
    {
        public int Limit { get; }

        public QueueSizeLimited(int limit)
        {
            Limit = limit;
        }

        public new void Enqueue(T item)
        {
            base.Enqueue(item);
            while (Count > Limit)
            {
                Dequeue();
            }
        }
    }
}
