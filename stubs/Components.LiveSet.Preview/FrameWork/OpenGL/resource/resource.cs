// Stand-in for the engine's native OpenGL texture resource (C++, not here): none is ever read, as no video input is here.
namespace FrameWork.OpenGL.resource
{
    public struct resource
    {
        public void Dispose()
        {
        }
    }
}
