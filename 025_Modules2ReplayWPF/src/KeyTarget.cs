/*
 * Holds the in, out and duration times of a playlist item or clip; for clips it also fetches a
 * per-angle start timecode from the main window and caches it per clip and angle.
 */
using Components.UI.Config;
using System.Collections.Generic;
using System.Windows;

namespace Modules2.Replay.WPF
{
    public struct KeyTarget
    {
        /// <summary>
        /// Shared by all instances, keyed by clip and angle; this code only adds entries.
        /// </summary>
        private static Dictionary<HashKey, double> _realCache = new Dictionary<HashKey, double>();
        public double InTime { get; set; }
        public double EndTime { get; set; }
        public double Duration { get; set; }
        public double PerAngleInTime { get; set; }

        public KeyTarget(PlayListItem pli)
        {
            PerAngleInTime = 0.0;
            EndTime = pli.OutTimecode;
            Duration = pli.Duration;
            InTime = pli.InTimecode;
        }
        public KeyTarget(Clip clip, int angle)
        {
            // optimization
            var hk = new HashKey(clip, angle);
            // Only the first request for a clip and angle asks the main window.
            if (!_realCache.ContainsKey(hk))
            {
                double real = (Application.Current.MainWindow as MainWindow).GetClipStartTimecode(clip, angle);
                _realCache.Add(hk, real);
            }
            PerAngleInTime = _realCache[hk];
            // end of optimization

            InTime = clip.InTC;
            EndTime = clip.OutTC;
            Duration = clip.Duration;


        }
    }
}
