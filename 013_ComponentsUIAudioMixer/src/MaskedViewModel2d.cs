namespace Components.UI.AudioMixer
{
    /// <summary>
    /// The routing mask that the input settings panel shows as a grid of output channels by input
    /// channels; the panel creates it when it is built.
    /// </summary>
    public class MaskedViewModel2d
    {
    }
}
