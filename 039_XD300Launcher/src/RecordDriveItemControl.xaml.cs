/*
 * Shows one drive as a row in a list and keeps that drive's two recording selections in the shared
 * product configuration. The parameterized constructor builds the label and free-space text from
 * the DriveInfo, then stores the config and registers the drive with it. After that, any change to
 * SelectionA or SelectionB goes through SelectionChangedCallback, which pushes the drive's current
 * pair to the same config.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;

using Framework.UI;
using Framework.UI.Admin;

namespace XD300_Launcher
{
//-----------------------------------------------------------------------------------------------------
/// <summary>
///     Interaction logic for RecordDriveItemControl.xaml.
/// </summary>
//---------------------------------------------------------------------------------------------------------
	public partial class RecordDriveItemControl : System.Windows.Controls.UserControl
	{
		public RecordDriveItemControl()
		{
			this.InitializeComponent();
		}

		//---------------------------------------------------
		public RecordDriveItemControl(ThreePlayBaseConfig _3playConfig, DriveInfo di, string szDrive, int selA, int selB)
		{
			// Properties are set before the config field is assigned, so any selection change
			// callbacks raised here find m_3playConfig null and do nothing; the explicit
			// SetDriveRecordings call at the end registers the drive once.
			Drive		 = szDrive;
			SelectionA	 = selA;
			SelectionB	 = selB;
			string szName = "";
			// The name falls back from the volume label to a localized local or removable type
			// name; other drive types with no label get an empty name, giving text such as "
			// (E:)".
			if (!String.IsNullOrEmpty(di.VolumeLabel))
			{
				szName = di.VolumeLabel;
			}
			else if(di.DriveType == DriveType.Fixed)
			{
				szName = App.GetLocalized("txt_DriveType_Local");
			}
			else if (di.DriveType == DriveType.Removable)
			{
				szName = App.GetLocalized("txt_DriveType_Removeable");
			}
			// Backslashes are removed from the root, e.g. label DATA on "E:\" gives "DATA (E:)".
			DisplayName = szName + " (" + szDrive.Replace("\\", "") + ")";
			
			// Whole gibibytes by integer division, rounded down: 5,500,000,000 bytes gives 5, and
			// anything under 1,073,741,824 bytes gives 0.
			long lFrSpace = di.AvailableFreeSpace / (1024 * 1024 * 1024);
			FreeSpace = string.Format("{0} {1}", lFrSpace, App.GetLocalized("txt_Drive_FreeSpaceSuffix")); 
			
			this.InitializeComponent();
			
			m_3playConfig = _3playConfig;
			if (m_3playConfig != null)
			{
				m_3playConfig.SetDriveRecordings(Drive, SelectionA, SelectionB);
			}
		}

		/// <summary>
		/// Runs only when SelectionA or SelectionB takes a new value; it re-sends both selections
		/// for this drive so the config matches the control.
		/// </summary>
		static void SelectionChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			RecordDriveItemControl driveControl = (RecordDriveItemControl)sender;
			if (driveControl.m_3playConfig != null)
			{
				driveControl.m_3playConfig.SetDriveRecordings(driveControl.Drive, driveControl.SelectionA, driveControl.SelectionB);
			}
		}

		#region Dependency Properties

		public string Drive
		{
			get { return (string) GetValue(DriveProperty); }
			set 
			{ 
				SetValue(DriveProperty, value); 
			}
		}

		public string DisplayName
		{
			get { return (string) GetValue(DisplayNameProperty); }
			set { SetValue(DisplayNameProperty, value); }
		}

		public string FreeSpace
		{
			get { return (string) GetValue(FreeSpaceProperty); }
			set { SetValue(FreeSpaceProperty, value); }
		}

		public int SelectionA
		{
			get { return (int) GetValue(SelectionAProperty); }
			set { SetValue(SelectionAProperty, value); }
		}

		public int SelectionB
		{
			get { return (int) GetValue(SelectionBProperty); }
			set { SetValue(SelectionBProperty, value); }
		}

		/// <summary>
		/// The registered defaults are placeholder texts and 0 selections; only the two selection
		/// properties have a change callback.
		/// </summary>
		public static readonly DependencyProperty DriveProperty		   = DependencyProperty.RegisterAttached("Drive",		 typeof(string),    typeof(RecordDriveItemControl), new UIPropertyMetadata("Drive Letter"));
		public static readonly DependencyProperty DisplayNameProperty  = DependencyProperty.RegisterAttached("DisplayName", typeof(string),    typeof(RecordDriveItemControl), new UIPropertyMetadata("Drive Display Name"));
		public static readonly DependencyProperty FreeSpaceProperty	   = DependencyProperty.RegisterAttached("FreeSpace",	 typeof(string),	 typeof(RecordDriveItemControl), 
																															new UIPropertyMetadata("Free Space String"));
		public static readonly DependencyProperty SelectionAProperty   = DependencyProperty.RegisterAttached("SelectionA",	 typeof(int),		 typeof(RecordDriveItemControl),
																															new PropertyMetadata( 0,
																															new PropertyChangedCallback(SelectionChangedCallback)));
		public static readonly DependencyProperty SelectionBProperty   = DependencyProperty.RegisterAttached("SelectionB",	 typeof(int),		 typeof(RecordDriveItemControl),
																															new PropertyMetadata( 0,
																															new PropertyChangedCallback(SelectionChangedCallback)));
		#endregion
		/// <summary>
		/// Stays null after the parameterless constructor or when null is passed in, and then
		/// selection changes are not stored anywhere.
		/// </summary>
		private ThreePlayBaseConfig m_3playConfig;

	}
}
