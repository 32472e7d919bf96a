using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Components.UI.Config;
using Framework.UI;
using Framework.UI.Admin;
using FrameWork.Versions.Base.CLR;
using Modules2.Replay.WPF;
using Config2 = Components.UI.Config.Config2;

namespace XD300_Launcher
{
    public partial class RedundancyDrives : UserControl
    {
        #region Dependency properties

        public static readonly DependencyProperty SupportsRedundancyProperty =
	        DependencyProperty.Register("SupportsRedundancy", typeof(bool), typeof(RedundancyDrives), new UIPropertyMetadata(true));

        public static readonly DependencyProperty UsingRedundancyProperty =
	        DependencyProperty.Register("UsingRedundancy", typeof(bool), typeof(RedundancyDrives), new UIPropertyMetadata(false, OnUsingRedundancyChanged));

        public static readonly DependencyProperty SupportsBackupProperty =
	        DependencyProperty.Register("SupportsBackup", typeof(bool), typeof(RedundancyDrives), new UIPropertyMetadata(true, OnSupportsBackupChanged));

        public static readonly DependencyProperty NumInputsProperty =
	        DependencyProperty.Register("NumInputs", typeof(int), typeof(RedundancyDrives), new UIPropertyMetadata(8));
        #endregion

        #region Private variables

        private readonly ObservableCollection<DriveInfo> m_Drives = new ObservableCollection<DriveInfo>();
        private ComboBox[] m_PrimaryCombos;
        private ComboBox[] m_BackupCombos;
        private ThreePlayBaseConfig m_Config;
        private bool m_ListsInitialized;
        private DeferredAction m_DeferredListInitialization;
        #endregion

        public RedundancyDrives()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            m_PrimaryCombos = new [] { Primary_Combo_1_2, Primary_Combo_3_4, Primary_Combo_5_6, Primary_Combo_7_8 };
            m_BackupCombos = new[] { Backup_Combo_1_2, Backup_Combo_3_4, Backup_Combo_5_6, Backup_Combo_7_8 };

            // When the used becomes visible, their combo box may contain a different set of drives. Repopulate the lists to respond to this.
            foreach (ComboBox combo in m_PrimaryCombos.Union(m_BackupCombos))
            {
                // Each combo also reports visibility so population can start when any of them
                // first becomes visible.
                combo.IsVisibleChanged += OnIsVisibleChanged;
            }

            //Start with all combo boxes disabled
            DisableAllCombos();

            //Read the number of channels from the product configuration
            MainWindow window = Application.Current.MainWindow as MainWindow;

            if (window != null)
            {
                m_Config = window.ProductConfig as ThreePlayBaseConfig;

                if (m_Config != null)
                {
                    NumInputs = m_Config.NumInputs;
                    // Redundancy and backup are offered only above 4 inputs. Setting
                    // SupportsBackup here runs PopulateLists via its change callback, but only if
                    // the value differs from its default of true.
                    SupportsRedundancy = (NumInputs > 4);
                    SupportsBackup = (NumInputs > 4);
                }
            }
        }

        ~RedundancyDrives()
        {
            // Disposes the deferred action if the control is finalized before it ran.
            if (m_DeferredListInitialization != null)
            {
                m_DeferredListInitialization.Dispose();
                m_DeferredListInitialization = null;
            }
        }

        #region Public Properties

        /// <summary>
        /// Indicates whether this configuration supports redundancy recording or not.
        /// </summary>
        public bool SupportsRedundancy
        {
            get { return (bool)GetValue(SupportsRedundancyProperty); }
            set { SetValue(SupportsRedundancyProperty, value); }
        }

        /// <summary>
        /// Indicates whether this configuration is recording redundantly or not.
        /// </summary>
        public bool UsingRedundancy
        {
            get { return (bool)GetValue(UsingRedundancyProperty); }
            set { SetValue(UsingRedundancyProperty, value); }
        }

