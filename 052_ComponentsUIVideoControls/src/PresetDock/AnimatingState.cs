namespace Components.UI.VideoControls.PresetDock
{
    /// <summary>
    /// Where a sliding preset dock is: shown, hidden, or not yet moved.
    /// </summary>
    public enum AnimatingState
    {
        NotAnimating,
        On,
        Off
    }
}
