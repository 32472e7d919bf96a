// Replacement for Google.ProtocolBuffers.Collections' IPopsicleList, written from its callers.
using System.Collections.Generic;

namespace Google.ProtocolBuffers.Collections
{
    /// <summary>The list of a repeated field, as a builder hands it out.</summary>
    public interface IPopsicleList<T> : IList<T>
    {
        /// <summary>Appends every value, in order.</summary>
        void Add(IEnumerable<T> collection);
    }
}
