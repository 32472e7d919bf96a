using System;
using System.Linq;
 
namespace Components.UI.VideoControls
{
    /// <summary>
    /// Constants used by the audio mixer
    /// </summary>
    public class AudioMixerConstants
    {
        /// <summary>
        /// Time-based throttle used by the audio mixer
        /// </summary>
        public const int MINIMUM_MILLISECONDS_BETWEEN_UPDATES = 40; // should be 1/3 of the value it is limiting

        /// <summary>
        /// Time limit between modulo required to update VU meter
        /// </summary>
        public const double MAXIMUM_MILLISECONDS_PER_VU = 2.0;

        /// <summary>
        /// Worst-case maximum number of milliseconds between VU sets sent over the network
        /// FC3: one VU every 500ms from each of 4 channels; 4 VU */500 ms = 125 times per second
        /// 4 VU */(4*166) ms = 1 time per 166 ms
        /// </summary>
        public const int MAXIMUM_MILLISECONDS_VU_NETWORK_FC3_SENDS = 166;

        /// <summary>
        /// Worst-case maximum number of milliseconds between VU sets send over the network
        /// FC4: one VU every 500ms from each of 4 channels; 8 VU */500 ms = 250 times per second
        /// 8 VU */(8*83) ms = 1 time per 83 ms
        /// </summary>
        public const int MAXIMUM_MILLISECONDS_VU_NETWORK_FC4_SENDS = 83;

        /// <summary>
        /// Maximum presentation-respecting delay between VU Meter updates
        /// </summary>
        public const int MAXIMUM_MILLISECONDS_SURFACE_VU_UPDATES = 100;
                
        /// <summary> Max Fader dB </summary>
        public const double MAX_DB = 20;
        /// <summary> Min Fader dB </summary>
        public const double MIN_DB = -60;
        /// <summary> Db what is defined as muted </summary>
        public const double MUTE_DB = -59.8;
        /// <summary> Db what is defined as clipping </summary>
        public const double CLIP_DB = 19.8;

        /// <summary> Mute Ratio </summary>
        public const double MUTE_RATIO = 0.001023;

        /// <summary>
        /// Span of the fader scale, MAX_DB minus MIN_DB: 20 - (-60) = 80 dB. It must be updated
        /// together with either limit, or any level mapped through this range will be scaled
        /// wrongly. The VU meter range is computed the same way from its own limits: 25 - (-65) =
        /// 90.
        /// </summary>
        public const double DB_RANGE = 80;
        /// <summary> DB Default </summary>
        public const double DB_DEFAULT = 0;

        /// <summary> Min Level for VU Meter </summary>
        public const double MIN_VU_DB = -65;
        /// <summary> Max Level for VU Meter </summary>
        public const double MAX_VU_DB = 25;
        /// <summary> Range of dB for VU Meter </summary>
        public const double VU_DB_RANGE = 90;

        /// <summary> Default Height of Slider Thumb </summary>
        public const int DEFAULT_THUMB_HEIGHT = 33;
    }
}
