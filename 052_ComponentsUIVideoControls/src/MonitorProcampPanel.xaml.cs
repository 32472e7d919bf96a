/*
 * Hosts up to four tabs, one for the primary display and one for each of up to three multiview
 * displays. Each tab holds a MonitorTabData that pairs its display with an entry from
 * SwitcherDisplaySettings.WindowProcamps. On the first Loaded it builds the tabs and subscribes to
 * DisplayManager.DisplaySettingChanged, so later display changes rebuild them; every Loaded
 * rebinds the LUT grid and combo box. Reset restores defaults on the selected tab's procamp, and
 * Close shuts the enclosing Popup. SwitcherDisplaySettings must be set before a tab can be filled.
 */
using Components.UI.Styles;
using Framework.UI.Video;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Components.UI.VideoControls
{
	/// <summary>
	/// Interaction logic for MonitorProcampPanel.xaml
	/// </summary>
	public partial class MonitorProcampPanel : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Guards the one-time tab build and event subscription, since Loaded can fire again each
		/// time the control re-enters the visual tree.
		/// </summary>
		private bool _hasLoaded = false;

		

		#region Dependency properties
		/// <summary>
		/// Supplies the WindowProcamps list that tabs draw from; while it is null,
		/// ProcessMonitorsChange leaves eligible tabs as they were.
		/// </summary>
		public static readonly DependencyProperty SwitcherDisplaySettingsProperty = DependencyProperty.Register("SwitcherDisplaySettings", typeof(Framework.UI.Video.Switcher.DisplaySettings.DisplaySettings), typeof(MonitorProcampPanel), new PropertyMetadata(null));
        #endregion

        #region Properties and events
        
        public event PropertyChangedEventHandler PropertyChanged;
		Framework.UI.Graphics.Display _Display { get; set; }

        /// <summary>
        /// Each read builds a new view model over a new DisplayLutSourceWrapper, so the two
        /// assignments in OnLoaded give the grid and the combo box separate instances.
        /// </summary>
        public ViewModels.LutViewModel LutViewModel
        {
            get { return new ViewModels.LutViewModel(new Framework.UI.Video.Lut.DisplayLutSourceWrapper()); }
        }

		public MonitorProcampPanel()
		{
			this.InitializeComponent();
            ProcessVersioning();
            
		}

		public void OnLoaded(Object sender, EventArgs e)
		{
			if (!_hasLoaded)
			{
				ProcessMonitorsChange();
                Framework.UI.Graphics.DisplayManager.DisplaySettingChanged += OnDisplaySettingsChanged;
                
				_hasLoaded = true;
			}

            //data context dosent seem to pass down, binding directly
            LUTGrid.DataContext = this.LutViewModel;
            LUTComboBox.DataContext = this.LutViewModel;
            
        }

		private void CloseClicked(object sender, RoutedEventArgs e)
		{
			// Does nothing unless the panel sits inside a Popup; when it does, focus moves to the
			// main window before the popup closes.
			var popup = Components.UI.Controls.ControlsHelper.FindSpecificParent<Popup>(this);
			if (popup != null)
			{
				Application.Current.MainWindow.Focus();
				popup.IsOpen = false;
			}
		}

		#endregion

		#region Event handlers
		private void ResetClicked(object sender, RoutedEventArgs e)
		{
			// Acts only on the selected tab; the null-conditional chain skips a tab whose Content
			// is not a MonitorTabData or whose Procamp is null.
			OnyxTabItem tabItem = this.tabControl?.SelectedItem as OnyxTabItem;

			if (tabItem != null)
			{
				var monitorTabData = tabItem?.Content as MonitorTabData;
				monitorTabData?.Procamp?.RestoreDefaults(false);
			}
		}

		
        #endregion

        #region Private methods
		
		/// <summary>
		/// Setter for SwitcherDisplaySettings dependency property
		/// </summary>
		public Framework.UI.Video.Switcher.DisplaySettings.DisplaySettings SwitcherDisplaySettings
		{
			get { return (Framework.UI.Video.Switcher.DisplaySettings.DisplaySettings)GetValue(SwitcherDisplaySettingsProperty);}
			set { SetValue(SwitcherDisplaySettingsProperty, value); }
		}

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

		/// <summary>
		/// Rebuilds every tab on each display settings change, using the same eligibility rules as
		/// the first load.
		/// </summary>
		private void OnDisplaySettingsChanged(object sender, EventArgs e)
		{
			ProcessMonitorsChange();
		}

		private void ProcessVersioning()
		{
		}

		/// <summary>
		/// Method to process all logic when monitors change
		/// </summary>
		private void ProcessMonitorsChange()
		{
			// Tab index i pairs with displays[i]: index 0 is the primary display, and indexes 1 to
			// 3 are the first three multiview displays.
			List<OnyxTabItem> tabs = new List<OnyxTabItem>()    // N.B. Change Grid.Columns="4" in XMAL depending on size of tabs + procamp. 
			{ 
				this.MultiviewTab1, 
				this.MultiviewTab2, 
				this.MultiviewTab3, 
				this.MultiviewTab4 
			};

            // Absent multiview slots are filled with null, so the array always has four entries
            // that line up with the four tabs.
            Framework.UI.Graphics.Display[] displays = new Framework.UI.Graphics.Display[] 
			{
				Framework.UI.Graphics.DisplayManager.PrimaryDisplay, 
				Framework.UI.Graphics.DisplayManager.MultiviewDisplays.Count > 0 ? Framework.UI.Graphics.DisplayManager.MultiviewDisplays[0]: null, 
				Framework.UI.Graphics.DisplayManager.MultiviewDisplays.Count > 1 ? Framework.UI.Graphics.DisplayManager.MultiviewDisplays[1]: null,
				Framework.UI.Graphics.DisplayManager.MultiviewDisplays.Count > 2 ? Framework.UI.Graphics.DisplayManager.MultiviewDisplays[2]: null 
			};

            // The tab cap is the number of multiview displays plus one for the primary; the
            // setting limits only multiviews, hence the +1. For example, 3 multiviews and a
            // setting of 1 give min(4, 2) = 2, so only tabs 0 and 1 can be filled. A missing or
            // non-numeric setting leaves the cap at the display count.
            int maxMultiviewsToShow = Framework.UI.Graphics.DisplayManager.MultiviewDisplays.Count + 1;
            // Limit max number of multiview windows from being displayed (plus primary display)
            int maxMultiviewsShown = int.MaxValue; // this should be big enough
            if (Int32.TryParse(FrameWork.Versions.CLR.Access.Setting("/output_panel/connections/max_num_multiviews"), out maxMultiviewsShown))
            { maxMultiviewsToShow = Math.Min(maxMultiviewsToShow, (maxMultiviewsShown + 1)); }
                       

            for (int i = 0; i < displays.Count(); i++)
			{
				Framework.UI.Graphics.Display display = displays[i];
                // A tab is filled only for an attached, non-case display that has a non-negative
                // device index and falls inside the cap.
                if (display != null && display.IsAttached && !display.IsCaseDisplay() && display.IndexOnDevice >= 0 && i < maxMultiviewsToShow)
				{
                    // ind is the display's position in AttachedDisplays and indexes
                    // WindowProcamps; it is not the tab index.
                    var ind = Framework.UI.Graphics.DisplayManager.AttachedDisplays.IndexOf(display);
                    if (ind >= 0 && SwitcherDisplaySettings != null)
                    {
                        //good chance we had a monitor disconnect and no one cool up the references. 
                        while (ind >= SwitcherDisplaySettings.WindowProcamps.Count())
                        {
                            // Pads the list until index ind exists. For example, ind 2 with a
                            // one-entry list adds two default entries.
                            SwitcherDisplaySettings.AddDefaultItemToList("WindowProcamps");
                        }
                        tabs[i].Visibility = Visibility.Visible;
                        tabs[i].IsEnabled = true;
                        // A new MonitorTabData is built on each rebuild, so the display's modes
                        // are queried again every time.
                        MonitorTabData tabData = new MonitorTabData(display, SwitcherDisplaySettings.WindowProcamps[ind]);
                        tabs[i].Content = tabData;
                    }
				}
				else
				{
                    // Multiview tabs are collapsed out of the layout, while tab 0 (primary) stays
                    // in place but disabled. Its Content is cleared so no stale display data
                    // remains.
                    if (i > 0) 
                    { tabs[i].Visibility = Visibility.Collapsed; }
                    else 
                    { tabs[i].IsEnabled = false; }

                    tabs[i].Content = null;
                }
            }
		}

		#endregion
	}
}
