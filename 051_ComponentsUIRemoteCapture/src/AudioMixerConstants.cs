namespace Components.UI.RemoteCapture
{
    /// <summary>
    /// Various constants relating to the audio mixer.
    /// </summary>
    public class AudioMixerConstants
    {
        /// <summary>
        /// How often are VU updates done?
        /// </summary>
        public const int MINIMUM_MILLISECONDS_BETWEEN_UPDATES = 40;

        /// <summary>
        /// Upper bound on time spent per VU meter update, in milliseconds.
        /// </summary>
        public const double MAXIMUM_MILLISECONDS_PER_VU = 2.0;

        ///<summary>
        ///Maximum milliseconds between VU network sends.
        ///</summary>
        public const int MAXIMUM_MILLISECONDS_VU_NETWORK_SENDS = 166;

        /// <summary>
        /// Max db to which faders can travel to
        /// </summary>
        public const double MAX_DB = 20.0;

        /// <summary>
        /// Min db to which the faders can travel to
        /// </summary>
        public const double MIN_DB = -60.0;

        /// <summary>
        /// Mute level, or -59.8
        /// </summary>
        public const double MUTE_DB = -59.8;
        /// <summary>
        /// Linear gain treated as mute; kept beside MUTE_DB so both describe the same level.
        /// </summary>
        public const double MUTE_RATIO = 0.001023;

        /// <summary>
        /// Fader travel span, MAX_DB minus MIN_DB: 20 - (-60) = 80.
        /// </summary>
        public const double DB_RANGE = 80.0;

        /// <summary>
        /// Faders start at 0 dB, the unity point within MIN_DB..MAX_DB.
        /// </summary>
        public const double DB_DEFAULT = 0.0;

        /// <summary>
        /// Minimum vu Db, or -65
        /// </summary>
        public const double MIN_VU_DB = -65.0;

        /// <summary>
        /// Maximum vu Db, or 25
        /// </summary>
        public const double MAX_VU_DB = 25.0;

        /// <summary>
        /// Range of the vu meter, or 90
        /// </summary>
        public const double VU_DB_RANGE = 90.0;

        /// <summary>
        /// Default thumb height, or 33
        /// </summary>
        public const int DEFAULT_THUMB_HEIGHT = 33;
    }
}
