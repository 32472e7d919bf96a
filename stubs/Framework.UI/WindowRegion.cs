// Stand-in for Framework.UI's overlay region: the product's window manager is not here.
namespace Framework.UI
{
    /// <summary>
    /// A rectangle of the screen, in pixels.
    /// </summary>
    public class WindowRegion
    {
        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }
    }
}
