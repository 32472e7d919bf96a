// Stand-in for the preview engine's native mapping layer (C++, not here): it keeps the placement set on it and draws nothing.
namespace Components.LiveSet.Preview.layer
{
    public struct mapping
    {
        public double size_x;
        public double size_y;
        public double position_x;
        public double position_y;
        public double rotation_x;
        public double rotation_y;
        public double rotation_z;
        public bool keyable;
    }
}
