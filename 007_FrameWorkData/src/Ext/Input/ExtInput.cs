namespace FrameWork.Data.Ext.Input {
  /// <summary>
  /// Descriptor holder for the ext input settings messages; the lite runtime has no descriptors, so it stays null.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class ExtInput {
    internal static readonly object Descriptor;
  }
}
