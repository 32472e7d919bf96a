// Replacement for Google.ProtocolBuffers' ExtensionRegistry, written from its callers.
namespace Google.ProtocolBuffers
{
    /// <summary>
    /// The registry that parsing is handed. The messages of this program declare no extensions
    /// (every RegisterAllExtensions is empty), so it holds none.
    /// </summary>
    public sealed class ExtensionRegistry
    {
        private static readonly ExtensionRegistry empty = new ExtensionRegistry();

        private ExtensionRegistry()
        {
        }

        public static ExtensionRegistry Empty
        {
            get { return empty; }
        }
    }
}
