// Stand-in for the engine's native OpenGL window (C++, not here): a plain Win32 child window that nothing draws into.
namespace FrameWork.OpenGL
{
    public unsafe struct window
    {
        public HWND__* hwnd;
    }
}
