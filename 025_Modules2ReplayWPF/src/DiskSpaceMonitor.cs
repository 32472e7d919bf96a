using System;
using System.Threading;
using Components.UI.Config;
using Config2 = Components.UI.Config.Config2;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Watches the free space of the session's drives while the replay runs: the drive with the
    /// least room counts. IsFull turns on when it has less than FullThresholdBytes left (the model
    /// then stops recording).
    /// </summary>
    public class DiskSpaceMonitor : ObservableObject
    {
        /// <summary>
        /// Less free space than this on a session drive counts as full (2 GB).
        /// </summary>
        public const ulong FullThresholdBytes = 2UL * 1024 * 1024 * 1024;

        private static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(5);

        private readonly object m_Lock = new object();
        private Config2.Show m_Show;
        private Timer m_Timer;
        private bool m_IsFull;
        private bool m_EstimateTimeRemaining;

        /// <summary>
        /// Starts watching the show's drives, checking at once and then every few seconds.
        /// </summary>
        public void Start(Config2.Show show)
        {
            lock (m_Lock)
            {
                m_Show = show;
                m_Timer?.Dispose();
                m_Timer = show != null ? new Timer(state => Check(), null, TimeSpan.Zero, CheckInterval) : null;
            }
        }

        public bool IsFull
        {
            get { return m_IsFull; }
            private set
            {
                if (m_IsFull == value)
                    return;
                m_IsFull = value;
                OnPropertyChanged("IsFull");
            }
        }

        /// <summary>
        /// On while recording (the model sets it when recording starts and stops).
        /// </summary>
        public bool EstimateTimeRemaining
        {
            get { return m_EstimateTimeRemaining; }
            set
            {
                if (m_EstimateTimeRemaining == value)
                    return;
                m_EstimateTimeRemaining = value;
                OnPropertyChanged("EstimateTimeRemaining");
            }
        }

        /// <summary>
        /// Reads the free space of every mounted session drive and updates the state.
        /// </summary>
        public void Check()
        {
            Config2.Show show = m_Show;
            if (show == null)
                return;

            ulong least = ulong.MaxValue;
            for (int drive = 0; drive < show.DriveCount; drive++)
            {
                string path = show.GetSessionPathOnDrive(drive);
                if (string.IsNullOrEmpty(path))
                    continue;
                try
                {
                    least = Math.Min(least, DiskSpaceChecker.BytesOnDriveForPath(path));
                }
                catch (Exception)
                {
                    // A drive that cannot be read is left out of this check.
                }
            }
            if (least == ulong.MaxValue)
                return;

            IsFull = least < FullThresholdBytes;
        }
    }
}
