// Stand-in for the native holoset renderer's output state (not here): only its name and size.
namespace Components.UI.LiveSetControls
{
    public class HolosetOutputState
    {
        public HolosetOutputState(string name, int width, int height)
        {
            Name = name;
            Width = width;
            Height = height;
        }

        public string Name { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
    }
}
