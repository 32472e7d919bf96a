/*
 * Builds a scrollable column of per-drive session lists and drives keyboard and mouse navigation
 * across them. RefreshList reads the saved session drive and index from the registry, creates one
 * OpenSession_850Control for each writable removable or fixed drive other than C: (creating its
 * sessions folder if needed), forwards the item events to those controls and restores the saved
 * selection. currentdrive marks the drive that navigation acts on: NextDrive and PreviousDrive
 * move it with wrap-around, and SelectNext and SelectPrevious step through items, crossing to the
 * neighbouring drive at either end. A DiskEnumEvent clears currentdrive and rebuilds everything.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using System.IO;
using Framework.UI.Admin;
using Components.UI.Config;
using Config2 = Components.UI.Config.Config2;

namespace XD300_Launcher
{
    public partial class DriveSessions_Control : System.Windows.Controls.UserControl, IKeyboardSelectable
    {
        /// <summary>
        /// Drive control that navigation acts on; null until a drive is chosen, and reset to null
        /// before each rebuild triggered by DiskEnumEvent.
        /// </summary>
        public OpenSession_850Control currentdrive;
        /// <summary>
        /// These events reach the drives because this control's current handler list is added to
        /// each drive's event, so a handler attached here only reaches the drives after the next
        /// RefreshList or ConnectEvents.
        /// </summary>
        public event EventHandler<ItemEventArgs> ItemClicked;
        public event EventHandler<ItemEventArgs> ItemDeleteClicked;
        public event EventHandler<ItemEventArgs> ItemRenameClicked;
        public event EventHandler<ItemEventArgs> ItemToggleCleanupExclusion;
        public event EventHandler RestoreSessionClicked;

        /// <summary>
        /// Static, so RefreshList calls are serialized across all instances of this control, not
        /// just within one.
        /// </summary>
        private static object locker = new object();

        /// <summary>
        /// Pairs each session name with its list's drive letter across every drive, skipping the
        /// restore-backup entry that sits in the same lists as the real sessions.
        /// </summary>
        public List<KeyValuePair<string, string>> GetAvailableSessions()
        {
            List<KeyValuePair<string, string>> ret = new List<KeyValuePair<string, string>>();
            foreach (OpenSession_850Control sess in DriveList.Children)
            {
                foreach (SessionListBoxItem s in sess.TheOpenSessionBox.Items)
                {
                    if (s.SessionName != "Restore Backup Session...")
                    {
                        ret.Add(new KeyValuePair<string, string>(s.SessionName, sess.TheOpenSessionBox.DriveLetter));
                    }
                }
            }
            return ret;
        }

        public MultiDriveSessionsBox AllDriveSessions = new MultiDriveSessionsBox();

        public DriveSessions_Control()
        {
            InitializeComponent();

            RefreshList();

            Config2.DiskManager.Inst.DiskEnumEvent += UpdateEvent;
        }

        public void RefreshList()
        {
            lock (locker)
            {
                // Set only when the saved selection is restored; otherwise the first drive's
                // selection is used after the loop.
                bool readDrive = false;
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                string sessiondrive = string.Empty;
                int sessionindex = 0;
                // Reads the saved selection from either of two registry paths; with no key,
                // sessiondrive stays empty, no drive matches, and the default selection applies.
                using (Microsoft.Win32.RegistryKey key = MainWindow.GetLocalMachineRegistryKey(@"Software\Selroto\XD\Admin Screen\", @"Software\ZennoNia\XD\Admin Screen\"))
                {
                    if (key != null)
                    {
                        sessiondrive = (string)key.GetValue("session_drive", string.Empty);
                        sessionindex = (int)key.GetValue("session_index", 0);
                    }
                }

                DriveList.Children.Clear();
                System.IO.DriveInfo[] drives = System.IO.DriveInfo.GetDrives();

                // Determine Sessions path on each drive:
                string sessionsOnDrive = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Session);
                if (sessionsOnDrive != null && 0 < sessionsOnDrive.Length)
                {
                    // Keeps only the part after the root so the same relative folder is used on
                    // every drive, e.g. a first session directory of "D:\Data\Sessions\" becomes
                    // "Data\Sessions\"; without one, "Sessions\" is used.
                    sessionsOnDrive = sessionsOnDrive.Substring(System.IO.Path.GetPathRoot(sessionsOnDrive).Length);
                }
                else
                {
                    sessionsOnDrive = @"Sessions\";
                }
             
                // A drive gets a control only if it is ready, removable or fixed, not read-only at
                // its root, not C:, and its sessions folder can be created and written to; any
                // exception skips the drive without notice.
                foreach (System.IO.DriveInfo d in drives)
                {
                    if (d.IsReady)
                    {
                        // DriveType is read in its own try, so a drive whose type can't be read
                        // counts as Unknown and is skipped.
                        DriveType type = DriveType.Unknown;
                        try
                        {
                            type = d.DriveType;
                        }
                        catch { }

                        if (type == DriveType.Removable || type == DriveType.Fixed)
                        {
                            DirectoryInfo di = new DirectoryInfo(d.Name);
                            try
                            {
                                if (di != null && (di.Attributes & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
                                {
                                    if (d.Name.Contains("C:\\") == false)
                                    {
                                        try
                                        {
                                            // Create Sessions Directory if it doesn't exist:
                                            if (!Directory.Exists(d.Name + sessionsOnDrive))
                                            {
                                                Directory.CreateDirectory(d.Name + sessionsOnDrive);
                                            }

                                            // Test that the drive is writable.
                                            File.Create(d.Name + sessionsOnDrive + "qjjvusd.txt").Close();
                                            File.Delete(d.Name + sessionsOnDrive + "qjjvusd.txt");
                                            // Handlers are wired before the control is added;
                                            // ConnectEvents later removes and re-adds four of
                                            // them, so each still ends up subscribed once.
                                            OpenSession_850Control info = new OpenSession_850Control();
                                            info.Drive = d.Name;
                                            info.Margin = new Thickness(0.0,0.0,0.0,64.0);
                                            info.ItemClicked += ItemClicked;
                                            info.ItemDeleteClicked += ItemDeleteClicked;
                                            info.ItemRenameClicked += ItemRenameClicked;
                                            info.ItemToggleCleanupExclusion += ItemToggleCleanupExclusion;
                                            info.RestoreSessionClicked += RestoreSessionClicked;
                                            DriveList.Children.Add(info);
                                            // Each new list starts with nothing selected; only the
                                            // saved drive gets its saved index back.
                                            info.TheOpenSessionBox.SelectedIndex = -1;
                                            if (sessiondrive != string.Empty && info.Drive == sessiondrive)
                                            {
                                                // Restores the saved index only when it is below the
                                                // drive's item count, e.g. index 3 with 3 items is
                                                // skipped and the default selection applies.
                                                if (sessionindex < info.TheOpenSessionBox.Items.Count)
                                                {
                                                    try
                                                    {
                                                        info.TheOpenSessionBox.SelectedIndex = sessionindex;
                                                        readDrive = true;
                                                    }
                                                    catch { }
                                                }
                                                
                                            }

                                        }
                                        catch
                                        {

                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                // With no restored selection this lands on the first drive: currentdrive is either
                // null or a control from before the rebuild, whose IndexOf in the new children is
                // -1, so the next index is 0.
                if (readDrive == false)
                {
                    this.NextDrive();
                    this.SelectNext();
                }

                // Shows the no-drives panel when the list is empty, otherwise hooks focus handling
                // on every drive.
                ConnectEvents();
                System.Windows.Input.Mouse.OverrideCursor = null;

            }
           // Runs outside the lock and replaces a currentdrive left over from before the rebuild
           // with the new control for the same drive letter, or with the first drive.
           this.ReacquireDrive();
        }

        /// <summary>
        /// Focus on any drive makes it current and clears the selection on the other drives, so
        /// only one list shows a selection.
        /// </summary>
        private void OnDriveFocused(object sender, EventArgs e)
        {
            OpenSession_850Control info = sender as OpenSession_850Control;
            if (info != null)
            {
                SelectDrive(info);
            }
        }

        /// <summary>
        /// Drives are compared by drive letter, not by reference, so a control for the same drive
        /// also counts as a match.
        /// </summary>
        public void SelectDrive(OpenSession_850Control s)
        {
            currentdrive = s;
            foreach (OpenSession_850Control drive in DriveList.Children)
            {
                if (drive.GetDriveLetter() != s.GetDriveLetter())
                {
                    drive.DeselectAll();
                }
            }
        }

        /// <summary>
        /// Loaded can fire after RefreshList has already wired the drives; because ConnectEvents
        /// removes before adding, calling it again doesn't duplicate handlers.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            DriveSessions_Control info = sender as DriveSessions_Control;
            if (info != null)
            {
                info.ConnectEvents();
            }
        }

        /// <summary>
        /// Can be called repeatedly: each handler is removed and then added, leaving every drive
        /// with one subscription per handler.
        /// </summary>
        public void ConnectEvents()
        {
            if (DriveList.Children.Count < 1)
            {
                NoDrives_grid.Visibility = Visibility.Visible;
                ScrollViewer_850.Visibility = Visibility.Collapsed;
                UpdateLayout();

                return;
            }

            else
            {
                NoDrives_grid.Visibility = Visibility.Collapsed;
                ScrollViewer_850.Visibility = Visibility.Visible;
                UpdateLayout();
            }
            foreach (OpenSession_850Control info in DriveList.Children)
            {
                info.ItemClicked -= ItemClicked;
                info.ItemDeleteClicked -= ItemDeleteClicked;
                info.ItemRenameClicked -= ItemRenameClicked;
                info.RestoreSessionClicked -= RestoreSessionClicked;
                info.GotGeneralFocus -= OnDriveFocused;
                
                info.ItemClicked += ItemClicked;
                info.ItemDeleteClicked += ItemDeleteClicked;
                info.ItemRenameClicked += ItemRenameClicked;
                info.RestoreSessionClicked += RestoreSessionClicked;
                info.GotGeneralFocus += OnDriveFocused;
                info.ConnectEvents();
            }
        }

        /// <summary>
        /// Moves currentdrive forward with wrap-around and clears the old drive's selection, e.g.
        /// with three drives, from index 2 the next index 3 exceeds 2 and wraps to 0; with no
        /// current drive it starts at the first.
        /// </summary>
        public void NextDrive()
        {
            if (DriveList.Children.Count < 1)
                return;
            if (currentdrive == null)
            {
                currentdrive = DriveList.Children[0] as OpenSession_850Control;
            }
            else
            {
                currentdrive.DeselectAll();
                int nextIndex = DriveList.Children.IndexOf(currentdrive) + 1;
                if (nextIndex > (DriveList.Children.Count - 1))
                {
                    currentdrive = DriveList.Children[0] as OpenSession_850Control;
                    return;
                }

                currentdrive = DriveList.Children[nextIndex] as OpenSession_850Control;
            }

        }

        /// <summary>
        /// Mirror of NextDrive: from index 0 the index -1 wraps to the last drive, and with no
        /// current drive it starts at the last.
        /// </summary>
        public void PreviousDrive()
        {
            if (DriveList.Children.Count < 1)
                return;

            if (currentdrive == null)
            {
                currentdrive = DriveList.Children[DriveList.Children.Count - 1] as OpenSession_850Control;
            }
            else
            {
                currentdrive.DeselectAll();
                int nextIndex = DriveList.Children.IndexOf(currentdrive) - 1;
                if (nextIndex < 0)
                {
                    currentdrive = DriveList.Children[DriveList.Children.Count - 1] as OpenSession_850Control;
                    return;
                }

                currentdrive = DriveList.Children[nextIndex] as OpenSession_850Control;
            }

        }

        /// <summary>
        /// Needed after a rebuild because the children are new control objects; matching by drive
        /// letter keeps the same drive current while it is still present.
        /// </summary>
        public void ReacquireDrive()
        {
            if (DriveList.Children.Count < 1)
                return;
            if (currentdrive != null)
            {
                foreach (OpenSession_850Control drive in DriveList.Children)
                {
                    if (currentdrive.GetDriveLetter() == drive.GetDriveLetter())
                    {
                        currentdrive = drive;
                        return;
                    }
                }
            }
            currentdrive = DriveList.Children[0] as OpenSession_850Control;
        }

        #region IKeyboardSelectable Members
        
        public bool HandlesHorizontalKeyboard
        {
            get { return false; }
        }

        /// <summary>
        /// The getter always reports true, and any assignment, true or false, advances the
        /// selection by one through SelectNext.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return true;
            }

            set
            {
                this.SelectNext();
            }
        }

        /// <summary>
        /// Crosses to the next drive when a step would pass the current list's end, e.g.
        /// SelectedIndex 4 with 5 items gives 5 &gt; 4, so the next drive takes the step;
        /// SelectedIndex -1 on an empty list also moves on, because 0 &gt; -1.
        /// </summary>
        public bool SelectNext()
        {
            if (DriveList.Children.Count < 1)
                return false;
            if (currentdrive == null)
            {
                NextDrive();
            }
            else if ((currentdrive.SelectedIndex + 1) > (currentdrive.NumItems - 1))
            {
                NextDrive();
            }

            if (currentdrive != null)
            {
                currentdrive.SelectNext();
                CenterView();
            }
            return true;
        }

        /// <summary>
        /// Scrolls the least amount that brings the selected item fully into view, e.g. offset 100
        /// with viewport 400 shows 100–500, so an item spanning 480–520 scrolls to 120 and one
        /// starting at 60 scrolls to 60.
        /// </summary>
        private void CenterView()
        {
            double ScrollHeight = ScrollViewer_850.ScrollableHeight;
            double testview = ScrollViewer_850.VerticalOffset;
            double testview2 = testview + ScrollViewer_850.ViewportHeight;
            double testview3 = ScrollViewer_850.ExtentHeight;
            double testview4 = ScrollViewer_850.ViewportHeight;
            var selecteditem = currentdrive.TheOpenSessionBox.SelectedItem as ListBoxItem;
            if (selecteditem == null)
                return;
            // The item's top is measured in DriveList coordinates and compared directly with the
            // vertical offset, which treats DriveList as the scrolled content starting at 0.
            var testview7 = selecteditem.TranslatePoint(new Point(), DriveList);
            double testview5 = testview7.Y;
            double testview6 = testview7.Y + selecteditem.ActualHeight;
            if (testview5 < testview)
            {
                ScrollViewer_850.ScrollToVerticalOffset(testview5);
            }
            else if (testview6 > testview2)
            {
                double y = testview6 - testview2;
                ScrollViewer_850.ScrollToVerticalOffset(testview + y);
            }
        }

        /// <summary>
        /// Moves to the previous drive first when the current selection is at index 0 or unset,
        /// since 0 - 1 gives -1 &lt; 0.
        /// </summary>
        public bool SelectPrevious()
        {
            if (DriveList.Children.Count < 1)
                return false;
            if (currentdrive == null)
            {
                PreviousDrive();
            }
            else if ((currentdrive.SelectedIndex - 1) < 0)
            {
                PreviousDrive();
            }

            if (currentdrive != null)
            {
                currentdrive.SelectPrevious();
                CenterView();
            }
            return true;
        }

        /// <summary>
        /// Forces the first drive to be current and lets SelectNext step within it, or on to the
        /// second drive if the first has no further item.
        /// </summary>
        public bool SelectFirst()
        {
            if (DriveList.Children.Count < 1)
                return false;
            currentdrive = DriveList.Children[0] as OpenSession_850Control;
            return this.SelectNext();
        }

        public bool SelectLast()
        {
            if (DriveList.Children.Count < 1)
                return false;
            // Goes to the first drive, steps back one (wrapping to the last), then selects the
            // last item of that drive.
            this.SelectFirst();
            this.PreviousDrive();
            if (currentdrive != null)
            {
                // On a drive with no items this sets SelectedIndex to -1, which leaves nothing
                // selected.
                currentdrive.TheOpenSessionBox.SelectedIndex = currentdrive.TheOpenSessionBox.Items.Count - 1;
                CenterView();
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Clearing currentdrive first makes the rebuild start navigation at the first drive
        /// instead of at a control about to be discarded.
        /// </summary>
        private void UpdateEvent(object sender, EventArgs e)
        {
            currentdrive = null;
            RefreshList();
        }

        /// <summary>
        /// Replaces default wheel scrolling: a downward notch with Delta -120 gives (120)/4 = 30,
        /// moving the offset down 30 units, while an upward notch moves it up 30; with no drives
        /// the event is left to the default handling.
        /// </summary>
        private void ScrollViewer_850_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (DriveList.Children.Count < 1)
                return;

            e.Handled = true;
            ScrollViewer sv = sender as ScrollViewer;
            if (sv != null)
            {
                double newoffset = sv.VerticalOffset + (e.Delta * -1) / 4;
                sv.ScrollToVerticalOffset(newoffset);
            }
        }

        /// <summary>
        /// Marking the preview handled keeps the right-button press from reaching handlers inside
        /// the scroll viewer.
        /// </summary>
        private void ScrollViewer_850_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
