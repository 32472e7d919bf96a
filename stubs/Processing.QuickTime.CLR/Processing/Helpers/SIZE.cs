// Stand-in for the engine helpers' SIZE (Processing.Helpers): the native video engine is not here; built with Processing.QuickTime.CLR, the engine's other managed face.
namespace Processing.Helpers
{
    /// <summary>
    /// A width and height in pixels, as Win32's SIZE.
    /// </summary>
    public struct SIZE
    {
        public int cx;
        public int cy;
    }
}
