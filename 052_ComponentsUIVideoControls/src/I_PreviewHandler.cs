namespace Components.UI.VideoControls
{
    /// <summary>
    /// A window that hosts the video previews (the switcher's main window is one).
    /// </summary>
    public interface I_PreviewHandler
    {
    }
}
