/*
 * Builds the scrollable list of saved sessions: one OpenSession_850Control box per writable drive
 * reported by DiskManager. RefreshList rebuilds every box, restores the previously saved selection
 * from the admin-screen registry key, and recounts NumSessions. It runs at construction and again
 * on every disk enumeration event. Item events from each box are forwarded through this control's
 * own events. Keyboard navigation works within currentdrive and moves to the neighbouring box,
 * wrapping around, when the selection runs off either end. After each move the scroll viewer is
 * adjusted so the selected item stays visible.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Win32;
using Components.UI.Config;
using Components.UI.Config.Config2;
using Framework.UI.Admin;
using Components.UI.Controls;
using OpenSessionBox = XD300_Launcher.OpenSessionBox;
using SessionListBoxItem = XD300_Launcher.SessionListBoxItem;

namespace PrisaDex.XDControlPanel
{
    //Available Sessions
    public partial class DriveSessions_Control : UserControl, IKeyboardSelectable
    {
        #region Events
        /// <summary>
        /// The boxes are subscribed with the delegate these events hold at the moment of wiring.
        /// Handlers attached to this control afterwards reach the boxes only when ConnectEvents
        /// runs again.
        /// </summary>
        public event EventHandler<ItemEventArgs> ItemClicked;
        public event EventHandler<ItemEventArgs> ItemDeleteClicked;
        public event EventHandler<ItemEventArgs> ItemRenameClicked;
        public event EventHandler RestoreSessionClicked;
        #endregion

        /// <summary>
        /// Recomputed at the end of every RefreshList as the sum of each drive box's NumSessions.
        /// </summary>
        public int NumSessions { get; set; }

        /// <summary>
        /// The drive box that keyboard navigation currently works in. It can be null, and it can
        /// point at a box that a rebuild has removed until ReacquireDrive runs.
        /// </summary>
        public OpenSession_850Control currentdrive;

        /// <summary>
        /// Static, so a RefreshList on one instance of this control blocks a RefreshList on every
        /// other instance until it finishes.
        /// </summary>
        private static object locker = new object();

        public MultiDriveSessionsBox AllDriveSessions = new MultiDriveSessionsBox();

        /// <summary>
        /// Each pair holds a session name and the drive letter of its box. The restore-session
        /// entry shown in each box is left out.
        /// </summary>
        public List<KeyValuePair<string, string>> GetAvailableSessions()//string session name, string drive letter
        {
            List < KeyValuePair < string, string >> list = new List<KeyValuePair<string, string>>();
            
            foreach (OpenSession_850Control driveListBox in DriveList.Children)
            {
                foreach (SessionListBoxItem listItem in driveListBox.TheOpenSessionBox.Items)
                {
                    if (listItem.SessionName != OpenSessionBox.RESTORE_SESSION_STRING)
                    {
                        list.Add(new KeyValuePair<string, string>(listItem.SessionName, driveListBox.TheOpenSessionBox.DriveLetter));
                    }
                }
            }

            return list;
        }


        public DriveSessions_Control()
        {
            InitializeComponent();

            RefreshList();
            DiskManager.Inst.DiskEnumEvent += UpdateEvent;
        }

        public void RefreshList()
        {
            lock (locker)
            {
                bool SelectedSession = false;
                // The wait cursor covers the whole rebuild and is cleared after the events are
                // reconnected.
                Mouse.OverrideCursor = Cursors.Wait;

                string sessionDrive = string.Empty;
                int sessionIndex = 0;

                using (RegistryKey regKey = MainWindow.GetLocalMachineRegistryKey("Software\\Selroto\\XD\\Admin Screen\\", "Software\\ZennoNia\\XD\\Admin Screen\\"))
                {
                    if (regKey != null)
                    {
                        sessionDrive = (string)regKey.GetValue("session_drive", string.Empty);
                        sessionIndex = (int)regKey.GetValue("session_index", 0);
                    }
                }

                // The old boxes are discarded here, so the existing currentdrive no longer belongs
                // to DriveList until ReacquireDrive replaces it.
                DriveList.Children.Clear();

                string sessionsFolderOnCDrive = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.XDSessions);

                if (sessionsFolderOnCDrive != null && 0 < sessionsFolderOnCDrive.Length)
                {
                    sessionsFolderOnCDrive = sessionsFolderOnCDrive.Substring(Path.GetPathRoot(sessionsFolderOnCDrive).Length); //remove "c:\\"                
                }
                else
                {
                    sessionsFolderOnCDrive = "Sessions\\";
                }

                foreach (DriveInfo drive in DiskManager.Inst.GetWritableDrives((long)0, false, true))
                {
                    OpenSession_850Control driveListBox = new OpenSession_850Control();
                    driveListBox.Drive = drive.Name;

                    // Each box gets 32 units of bottom spacing. The last one is reset to zero
                    // below.
                    driveListBox.Margin = new Thickness(0, 0, 0, 32);
                    driveListBox.ItemClicked += ItemClicked;
                    driveListBox.ItemDeleteClicked += ItemDeleteClicked;
                    driveListBox.ItemRenameClicked += ItemRenameClicked;
                    driveListBox.RestoreSessionClicked += RestoreSessionClicked;
                    DriveList.Children.Add(driveListBox);

                    // Deselect everything in the drive.
                    driveListBox.TheOpenSessionBox.SelectedIndex = -1;

                    // The saved selection is applied only to the box whose drive name equals the
                    // saved drive, and only when the saved index is below that box's item count.
                    // The try/catch keeps a bad stored index from stopping the rebuild.
                    if (sessionDrive != string.Empty && driveListBox.Drive == sessionDrive && sessionIndex < driveListBox.TheOpenSessionBox.Items.Count)
                    {
                        try
                        {
                            driveListBox.TheOpenSessionBox.SelectedIndex = sessionIndex;
                            currentdrive = driveListBox;
                            SelectedSession = true;
                        }
                        catch (Exception) { } //value from registry caused an error
                    }
                }

                if (DriveList.Children.Count > 0)
                { //last box should be 'full height'
                    OpenSession_850Control op = DriveList.Children[DriveList.Children.Count - 1] as OpenSession_850Control;

                    if (op != null)
                    {
                        op.Margin = new Thickness(0, 0, 0, 0);
                    }
                }

                // With no restored selection, NextDrive lands on the first box. For a null
                // currentdrive this is direct. For a stale box, IndexOf returns -1, and -1 + 1
                // gives index 0. SelectNext then selects an item in it.
                if (!SelectedSession)
                { //select first item if no open/saved item is cached from app last used
                    NextDrive();
                    SelectNext();
                }

                ConnectEvents();
                Mouse.OverrideCursor = null;
            }
            // Runs outside the lock. It swaps a stale currentdrive for the new box with the same
            // drive letter, or falls back to the first box.
            ReacquireDrive();
            NumSessions = 0;
            if(DriveList.Children.Count > 0)
            {
                foreach (OpenSession_850Control op in DriveList.Children)
                {
                    if(op != null)
                    {
                        NumSessions += op.NumSessions;
                    }
                }
            }
        }

        private void OnDriveFocused(object sender, EventArgs e)
        {
            OpenSession_850Control driveListBox = sender as OpenSession_850Control;
            if (driveListBox != null)
            {
                SelectDrive(driveListBox);
            }
        }

        /// <summary>
        /// Only the chosen box keeps a selection; every box with a different drive letter is
        /// cleared.
        /// </summary>
        public void SelectDrive(OpenSession_850Control s)
        {
            currentdrive = s;
            // Deselect everything in the other drives.
            foreach (OpenSession_850Control driveListBox in DriveList.Children)
            {
                if (driveListBox.GetDriveLetter() != s.GetDriveLetter())
                {
                    driveListBox.DeselectAll();
                }
            }
        }

        /// <summary>
        /// The argument only has to contain a box's drive name. For example, a full path starting
        /// with "D:\" selects the box whose Drive is "D:\". The first box that matches wins.
        /// </summary>
        public void SelectDrive(string DriveLetter)
        {
            if (string.IsNullOrEmpty(DriveLetter))
            {
                return;
            }

            foreach (OpenSession_850Control driveListBox in DriveList.Children)
            {
                if (DriveLetter.Contains(driveListBox.Drive))
                {
                    SelectDrive(driveListBox);
                    return;
                }
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            DriveSessions_Control driveSessionUserControl = sender as DriveSessions_Control;
            if (driveSessionUserControl != null)
            {
                driveSessionUserControl.ConnectEvents();
            }
        }

        /// <summary>
        /// Shows the no-drives panel instead of the scroll viewer when the list is empty. Otherwise
        /// it rebinds each box. The remove-then-add pairs keep a handler from being attached twice,
        /// even though RefreshList has already added these handlers and OnLoaded calls this again.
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
            NoDrives_grid.Visibility = Visibility.Collapsed;
            ScrollViewer_850.Visibility = Visibility.Visible;
            UpdateLayout();

            foreach (OpenSession_850Control driveListBox in DriveList.Children)
            {
                driveListBox.ItemClicked -= ItemClicked;
                driveListBox.ItemDeleteClicked -= ItemDeleteClicked;
                driveListBox.ItemRenameClicked -= ItemRenameClicked;
                driveListBox.RestoreSessionClicked -= RestoreSessionClicked;

                driveListBox.GotGeneralFocus -= OnDriveFocused;

                driveListBox.ItemClicked += ItemClicked;
                driveListBox.ItemDeleteClicked += ItemDeleteClicked;
                driveListBox.ItemRenameClicked += ItemRenameClicked;
                driveListBox.RestoreSessionClicked += RestoreSessionClicked;

                driveListBox.GotGeneralFocus += OnDriveFocused;

                driveListBox.ConnectEvents();
            }
        }

        /// <summary>
        /// Moves forward one box and wraps around. With three boxes and the current one at index 2,
        /// the computed index 3 is past the end, so the first box is chosen. The old box is
        /// deselected first, except when there was none.
        /// </summary>
        public void NextDrive()
        {
            if (DriveList.Children.Count < 1) { return; }

            if (currentdrive == null)
            {
                currentdrive = DriveList.Children[0] as OpenSession_850Control;
                return;
            }
            currentdrive.DeselectAll();
            int index = (DriveList.Children.IndexOf(currentdrive)) + 1;

            if (index > DriveList.Children.Count - 1)
            {
                currentdrive = DriveList.Children[0] as OpenSession_850Control;
                return;
            }
            currentdrive = DriveList.Children[index] as OpenSession_850Control;
        }

        /// <summary>
        /// Mirror of NextDrive. A null current box starts at the last box, and stepping back from
        /// the first box wraps to the last.
        /// </summary>
        public void PreviousDrive()
        {
            if (DriveList.Children.Count < 1) { return; }

            if (currentdrive == null)
            {
                currentdrive = DriveList.Children[DriveList.Children.Count - 1] as OpenSession_850Control;
                return;
            }
            currentdrive.DeselectAll();
            int index = (DriveList.Children.IndexOf(currentdrive)) - 1;

            if (index < 0)
            {
                currentdrive = DriveList.Children[DriveList.Children.Count - 1] as OpenSession_850Control;
                return;
            }
            currentdrive = DriveList.Children[index] as OpenSession_850Control;
        }

        public void ReacquireDrive()
        {
            if (DriveList.Children.Count < 1) { return; }

            if (currentdrive != null)
            {
                foreach (OpenSession_850Control driveListBox in DriveList.Children)
                {
                    //check for disconnection
                    if (currentdrive.GetDriveLetter() == driveListBox.GetDriveLetter())
                    {
                        currentdrive = driveListBox;
                        return;
                    }
                }
            }
            currentdrive = DriveList.Children[0] as OpenSession_850Control;
        }

        public bool HandlesHorizontalKeyboard
        {
            get { return false; }
        }

        /// <summary>
        /// Always reports true. Setting it to either value advances the selection one step.
        /// </summary>
        public bool IsSelected
        {
            get { return true; }
            set { SelectNext(); }
        }

        /// <summary>
        /// Moves to the next box when the current selection is already on the last item. For
        /// example, with NumItems 4 and SelectedIndex 3, the test 3 + 1 &gt; 3 holds. The box then
        /// selects its next item. Returns false only when there are no drives.
        /// </summary>
        public bool SelectNext()
        {
            if (DriveList.Children.Count < 1) { return false; }

            if (currentdrive == null)
            {
                NextDrive();
            }
            else if (currentdrive.SelectedIndex + 1 > currentdrive.NumItems - 1)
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
        /// Scrolls as little as possible rather than centring. If the selected item's top is above
        /// the viewport, its top is aligned with the viewport top. If its bottom is below, the view
        /// moves down by the overflow. For example, offset 100 with viewport 300 gives a bottom
        /// edge of 400; an item ending at 450 scrolls the view to 150. With no selected item, the
        /// item's position reads as 0, so the view scrolls to the top.
        /// </summary>
        private void CenterView()
        {
            double scrollableHeight = ScrollViewer_850.ScrollableHeight;

            double top = ScrollViewer_850.VerticalOffset;
            double bottom = top + ScrollViewer_850.ViewportHeight;

            double extentheight = ScrollViewer_850.ExtentHeight;
            double viewportHeight = ScrollViewer_850.ViewportHeight;

            #region center
            ListBoxItem s = currentdrive.TheOpenSessionBox.SelectedItem as ListBoxItem;
            Point pt;
            pt = s == null ? new Point(0, 0) : s.TranslatePoint(new Point(0, 0), DriveList);
            double selectionTop = pt.Y;

            double selectionBottom = pt.Y + (s == null ? 0 : s.ActualHeight);

            if (selectionTop < top)
            {
                ScrollViewer_850.ScrollToVerticalOffset(selectionTop);
            }
            else if (selectionBottom > bottom)
            {
                double addAmmount = selectionBottom - bottom;
                ScrollViewer_850.ScrollToVerticalOffset(top + addAmmount);
            }
            #endregion
        }

        /// <summary>
        /// Moves to the previous box when SelectedIndex - 1 is below zero, which includes the first
        /// item and no selection (-1). The box then selects its previous item.
        /// </summary>
        public bool SelectPrevious()
        {
            if (DriveList.Children.Count < 1) { return false; }

            if (currentdrive == null)
            {
                PreviousDrive();
            }
            else if (currentdrive.SelectedIndex - 1 < 0)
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
        /// Points navigation at the first box and lets SelectNext choose the item.
        /// </summary>
        public bool SelectFirst()
        {
            if (DriveList.Children.Count < 1) { return false; }

            currentdrive = DriveList.Children[0] as OpenSession_850Control;
            return SelectNext();
        }

        /// <summary>
        /// After SelectFirst, PreviousDrive wraps from the first box to the last one, deselecting
        /// the first. For example, with boxes C, D and E, the selection ends on the last item of E.
        /// </summary>
        public bool SelectLast()
        {
            if (DriveList.Children.Count < 1) { return false; }

            SelectFirst();
            PreviousDrive();
            if (currentdrive != null)
            {
                currentdrive.SelectLast();
                CenterView();
            }
            return true;
        }

        /// <summary>
        /// The current box is cleared before the rebuild so that the rebuild chooses the selection
        /// again, from the registry or from the first drive.
        /// </summary>
        private void UpdateEvent(object sender, EventArgs e)
        {
            currentdrive = null;
            RefreshList();
        }

        private void ScrollViewer_850_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (DriveList.Children.Count < 1) { return; }
            // Marking the event handled stops the ScrollViewer's own wheel scrolling, so only the
            // offset below applies.
            e.Handled = true;

            ScrollViewer scrollViewer = sender as ScrollViewer;

            if (scrollViewer != null)
            {
                // Uses integer division and reverses the sign. A wheel delta of 120 becomes -30,
                // so the view moves 30 units toward the top.
                double nextScrollOffSet = scrollViewer.VerticalOffset + ((e.Delta * -1) / 4);
                scrollViewer.ScrollToVerticalOffset(nextScrollOffSet);
            }
        }

        private void ScrollViewer_850_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Swallowing the right-button press keeps it from reaching the scroll viewer and the
            // session boxes.
            e.Handled = true;
        }
    }
}
