namespace Modules2.Replay.WPF
{
    /// <summary>
    /// The tally a preview window shows (PreviewWindowModel.LiveOn holds it as an int): -1 none,
    /// 0 on preview, 1 on program, 2 on both, as the window sets it from the outputs.
    /// </summary>
    public enum PreviewWindowLiveIndicators
    {
        None = -1,
        Preview = 0,
        Program = 1,
        Both = 2
    }
}
