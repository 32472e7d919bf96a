#if !WPFSCRATCH
#endif

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Framework.UI.Admin;

using Components.UI.Config;
using Components.UI.WindowedControls;

using MIConvexHull;

using System.Windows.Input;
using System.Xml.Linq;
using System.Xml;
using Framework.UI;

namespace XD300_Launcher
{
    using Config2 = Components.UI.Config.Config2;

    public partial class MainWindow : Window, INotifyPropertyChanged, IDisposable
    {
        public void UtilitiesClicked(object sender, RoutedEventArgs e)
        {
			NewSessionButton.IsChecked = false;
			OpenSessionButton.IsChecked = false;
			AddonsButton.IsChecked = false;
			UtilitiesButton.IsChecked = true;
			HelpButton.IsChecked = false;
			ShutdownButton.IsChecked = false;
			var rewind = FindResource("Start_Docs_OFF") as Storyboard;
			var rewind2 = FindResource("Start_Open_OFF") as Storyboard;
			var rewind3 = FindResource("Start_New_OFF") as Storyboard;
			var rewind4 = FindResource("Start_Shutdown_OFF") as Storyboard;
			var rewind5 = FindResource("Start_Addons_OFF") as Storyboard;
			var begin = FindResource("Start_Utilities_ON") as Storyboard;

			if (rewind2 != null)
				rewind2.Begin();
			if (rewind3 != null)
				rewind3.Begin();
			if (rewind4 != null)
				rewind4.Begin();
			if (rewind5 != null)
				rewind5.Begin();
			if (rewind != null)
				rewind.Begin();
			if (begin != null)
				begin.Begin();
			
           TheUtilitiesBox.ShowSessionCleanup = m_ProductConfig.SupportsSessionCleanup;
           TheUtilitiesBox.Populate(m_SessionsDrive, m_MediaDrive);
        }

        public void ShutdownClicked(object sender, RoutedEventArgs e)
        {
	
			NewSessionButton.IsChecked = false;
			OpenSessionButton.IsChecked = false;
			AddonsButton.IsChecked = false;
			UtilitiesButton.IsChecked = false;
			HelpButton.IsChecked = false;
			ShutdownButton.IsChecked = true;
			var begin = FindResource("Start_Shutdown_ON") as Storyboard;
			var rewind = FindResource("Start_Docs_OFF") as Storyboard;
			var rewind2 = FindResource("Start_Open_OFF") as Storyboard;
			var rewind3 = FindResource("Start_New_OFF") as Storyboard;
			var rewind5 = FindResource("Start_Addons_OFF") as Storyboard;
			var rewind4 = FindResource("Start_Utilities_OFF") as Storyboard;
			
			if (rewind != null)
				rewind.Begin();
			if (rewind2 != null)
				rewind2.Begin();
			if (rewind3 != null)
				rewind3.Begin();
			if (rewind5 != null)
				rewind5.Begin();
			if (rewind4 != null)
				rewind4.Begin();
			if (begin != null)
				begin.Begin();
			
           TheShutdownBox.Populate();
        }

        public void AddonsClicked(object sender, RoutedEventArgs e)
        {
			NewSessionButton.IsChecked = false;
			OpenSessionButton.IsChecked = false;
			AddonsButton.IsChecked = true;
			UtilitiesButton.IsChecked = false;
			HelpButton.IsChecked = false;
			ShutdownButton.IsChecked = false;
			var begin = FindResource("Start_Addons_ON") as Storyboard;
			var rewind4 = FindResource("Start_Shutdown_OFF") as Storyboard;
			var rewind5 = FindResource("Start_Docs_OFF") as Storyboard;
			var rewind6 = FindResource("Start_Open_OFF") as Storyboard;
			var rewind7 = FindResource("Start_New_OFF") as Storyboard;
			var rewind8 = FindResource("Start_Utilities_OFF") as Storyboard;

			if (rewind4 != null)
				rewind4.Begin();
			if (rewind5 != null)
				rewind5.Begin();
			if (rewind6 != null)
				rewind6.Begin();
			if (rewind7 != null)
				rewind7.Begin();
			if (rewind8 != null)
				rewind8.Begin();
			
			if (begin != null)
				begin.Begin();
			
           TheAddonsBox.Populate();
        }

