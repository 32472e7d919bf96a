/*
 * Names mixer input slots four to eight; Count is one past them.
 */
namespace TalkShow2
{
    public enum AudioMixerInputEnum
    {
        NetIn1 = 4,
        NetIn2 = 5,
        NetIn3 = 6,
        NetIn4 = 7,
        NetInTalkback = 8,
        Count = 9
    }
}
