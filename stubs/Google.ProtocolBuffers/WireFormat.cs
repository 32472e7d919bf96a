// Replacement for Google.ProtocolBuffers' WireFormat, written from its callers.
using gp = global::Google.Protobuf;

namespace Google.ProtocolBuffers
{
    public static class WireFormat
    {
        /// <summary>True for the tag that closes a group: the caller's message ends there.</summary>
        public static bool IsEndGroupTag(uint tag)
        {
            return gp::WireFormat.GetTagWireType(tag) == gp::WireFormat.WireType.EndGroup;
        }
    }
}
