// Stand-in for the preview engine's native lens-flare description (C++, not here): it keeps the values set on it.
namespace Components.LiveSet.Preview
{
    public struct lens_flare_desc
    {
        public float position_x;
        public float position_y;
        public float scale;
        public float transparency;
        public float fade_offscreen;
        public bool masked;
    }
}
