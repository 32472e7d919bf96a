/*
 * Defines nine output kinds, numbered 0 to 8 by declaration order.
 */
namespace Components.UI.AudioMixer
{
    public enum OutputType
    {
        Aux,
        Master,
        Phones,
        Record1,
        Record2,
        Netout,
        Hdmi,
        Stream,
        Hardware,
    }
}
