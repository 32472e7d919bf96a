// Stand-in for the preview engine's native export bridge (C++, not here): it holds nothing.
namespace Components.LiveSet.Preview
{
    public struct ExportShim
    {
    }
}
