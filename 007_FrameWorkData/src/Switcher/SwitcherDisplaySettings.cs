namespace FrameWork.Data.Switcher {
  /// <summary>
  /// Descriptor holder for the switcher display settings messages; the lite runtime has no descriptors, so it stays null.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class SwitcherDisplaySettings {
    internal static readonly object Descriptor;
  }
}
