/*
 * View model for one display tab: it lists the display's supported resolutions, tracks the
 * selected one, and applies a new selection to the monitor through ScreenUtilities. The
 * constructor fills DisplayModes and preselects the mode matching the current resolution. It
 * collapses the monitor grid when there are no modes, or when the unified display manager cannot
 * be used and the primary display's DPI divisor is not 1. Selection changes are reported through
 * PropertyChanged.
 */
using Framework.UI;
using Framework.UI.Graphics;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using Framework.UI.Video;
using Components.UI.Config;

namespace Components.UI.VideoControls
{
    public class MonitorTabData : INotifyPropertyChanged
    {
        #region Properties
        /// <summary>
        /// Starts as Visible, the zero value of the Visibility enum. Only the constructor collapses
        /// it, and as an auto-property it raises no change notification.
        /// </summary>
        public Visibility MonitorGridVisibility { get; set; }

        public MonitorTabData(Display display, Procamp procamp)
        {
            this.Display = display;
            this.Procamp = procamp;
            this.SetUpDisplayModes();
            float dpiDivisor = DisplayManager.PrimaryDisplay.GetDPIDivisor();
            // Collapses the grid when scaling is active without unified display manager support,
            // or when filtering left no modes. The DPI check always reads the primary display,
            // even on a tab for another display.
            if((!Framework.UI.UnifiedDisplayManager.DisplayManager.CanUseUdm && (dpiDivisor != (float)1.0f)) || (this.DisplayModes == null || (DisplayModes.Any() == false)))
            {
                this.MonitorGridVisibility = Visibility.Collapsed;
            }
        }

        public Display Display { get; set; }
        public Procamp Procamp { get; set; }

        List<DisplayMode> _DisplayModes;
        public List<DisplayMode> DisplayModes
        {
            get
            {   
                return _DisplayModes;
            }
            set 
            { 
                _DisplayModes = value;
            }
        }

        DisplayMode _SelectedDisplayMode;
        /// <summary>
        /// Ignores a repeated value and does nothing while Display is null. On success it stores
        /// the value and notifies. On failure it keeps the old value and posts the notification
        /// through the dispatcher, so it is raised after this setter returns and a bound combo box
        /// reads the old selection back.
        /// </summary>
        public DisplayMode SelectedDisplayMode
        {
            get
            {
                return _SelectedDisplayMode;
            }
            set
            {
                // notify for combo
                if (_SelectedDisplayMode != value && Display != null)
                {
                    if (ScreenUtilities.SetMonitorFrequencyAndResolution(Display, value.Width, value.Height, value.Frequency))
                    {
                        _SelectedDisplayMode = value;
                        NotifyPropertyChanged("SelectedDisplayMode");
                    }
                    else
                    {
                        NotificationSystem.Instance.AddMessage(string.Format("Screen resolution change failed. Screen res set to original setting."), PriorityLevel.MUST_REPORT_TO_USER, false, false);
                        Application.Current.Dispatcher.BeginInvoke(new System.Action(() => 
                        {
                            NotifyPropertyChanged("SelectedDisplayMode");
                        }));
                    }
                }
            }
        }

        #endregion

        protected void SetUpDisplayModes()
        {
            // A null mode list becomes empty. Non-primary displays keep every mode, while the
            // primary keeps only modes at least 1600 wide and 1050 high. For example, 1920x1080 is
            // kept and 1280x1024 is dropped.
            IEnumerable<DisplayMode> supportedDisplayModes =  Display.SupportedDisplayModes == null ? new ThreadSafeList<DisplayMode>() : (Display.IsPrimaryDisplay == false) ? Display.SupportedDisplayModes : Display.SupportedDisplayModes.Where(mode => mode.Width >= 1600 && mode.Height >= 1050);

            // Keeps the first mode seen for each width x height, so several refresh rates at one
            // resolution reduce to whichever came first.
            DisplayModes = supportedDisplayModes.GroupBy(x => $"{x.Width}x{x.Height}").Where(x => x.Count() > 0).Select(x => x.FirstOrDefault()).ToList();

			// Matches on width and height only, and after deduplication at most one mode matches.
			// Writing the field directly avoids the setter, so no resolution change is applied
			// here.
			foreach (var mode in DisplayModes)
			{
				if (mode.Width == Display.CurrentDisplayMode.Width && mode.Height == Display.CurrentDisplayMode.Height)
				{
					_SelectedDisplayMode = mode;
					NotifyPropertyChanged("SelectedDisplayMode");
				}
			}
		}
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        
        #endregion

        #region Private methods

        /// <summary>
        /// Notify change on a property
        /// </summary>
        /// <param name="propertyName"></param>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
