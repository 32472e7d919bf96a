/*
 * Lists the saved sessions found on one drive and passes the session list's item events on to its
 * own subscribers. Setting Drive rebuilds the display name from the volume label or drive type,
 * repopulates TheOpenSessionBox from the drive plus the saved-streams directory, and rewires the
 * box's events. Eject runs an external RemoveDrive.exe for the drive and blocks until it exits.
 * The Select methods move the box's selection and wrap around at either end.
 */
using Components.UI.Config;
using Framework.UI.Admin;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace XD300_Launcher
{
    /// <summary>
    /// Interaction logic for OpenSession_850Control.xaml
    /// </summary>
    public partial class OpenSession_850Control : UserControl
    {
        public OpenSession_850Control()
        {
            InitializeComponent();

            // Drive still has its registered empty default here, so BuildDisplayName only sets
            // Error and ReadSessions skips populating. The real setup runs in DriveChangedCallback
            // once Drive is assigned.
            BuildDisplayName(this);
            ReadSessions();
        }

        #region Events
        public event EventHandler<ItemEventArgs> ItemClicked;
        public event EventHandler<ItemEventArgs> ItemDeleteClicked;
        public event EventHandler<ItemEventArgs> ItemRenameClicked;
        public event EventHandler<ItemEventArgs> ItemToggleCleanupExclusion;
        public event EventHandler RestoreSessionClicked;
        #endregion

        public event EventHandler GotGeneralFocus;

        /// <summary>
        /// -1 means nothing is selected, which is what DeselectAll sets.
        /// </summary>
        public int SelectedIndex => TheOpenSessionBox.SelectedIndex;

        public int NumItems => TheOpenSessionBox.Items.Count;

        #region Dependency Properties
        /// <summary>
        /// Every change to Drive runs DriveChangedCallback, which does the full refresh.
        /// </summary>
        public static readonly DependencyProperty DriveProperty = DependencyProperty.RegisterAttached("Drive", typeof(string),
            typeof(OpenSession_850Control), new UIPropertyMetadata("", new PropertyChangedCallback(DriveChangedCallback)));

        public string Drive
        {
            get { return (string)GetValue(DriveProperty); }
            set { SetValue(DriveProperty, value); }
        }

        /// <summary>
        /// Keeps "A Name" until BuildDisplayName runs with a non-empty Drive.
        /// </summary>
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.RegisterAttached("DisplayName", typeof(string), typeof(OpenSession_850Control),
            new UIPropertyMetadata("A Name"));

        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        public static readonly DependencyProperty EjectVisibilityProperty = DependencyProperty.RegisterAttached("EjectVisibility", typeof(Visibility),
            typeof(OpenSession_850Control), new UIPropertyMetadata(Visibility.Collapsed));

        public Visibility EjectVisibility
        {
            get { return (Visibility)GetValue(EjectVisibilityProperty); }
            set { SetValue(EjectVisibilityProperty, value); }
        }

        #endregion

        /// <summary>
        /// Set true when Drive is empty or no DriveInfo is available, and false once a display name
        /// has been built.
        /// </summary>
        public bool Error;

        /// <summary>
        /// Removes any height cap on the session box once the control is loaded.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
             OpenSession_850Control openSessionControl = sender as OpenSession_850Control;

            this.TheOpenSessionBox.MaxHeight = double.PositiveInfinity;
        }

        #region Change Handlers
        /// <summary>
        /// Builds "label (drive)" text. For example, Drive "E:\" with volume label "Media" gives
        /// "Media (E:)". With no label, a fixed or removable drive gets its localized type name,
        /// and any other drive type gets an empty name, giving " (E:)".
        /// </summary>
        private static void BuildDisplayName(OpenSession_850Control control)
        {
            if (string.IsNullOrEmpty(control.Drive))
            {
                control.Error = true;
                return;
            }

            // Drive must be a valid drive name or root; otherwise the DriveInfo constructor throws
            // out of this method.
            DriveInfo drv = new DriveInfo(control.Drive);
            if (drv != null)
            {
                // Setup to display the drive letter and volume name.
                String name = "";
                // IsReady is checked first because DriveInfo.VolumeLabel throws when the drive is
                // not ready, such as an empty card reader.
                if (drv.IsReady && !string.IsNullOrEmpty(drv.VolumeLabel))
                {
                    name = drv.VolumeLabel;
                }
                else if (drv.DriveType == DriveType.Fixed)
                {
                    name = App.GetLocalized("txt_DriveType_Local");
                }
                else if (drv.DriveType == DriveType.Removable)
                {
                    name = App.GetLocalized("txt_DriveType_Removeable");
                }

                control.DisplayName = name + " (" + control.Drive.Replace("\\", "") + ")";
                control.Error = false;
            }
            else
            {
                control.DisplayName = "Error (" + control.Drive.Replace("\\", "") + ")";
                control.Error = true;
            }
        }

        /// <summary>
        /// The order matters: the name and Error flag come first, then the session list is filled,
        /// then the box events are wired to this control's events.
        /// </summary>
        private static void DriveChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Called when Drive property changes
            OpenSession_850Control control = sender as OpenSession_850Control;
            if (control != null)
            {
                BuildDisplayName(control);
                control.ReadSessions();
                control.ConnectEvents();
            }
        }
        #endregion

        #region Public Functions
        public void ReadSessions()
        {
            // Any exception, from directory lookup to populating, is swallowed, leaving the box as
            // it was.
            try
            {
                string savedstreamsDirectory = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.SavedStreamsShortcut);
                if (!string.IsNullOrEmpty(savedstreamsDirectory))
                { // Make sure there is at least something in the path after the drive letter
                    // Keeps only the part after the root and grafts it onto this control's Drive.
                    // For example, "D:\abc\savedstreams" with Drive "E:\" gives
                    // "E:\abc\savedstreams". When no directory is returned, the box is populated
                    // from Drive alone.
                    savedstreamsDirectory = savedstreamsDirectory.Substring(Path.GetPathRoot(savedstreamsDirectory).Length);
                }

                // Example: On a removable drive where the drive letter is, E:, the the drive might look like: E:\\savedstreams
                //     (note the extra auto-escaped backslash)
                // Example: On a non-removable drive the drive might look like: E:\4014810000000667\savedstreams
                if (!string.IsNullOrEmpty(this.Drive))
                {
                    TheOpenSessionBox.Populate(this.Drive + savedstreamsDirectory);
                }
            }
            catch { }
        }

        /// <summary>
        /// Looks for RemoveDrive.exe in the current working directory first, then under Utilities
        /// and cmd below the application base directory, then along a relative build path. The last
        /// candidate is used even if it does not exist; Process.Start then throws Win32Exception,
        /// which is caught, and nothing further happens.
        /// </summary>
        public void Eject()
        {
            String rootDir = "C:\\";
            System.IO.DirectoryInfo parentInfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            if (parentInfo != null)
            {
                // rootDir is the application base directory with a trailing backslash, and the
                // candidate tool paths are built on it.
                rootDir = parentInfo.FullName + @"\";
            }

            String utilPath = "RemoveDrive.exe";
            if (!File.Exists(utilPath))
            {          
                utilPath = rootDir + @"Utilities\RemoveDrive.exe";
            }

            if (!File.Exists(utilPath))
            { 
                utilPath = rootDir + @"cmd\RemoveDrive.exe";
            }

            if (!File.Exists(utilPath))
            {
                utilPath = rootDir + @"..\..\Common\Bin\Debug\Utilities\RemoveDrive.exe";
            }

            ProcessStartInfo psi = new ProcessStartInfo();
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.RedirectStandardOutput = true;
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            // Passes the drive without backslashes, so "E:\" becomes "E:".
            psi.ArgumentList.Add(this.Drive.Replace("\\", ""));
            psi.FileName = utilPath;
            psi.WindowStyle = ProcessWindowStyle.Normal;
            Process proc = null;
            try
            {
                proc = Process.Start(psi);
            }
            catch (Win32Exception)
            {
            }
            // Blocks the calling thread until the tool exits; when called from OnEjectClick, that
            // is the UI thread.
            if (proc != null)
            {
                if (!proc.HasExited)
                {
                    proc.WaitForExit();
                }
            }
        }

        void OnEjectClick(object sender, RoutedEventArgs e)
        {
            // The wait cursor covers the whole blocking eject.
            Mouse.OverrideCursor = Cursors.Wait;

            Button clicked = sender as Button;
            if (clicked != null)
            {
                // The owning control is found by walking up the visual tree from the clicked
                // button.
                OpenSession_850Control sessionControl = FindVisualParent<OpenSession_850Control>(clicked);
                if (sessionControl != null)
                {
                    sessionControl.Eject();
                }
            }

            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Returns the nearest ancestor of type T, excluding the child itself, by recursing one
        /// parent at a time. It returns null on reaching the top of the visual tree without a
        /// match.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentDependencyObject = VisualTreeHelper.GetParent(child);
            if (parentDependencyObject == null)
            {
                return null;
            }

            T parent = parentDependencyObject as T;
            if (parent != null)
            {
                return parent;
            }
            else
            {
                // Check the next parent
                return FindVisualParent<T>(parentDependencyObject);
            }
        }

        public void DeselectAll()
        {
            TheOpenSessionBox.SelectedIndex = -1;
        }

        public void SelectFirst()
        {
            TheOpenSessionBox.SelectedIndex = 0;
        }

        /// <summary>
        /// With an empty box this sets -1, the same as DeselectAll.
        /// </summary>
        public void SelectLast()
        {
            TheOpenSessionBox.SelectedIndex = TheOpenSessionBox.Items.Count - 1;
        }

        /// <summary>
        /// Wraps forward: with 3 items, index 2 goes to 0, and no selection (-1) also goes to 0.
        /// </summary>
        public void SelectNext()
        {
            if (TheOpenSessionBox.SelectedIndex == -1 || (TheOpenSessionBox.SelectedIndex + 1) > (TheOpenSessionBox.Items.Count - 1))
            {
                SelectFirst();
            }
            else
            {
                TheOpenSessionBox.SelectedIndex++;
            }
        }

        /// <summary>
        /// Wraps backward: index 0 or no selection goes to the last item, and in an empty box this
        /// becomes -1.
        /// </summary>
        public void SelectPrevious()
        {
            if (TheOpenSessionBox.SelectedIndex == -1 || (TheOpenSessionBox.SelectedIndex - 1) < 0)
            {
                SelectLast();
            }
            else
            {
                TheOpenSessionBox.SelectedIndex--;
            }
        }

        /// <summary>
        /// Returns the first letter in Drive, upper-cased, so "e:\" gives 'E'. It returns '\0' when
        /// Drive holds no letter, including when Drive is empty.
        /// </summary>
        public char GetDriveLetter()
        {
            string path = this.Drive;
            for (int i = 0; i < path.Length; i++)
            {
                Char letter = path[i];
                if (Char.IsLetter(letter))
                {
                    return Char.ToUpper(letter);
                }
            }
            return '\0';
        }
        #endregion Public Functions

        /// <summary>
        /// Hands the session box's events on as this control's, with the box as sender (its
        /// DriveLetter tells the drive); each handler is removed before it is added, so repeated
        /// calls attach it once.
        /// </summary>
        public void ConnectEvents()
        {
            TheOpenSessionBox.ItemClicked -= OnBoxItemClicked;
            TheOpenSessionBox.ItemDeleteClicked -= OnBoxItemDeleteClicked;
            TheOpenSessionBox.ItemRenameClicked -= OnBoxItemRenameClicked;
            TheOpenSessionBox.ItemToggleCleanupExclusion -= OnBoxItemToggleCleanupExclusion;
            TheOpenSessionBox.RestoreSessionClicked -= OnBoxRestoreSessionClicked;
            TheOpenSessionBox.ItemClicked += OnBoxItemClicked;
            TheOpenSessionBox.ItemDeleteClicked += OnBoxItemDeleteClicked;
            TheOpenSessionBox.ItemRenameClicked += OnBoxItemRenameClicked;
            TheOpenSessionBox.ItemToggleCleanupExclusion += OnBoxItemToggleCleanupExclusion;
            TheOpenSessionBox.RestoreSessionClicked += OnBoxRestoreSessionClicked;
        }

        private void OnBoxItemClicked(object sender, ItemEventArgs e) => ItemClicked?.Invoke(sender, e);

        private void OnBoxItemDeleteClicked(object sender, ItemEventArgs e) => ItemDeleteClicked?.Invoke(sender, e);

        private void OnBoxItemRenameClicked(object sender, ItemEventArgs e) => ItemRenameClicked?.Invoke(sender, e);

        private void OnBoxItemToggleCleanupExclusion(object sender, ItemEventArgs e) => ItemToggleCleanupExclusion?.Invoke(sender, e);

        private void OnBoxRestoreSessionClicked(object sender, EventArgs e) => RestoreSessionClicked?.Invoke(sender, e);

        /// <summary>
        /// Raises GotGeneralFocus, with this control as sender, on every mouse move over the
        /// control, so subscribers are told about hovering and not just keyboard focus.
        /// </summary>
        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (this.GotGeneralFocus != null)
            {
                this.GotGeneralFocus(this, EventArgs.Empty);
            }
        }
    }
}
