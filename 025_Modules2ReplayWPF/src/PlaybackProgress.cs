/*
 * Holds one snapshot of playback position and item details parsed from an XML status element, in
 * public fields guarded by a lock on the instance. Update parses every attribute into locals first
 * and takes the lock only to assign them, so a CopyTo running on another thread gets either all
 * old or all new values. The lock is held only on the source, not on the copy target.
 */
using System;
using System.Xml.Linq;

namespace Modules2.Replay.WPF
{
    public class PlaybackProgress
    {
        public double m_speed = 0.0;
        public int m_project_id = -1;
        public long m_project_time = 0;
        public long m_project_length = 0;
        public int m_item_id = -1;
        public int m_item_camera_angle = 0;
        public int m_item_thumb_angle = -1;
        /// <summary>
        /// This default is used until Update supplies a file rate or a rate from the app settings.
        /// </summary>
        public double m_item_frame_rate = 29.97002997002997;
        public double m_item_time = 0;
        public bool m_b_localized = false;
        public bool m_b_media_missing = false;

        public void CopyTo(PlaybackProgress rhs)
        {
            lock (this)
            {
                rhs.m_speed = m_speed;
                rhs.m_project_id = m_project_id;
                rhs.m_project_time = m_project_time;
                rhs.m_project_length = m_project_length;
                rhs.m_item_id = m_item_id;
                rhs.m_item_camera_angle = m_item_camera_angle;
                rhs.m_item_thumb_angle = m_item_thumb_angle;
                rhs.m_item_frame_rate = m_item_frame_rate;
                rhs.m_item_time = m_item_time;
                rhs.m_b_localized = m_b_localized;
                rhs.m_b_media_missing = m_b_media_missing;
            }
        }

        public void Update(XElement a_tree, App the_app)
        {
            int speed_num = ((int?)a_tree.Attribute("speed_num")).GetValueOrDefault();
            // The denominator defaults to 1, so a missing speed reads as 0.0; speed_num 1 and
            // speed_den 2 give 0.5.
            int speed_den = ((int?)a_tree.Attribute("speed_den")).GetValueOrDefault(1);
            double speed = (double)speed_num / (double)speed_den;

            int project_id = ((int?)a_tree.Attribute("proj_id")).GetValueOrDefault(-1);
            long project_time = ((long?)a_tree.Attribute("project_time")).GetValueOrDefault();
            long project_length = ((long?)a_tree.Attribute("project_len")).GetValueOrDefault();

            int item_id = ((int?)a_tree.Attribute("file_id")).GetValueOrDefault(-1);
            int item_camera_angle = ((int?)a_tree.Attribute("stream_num")).GetValueOrDefault();
            int item_thumb_angle = ((int?)a_tree.Attribute("aux_stream_num")).GetValueOrDefault(-1);

            double frame_rate = the_app.Settings != null ? the_app.Settings.FrameRate : 29.97002997002997;
            int rate_num = ((int?)a_tree.Attribute("file_fr_num")).GetValueOrDefault(1);
            int rate_den = ((int?)a_tree.Attribute("file_fr_den")).GetValueOrDefault();
            // File rates are used only when both parts are plausible: 30000/1001 gives about
            // 29.97. A missing denominator defaults to 0 and falls back to the settings rate, or
            // to the default when settings are null.
            if (1 < rate_num && 0 < rate_den)
            {
                frame_rate = (double)rate_num / (double)rate_den;
            }

            double item_time = -1;
            long file_tc = ((long?)a_tree.Attribute("file_tc")).GetValueOrDefault(-1);
            // file_tc is read as DateTime ticks, and only the time of day is kept in seconds:
            // 13:02:05.250 gives 46925.25. Missing or out-of-range values leave -1.
            if (file_tc >= 0 && file_tc < DateTime.MaxValue.Ticks)
            {
                DateTime asTime = new DateTime(file_tc, DateTimeKind.Local);
                item_time = asTime.Second + (asTime.Minute * 60) + (asTime.Hour * 3600);
                item_time += (asTime.Millisecond / 1000.0);
            }

            int localizedMask = ((int?)a_tree.Attribute("localized")).GetValueOrDefault();
            // Only the lowest bit counts, so a mask of 2 reads as not localized.
            bool b_localized = (localizedMask & 0x1) != 0;

            int missingMask = ((int?)a_tree.Attribute("media_missing")).GetValueOrDefault();
            bool b_media_missing = (missingMask & 0x1) != 0;

            lock (this)
            {
                m_speed = speed;
                m_project_id = project_id;
                m_project_time = project_time;
                m_project_length = project_length;
                m_item_id = item_id;
                m_item_camera_angle = item_camera_angle;
                m_item_thumb_angle = item_thumb_angle;
                m_item_frame_rate = frame_rate;
                m_item_time = item_time;
                m_b_localized = b_localized;
                m_b_media_missing = b_media_missing;
            }
        }
    }
}
