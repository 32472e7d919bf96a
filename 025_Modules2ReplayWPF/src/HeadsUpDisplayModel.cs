/*
 * Holds playback and project status for a heads-up display and reports changes in two ways.
 * PlaybackSpeed, PlaybackState and PlaybackCameraAngle raise PropertyChanged on each change.
 * Update and SkipTo raise a single UpdatedEvent when any value they track changed. SwapData
 * exchanges all values between two models through those same paths, so each side raises its own
 * notifications.
 */
using System;
using System.ComponentModel;
using FrameWork.Versions.CLR;

namespace Modules2.Replay.WPF
{
    public class HeadsUpDisplayModel : INotifyPropertyChanged
    {
        public enum PBStateEnum { eStop, ePlay, eShuttle };

        private HeadsUpDisplayModel.PBStateEnum m_pb_state;
        private double m_playback_speed;
        private double m_project_time;
        private double m_project_end;
        private double m_current_item_timecode;
        /// <summary>
        /// The frame rate used until the first Update supplies one.
        /// </summary>
        private double m_current_item_frame_rate = 29.97002997002997;
        private string m_current_item_label = "";
        /// <summary>
        /// -1 until an angle is set.
        /// </summary>
        private int m_playback_camera_angle = -1;

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged( String info )
        {
            if ( PropertyChanged != null )
            {
                PropertyChanged( this, new PropertyChangedEventArgs( info ) );
            }
        }

        public event EventHandler UpdatedEvent;

        public HeadsUpDisplayModel.PBStateEnum PlaybackState { get { return m_pb_state; } private set { if ( value == m_pb_state ) return; m_pb_state = value; NotifyPropertyChanged( "PlaybackState" ); } }
        public double PlaybackSpeed { get { return m_playback_speed; } }
        public double ProjectTime { get { return m_project_time; } }
        public double ProjectEnd { get { return m_project_end; } }
        public double CurrentItemTimecode { get { return m_current_item_timecode; } }
        public double CurrentItemFrameRate { get { return m_current_item_frame_rate; } }
        public string CurrentItemLabel { get { return m_current_item_label; } }
        public int PlaybackCameraAngle { get { return m_playback_camera_angle; } set { if ( value != m_playback_camera_angle ) { m_playback_camera_angle = value; NotifyPropertyChanged( "PlaybackCameraAngle" ); } } }

        public void Update( double playback_speed, double project_time, double project_end, double current_item_frame_rate, double current_item_timecode, string current_item_label )
        {
            bool notify = false;
            if ( playback_speed != m_playback_speed )
            {
                notify = true;
                m_playback_speed = playback_speed;
                NotifyPropertyChanged( "PlaybackSpeed" );
            }

            // Any nonzero speed, negative included, counts as ePlay; only 0 gives eStop.
            PlaybackState = playback_speed == 0 ? HeadsUpDisplayModel.PBStateEnum.eStop : HeadsUpDisplayModel.PBStateEnum.ePlay;

            // Label, end and time changes raise no PropertyChanged, only the UpdatedEvent below.
            if ( current_item_label != m_current_item_label )
            {
                notify = true;
                m_current_item_label = current_item_label;
            }

            if ( project_end != m_project_end )
            {
                notify = true;
                m_project_end = project_end;
            }

            if ( project_time != m_project_time )
            {
                notify = true;
                m_project_time = project_time;
            }

            // The frame rate is stored on every call but never by itself triggers UpdatedEvent.
            m_current_item_frame_rate = current_item_frame_rate;
            // A negative timecode is ignored and the previous one kept, so -1 leaves the stored
            // timecode unchanged.
            if ( current_item_timecode >= 0 && current_item_timecode != m_current_item_timecode )
            {
                notify = true;
                m_current_item_timecode = current_item_timecode;
            }

            if ( notify && UpdatedEvent != null )
            {
                UpdatedEvent( this, System.EventArgs.Empty );
            }
        }

        public void SkipTo( double current_item_timecode )
        {
            bool notify = false;

            if ( current_item_timecode >= 0 && current_item_timecode != m_current_item_timecode )
            {
                notify = true;
                m_current_item_timecode = current_item_timecode;
            }

            if ( notify && UpdatedEvent != null )
            {
                UpdatedEvent( this, System.EventArgs.Empty );
            }
        }

        /// <summary>
        /// Sets the speed without a PlaybackSpeed notification or UpdatedEvent; only a state change
        /// is raised. A later Update with the same speed then sees no change.
        /// </summary>
        public void UpdatePlaybackSpeed( double playback_speed )
        {
            m_playback_speed = playback_speed;

            PlaybackState = playback_speed == 0 ? HeadsUpDisplayModel.PBStateEnum.eStop : HeadsUpDisplayModel.PBStateEnum.ePlay;
        }

        public void SwapData( HeadsUpDisplayModel other )
        {
            // The other model's values are read first, because other.Update below overwrites them.
            double playback_speed = other.PlaybackSpeed;
            double project_time = other.ProjectTime;
            double project_end = other.ProjectEnd;
            double current_item_frame_rate = other.CurrentItemFrameRate;
            double current_item_timecode = other.CurrentItemTimecode;
            string current_item_label = other.CurrentItemLabel;
            int playback_camera_angle = other.PlaybackCameraAngle;

            // Each side receives the other's values through Update, so only values that differ
            // raise notifications.
            other.Update( this.PlaybackSpeed, this.ProjectTime, this.ProjectEnd, this.CurrentItemFrameRate, this.CurrentItemTimecode, this.CurrentItemLabel );
            other.PlaybackCameraAngle = this.PlaybackCameraAngle;

            this.Update( playback_speed, project_time, project_end, current_item_frame_rate, current_item_timecode, current_item_label );
            this.PlaybackCameraAngle = playback_camera_angle;
        }
    }
}
