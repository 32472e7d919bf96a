/*
 * Exposes a static descriptor field, left null by the static constructor, and an
 * extension-registration entry point for protocol buffer code.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.RegionCapture {
  [global::System.Diagnostics.DebuggerNonUserCode]
  public static class RegionCapture {
    #region Static variables
    internal static readonly object Descriptor;
    #endregion
    #region Extensions
    /// <summary>
    /// The body is empty, so calling it leaves the given registry unchanged.
    /// </summary>
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static RegionCapture() {
      Descriptor = null;
    }
  }
}

#endregion Designer generated code
