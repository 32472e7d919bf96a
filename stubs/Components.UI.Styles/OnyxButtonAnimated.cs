// Stand-in for Components.UI.Styles' OnyxButtonAnimated: the product's styled controls are not here.
namespace Components.UI.Styles
{
    /// <summary>
    /// A button that pulses while Animate is on (to ask for an action); the plain button only keeps
    /// the flag.
    /// </summary>
    public class OnyxButtonAnimated : OnyxButton
    {
        public bool Animate { get; set; }
    }
}
