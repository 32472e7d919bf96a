// Framework.UI's overlay region (a hole that WindowManager keeps), the product's own class, written from its callers.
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
