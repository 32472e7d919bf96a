// Replacement for Google.ProtocolBuffers.Collections' Lists, written from its callers.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Google.ProtocolBuffers.Collections
{
    public static class Lists
    {
        /// <summary>A read-only view of the list: it follows the list and refuses changes.</summary>
        public static IList<T> AsReadOnly<T>(IList<T> list)
        {
            return new ReadOnlyCollection<T>(list);
        }
    }
}
