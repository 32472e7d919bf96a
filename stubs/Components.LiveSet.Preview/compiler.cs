// Stand-in for the preview engine's native live-set compiler (C++, not here): none is ever made, so an export fails.
namespace Components.LiveSet.Preview
{
    public struct compiler
    {
    }
}
