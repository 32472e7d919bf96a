/*
 * Holds a fixed lowercase text name for each camera command, grouped as connection setup,
 * position, image settings, speed and presets. Each field is a public static string, so any code
 * reading one gets whatever text the field holds at that moment.
 */
namespace Components.UI.PTZ.Constants
{
    public static class Commands
    {
        /// <summary>
        /// The set_config_ commands cover enabling, input index, protocol, serial and IP settings,
        /// chain index and flipping; Connect and Disconnect follow without that prefix.
        /// </summary>
        public static string SetEnabled = "set_config_enabled";
        public static string SetInput = "set_config_input_index";
        public static string SetProtocol = "set_config_protocol";
        public static string SetSerialPort = "set_config_serial_port";
        public static string SetSerialBaudrate = "set_config_serial_baudrate";
        public static string SetIPAddress = "set_config_ip_address";
        public static string SetIPPort = "set_config_ip_port";
        public static string SetChainIndex = "set_config_chain_index";
        public static string SetFlipped = "set_config_flipped";
        public static string Connect = "connect";
        public static string Disconnect = "disconnect";

        /// <summary>
        /// Pan and tilt can be set separately or together with one command; zoom has its own.
        /// </summary>
        public static string SetTiltValue = "set_tilt_value";
        public static string SetPanValue = "set_pan_value";
        public static string SetPanAndTiltValue = "set_pan_and_tilt_value";
        public static string SetZoomValue = "set_zoom_value";

        /// <summary>
        /// Focus has three value or delta names, plus separate set and toggle names for auto focus.
        /// </summary>
        public static string SetFocusValue = "set_focus_value";
        public static string SetFocusDelta = "set_focus_delta";
        public static string SetFocusValueDelta = "set_focus_value_delta";
        public static string SetAutoFocus = "set_auto_focus";
        public static string ToggleAutoFocus = "toggle_auto_focus";
        public static string SetIrisValue = "set_iris_value";
        public static string SetIrisValueDelta = "set_iris_value_delta";
        public static string SetAutoIris = "set_auto_iris";
        public static string SetShutterValue = "set_shutter_value";
        public static string SetShutterValueDelta = "set_shutter_value_delta";
        /// <summary>
        /// The field name spells IsoGain, while its text reads isogain with no underscore.
        /// </summary>
        public static string SetIsoGainValue = "set_isogain_value";
        public static string SetIsoGainValueDelta = "set_isogain_value_delta";
        public static string SetWhiteBalance = "set_white_balance";
        public static string SetWhiteBalanceBGain = "set_white_balance_blue_gain";
        public static string SetWhiteBalanceRGain = "set_white_balance_red_gain";

        public static string SelectPreset = "select_preset";

        /// <summary>
        /// SetSpeedDeltaValue puts delta before value, unlike the value_delta order of the image
        /// commands above.
        /// </summary>
        public static string SetSpeedValue = "set_speed_value";
        public static string SetSpeedDeltaValue = "set_speed_delta_value";
        public static string SetPanSpeed = "set_pan_speed";
        public static string SetTiltSpeed = "set_tilt_speed";
        public static string SetZoomSpeed = "set_zoom_speed";
        /// <summary>
        /// The field name lists pan, tilt, zoom and focus speed, but its text is set_ptz_value.
        /// </summary>
        public static string SetPanTiltZoomFocusSpeed = "set_ptz_value";

        /// <summary>
        /// This text has no set_ prefix even though the field name has one.
        /// </summary>
        public static string SetResetSpeeds = "reset_speeds";
        public static string SavePreset = "save_preset";
        public static string SetPresetSpeed = "set_preset_speed";

        public static string FollowPreview = "ptz_follow_preview";

        /// <summary>
        /// These two preset texts differ from their field names, and both differ from select_preset
        /// above.
        /// </summary>
        public static string CycleThroughPresetByIndex = "preset_focus_select";
        public static string CallCallingPreset = "preset_select";
    }
}
