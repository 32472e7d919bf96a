// Stand-in for the preview engine's native lens-flare renderer (C++, not here): it reads no flare file and draws nothing, so it always reports an error.
namespace Components.LiveSet.Preview
{
    public struct lens_flare_render
    {
    }
}
