using TalkShow2;

namespace Calls.Video.Standard.Audio
{
    /// <summary>
    /// The mixer numbers that the talk-show audio routing names, joined with this app's
    /// <see cref="AudioMixerOutputEnum"/> (the mixer's outputs) and
    /// <see cref="AudioPreviewCallerViewModel.PhonesSourceEnum"/>. Plain numbers, as the mixer's
    /// calls take them: the headset is output 8 (talkback; its microphone is input 8, the talkback
    /// input), the analog XLR out output 9 and the phones output 10. The motherboard phones follow
    /// the phones sources that carry two callers at once (callers 1 and 2, callers 3 and 4); their
    /// output is the first of them.
    /// </summary>
    public static class AudioOutputType
    {
        public const int Headset = (int)AudioMixerOutputEnum.Talkback;
        public const int AnalogAudioOut = (int)AudioMixerOutputEnum.XLR;
        public const int Phones = (int)AudioMixerOutputEnum.Phones;
        public const int MotherboardPhones = (int)AudioPreviewCallerViewModel.PhonesSourceEnum.PhSrc_Calls_1and2;
        public const int MotherboardPhones2 = (int)AudioPreviewCallerViewModel.PhonesSourceEnum.PhSrc_Calls_3and4;
    }
}
