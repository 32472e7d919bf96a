// Stand-in for the preview engine's native render device (C++/OpenGL, not here): it holds nothing and draws nothing.
namespace Components.LiveSet.Preview
{
    public struct device
    {
    }
}
