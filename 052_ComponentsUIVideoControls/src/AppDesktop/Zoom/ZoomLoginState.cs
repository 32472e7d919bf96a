namespace Components.UI.VideoControls.AppDesktop.Zoom
{
    /// <summary>
    /// Where the Zoom login stands: waiting for the user to sign in, waiting for the Zoom app to
    /// take the token, ready, or joining a call.
    /// </summary>
    public enum ZoomLoginState
    {
        WaitingForUser,
        WaitingForZoom,
        Ready,
        JoiningCall
    }
}
