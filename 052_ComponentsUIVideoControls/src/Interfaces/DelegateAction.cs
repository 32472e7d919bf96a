namespace Components.UI.VideoControls.Interfaces
{
    /// <summary>
    /// What a delegate (take to the program) request asks for.
    /// </summary>
    public enum DelegateAction
    {
        None,
        Toggle,
        SetDelegateWithSafeTitle,
        AsAppropriate,
        AlwaysAsLive,
        Add,
        LoadAndPlay
    }
}
