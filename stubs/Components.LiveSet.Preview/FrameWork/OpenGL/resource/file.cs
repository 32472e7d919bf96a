// Stand-in for the engine's native image file (C++, not here): the image codecs are not here, so it is never valid and its sizes stay 0.
namespace FrameWork.OpenGL.resource
{
    public struct @file
    {
        public bool valid;
        public int format;
        public int resolution_x;
        public int resolution_y;
        public int size_x;
        public int size_y;
        public int offset_x;
        public int offset_y;
        public bool cropped;
    }
}
