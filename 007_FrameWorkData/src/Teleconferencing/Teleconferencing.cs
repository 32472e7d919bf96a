/*
 * Provides an extension registration method that adds nothing and a Descriptor that the static
 * constructor sets to null.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Teleconferencing {
  #region Extensions
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class Teleconferencing {
    /// <summary>
    /// Leaves the given registry as it is, because there are no extensions to add.
    /// </summary>
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    
    #region Static variables
    internal static readonly object Descriptor;
    #endregion
    
    static Teleconferencing() {
      Descriptor = null;
    }
  }
  #endregion
}

#endregion Designer generated code