        public void ActivateJewelStoryboard(object ring, int jewelIndex, bool turnOn)
        {
            Storyboard begin = null;

            if (ring == StartRing && !turnOn)
            {
                switch (jewelIndex)
                {
		            case 0:
                        if (!m_HideNewMenu)
                        begin = FindResource("Start_New_OFF") as Storyboard;
                        break;
                    case 1:
                        begin = FindResource("Start_Open_OFF") as Storyboard;
                        break;
                    case 2:
                        begin = FindResource("Start_Shutdown_OFF") as Storyboard;
                        break;
                    case 3:
                        begin = FindResource("Start_Utilities_OFF") as Storyboard;
                        break;
                    case 4:
                        begin = FindResource("Start_Docs_OFF") as Storyboard;
                        break;
                    case 5:
                        begin = FindResource("Start_Addons_OFF") as Storyboard;
                        break;
                }
            }
            else if (ring == StartRing && turnOn)
            {
                switch (jewelIndex)
                {
                    case 0:
					if (!m_HideNewMenu)
                    {
						begin = FindResource("Start_New_ON") as Storyboard;
						m_NewSessionKeyboardIndicators.ClearSelection();
                        SessionNameIndicator.IsSelected = true;
                    }
                    break;
					case 1:
						begin = FindResource("Start_Open_ON") as Storyboard;
                        TheOpenSessionBox.Populate(RetrieveSessionsPath());
			            DriveSessionsControl_850.RefreshList();
			            
                        PopulateTemplates();
                        break;
                    case 2:
                        begin = FindResource("Start_Shutdown_ON") as Storyboard;
                        TheShutdownBox.Populate();
                        break;
                    case 3:
                        begin = FindResource("Start_Utilities_ON") as Storyboard;
						TheUtilitiesBox.Populate(m_SessionsDrive, m_MediaDrive);
                        break;
                    case 4:
                        begin = FindResource("Start_Docs_ON") as Storyboard;
                        TheDocsBox.Populate();
                        Replay_TheDocsBox.Populate();
                        break;
                    case 5:
                        begin = FindResource("Start_Addons_ON") as Storyboard;
                        TheAddonsBox.Populate();
                        break;
                }
            }
            else if (ring == ApplicationsRing  && !turnOn)
            {
                switch (jewelIndex)
                {
                    case 0:
                        begin = FindResource("Applications_Live_OFF") as Storyboard;
                        break;
                    case 1:
                        begin = FindResource("Applications_Manage_OFF") as Storyboard;
                        break;
                    case 2:
                        begin = FindResource("Applications_SE_OFF") as Storyboard;
                        break;
                    case 3:
                        begin = FindResource("Applications_LT_OFF") as Storyboard;
                        break;
                }
            }
            else if (ring == ApplicationsRing  && turnOn)
            {
                switch (jewelIndex)
                {
                    case 0:
                        begin = FindResource("Applications_Live_ON") as Storyboard;
                        break;
                    case 1:
                        begin = FindResource("Applications_Manage_ON") as Storyboard;
                        TheBrowseMediaBox.Populate();
                        break;
                    case 2:
                        begin = FindResource("Applications_SE_ON") as Storyboard;
                        TheSEProjectsBox.Populate(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.SE_Projects) + m_SessionName);
                        for (int i = 0; i < m_SpeedEditKeyboardIndicators.Count(); i++)
                            m_SpeedEditKeyboardIndicators[i].IsSelected = false;
                        break;
                    case 3:
                        begin = FindResource("Applications_LT_ON") as Storyboard;
                        TheLTProjectsBox.Populate(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.LT_Projects) + m_SessionName);
                        for (int i = 0; i < m_LiveTextKeyboardIndicators.Count(); i++)
                            m_LiveTextKeyboardIndicators[i].IsSelected = false;
                        break;
                }
            }
            
