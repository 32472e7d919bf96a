using System;
using System.Globalization;
using System.IO;
using System.Text;
using Config2 = Components.UI.Config.Config2;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Writes a playlist as a CMX 3600 edit decision list: one event a playlist item, in the
    /// playlist's order, the record times following the playlist's own times from 00:00:00:00. An
    /// item that uses a transition is a dissolve from the item before it (from black for the first
    /// item), of the transition's length. Recorded angles name their camera as the reel ("CAM1"...)
    /// and files the auxiliary reel "AX"; the clip name and the source file follow as comments. Time
    /// codes are non-drop, counted at the nearest whole frame rate.
    /// </summary>
    public static class EdlWriter
    {
        /// <summary>
        /// Where the playlists' EDL files go when the session saves them.
        /// </summary>
        public static string EdlDirectory { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "ZennoNia", "EDL");

        /// <summary>
        /// Writes the playlist's EDL to the file; false when the file cannot be written.
        /// </summary>
        public static bool Write(Config2.Show show, string filePath, PlaylistModel playlist)
        {
            if (playlist == null || string.IsNullOrEmpty(filePath))
                return false;

            try
            {
                string folder = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
                File.WriteAllText(filePath, ToEdl(show, playlist), Encoding.ASCII);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// The EDL text of the playlist.
        /// </summary>
        public static string ToEdl(Config2.Show show, PlaylistModel playlist)
        {
            StringBuilder edl = new StringBuilder();
            edl.Append("TITLE: ").Append(string.IsNullOrEmpty(playlist.Name) ? "Untitled" : playlist.Name).Append("\r\n");
            edl.Append("FCM: NON-DROP FRAME\r\n");

            double recordStart = 0.0;
            PlayListItem previous = null;
            for (int i = 0; i < playlist.Count; i++)
            {
                PlayListItem item = playlist[i];
                double rate = item.FrameRate > 0 ? item.FrameRate : 30.0;
                double recordEnd = recordStart + item.GetDuration();
                string eventNo = (i + 1).ToString("000", CultureInfo.InvariantCulture);
                string reel = Reel(item);

                edl.Append("\r\n");
                int transitionFrames = item.UseTransition ? (int)Math.Round(item.TransitionDuration * rate) : 0;
                if (transitionFrames > 0)
                {
                    // The outgoing source holds at its out point, then the dissolve brings the
                    // item in over the transition's length.
                    string fromReel = previous != null ? Reel(previous) : "BL";
                    double fromOut = previous != null ? previous.OutTimecode : 0.0;
                    double fromRate = previous != null && previous.FrameRate > 0 ? previous.FrameRate : rate;
                    edl.Append(Line(eventNo, fromReel, "C   ", "   ", fromOut, fromOut, fromRate, recordStart, recordStart, rate));
                    edl.Append(Line(eventNo, reel, "D   ", Math.Min(transitionFrames, 999).ToString("000", CultureInfo.InvariantCulture),
                        item.InTimecode, item.OutTimecode, rate, recordStart, recordEnd, rate));
                }
                else
                {
                    edl.Append(Line(eventNo, reel, "C   ", "   ", item.InTimecode, item.OutTimecode, rate, recordStart, recordEnd, rate));
                }

                if (Math.Abs(item.Speed - 100.0) > 0.001)
                {
                    edl.AppendFormat(CultureInfo.InvariantCulture, "M2   {0,-8}     {1:000.0}                {2}\r\n",
                        reel, rate * item.Speed / 100.0, Timecode(item.InTimecode, rate));
                }

                if (!string.IsNullOrEmpty(item.Name))
                    edl.Append("* FROM CLIP NAME: ").Append(item.Name).Append("\r\n");
                string source = SourceFile(show, item);
                if (!string.IsNullOrEmpty(source))
                    edl.Append("* SOURCE FILE: ").Append(source).Append("\r\n");

                recordStart = recordEnd;
                previous = item;
            }
            return edl.ToString();
        }

        private static string Line(string eventNo, string reel, string transition, string duration,
            double sourceIn, double sourceOut, double sourceRate, double recordIn, double recordOut, double recordRate)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}  {1,-8} AA/V  {2} {3} {4} {5} {6} {7}\r\n",
                eventNo, reel, transition, duration,
                Timecode(sourceIn, sourceRate), Timecode(sourceOut, sourceRate),
                Timecode(recordIn, recordRate), Timecode(recordOut, recordRate));
        }

        private static string Reel(PlayListItem item)
        {
            if (item.IsNative)
                return "CAM" + (item.RecordedDesc.m_input_no + 1).ToString(CultureInfo.InvariantCulture);
            return "AX";
        }

        private static string SourceFile(Config2.Show show, PlayListItem item)
        {
            if (!item.IsNative)
                return item.FilePath;
            return show != null ? show.ToNativePath(item.RecordedDesc.m_input_no + 1, item.RecordedDesc.m_track_no) : null;
        }

        /// <summary>
        /// Seconds as a non-drop "HH:MM:SS:FF" time code: the frames at the real rate, counted at the
        /// nearest whole rate (30 for 29.97).
        /// </summary>
        private static string Timecode(double seconds, double rate)
        {
            int nominal = Math.Max(1, (int)Math.Round(rate));
            long frames = (long)Math.Round(Math.Max(0.0, seconds) * rate);
            long totalSeconds = frames / nominal;
            return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}:{3:00}",
                (totalSeconds / 3600) % 24, (totalSeconds / 60) % 60, totalSeconds % 60, frames % nominal);
        }
    }
}
