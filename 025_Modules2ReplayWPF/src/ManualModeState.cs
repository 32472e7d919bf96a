namespace Modules2.Replay.WPF
{
  // Wrapper for data necessary to change manual PTZ controls
  public struct ManualModeState
  {
    /// <summary>
    /// Grouped with the output it applies to.
    /// </summary>
    public readonly ManualMode Mode;
    public readonly int OutputIndex;

    public ManualModeState(ManualMode mode, int index)
    {
      Mode = mode;
      OutputIndex = index;
    }
  }
}
