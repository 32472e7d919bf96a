// Stand-in for the engine's native bitmap (C++, not here): none is ever read, as the image codecs are not here.
namespace FrameWork.Bitmaps
{
    public struct ao
    {
        public void Dispose()
        {
        }
    }
}