			if (begin != null)
				begin.Begin();
        }

        private void NewSpeedEditProject(object sender, RoutedEventArgs e)
        {
            LeaveSessionTextBox(KeyboardMenu.SpeedEdit, false, true);

            if (New_Speededit_Textbox.Text.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || New_Speededit_Textbox.Text.Contains("&") || New_Speededit_Textbox.Text.Contains("\""))
            {
                MessageBox.Show("Project Name contains invalid characters.");
                return;
            }
            New_Speededit_Textbox.Text = New_Speededit_Textbox.Text.Trim();
            if (TheSEProjectsBox.ContainsItem(New_Speededit_Textbox.Text))
            {
                MessageBox.Show("A SpeedEDIT Project Already Exists With that Name.");
                EnterTextBox(KeyboardMenu.SpeedEdit);
                return;
            }
            SetSpeedEditProject(New_Speededit_Textbox.Text);
            LaunchSpeedEdit();
        }


        private void SetSpeedEditProject(string projName)
        {
            if (m_Launcher == null || m_launcherPath == null)
                return;

            foreach (XElement elem in m_Launcher.Descendants("speededit_config"))
            {
                elem.SetAttributeValue("project_name", projName);
            }
            SaveWithoutXMLHeader(m_Launcher, m_launcherPath);
        }

        private void NewLiveTextProject(object sender, RoutedEventArgs e)
        {
            LeaveSessionTextBox(KeyboardMenu.LiveText, false, true);

            if (New_LiveText_Textbox.Text.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || New_LiveText_Textbox.Text.Contains("&") || New_LiveText_Textbox.Text.Contains("\""))
            {
                MessageBox.Show("Project Name contains invalid characters.");
                return;
            }
            New_LiveText_Textbox.Text = New_LiveText_Textbox.Text.Trim();
            if (TheLTProjectsBox.ContainsItem(New_LiveText_Textbox.Text))
            {
                MessageBox.Show("A LiveText Project Already Exists With that Name.");
                EnterTextBox(KeyboardMenu.LiveText);
                return;
            }
            SetLiveTextProject(New_LiveText_Textbox.Text);
            LaunchLiveText();
        }

        private void SetLiveTextProject(string projName)
        {
            if (m_Launcher == null || m_launcherPath == null)
                return;
            foreach (XElement elem in m_Launcher.Descendants("livetext_config"))
            {
                elem.SetAttributeValue("project_name", projName);
            }
            SaveWithoutXMLHeader(m_Launcher, m_launcherPath);
        }

        private bool SaveWithoutXMLHeader(XElement element, string path)
        {
            bool returnVal = true;
            if(DiskSpaceChecker.MegabytesOnDriveForPath(path) < 1)
            {
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", "XML Could Not Be Saved, Out of Disk Space."), this);
                returnVal = false;
            }
            else
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.OmitXmlDeclaration = true;
                using (XmlWriter writer = XmlWriter.Create(path, settings))
                {
                    element.Save(writer);
                }
            }
            
            return returnVal;
        }

		#region Do Not Move

        private void UpdateDriveSessionVisibilityBinding()
        {
            Binding showBackupsBinding = new Binding("Items.Count");
            showBackupsBinding.Source = TemplateCombo;
            showBackupsBinding.Mode = BindingMode.OneWay;
            showBackupsBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            showBackupsBinding.Converter = new DriveSessionVisibilityConverter();
            BindingOperations.SetBinding(this.DriveSessionsControl_850, UIElement.VisibilityProperty, showBackupsBinding);
        }

		#endregion

		#region IDisposable Members

        // Public implementation of Dispose pattern callable by consumers.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Protected implementation of Dispose pattern.
        protected virtual void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                if (disposing)
                {
                    if (m_AppProcess != null)
                    {
                        m_AppProcess.Dispose();
                        m_AppProcess = null;
                    }
                }
                _Disposed = true;
            }
        }

		#endregion


        #region Public Functions
        private void ProcessVolumeCombo()
        {
            ComboBox vCombo = NewSessionVolumeCombo;
            if (vCombo != null)
            {
                NTDriveInfo driveInfo = vCombo.SelectedItem as NTDriveInfo;
                if (driveInfo != null)
                {
                    char newDrive = 'C';
                    if (driveInfo.Name != null && driveInfo.Name != string.Empty)
                        newDrive = char.ToUpper(driveInfo.Name[0]);

                    m_SessionsDrive = newDrive;
                    m_MediaDrive = newDrive;
                    if (DiskSpaceChecker.MegabytesOnDriveForPath(m_SessionsDrive + @":\") < 60)
                    {
                        DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Low Drive Space", "Media Drive Disk Space is Very Low on " + m_SessionsDrive + ":\\.  \nMany features of " + ProductConfigRetriever.ProductName + " will not function with a full drive."), this);
                    }
                    if (DiskSpaceChecker.MegabytesOnDriveForPath(m_MediaDrive + @":\") < 60)
                    {
                        DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Low Drive Space", "Media Drive Disk Space is Very Low on " + m_MediaDrive + ":\\.  \nMany features of " + ProductConfigRetriever.ProductName + " will not function with a full drive."), this);
                    }
                                     
                    SerializeSettings();
                    m_Launcher = RetrieveLauncherXML(true);
                    m_SessionsPath = RetrieveSessionsPath(true);
                }
            }
        }
        #endregion

            

        #region Eject Menu
        private void PreviewEjectMenuClick(object sender, RoutedEventArgs e)
        {
            MenuItem clickedItem = e.Source as MenuItem;

            if (clickedItem == null)
                return;

            if (clickedItem == DriveEject_Menu)
            {
                if (m_AdminState != AdminStateType.CanUnlock)
                {
                    e.Handled = true;
                    return;
                }

                // Dynamically create items
                DriveInfo[] allDrives = DriveInfo.GetDrives();

                clickedItem.Items.Clear();

                foreach (DriveInfo drive in allDrives)
                {
                    if ((drive.DriveType == DriveType.Removable) || (drive.DriveType == DriveType.Fixed))
                    {
                        if (!drive.Name.ToLower().Contains(@"c:\"))
                        {
                            try
                            {
                                MenuItem item = new MenuItem();
                                item.Header = drive.VolumeLabel + @" (" + drive.Name + ")";
                                item.Tag = drive.Name;
                                clickedItem.Items.Add(item);
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                if (clickedItem.Items.Count < 1)
                {
                    MenuItem emptyItem = new MenuItem();
                    emptyItem.Header = Resources["txt_NoEjectDrives"] as string;
                    emptyItem.Tag = null;
                    clickedItem.Items.Add(emptyItem);
                }
            }
        }

        private void OnEjectDriveClick(object sender, RoutedEventArgs e)
        {
            MenuItem clickedItem = e.Source as MenuItem;

            if (clickedItem == null)
                return;

            if (clickedItem != DriveEject_Menu)
            {
                string driveToEject = clickedItem.Tag as string;

                if (!string.IsNullOrEmpty(driveToEject))
                {
                    string appDirectory = @"C:\";
                    DirectoryInfo curDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                    if (curDir != null)
                        appDirectory = curDir.FullName + @"\";

                    string removeDriveExe = @"RemoveDrive.exe";

                    // Try to find the executable in the current directory or subdirectories
                    if (!File.Exists(removeDriveExe))
                        removeDriveExe = appDirectory + @"Utilities\RemoveDrive.exe";
                    if (!File.Exists(removeDriveExe))
                        removeDriveExe = appDirectory + @"cmd\RemoveDrive.exe";
                    if (!File.Exists(removeDriveExe))
                        removeDriveExe = appDirectory + @"..\..\Common\Bin\Debug\Utilities\RemoveDrive.exe";

                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    startInfo.RedirectStandardOutput = true;
                    startInfo.UseShellExecute = false;
                    startInfo.CreateNoWindow = true;
                    startInfo.Arguments = driveToEject.Replace(@"\", "");
                    startInfo.FileName = removeDriveExe;
                    startInfo.WindowStyle = ProcessWindowStyle.Normal;

                    Process removeDrive = Process.Start(startInfo);

                    if (removeDrive != null)
                    {
                        if (!removeDrive.HasExited)
                            removeDrive.WaitForExit();
                    }

                    if (removeDrive.ExitCode == 0)
                    {
                        if (Config2.DiskManager.Inst != null)
                        {
                            Config2.DiskManager.Inst.ClearCache();
                            Config2.DiskManager.Inst.SignalDiskEnumEvent();
                        }

                        LocalDrives.RefreshList();
						
                        if (this.DriveSessionsControl_850 != null)
                     {
                          this.DriveSessionsControl_850.RefreshList();
                     }
                    }
                }
            }
        }
        #endregion

        #region grid coordinates

        private void mouseTime_Tick(object sender, EventArgs e)
        {
            System.Windows.Point point = Mouse.GetPosition(this);
            if (point.X != 0 && point.Y !=0)
            {
                int index = removeRandomPoint();
                createNewPoint(Mouse.GetPosition(this), index);
            }
        }

        //removeRandomPoint removes a point at a random location of the list of points.  Also provides the index of the removed point
        //so it can be recreated at the same index outside the removePoint function.
        private int removeRandomPoint()
        {
            int index = randomized.Next(animPoints.Count);
            animPoints.RemoveAt(index);
            return index;
        }

        //creates a new point in a random location.  Also specifies a "newID" point that will be used to specify the index of 
        //the storage location in a created vertex
        private void createNewPoint(System.Windows.Point point, int newID) { 
			double maxDir = 0.3;
			double minDir = -0.3;
            Vertex newPoint = new Vertex(point.X, point.Y, newID);
            int red = 0;
            int green = 64;
            int blue = 119;
            int number;
            number = randomized.Next(128);
            red += number;
            green += number;
            blue += number;
            newPoint.PointColor = Color.FromRgb((byte)red, (byte)green, (byte)blue);
            newPoint.PointVector = new System.Windows.Vector((randomized.NextDouble() * (maxDir - minDir)) + minDir, (randomized.NextDouble() * (maxDir - minDir)) + minDir);
            newPoint.PointRadius = 0.7;
            newPoint.PointFlash = 1;
            animPoints.Add(newPoint);
         }

        private void CreateVectors(List<Vector> pointVecs, List<Vertex> animPoints)
        {
            double maxDir = 0.3;
            double minDir = -0.3;
            for (int i = 0; i < animPoints.Count; i++)
            {
                Vector vec = new Vector((randomized.NextDouble() * (maxDir - minDir)) + minDir, (randomized.NextDouble() * (maxDir - minDir)) + minDir);
                pointVecs.Add(vec);
            }
        }

        private void AnimTime_Tick(object sender, EventArgs e)
        {
            MovePoints();
            ShowCanvas(IsBCanvas);
            ClearCanvas(!IsBCanvas);
            DrawMesh(!IsBCanvas);
            IsBCanvas = !IsBCanvas;
        }

        //moves all the points partially along their vector, once per frame so it is necessary to keep the movement very small or the animation
        //will appear to be extremly fast.
        public void MovePoints()
        {
            for (int i = 0; i < animPoints.Count; i++)
            {
                animPoints[i].MoveByVector(screenMax, screenMin);
            }
        }
    
        //createPoints creates the pCount amount of points at start up.
        public void CreatePoints(List<Vertex> animPoints)
        {
            for (int i = 0; i < pCount; i++)
            {
                createNewPoint(new System.Windows.Point(randomized.NextDouble() * (screenMax.X - screenMin.X) + screenMin.X,
                    randomized.NextDouble() * (screenMax.Y - screenMin.Y) + screenMin.Y), i);
            }
        }

        //determines which canvas to show and which one to hide.
        private void ShowCanvas(bool isBCanvas)
        {
			if (isBCanvas)
			{
				bCanvas.Visibility = Visibility.Visible;
				aCanvas.Visibility = Visibility.Hidden;
			}
			else
			{
				bCanvas.Visibility = Visibility.Hidden;
				aCanvas.Visibility = Visibility.Visible;
			}
        }
        #endregion
    
    }

}
