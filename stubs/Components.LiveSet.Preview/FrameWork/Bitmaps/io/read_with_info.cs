// Stand-in for the engine's native bitmap reader with colour information (C++, not here): none is ever made.
namespace FrameWork.Bitmaps.io
{
    public struct read_with_info
    {
    }
}
