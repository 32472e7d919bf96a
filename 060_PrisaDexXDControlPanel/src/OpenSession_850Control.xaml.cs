using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Framework.UI.Admin;

namespace PrisaDex.XDControlPanel
{
    public partial class OpenSession_850Control : UserControl
    {
        /// <summary>
        /// SelectedIndex, NumItems and NumSessions read straight through to the inner session list,
        /// so they are only meaningful after ReadSessions has populated it.
        /// </summary>
        public int SelectedIndex { get { return TheOpenSessionBox.SelectedIndex; } }
        public int NumItems { get { return TheOpenSessionBox.Items.Count; } }
        public int NumSessions { get { return TheOpenSessionBox.NumSessions; } }
        /// <summary>
        /// Error is set by BuildDisplayName: true when Drive is empty, false once a label and
        /// letter have been built.
        /// </summary>
        public bool Error = false;

        // The current drive being operated on
        #region Drive

        public string Drive
        {
            get { return (string)GetValue(DriveProperty); }
            set { SetValue(DriveProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Drive.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DriveProperty =
            DependencyProperty.RegisterAttached(
                    "Drive",
                    typeof(string),
                    typeof(OpenSession_850Control),
                    new UIPropertyMetadata("", new PropertyChangedCallback(DriveChangedCallback))
                );

        #endregion

        // This is a print friendly volume name
        #region DisplayName

        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DisplayName.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DisplayNameProperty =
            DependencyProperty.RegisterAttached(
                    "DisplayName",
                    typeof(string),
                    typeof(OpenSession_850Control),
                    new UIPropertyMetadata("A Name")
                );

        #endregion

        #region DisplayDriveLetter

        public string DisplayDriveLetter
        {
            get { return (string)GetValue(DisplayDriveLetterProperty); }
            set { SetValue(DisplayDriveLetterProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DisplayDriveLetter.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DisplayDriveLetterProperty =
            DependencyProperty.RegisterAttached(
                    "DisplayDriveLetter",
                    typeof(string),
                    typeof(OpenSession_850Control),
                    new UIPropertyMetadata("(W:)")
                );
        #endregion

        #region EjectVisibility

        public Visibility EjectVisibility
        {
            get { return (Visibility)GetValue(EjectVisibilityProperty); }
            set { SetValue(EjectVisibilityProperty, value); }
        }

        // Using a DependencyProperty as the backing store for EjectVisibility.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty EjectVisibilityProperty =
            DependencyProperty.RegisterAttached(
                    "EjectVisibility",
                    typeof(Visibility),
                    typeof(OpenSession_850Control),
                    new UIPropertyMetadata(Visibility.Hidden)
                );
        #endregion

        public event EventHandler<ItemEventArgs> ItemClicked;
        public event EventHandler<ItemEventArgs> ItemDeleteClicked;
        public event EventHandler<ItemEventArgs> ItemRenameClicked;
        public event EventHandler RestoreSessionClicked;
        public event EventHandler GotGeneralFocus;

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
            TheOpenSessionBox.RestoreSessionClicked -= OnBoxRestoreSessionClicked;
            TheOpenSessionBox.ItemClicked += OnBoxItemClicked;
            TheOpenSessionBox.ItemDeleteClicked += OnBoxItemDeleteClicked;
            TheOpenSessionBox.ItemRenameClicked += OnBoxItemRenameClicked;
            TheOpenSessionBox.RestoreSessionClicked += OnBoxRestoreSessionClicked;
        }

        private void OnBoxItemClicked(object sender, ItemEventArgs e) => ItemClicked?.Invoke(sender, e);

        private void OnBoxItemDeleteClicked(object sender, ItemEventArgs e) => ItemDeleteClicked?.Invoke(sender, e);

        private void OnBoxItemRenameClicked(object sender, ItemEventArgs e) => ItemRenameClicked?.Invoke(sender, e);

        private void OnBoxRestoreSessionClicked(object sender, EventArgs e) => RestoreSessionClicked?.Invoke(sender, e);

        /// <summary>
        /// In the constructor Drive still holds its empty default, so BuildDisplayName only sets
        /// Error here; the real label and session list are built again by DriveChangedCallback when
        /// Drive is assigned.
        /// </summary>
        public OpenSession_850Control()
        {
            InitializeComponent();

            // Fill in the custom properties
            BuildDisplayName(this);

            // Runs with an empty Drive, so the list is populated from the sessions path with its
            // root stripped and nothing prefixed.
            ReadSessions();
        }

        // This allows us to update the height of the rename list
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            OpenSession_850Control control = sender as OpenSession_850Control;
            // Removing the height cap lets the session list grow to whatever the row gives it.
            TheOpenSessionBox.MaxHeight = double.PositiveInfinity;
        }

        // This will read the properties from the drive
        static void BuildDisplayName(OpenSession_850Control control)
        {
            // An empty Drive cannot be handed to DriveInfo, so the method bails out and leaves
            // DisplayName and DisplayDriveLetter at their previous values.
            if (String.IsNullOrEmpty(control.Drive))
            {
                control.Error = true;
                return;
            }

            DriveInfo drive = new System.IO.DriveInfo(control.Drive);
            if (drive != null)
            {
                // If the volume has no label and is not fixed, removable or network (for example
                // an optical drive), the name stays empty.
                String driveLabel = "";
                if (drive.IsReady && !String.IsNullOrEmpty(drive.VolumeLabel))
                {
                    driveLabel = drive.VolumeLabel;
                }
                else
                {
                    if (drive.DriveType == DriveType.Fixed)
                    {
                        driveLabel = "Local Drive";
                    }
                    else if (drive.DriveType == DriveType.Removable)
                    {
                        driveLabel = "Removable Drive";
                    }
                    else if (drive.DriveType == DriveType.Network)
                    {
                        driveLabel = "Network Drive";
                    }
                }
                control.DisplayName = driveLabel;
                // Backslashes are stripped for display, so a Drive of "E:\" shows as "(E:)".
                control.DisplayDriveLetter = "("+control.Drive.Replace("\\", "")+")";

                control.Error = false;
            }
            else
            {
                control.DisplayName = "Error";
                control.DisplayDriveLetter = "(" + control.Drive.Replace("\\", "") + ")";

                control.Error = true;
            }
        }

        /// <summary>
        /// Changing Drive rebuilds the label, rereads the sessions from the new drive and
        /// reattaches the list events, in that order.
        /// </summary>
        static void DriveChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            OpenSession_850Control control = sender as OpenSession_850Control;
            if (control != null)
            {
                BuildDisplayName(control);
                control.ReadSessions();
                control.ConnectEvents();
            }
        }

        // Sessions handling

        // Grab the sessions out of the drive and populate the list
        public void ReadSessions()
        {
            // The sessions directory is configured with its own drive root; only the part after
            // the root is kept so it can be joined onto this control's Drive.
            string sessionsName = Components.UI.Config.DirectoryProperties.GetFirstDirectory(Components.UI.Config.DirectoryProperties.ShortcutType.Sessions);

            // Get the smaller local path from the directory string
            string pathRoot = Path.GetPathRoot(sessionsName);
            // Example: "D:\Media\Sessions" has root "D:\", leaving "Media\Sessions", which with
            // Drive "E:\" becomes "E:\Media\Sessions".
            sessionsName = sessionsName.Substring(pathRoot.Length);

            // Drive is expected to end with a backslash, because the remaining path starts without
            // one.
            TheOpenSessionBox.Populate(Drive + sessionsName);
        }

        // Eject drive
        public void Eject()
        {
            // Fallback base folder, used only if the application base directory cannot be
            // resolved.
            string curDir = @"C:\";
            DirectoryInfo me = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // BaseDirectory usually already ends in a backslash, so this can produce a doubled
            // separator, which Windows path handling tolerates.
            if ( me != null )
                curDir = me.FullName + @"\";

            // Just in case we have them in here but we shouldn't
            string executing = "RemoveDrive.exe";
            // The first check is relative to the current working directory, and the later paths
            // are tried in order until one exists.
            if ( !File.Exists( executing ) )
                executing = curDir + @"Utilities\RemoveDrive.exe";
            if ( !File.Exists( executing ) )
                executing = curDir + @"cmd\RemoveDrive.exe";
            if ( !File.Exists( executing ) )
                executing = curDir + @"..\..\Common\Bin\Debug\Utilities\RemoveDrive.exe";

            ProcessStartInfo procStartInfo = new ProcessStartInfo();
            procStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            procStartInfo.RedirectStandardOutput = true;
            procStartInfo.UseShellExecute = false;
            procStartInfo.CreateNoWindow = true;

            // The removal tool receives the drive without backslashes, for example "E:".
            procStartInfo.Arguments = Drive.Replace(@"\", "");

            procStartInfo.FileName = executing;

            // This replaces the Hidden style set above; with UseShellExecute off and
            // CreateNoWindow on, no console is shown either way.
            procStartInfo.WindowStyle = ProcessWindowStyle.Normal;

            // Standard output is redirected but never read, so a tool that writes more than the
            // pipe buffer holds could block this wait.
            Process proc = null;
            try
            {
                proc = Process.Start(procStartInfo);
            }
            catch (Win32Exception)
            {
            }
            if (proc != null)
            {
                if (!proc.HasExited)
                {
                    // Blocks the UI thread until the tool exits, which is why OnEjectClick shows
                    // the wait cursor around the call.
                    proc.WaitForExit();
                }
            }
        }

        // This will send a clicked event from the wizard to the main display which will then call back to the wizard to update it
        void OnEjectClick(object sender, RoutedEventArgs e)
        {
            // The wait cursor covers the synchronous eject.
            Mouse.OverrideCursor = Cursors.Wait;

            Button control = sender as Button;
            if (control != null)
            {
                // The button sits inside this control's template, so walking up the visual tree
                // finds the owning tile.
                OpenSession_850Control parent = FindVisualParent<OpenSession_850Control>(control);
                if (parent != null)
                {
                    parent.Eject();
                }
            }

            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Walks up the visual tree recursively and returns the nearest ancestor of type T, or null
        /// once the root is passed.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            // Get the parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            // We've reached the root of the tree, so no match was found
            if (parentObject == null)
                return null;

            // Do what we came here to do - see if the parent is the type we want
            T parent = parentObject as T;
            if (parent != null)
                return parent;

            // We didn't find it, so walk another step up the tree!
            return FindVisualParent<T>(parentObject);
        }

        // This will clear any selections in the list
        public void DeselectAll()
        {
            TheOpenSessionBox.SelectedIndex = -1;
        }

        // Shortcut to select the first item
        public void SelectFirst()
        {
            TheOpenSessionBox.SelectedIndex = 0;
        }

        // Shortcut to select the last item
        public void SelectLast()
        {
            // On an empty list this sets -1, which clears the selection.
            TheOpenSessionBox.SelectedIndex = TheOpenSessionBox.Items.Count - 1;
        }

        // Move to the next item down the list
        public void SelectNext()
        {
            // The selection wraps: moving past the last item, or down with nothing selected, goes
            // back to the first.
            if (TheOpenSessionBox.SelectedIndex == -1 || TheOpenSessionBox.SelectedIndex + 1 > TheOpenSessionBox.Items.Count - 1)
            {
                SelectFirst();
            }
            else
            {
                TheOpenSessionBox.SelectedIndex++;
            }
        }

        // Move to the previous item down the list
        public void SelectPrevious()
        {
            // The selection wraps upward: from the first item, or with nothing selected, it goes
            // to the last.
            if (TheOpenSessionBox.SelectedIndex == -1 || TheOpenSessionBox.SelectedIndex - 1 < 0)
            {
                SelectLast();
            }
            else
            {
                TheOpenSessionBox.SelectedIndex--;
            }
        }

        // Get the drive letter of the owner of this control
        public char GetDriveLetter()
        {
            // Returns the first letter in Drive, upper-cased, so "e:\" gives 'E'; returns '\0' if
            // there is no letter.
            String drivePath = Drive;
            foreach (char c in drivePath)
            {
                if (Char.IsLetter(c))
                {
                    return Char.ToUpper(c);
                }
            }
            return (char)0;
        }

        // Make sure mouse movements get reported even when we don't draw something
        void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Raised on every preview mouse move, including over empty areas, so the host can
            // treat hovering as focus.
            if (GotGeneralFocus != null)
                GotGeneralFocus(this, EventArgs.Empty);
        }
    }
}
