/*
 * Holds the playback state for one indexed player, stored as flat fields and reported through
 * INotifyPropertyChanged. The setters raise PropertyChanged only when the value actually changes.
 * UpdateFromNLE applies a full status update in one call, and UpdatePlaybackSpeed updates only the
 * speed.
 */
using System;
using System.ComponentModel;

namespace Components.UI.Ext
{
    public class DDRModel : INotifyPropertyChanged
    {
        /// <summary>
        /// -1 is the starting index until the constructor stores the given one.
        /// </summary>
        private int m_DDRIndex = -1;
        private double m_PlaybackSpeed;
        private double m_ProjectTime;
        private double m_ProjectEnd;
        private double m_CurrentItemTC;
        private double m_CurrentItemFrameRate = 29.97002997002997;

        public event PropertyChangedEventHandler PropertyChanged;

        private bool m_IsPlaying;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public int DDRIndex
        {
            get { return m_DDRIndex; }
            set
            {
                // The equality check suppresses notifications when the value is unchanged, so
                // bound views do not refresh needlessly.
                if (m_DDRIndex == value) return;
                m_DDRIndex = value;
                NotifyPropertyChanged("DDRIndex");
            }
        }

        public bool IsPlaying
        {
            get { return m_IsPlaying; }
            set
            {
                if (m_IsPlaying == value)
                    return;
                m_IsPlaying = value;
                NotifyPropertyChanged("IsPlaying");
            }
        }
 
        public double PlaybackSpeed
        {
            get { return m_PlaybackSpeed; }
        }

        public double ProjectTime
        {
            get { return m_ProjectTime; }
        }

        public double ProjectEnd
        {
            get { return m_ProjectEnd; }
        }

        public double CurrentItemTimecode
        {
            get { return m_CurrentItemTC; }
            set {
                if (m_CurrentItemTC == value)
                    return;
                m_CurrentItemTC = value;
                NotifyPropertyChanged("CurrentItemTimecode");
            }
        }

        public double CurrentItemFrameRate
        {
            get { return m_CurrentItemFrameRate; }
            set
            {
                if (m_CurrentItemFrameRate == value)
                    return;
                m_CurrentItemFrameRate = value;
                NotifyPropertyChanged("CurrentItemFrameRate");
            }
        }
     
        public DDRModel(int index)
        {
            m_DDRIndex = index;
        }


        /// <summary>
        /// Each value is compared with the stored one. PlaybackSpeed, IsPlaying,
        /// CurrentItemFrameRate and CurrentItemTimecode can raise PropertyChanged, while ProjectEnd
        /// and ProjectTime are stored without a notification.
        /// </summary>
        public void UpdateFromNLE(double playbackSpeed, double projectTime, double projectEnd,
            double currentItemFrameRate, double currentItemTC) 
        {
            if (playbackSpeed != m_PlaybackSpeed)
            {
                m_PlaybackSpeed = playbackSpeed;
                NotifyPropertyChanged("PlaybackSpeed");
            }
            // IsPlaying is derived from the speed: any nonzero value, including a negative one,
            // counts as playing.
            IsPlaying = (playbackSpeed != 0);

            if (projectEnd != m_ProjectEnd)
            {
                m_ProjectEnd = projectEnd;
            }

            if (projectTime != m_ProjectTime)
            {
                m_ProjectTime = projectTime;
            }

            CurrentItemFrameRate = currentItemFrameRate;

            // A negative timecode is ignored, and the previous CurrentItemTimecode is kept.
            if (currentItemTC >= 0.0 && currentItemTC != m_CurrentItemTC)
            {
                CurrentItemTimecode = currentItemTC;
            }
        }

        public void UpdatePlaybackSpeed(double playbackSpeed)
        {
            // The speed is stored without a PlaybackSpeed notification. Only IsPlaying can notify,
            // and only when zero versus nonzero changes.
            m_PlaybackSpeed = playbackSpeed;
            IsPlaying = (playbackSpeed != 0);
        }
    }
}
