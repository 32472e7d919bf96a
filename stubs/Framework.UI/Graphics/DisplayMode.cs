// Stand-in for Framework.UI.Graphics' display mode: the product's display layer is not here.
namespace Framework.UI.Graphics
{
    /// <summary>
    /// Where a display sits on the desktop and how large it is.
    /// </summary>
    public class DisplayMode
    {
        public DisplayMode(int left, int top, int width, int height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        public int Left { get; }
        public int Top { get; }
        public int Width { get; }
        public int Height { get; }
    }
}
