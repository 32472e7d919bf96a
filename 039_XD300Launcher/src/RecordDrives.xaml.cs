/*
 * Lists the recordable drives as RecordDriveItemControl rows and keeps the product configuration's
 * drive-recording entries in step with that list. On load the list is built from scratch with
 * numbered selections. After that, each disk enumeration event from DiskManager compares the
 * current drives with the rows, removing and adding rows by drive name. A "no drives" grid is
 * shown whenever the list ends up empty.
 */
using Components.UI.Config.Config2;
using Framework.UI;
using Framework.UI.Admin;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace XD300_Launcher
{
//-----------------------------------------------------------------------------------------------------
/// <summary>
///     Interaction logic for RecordDrives.xaml.
/// </summary> 
//---------------------------------------------------------------------------------------------------------
	public partial class RecordDrives : System.Windows.Controls.UserControl
	{
		//Constructor
		public RecordDrives()
		{
			this.InitializeComponent();
			// The config comes from the application's main window; if that is not a MainWindow or
			// its ProductConfig is not a ThreePlayBaseConfig, the field stays null and
			// PopulateList builds no rows.
			MainWindow mw = Application.Current.MainWindow as MainWindow;
			if (mw != null)
			{
				m_3playConfig = mw.ProductConfig as ThreePlayBaseConfig;
			}
		}

		//-------------------------------------------------------
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// The list is filled before subscribing, so later drive changes arrive only through
			// disk enumeration events.
			PopulateList();
			if (DiskManager.Inst != null)
			{
				DiskManager.Inst.DiskEnumEvent += OnDiskEnumEvent;
			}
		}

		//-------------------------------------------------------
		public void PopulateList()
		{
			DriveList.Children.Clear();
			if (m_3playConfig != null)
			{
				// Config entries are cleared together with the rows; each new row re-registers
				// itself in its constructor.
				m_3playConfig.ClearDriveRecordings();
			}
			List<DriveInfo> aDrives = DiskManager.Inst.GetDrives(false);
			// Each drive takes the next two input numbers, and any number above NumInputs becomes
			// 0: with NumInputs 4, drives get (1,2), (3,4), then (0,0).
			int driveNum = 1;
			foreach (DriveInfo di in aDrives)
			{
				if (m_3playConfig != null)
				{
					int selA = driveNum;
					if( selA > m_3playConfig.NumInputs)
					{
						selA = 0;
					}
					int selB = driveNum+1;
					if (selB > m_3playConfig.NumInputs)
					{
						selB = 0;
					}
					RecordDriveItemControl driveItem = new RecordDriveItemControl(m_3playConfig, di, di.Name, selA, selB);
					driveNum += 2;
					DriveList.Children.Add(driveItem);
				}
			}
			// The list is empty when there are no drives or no config.
			if( DriveList.Children.Count < 1 )
			{
				NoDrives_grid.Visibility = Visibility.Visible;
				UpdateLayout();
			}
			else
			{
				NoDrives_grid.Visibility = Visibility.Collapsed;
				UpdateLayout();
			}
		}

		//-------------------------------------------------------
		private void OnDiskEnumEvent(object sender, EventArgs e)
		{
			// Drives are matched by name compared in lower case, so "E:\" and "e:\" count as the
			// same drive.
			bool bChanged = false;
			List<DriveInfo> aDrives = DiskManager.Inst.GetDrives(false);
			//check to see if any need to be removed
			List<RecordDriveItemControl> aToRemove = new List<RecordDriveItemControl>();
			for( int i=0; i<DriveList.Children.Count; i++ )
			{
				RecordDriveItemControl ric = DriveList.Children[i] as RecordDriveItemControl;
				if( ric != null )
				{
					bool bFound = false;
					for( int d=0; d<aDrives.Count && !bFound; d++ )
					{
						bFound = aDrives[d].Name.ToLower() == ric.Drive.ToLower();
					}
					if( !bFound )
					{
						aToRemove.Add(ric);
						bChanged = true;
					}
				}
			}
			foreach( RecordDriveItemControl ric in aToRemove )
			{
				DriveList.Children.Remove(ric);
			}
			//check to see if any need to be added
			for( int d=0; d<aDrives.Count; d++ )
			{
				bool bFound = false;
				for( int i=0; i<DriveList.Children.Count && !bFound; i++ )
				{
					RecordDriveItemControl ric = DriveList.Children[i] as RecordDriveItemControl;
					if( ric != null )
					{
						bFound = aDrives[d].Name.ToLower() == ric.Drive.ToLower();
					}
				}
				if( !bFound )
				{
					// Rows added after load get 0 for both selections, not the numbered pair that
					// PopulateList gives.
					RecordDriveItemControl di = new RecordDriveItemControl(m_3playConfig, aDrives[d], aDrives[d].Name,0,0);
					DriveList.Children.Add(di);
					bChanged = true;
				}
			}
			if( bChanged )
			{
				if( DriveList.Children.Count < 1 )
				{
					NoDrives_grid.Visibility = Visibility.Visible;
				}
				else
				{
					NoDrives_grid.Visibility = Visibility.Collapsed;
				}
				UpdateLayout();

				// The config entries are rebuilt from the rows that remain, which also drops
				// entries for removed drives.
				if (m_3playConfig != null)
				{
					m_3playConfig.ClearDriveRecordings();
					for (int i = 0; i < DriveList.Children.Count; i++)
					{
						RecordDriveItemControl di = DriveList.Children[i] as RecordDriveItemControl;
						if (di != null)
						{
							m_3playConfig.SetDriveRecordings(di.Drive, di.SelectionA, di.SelectionB);
						}
					}
				}
			}
		}
		private ThreePlayBaseConfig m_3playConfig;
		
		//End of Class
	}
}
