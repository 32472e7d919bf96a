// Replacement for Google.ProtocolBuffers' ThrowHelper, written from its callers.
using System;

namespace Google.ProtocolBuffers
{
    public static class ThrowHelper
    {
        /// <summary>Builders refuse null values and null sub-builders.</summary>
        public static void ThrowIfNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}
