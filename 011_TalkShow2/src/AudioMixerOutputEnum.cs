/*
 * Names mixer output slots eight to fourteen; Count sits one past the last.
 */
namespace TalkShow2
{
    public enum AudioMixerOutputEnum
    {
        Talkback = 8,
        XLR = 9,
        Phones = 10,
        ExtOutCaller1 = 11,
        ExtOutCaller2 = 12,
        ExtOutCaller3 = 13,
        ExtOutCaller4 = 14,
        Count = 15
    }
}
