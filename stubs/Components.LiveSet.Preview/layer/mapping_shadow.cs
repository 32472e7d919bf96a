// Stand-in for the preview engine's native shadow mapping layer (C++, not here): it keeps the placement and shadow colour set on it and draws nothing.
namespace Components.LiveSet.Preview.layer
{
    public struct mapping_shadow
    {
        public double size_x;
        public double size_y;
        public double position_x;
        public double position_y;
        public double rotation_x;
        public double rotation_y;
        public double rotation_z;
        public bool keyable;
        public double shadow_r;
        public double shadow_g;
        public double shadow_b;
        public double shadow_a;
    }
}
