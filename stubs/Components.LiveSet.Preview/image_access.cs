// Stand-in for the preview engine's native shared image access (C++, not here): it holds nothing.
namespace Components.LiveSet.Preview
{
    public struct image_access
    {
    }
}
