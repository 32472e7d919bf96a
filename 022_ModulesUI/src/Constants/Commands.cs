namespace Modules.UI.Constants
{
    /// <summary>
    /// Command names sent to the output engine; entries containing {n} must go through
    /// string.Format before use.
    /// </summary>
    internal class Commands
    {
        /// <summary>
        /// Command to update the bitmap to the selected Main output.
        /// </summary>
        public const string SetOutputConfigVideoSource = "set_output_config_video_source";

        /// <summary>
        /// Command to switch the Mix(X) channel source. Must inlcude ACAII argument.
        /// </summary>
        public const string SetOutputMixerVideoSource = "mix{0}_output_source";

        /// <summary>
        /// Command to update the bitmap to the selected AUX1 output.
        /// </summary>
        public const string SetOutput2ConfigNamedVideoSource = "main_output2_select_named_input";

        /// <summary>
        /// Command to update the selected main audio output string.
        /// </summary>
        public const string SetOutputConfigAudioSource = "set_output_config_audio_source";

        /// <summary>
        /// Command to update the selected main output type.
        /// </summary>
        public const string SetOutputConfigSignalType = "set_output_config_signal_type";

        /// <summary>
        /// Command to update the selected main video output connection when signal is SDI.
        /// </summary>
        public const string SetOutputConfigSdiConnection = "set_output_config_sdi_connection";

        /// <summary>
        /// Command to update the selected main video output connection when signal is Analog.
        /// </summary>
        public const string SetOutputConfigAnalogConnection = "set_output_config_analog_connection";

        /// <summary>
        /// Command to update the output rotation value.
        /// </summary>
        public const string SetOutputConfigRotation = "set_output_config_rotation";

        /// <summary>
        /// Command to denote changes have been made and to perform the reconfiguration.
        /// </summary>
        public const string SetOutputConfigSettings = "set_output_config_settings";

        /// <summary>
        /// Command to denote changes have been made and to perform the Streaming Settings Changes.
        /// </summary>
        public const string SetOutputConfigStreamSettings = "stream_setting";

        /// <summary>
        /// Command to enable / disable the simulskip keyer on the program.
        /// </summary>
        public const string SetOutputConfigProgrammableSimInpKeyer = "mix{0}_sim_key{1}_toggle";
    }
}
