namespace Components.UI.VideoControls
{
    /// <summary>
    /// The keyers a LiveMatte control can run.
    /// </summary>
    public enum LiveMatteModeEnum
    {
        LiveMatte,
        LiveMatteUltra,
        LumaKeyer
    }
}
