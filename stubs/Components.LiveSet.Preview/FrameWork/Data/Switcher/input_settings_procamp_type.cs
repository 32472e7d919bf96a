// Stand-in for the native protocol-buffer class input_settings::procamp_type that the preview engine
// keeps in each layer (the engine's C++ is not here): plain colour values, 0 until set, as protobuf
// leaves a float field with no default. 007's input_settings.Types.procamp_type is its C# twin.
namespace FrameWork.Data.Switcher
{
    public struct input_settings_procamp_type
    {
        public float contrast;
        public float contrast_mid;
        public float brightness;
        public float saturation;
        public float hue;
        public float u_offset;
        public float v_offset;
        public float u_gain;
        public float v_gain;
    }
}
