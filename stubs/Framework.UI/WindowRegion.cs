// Framework.UI's window region (a hole that WindowManager cuts in the main window), the product's own class, written from its callers.
namespace Framework.UI
{
    /// <summary>
    /// A rectangle in pixels, from the main window's top left corner.
    /// </summary>
    public class WindowRegion
    {
        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }
    }
}
