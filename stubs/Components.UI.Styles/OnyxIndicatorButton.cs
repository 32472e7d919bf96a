// Stand-in for Components.UI.Styles' OnyxIndicatorButton: the product's styled controls are not here.
namespace Components.UI.Styles
{
    /// <summary>
    /// A button that shows what its feature is doing (recording, playing, listening) and whether
    /// its indicator animates; the style that draws them is not here, so they are kept.
    /// </summary>
    public class OnyxIndicatorButton : OnyxButton
    {
        public bool IsRecording { get; set; }

        public bool IsPlaying { get; set; }

        public bool IsListening { get; set; }

        public bool Animate { get; set; }
    }
}
