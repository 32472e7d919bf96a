// Stand-in for the engine's native OpenGL vertex arrays (C++, not here): none is ever built.
namespace FrameWork.OpenGL
{
    public struct array_all
    {
    }
}
