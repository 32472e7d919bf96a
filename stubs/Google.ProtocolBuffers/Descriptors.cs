// Replacement for Google.ProtocolBuffers.Descriptors, written from its callers.
namespace Google.ProtocolBuffers.Descriptors
{
    /// <summary>
    /// The generated files name this namespace (using pbd = ...) and use none of its types: the
    /// lite runtime carries no descriptors.
    /// </summary>
    internal static class NoDescriptors
    {
    }
}
