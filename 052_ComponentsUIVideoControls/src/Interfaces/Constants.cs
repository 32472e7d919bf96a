using FrameWork.Versions.CLR;

namespace Components.UI.VideoControls.Interfaces
{
    /// <summary>
    /// Every value is read from settings once, when the type is first used. A missing or empty
    /// setting gives 0, and a non-numeric one makes int.Parse throw, which surfaces as a
    /// TypeInitializationException.
    /// </summary>
    public static class Constants 
    {
        /// <summary>
        /// Valid indexes run from 0 to NumberOfNetworkOutputs - 1.
        /// </summary>
        public static bool IsOutputIndependent(int index)
        {
            return index >= 0 && index < NumberOfNetworkOutputs;
        }

        /// <summary>
        /// HDMI outputs come straight after the standard ones. With 4 standard and 2 HDMI outputs,
        /// indexes 4 and 5 are HDMI.
        /// </summary>
        public static bool IsOutputHDMI(int index) 
        {
            return index < NumberOfNetworkOutputs && index >= NumStandardOutputs && index < NumStandardOutputs + NumStandardHdmiOutputs;
        }

        public static string LiveSet3 = "LiveSet3";
        public static string HoloSet1 = "holoset1";

        //these are the number of standard xyz outputs on the processor (not including audio outputs)
        public static int NumStandardOutputs = string.IsNullOrEmpty(FrameWork.Versions.CLR.Access.Setting("/product/num_standard_outputs")) ? 0 : int.Parse(FrameWork.Versions.CLR.Access.Setting("/product/num_standard_outputs"));
        /// <summary>
        /// Static initializers run in textual order. These two must stay above
        /// NumberOfNetworkOutputs, which falls back to their sum.
        /// </summary>
        public static int NumStandardHdmiOutputs = string.IsNullOrEmpty(FrameWork.Versions.CLR.Access.Setting("/product/num_hdmi_outputs")) ? 0 : int.Parse(FrameWork.Versions.CLR.Access.Setting("/product/num_hdmi_outputs"));

        //these are the number of possible outputs that RT-Builder supports total, we can fall to the sum of the other two values
        public static int NumberOfNetworkOutputs = string.IsNullOrEmpty(Access.Setting("/output_panel/connections/max_num_video_interfaces")) ? NumStandardOutputs + NumStandardHdmiOutputs : int.Parse(Access.Setting("/output_panel/connections/max_num_video_interfaces"));
        public static int NumberOfAuxAudios = string.IsNullOrEmpty(Access.Setting("/output_panel/audio_sources/num_aux_audio")) ? 0 : int.Parse(Access.Setting("/output_panel/audio_sources/num_aux_audio"));
        /// <summary>
        /// Audio counts as supported if there is at least one aux audio source or if the setting
        /// reads "true" in any letter case.
        /// </summary>
        public static bool SupportsAudio = NumberOfAuxAudios > 0 || string.Equals("true", FrameWork.Versions.CLR.Access.Setting("/output_panel/audio_sources/audio_inputs"), System.StringComparison.OrdinalIgnoreCase);

       
    }
}
