// Stand-in for the preview engine's native image layer (C++, not here): it keeps the colour values set on it and draws nothing.
using FrameWork.Data.Switcher;

namespace Components.LiveSet.Preview.layer
{
    public struct image
    {
        // First, so that a pointer to the layer also points to its colour settings.
        public input_settings_procamp_type procamp;
    }
}
