/*
 * Protocol Buffers extension holder that declares no extensions, so registering them leaves the
 * registry unchanged and its descriptor stays null.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Ext.Output {
  [global::System.Diagnostics.DebuggerNonUserCode]
  public static class ExtOutput {
    #region Extension registration
    /// <summary>
    /// Callers may pass any registry, since nothing is added to it.
    /// </summary>
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    #region Static variables
    internal static readonly object Descriptor;
    #endregion
    static ExtOutput() {
      // Code reading Descriptor receives null.
      Descriptor = null;
    }
  }
}

#endregion Designer generated code
