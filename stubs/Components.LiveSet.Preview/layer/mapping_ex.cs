// Stand-in for the preview engine's native mapping layer with diffuse and specular maps (C++, not here): it keeps the colour values and placement set on it and draws nothing.
using FrameWork.Data.Switcher;

namespace Components.LiveSet.Preview.layer
{
    public struct mapping_ex
    {
        // First, so that a pointer to the layer also points to its colour settings.
        public input_settings_procamp_type procamp;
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
