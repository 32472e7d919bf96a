/*
 * Names the three channel layouts a mixer can use: quad, stereo and mono.
 */
namespace Components.UI.AudioMixer
{
    public enum ChannelCountType
    {
        Quad,
        Stereo,
        Mono
    }
}
