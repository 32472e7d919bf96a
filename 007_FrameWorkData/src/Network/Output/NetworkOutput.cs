namespace FrameWork.Data.Network.Output {
  /// <summary>
  /// Descriptor holder for the network output recorder messages; the lite runtime has no descriptors, so it stays null.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class NetworkOutput {
    internal static readonly object Descriptor;
  }
}
