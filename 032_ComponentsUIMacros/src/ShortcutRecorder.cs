/*
 * Records shortcut activity for macros by broadcasting each fired shortcut, as XML text, to every
 * recorder in a static list shared by all instances. Record adds an enabled instance to that list,
 * and Stop removes it and resets its stopwatch; IsRecording is just membership in the list.
 * OnRecordShortcut and OnInsertPause build a shortcut element and hand its text to
 * ProcessCommunications, which passes it to each listed recorder. Each recorder raises
 * ShortcutRecorded with the milliseconds elapsed on its own stopwatch, which starts after the
 * first shortcut unless Resume started it earlier.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Linq;
using Components.UI.Shortcuts;
using FrameWork.Communication3.CLR.Experimental;

namespace Components.UI.Macros
{
    internal sealed class ShortcutRecorder : BaseNotifier
    {
        #region Private Members
        private bool _IsEnabled;
        private Stopwatch Timer;

        public event ShortcutRecorderEventHandler ShortcutRecorded;
        #region Static
        static ShortcutRecorder()
        {
            // Stopwatch ticks per millisecond, e.g. a 10,000,000 Hz stopwatch gives 10,000, so
            // 25,000 elapsed ticks read as 2.5 ms.
            Frequency = Stopwatch.Frequency / 1000.0;
            SyncContext = new();
            Recorders = [];
        }
        #endregion
        #endregion

        #region Public Properties
        /// <summary>
        /// Returns the IsRecording property for this instance.
        /// If this returns true, then this recorder will receive updates about recorded shortcuts.
        /// </summary>
        public bool IsRecording
        {
            get
            {
                var getValue = false;

                // Membership is read under the shared lock because Record and Stop change the list
                // from any instance.
                lock (SyncContext)
                    getValue = Recorders.Contains(this);

                return getValue;
            }
        }

        public bool IsEnabled
        {
            get
            {
                var getValue = false;

                lock (SyncObject)
                    getValue = _IsEnabled;

                return getValue;
            }
            set
            {
                var current = IsEnabled;

                lock (SyncObject)
                    _IsEnabled = value;

                if (ForceNotification || (IsEnabled != current))
                {
                    // Disabling an active recorder also takes it off the list and resets its
                    // timer.
                    if (!IsEnabled && IsRecording)
                        Stop();

                    NotifyPropertyChanged("IsEnabled");
                }
            }
        }
        #endregion

        #region Static Members
        #region Private Members
        private static object SyncContext;
        private static List<ShortcutRecorder> Recorders;
        private static double Frequency;
        #endregion
        #endregion

        #region Constructors
        public ShortcutRecorder()
        {
            IsEnabled = true;

            Timer = new Stopwatch();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Pauses the timer while recording.
        /// </summary>
        public void Pause()
        {
            if (!IsRecording)
                return;

            // Only the timer stops; the recorder stays listed, and the next recorded shortcut
            // restarts the timer in TriggerRecordedEvent.
            Timer.Stop();
        }
        /// <summary>
        /// Restarts the recording process.
        /// </summary>
        public void Resume()
        {
            if (IsRecording && Timer.IsRunning)
                return;

            Timer.Start();
        }
        /// <summary>
        /// Stops recording.
        /// </summary>
        public void Stop()
        {
            if (!IsRecording)
                return;

            Timer.Stop();
            // Reset zeroes the elapsed time so the next session counts from zero again.
            Timer.Reset();

            lock (SyncContext)
                Recorders.Remove(this);

            NotifyPropertyChanged("IsRecording");
        }
        /// <summary>
        /// Starts recording shortcuts.
        /// </summary>
        public void Record()
        {
            // Adding twice is prevented here, and a disabled recorder never joins the list.
            if (IsRecording || !IsEnabled)
                return;

            lock (SyncContext)
                Recorders.Add(this);

            NotifyPropertyChanged("IsRecording");
        }

        private void TriggerRecordedEvent(CommunicationsMessageEventArgs e)
        {
            if (ShortcutRecorded == null)
                return;

            // Read before the timer is started below, so the first shortcut on a fresh stopwatch
            // gets time code 0.
            var currentTime = (Timer.ElapsedTicks / Frequency);
            ShortcutRecorded?.Invoke(currentTime, e.Message);

            if (!Timer.IsRunning)
                Timer.Start();
        }
        #endregion

        #region Event/Delegate Handlers
        public void OnRecordShortcut(object sender, ShortcutEventArgs eShortcut)
        {
            if (Recorders.Count < 1)
                return;

            var shortcut = new XElement("shortcut", new XAttribute("name", eShortcut.ShortcutName));
            if (eShortcut.Value != null && eShortcut.Value is Dictionary<string, object>)
            {
                foreach (var kvp in (eShortcut.Value as Dictionary<string, object>))
                {
                    // Null dictionary values become empty strings because XAttribute rejects a
                    // null value.
                    var item = new XElement("entry", new XAttribute("key", kvp.Key), new XAttribute("value", kvp.Value ?? ""));
                    shortcut.Add(item);
                }
            }
            else if (eShortcut.Value != null)
            {
                shortcut.Add(new XAttribute("value", eShortcut.Value));
            }

            ProcessCommunications(shortcut.ToString());
        }

        public void OnInsertPause(object sender, ShortcutEventArgs e)
        {
            // "#pause" is the name ShortcutEntry.IsInterupt treats as halting playback until
            // resumed.
            var shortcut = new XElement("shortcut", new XAttribute("name", "#pause"));

            ProcessCommunications(shortcut.ToString());
        }

        private static void ProcessCommunications(string messageElement)
        {
            List<ShortcutRecorder> items = null;

            // A copy is taken under the lock so handlers run outside it and may call Stop, which
            // edits the list, without disturbing this loop.
            lock (SyncContext)
                items = new List<ShortcutRecorder>(Recorders);

            foreach (var rec in items)
                rec.TriggerRecordedEvent(new CommunicationsMessageEventArgs(messageElement));
        }
        #endregion
    } // End of class ShortcutRecorder
} // End of namespace