        /// <summary>
        /// Indicates whether this configuration supports backup or not.
        /// </summary>
        public bool SupportsBackup
        {
            get { return (bool)GetValue(SupportsBackupProperty); }
            set { SetValue(SupportsBackupProperty, value); }
        }

        /// <summary>
        /// Number of channels in this configuration.
        /// </summary>
        public int NumInputs
        {
            get { return (int)GetValue(NumInputsProperty); }
            set { SetValue(NumInputsProperty, value); }
        }

        public ProductConfig ProductConfig { get; set; }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Invoked when the control is loaded.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Clears the shared collection before binding it, so no stale drives show before
            // PopulateLists runs.
            m_Drives.Clear();
            SetDataSources(m_Drives);
            PopulateLists();
            // Repopulates whenever the disk manager enumerates again; this is unsubscribed in
            // OnUnloaded so the singleton does not keep calling an unloaded control.
            Config2.DiskManager.Inst.DiskEnumEvent += OnDiskEnumEvent;
        }

        /// <summary>
        /// Invoked when the control is unloaded.
        /// </summary>
        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Detaching the source drops selections; each selection change goes through
            // OnComboChanged, which ignores null items.
            SetDataSources(null);
            Config2.DiskManager.Inst.DiskEnumEvent -= OnDiskEnumEvent;
        }

        /// <summary>
        /// Invoked when the value of the IsVisible property changes. Refresh the lists when we become visible.
        /// </summary>
        void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Once lists have been filled successfully, visibility changes no longer repopulate,
            // so the operator's manual choices are kept.
            if (m_ListsInitialized)
            {
                return;
            }

            UIElement el = sender as UIElement;
            if (el == null)
            {
                return;
            }
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            if (el.IsVisible)
            {
                if (m_DeferredListInitialization == null)
                {
                    m_DeferredListInitialization = DeferredAction.Create(() =>
                                                         {
                                                             PopulateLists();
                                                         });
                }
                // Calling Defer again within 100 ms restarts the wait, so a burst of visibility
                // changes from the control and its eight combos ends in one population.
                m_DeferredListInitialization.Defer(TimeSpan.FromMilliseconds(100));
            }
        }

        private void OnDiskEnumEvent(object sender, EventArgs e)
        {
            PopulateLists();
        }

        #endregion

        #region Private utilities

        /// <summary>
        /// Binds the given collection to all of the combo boxes. Resets the currently selected index.
        /// </summary>
        void SetDataSources(System.Collections.IEnumerable collection)
        {
            foreach (ComboBox combo in m_PrimaryCombos.Union(m_BackupCombos))
            {
                combo.ItemsSource = collection;
                combo.SelectedItem = null;
            }
        }

        /// <summary>
        /// Sets the IsEnabled property of all combo boxes to false.
        /// </summary>
        void DisableAllCombos()
        {
            for (int i = 0; i < m_PrimaryCombos.Length; ++i)
            {
                m_PrimaryCombos[i].IsEnabled = false;
                m_PrimaryCombos[i].SelectedItem = null;
                m_BackupCombos[i].IsEnabled = false;
                m_BackupCombos[i].SelectedItem = null;
            }
        }

        /// <summary>
        /// Populates all combo boxes based off of the current redundancy and backup settings.
        /// </summary>
        void PopulateLists()
        {
            Config2.DiskManager systemDrives = Config2.DiskManager.Inst;

            if (m_Config != null)
            {
                // Stored drive assignments are cleared first; the selections made below raise
                // SelectionChanged, and OnComboChanged writes each one back to the configuration.
                m_Config.ClearDriveRecordings();
            }

            m_Drives.Clear();

            foreach (DriveInfo drive in systemDrives.GetDrives(false))
            {
                m_Drives.Add(drive);
            }

            // Enable all of the active combos.
            int numCombos = ((int)((NumInputs / (UsingRedundancy ? 4.0 : 2.0)) + 0.5));

            // Resets all combos before assigning so that nothing from an earlier population
            // survives a drop in numCombos.
            DisableAllCombos();

	        var productType = ProductType.None;
	        MainWindow window = Application.Current.MainWindow as MainWindow;
	        if (window != null && window.ProductConfig != null)
	        {
		        productType = window.ProductConfig.ProductType;
	        }			
			if (UsingRedundancy)
			{
				// Enable all of the primary combos in sequence. Skip any network drives.

				int driveIndex = 0;
				// Each primary combo takes the next non-network drive in list order. For
				// MediaHubMediaRecordingEngine the index is not advanced, so every enabled primary
				// gets the same first non-network drive.
				for (int comboIndex = 0; comboIndex < m_PrimaryCombos.Length; ++comboIndex)
				{
					while (driveIndex < m_Drives.Count && m_Drives[driveIndex].DriveType == DriveType.Network) ++driveIndex;

					// Combos past numCombos, or with no drive left, keep whatever enabled state
					// they already had; only already-disabled ones are cleared. DisableAllCombos
					// just ran, so here they are all disabled.
					if (comboIndex < numCombos && driveIndex < m_Drives.Count)
					{
						m_PrimaryCombos[comboIndex].IsEnabled = true;
						m_PrimaryCombos[comboIndex].SelectedItem = m_Drives[driveIndex];

						if (productType != ProductType.MediaHubMediaRecordingEngine)
							++driveIndex;
					}
					else if (!(m_PrimaryCombos[comboIndex].IsEnabled))
					{
						m_PrimaryCombos[comboIndex].IsEnabled = false;
						m_PrimaryCombos[comboIndex].SelectedItem = null;
					}
				}

				// Backup combos should be located on a different volume than its respective primary.

				if (productType == ProductType.MediaHubMediaRecordingEngine)
					++driveIndex;

				// The backup drive index continues from where the primaries stopped, so with
				// enough drives each backup lands on a drive not used by any primary. For
				// MediaHubMediaRecordingEngine the single skip before this loop moves every backup
				// to the drive after the shared primary.
				for (int comboIndex = 0; comboIndex < m_BackupCombos.Length; ++comboIndex)
				{
					// A backup is enabled only alongside an enabled primary in the same row; if
					// drives run out it stays enabled but empty.
					if (m_PrimaryCombos[comboIndex].IsEnabled)
					{
						m_BackupCombos[comboIndex].IsEnabled = true;

						while (driveIndex < m_Drives.Count && m_Drives[driveIndex].DriveType == DriveType.Network) ++driveIndex;

						// With too few drives the backup is left unselected rather than reusing a
						// primary's drive.
						if (driveIndex < m_Drives.Count)
						{
							m_BackupCombos[comboIndex].SelectedItem = m_Drives[driveIndex];
							if (productType != ProductType.MediaHubMediaRecordingEngine)
								++driveIndex;
						}
						else
						{
							m_BackupCombos[comboIndex].SelectedItem = null;
						}
					}
					else
					{
						m_BackupCombos[comboIndex].IsEnabled = false;
						m_BackupCombos[comboIndex].SelectedItem = null;
					}
				}
			}
			else
			{
				// Enable all of the primary combos in sequence. Skip any network drives.
				int driveIndex = 0;
				for (int comboIndex = 0; comboIndex < m_PrimaryCombos.Length; ++comboIndex)
				{
					while (driveIndex < m_Drives.Count && m_Drives[driveIndex].DriveType == DriveType.Network) ++driveIndex;

					if (comboIndex < numCombos && driveIndex < m_Drives.Count)
					{
						m_PrimaryCombos[comboIndex].IsEnabled = true;
						m_PrimaryCombos[comboIndex].SelectedItem = m_Drives[driveIndex];

						if (productType != ProductType.MediaHubMediaRecordingEngine)
							++driveIndex;
					}
					else if (!(m_PrimaryCombos[comboIndex].IsEnabled))
					{
						m_PrimaryCombos[comboIndex].IsEnabled = false;
						m_PrimaryCombos[comboIndex].SelectedItem = null;
					}
					// Without redundancy every backup combo is disabled and cleared, whatever the
					// drive count.
					m_BackupCombos[comboIndex].IsEnabled = false;
					m_BackupCombos[comboIndex].SelectedItem = null;
				}
			}

            UpdateColors();

            // Stays false while no drives are found or nothing could be enabled, so
            // OnIsVisibleChanged keeps retrying the population on later visibility changes.
            m_ListsInitialized = (m_Drives.Count > 0) && m_PrimaryCombos.Union(m_BackupCombos).Any(c => c.IsEnabled);
        }

        /// <summary>
        /// Changes the color of combo boxes in the event that multiple combos have the same drive selected.
        /// </summary>
        void UpdateColors()
        {
            //set all the combo boxes to default color
            foreach (ComboBox primary in m_PrimaryCombos.Union(m_BackupCombos))
            {
                // Default foreground is reset first so a combo that stops sharing a drive loses
                // its orange color.
                primary.Foreground = new SolidColorBrush(Color.FromRgb(220, 220, 220));
            }

            //determine which combos have duplicates
            foreach (ComboBox primary in m_PrimaryCombos.Union(m_BackupCombos))
            {
                if (primary.SelectedItem != null)
                {
                    foreach (ComboBox matching in m_PrimaryCombos.Union(m_BackupCombos))
                    {
                        //make sure we don't compare to itself
                        if (primary == matching) continue;
                        //make sure we don't compare to anything unselected
                        if (matching.SelectedItem == null) continue;

                        // Reference comparison of DriveInfo objects; it only finds duplicates
                        // because every combo shares the same m_Drives instances.
                        if (primary.SelectedItem == matching.SelectedItem)
                        {
                            //change display color
                            primary.Foreground = System.Windows.Media.Brushes.Orange;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Invoked when the UsingRedundancy property changes. Repopulate the lists.
        /// </summary>
        static void OnUsingRedundancyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The event handler is an instance method, but the 'd' sender parameter is always the this object, so we can safely do this:
            (d as RedundancyDrives).PopulateLists();
        }

        /// <summary>
        /// Invoked when the SupportsBackup property changes. Repopulate the lists.
        /// </summary>
        static void OnSupportsBackupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The event handler is an instance method, but the 'd' sender parameter is always the this object, so we can safely do this:
            (d as RedundancyDrives).PopulateLists();
        }

        private void OnComboChanged(ComboBox combo, bool primary)
        {
            if (DesignerProperties.GetIsInDesignMode(this) || combo == null || combo.SelectedItem == null) return;
            DriveInfo drive = combo.SelectedItem as DriveInfo;
            if (drive == null) return;
            ComboBox[] options = primary ? m_PrimaryCombos : m_BackupCombos;
            for (int i = 0; i < options.Length; i++)
            {
                if (options[i] == combo)
                {
                    // Row i covers channels 2i+1 and 2i+2: row 0 is channels 1 and 2, row 3 is
                    // channels 7 and 8.
                    int id1 = i * 2 + 1;
                    int id2 = id1 + 1;
                    
                    // m_Config is looked up again here if the constructor ran before the main
                    // window had a product configuration.
                    if (m_Config == null)
                    {
                        MainWindow window = Application.Current.MainWindow as MainWindow;
                        if (window != null)
                        {
                            m_Config = window.ProductConfig as ThreePlayBaseConfig;
                        }
                    }
                    if (m_Config != null)
                    {
                        m_Config.SetDriveRecordings(id1, id2, drive.Name, primary);
                    }
                    break;
                }
            }

            UpdateColors();
        }

        void EnableCombosOnSelection(ComboBox combo)
        {
            // Runs only for a real selection; clearing a combo never enables more rows.
            if (combo == null || combo.SelectedIndex < 0) return;
            for (int i = 0; i < m_PrimaryCombos.Length; i++)
            {
                if (m_PrimaryCombos[i].IsEnabled && m_PrimaryCombos[i].SelectedItem != null)
                {
                    if (UsingRedundancy)
                    {
                        // With redundancy the next row is enabled only while i + 1 < 2, so a
                        // selection can open row 1 at most, matching the two rows an 8-input
                        // redundant setup uses.
                        if (i + 1 < m_PrimaryCombos.Length - 2)
                        {
                            m_PrimaryCombos[i + 1].IsEnabled = true;
                            m_BackupCombos[i + 1].IsEnabled = true;
                        }
                    }
                    else if (i + 1 < m_PrimaryCombos.Length)
                        m_PrimaryCombos[i + 1].IsEnabled = true;
                }
            }
        }

        private void OnPrimaryComboChanged(object sender, SelectionChangedEventArgs e)
        {
            // Later rows are enabled before the drive is recorded, so the config update sees the
            // new enabled state.
            EnableCombosOnSelection(sender as ComboBox);
            OnComboChanged(sender as ComboBox, true);
        }

        private void OnBackupComboChanged(object sender, SelectionChangedEventArgs e)
        {
            EnableCombosOnSelection(sender as ComboBox);
            OnComboChanged(sender as ComboBox, false);
        }

        #endregion
    }

    /// <summary>
    /// Formats a drive for display. values holds the drive, a format string, default labels for
    /// fixed and removable drives and, for the drop-down, one more string.
    /// </summary>
    public class DriveInfoFormatter : IMultiValueConverter
    {
        private enum ConverterFormatType
        {
            Selected,
            DropDown
        }

        public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            string parameterString = parameter as string;
            if (string.IsNullOrEmpty(parameterString))
            {
                throw new NotImplementedException();
            }
            if (!Enum.IsDefined(typeof(ConverterFormatType), parameterString))
            {
                throw new NotImplementedException();
            }
            if (values.Length < 4)
            {
                throw new NotImplementedException();
            }

            DriveInfo drive = values[0] as DriveInfo;
            string selectedString = values[1] as string;
            string defaultHDDStorage = values[2] as string;
            string defaultSSDStorage = values[3] as string;

            string label = drive.VolumeLabel;

            // Drives without a volume label fall back to a default name by type; other types keep
            // an empty label.
            if (string.IsNullOrEmpty(label))
            {
                if (drive.DriveType == DriveType.Fixed)
                {
                    label = defaultHDDStorage;
                }
                else if (drive.DriveType == DriveType.Removable)
                {
                    label = defaultSSDStorage;
                }
            }

            ConverterFormatType type = (ConverterFormatType)Enum.Parse(typeof(ConverterFormatType), parameterString);
            switch (type)
            {
                case ConverterFormatType.Selected:
                    {
                        // The format string gets the label as {0} and the root name, such as
                        // "D:\", as {1}.
                        return string.Format(selectedString, label, drive.Name);
                    }
                case ConverterFormatType.DropDown:
                    {
                        if (values.Length < 5)
                        {
                            throw new NotImplementedException();
                        }
                        string availableString = values[4] as string;
                        // Although named minutes, this is free space in whole GiB: 500,000,000,000
                        // bytes gives 465.
                        long minutes = drive.AvailableFreeSpace / 1024 / 1024 / 1024;
                        return string.Format(selectedString, label, drive.Name, minutes, availableString);
                    }
            }
            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    //this will control which combobox items are the visible selected item vs in the dropdown
    public class ComboBoxItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SelectedTemplate { get; set; }

        public DataTemplate DropDownTemplate { get; set; }

        /// <summary>
        /// The same item is drawn with SelectedTemplate in the closed box and with DropDownTemplate
        /// in the list.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ContentPresenter cp = container as ContentPresenter;
            if (cp == null)
            {
                return base.SelectTemplate(item, container);
            }
            //if the info is on the main combobox, templated parent will be the combobox
            if (cp.TemplatedParent is ComboBox)
            {
                return this.SelectedTemplate;
            }
            //otherwise the info is in the dropdown
            return this.DropDownTemplate;
        }
    }
    public class NumInputsVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var numInputs = System.Convert.ToInt32(value);
            var minInputs = System.Convert.ToInt32(parameter);

            // Visible only when inputs strictly exceed the parameter: with parameter 4, 4 inputs
            // collapse and 6 show.
            return numInputs > minInputs ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
