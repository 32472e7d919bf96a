namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// The screen position (top-left corner) of the app desktop that an application belongs to.
    /// </summary>
    public class AppCoordinates
    {
        public AppCoordinates(int left, int top)
        {
            Left = left;
            Top = top;
        }

        public int Left { get; }

        public int Top { get; }
    }
}
