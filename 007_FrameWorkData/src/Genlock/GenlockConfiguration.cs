/*
 * Holds a static Descriptor that is always null and an extension registration method that adds
 * nothing to the registry.
 */
using pb = global::Google.ProtocolBuffers;
namespace FrameWork.Data.Genlock {
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class GenlockConfiguration {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static GenlockConfiguration() {
      Descriptor = null;
    }
  }
}
