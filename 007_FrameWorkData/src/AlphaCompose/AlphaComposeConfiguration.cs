namespace FrameWork.Data.AlphaCompose {
  /// <summary>
  /// Descriptor holder for the alpha compose configuration messages; the lite runtime has no descriptors, so it stays null.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class AlphaComposeConfiguration {
    internal static readonly object Descriptor;
  }
}
