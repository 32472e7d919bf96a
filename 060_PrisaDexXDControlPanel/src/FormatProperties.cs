/*
 * Value holder for a video format: an integer aspect ratio (X:Y), a pixel resolution and a PAL
 * flag. All are set by the constructor and stay writable.
 */
namespace PrisaDex.XDControlPanel
{
    public class FormatProperties
    {
        public FormatProperties(int aspectX, int aspectY, int resX, int resY, bool isPal)
        {
            AspectRatioX = aspectX;
            AspectRatioY = aspectY;
            ResX = resX;
            ResY = resY;
            IsPal = isPal;
        }

        public int AspectRatioX { get; set; }
        public int AspectRatioY { get; set; }
        public int ResX { get; set; }
        public int ResY { get; set; }
        public bool IsPal { get; set; }
    }
}
