/*
 * Runs a borderless WPF dialog that queues media files for import, starts the imports, cancels
 * them and removes finished ones. AddFiles_Click turns each picked file into an ImportTask that
 * shares one ImportConfig and reports back through RenderComplete. Import_Click starts up to
 * MAXRENDERS waiting tasks, and RenderComplete starts the next waiting one as each task finishes.
 * SetButtons recomputes the enable flags after every change to the list, the selection or
 * IsImporting. A Win32 message hook and border rectangles handle moving and resizing: the hook
 * stops the window moving past the right edge of the primary screen, and the rectangles start
 * system resizes.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using Microsoft.Win32;

using FrameWork.Win32Utilities;
using Components.UI.Styles;
using Components.UI.Config;

namespace XD300_Launcher
{
    public partial class Import_Media_Dialog : Window
    {
        #region Win32 externals
        
        /// <summary>
        /// Field order and types follow the Win32 WINDOWPOS structure, so Marshal.PtrToStructure
        /// can copy the block that a window-position message points to through lParam.
        /// </summary>
        internal struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public int flags;
        }

        const int WM_SYSCOMMAND = 0x0112;
        const int WINDOWPOSCHANGING = 70;

        /// <summary>
        /// Null until InitializeWindowSource runs on SourceInitialized; ResizeWindow sends its
        /// messages to this handle.
        /// </summary>
        private HwndSource hwndSource;

        /// <summary>
        /// Hook added in InitializeWindowSource; it sees every message to the window but acts only
        /// on WINDOWPOSCHANGING, and it always returns zero.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WINDOWPOSCHANGING)
            {
                WINDOWPOS pcs = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS)); //Retrieve reference to WINDOWPOS struct
                // Rightmost allowed left edge: with a 1920-wide screen and an 800-wide window,
                // maxX is 1120, so a proposed x of 1200 is pulled back to 1120.
                int maxX = Convert.ToInt32(SystemParameters.PrimaryScreenWidth - this.Width);
                if ((pcs.x >= maxX))
                {
                    pcs.x = maxX;
                    // pcs is a copy of the native data, so the clamped x only takes effect once it
                    // is written back to lParam.
                    Marshal.StructureToPtr(pcs, lParam, true);
                    handled = true;
                    // While the window is held at the edge, the cursor is also kept 16 units from
                    // the screen's right side (1904 on a 1920-wide screen).
                    maxX = Convert.ToInt32(SystemParameters.PrimaryScreenWidth - 16);
                    System.Drawing.Point CursorPos = System.Windows.Forms.Cursor.Position;
                    if (CursorPos.X >= maxX)
                    {
                        CursorPos.X = maxX;
                        System.Windows.Forms.Cursor.Position = CursorPos;
                    }
                }
            }
            return IntPtr.Zero;
        }

        private IntPtr retInt = IntPtr.Zero;

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Starts false; SetButtons sets it true only while IsImporting.
        /// </summary>
        public static readonly DependencyProperty CancelEnableProperty =
            DependencyProperty.RegisterAttached("CancelEnable", typeof(bool), typeof(Import_Media_Dialog), new UIPropertyMetadata(false));

        public bool CancelEnable
        {
            get { return (bool)GetValue(CancelEnableProperty); }
            set { SetValue(CancelEnableProperty, value); }
        }

        /// <summary>
        /// Starts false; SetButtons sets it true when at least one task is ready and nothing is
        /// importing.
        /// </summary>
        public static readonly DependencyProperty ImportEnableProperty =
               DependencyProperty.RegisterAttached("ImportEnable", typeof(bool), typeof(Import_Media_Dialog), new UIPropertyMetadata(false));

        public bool ImportEnable
        {
            get { return (bool)GetValue(ImportEnableProperty); }
            set { SetValue(ImportEnableProperty, value); }
        }

        /// <summary>
        /// Starts true; SetButtons makes it the inverse of IsImporting.
        /// </summary>
        public static readonly DependencyProperty AddFilesEnableProperty =
             DependencyProperty.RegisterAttached("AddFilesEnable", typeof(bool), typeof(Import_Media_Dialog), new UIPropertyMetadata(true));

        public bool AddFilesEnable
        {
            get { return (bool)GetValue(AddFilesEnableProperty); }
            set { SetValue(AddFilesEnableProperty, value); }
        }

        #endregion

        #region Local Vars

        /// <summary>
        /// Upper bound on how many waiting tasks Import_Click starts in one click.
        /// </summary>
        private const int MAXRENDERS = 7;
        private const int MAXMRUDEST = 5;
        /// <summary>
        /// Created in OnLoaded with the list view.
        /// </summary>
        private ListViewDragDropManager<ImportTask> dragMgr;

        /// <summary>
        /// Folder the file dialog opens in; read from the user settings in the constructor and
        /// replaced by the folder of the last file picked.
        /// </summary>
        public string PreviousLocation { get; set; }
        public ObservableCollection<Object> RenderPresets;

        #endregion

        /// <summary>
        /// Bound to listView in the constructor, so adding or removing tasks updates the list
        /// shown.
        /// </summary>
        ObservableCollection<ImportTask> tasks;
        /// <summary>
        /// Passed to every ImportTask that AddFiles_Click creates; defaults are used when no config
        /// file could be read.
        /// </summary>
        private ImportConfig m_importconfig;
        /// <summary>
        /// Polls the left mouse button once a second after a resize starts, so the cursor goes back
        /// to an arrow once the button is up.
        /// </summary>
        DispatcherTimer MouseTimer = new DispatcherTimer();
        object locknewrender = new object();
        List<ImportTask> m_renders = new List<ImportTask>();
        /// <summary>
        /// True from the first task Import_Click starts until Cancel_Click, or until RenderComplete
        /// finds no task waiting or importing.
        /// </summary>
        bool IsImporting = false;
        /// <summary>
        /// Reset on each Import_Click and then summed over the durations of the tasks that click
        /// started.
        /// </summary>
        private TimeSpan m_totallength = new TimeSpan();

        public enum ResizeDirection
        {
            Left = 1,
            Right = 2,
            Top = 3,
            TopLeft = 4,
            TopRight = 5,
            Bottom = 6,
            BottomLeft = 7,
            BottomRight = 8,
        }

        /// <summary>
        /// Starts a system resize: the direction value is added to 61440, so BottomRight (8) sends
        /// 61448 and Left (1) sends 61441.
        /// </summary>
        private void ResizeWindow(ResizeDirection direction)
        {
            NativeMethods.SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        /// <summary>
        /// Loads the import config, binds the task list, reads the saved folder and file-extension
        /// settings, and defers the message hook until the window has a handle.
        /// </summary>
        public Import_Media_Dialog()
        {
            InitializeComponent();

            // (1) read the import configuration from the first config folder that has one
            string folder = "";
            // Each config folder is tried in order; the first one holding import_cfg.xml ends the
            // search, whether or not it parses.
            string[] folders = DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.XD_CONFIG).ToArray();
            foreach (string f in folders)
            {
                folder = f + "\\import_cfg.xml";
                if (File.Exists(folder))
                {
                    try
                    {
                        System.Xml.Serialization.XmlSerializer xmlReader = new System.Xml.Serialization.XmlSerializer(typeof(ImportConfig));
                        FileStream fs = File.OpenRead(folder);
                        m_importconfig = xmlReader.Deserialize(fs) as ImportConfig;
                        fs.Close();
                        break;
                    }
                    catch
                    {
                        // A file that fails to deserialize gives null here, which the check below
                        // replaces with a default ImportConfig.
                        m_importconfig = null;
                        break;
                    }
                }
            }
            if (m_importconfig == null)
            {
                m_importconfig = new ImportConfig();
            }

            // Get the assembly
            string s = System.Reflection.Assembly.GetExecutingAssembly().Location;

            // We need a place to hold the import files
            tasks = new ObservableCollection<ImportTask>();

            // Set the list to the tasks list
            this.listView.ItemsSource = tasks;

            // Saved folder for the file dialog; AddFiles_Click checks it exists before using it.
            PreviousLocation = UserHandler.GetUserHandler().GetAttribute("PreviousLocation", "ImportMedia_Settings");
            if (PreviousLocation != null || PreviousLocation != String.Empty)
            {
                this.PreviousLocation = PreviousLocation;
            }

            // Initalize the extension association handler.
            string extensionsFile = Path.GetDirectoryName(s) + "\\Configuration\\filebrowser.xml";
            // The extensions file is looked up in a Configuration folder beside the running
            // assembly.
            FileBrowserHandler.GetFileBrowserHandler().ParseExtensionsXML(extensionsFile);

            // The HwndSource does not exist until SourceInitialized fires, so the hook cannot be
            // added in the constructor.
            this.SourceInitialized += new EventHandler(InitializeWindowSource);
        }

        private void InitializeWindowSource(object sender, EventArgs e)
        {
            // sender is this window, so this gives its own HwndSource.
            hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;

            // Add the hook for intercepting Windows messages.
            hwndSource.AddHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// Clears the combo box selection after every pick, so choosing the same entry again counts
        /// as a new change.
        /// </summary>
        private void DestinationChanged(object sender, SelectionChangedEventArgs e)
        {
            var cb = sender as ComboBox;
            if (cb == null)
                return;

            cb.SelectedIndex = -1;
        }

        #region Window Actions

        /// <summary>
        /// Confines the cursor to the primary screen, then sets up drag handling for the list once
        /// its visuals exist.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Set the mouse clipping rectangle to the bounds of the Screen
            System.Windows.Forms.Cursor.Clip = System.Windows.Forms.Screen.PrimaryScreen.Bounds;

            // Enable dragging of task items
            dragMgr = new ListViewDragDropManager<ImportTask>(this.listView);

            // Enter sets a Move effect; Drop returns early when the effect is None.
            this.listView.DragEnter += new DragEventHandler(OnListViewDragEnter);
            this.listView.Drop += new DragEventHandler(OnListViewDrop);
        }

        /// <summary>
        /// Counts every Waiting task, then starts them in list order up to the MAXRENDERS cap;
        /// RenderComplete starts the rest one at a time as running tasks end.
        /// </summary>
        private void Import_Click(object sender, RoutedEventArgs e)
        {
            int remaining = 0;
            m_totallength = new TimeSpan();

            // Count the remaining waiting catalyst items
            foreach (ImportTask rt in tasks)
            {
                if (rt.Status == ImportStatus.Waiting)
                {
                    remaining++;
                }
            }

            // With 10 waiting tasks this is 7: the first 7 start and 3 stay waiting; with 3
            // waiting, all 3 start.
            int numRenders = Math.Min(MAXRENDERS, remaining);
            if (remaining > 0)
            {
                foreach (ImportTask rt in tasks)
                {
                    if (rt.Status == ImportStatus.Waiting)
                    {
                        this.m_totallength += rt.m_duration;
                        // Set only when a task actually starts, so a click with nothing waiting
                        // leaves IsImporting false.
                        IsImporting = true;
                        rt.DoConversion();
                        numRenders--;
                        if (numRenders < 1)
                        {
                            break;
                        }
                    }
                }
            }

            SetButtons();
        }

        /// <summary>
        /// Cancels every task in the Importing state, then clears IsImporting.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (IsImporting)
            {
                foreach (ImportTask rt in tasks)
                {
                    if (rt.Status == ImportStatus.Importing)
                    {
                        rt.CancelConversion();
                    }
                }
            }
            // Cleared so that RenderComplete, when cancelled tasks report back, does not start any
            // further waiting tasks.
            IsImporting = false;

            SetButtons();
        }

        /// <summary>
        /// Raised by each task when its import ends: a completed task leaves the list, and while
        /// importing the next waiting task starts, so the number running stays as Import_Click
        /// set it. Tasks end on their own threads, so one completion is handled at a time.
        /// </summary>
        private void RenderComplete(object sender, EventArgs e)
        {
            lock (tasks)
            {
                ImportTask done = sender as ImportTask;
                // Only a task whose Status is Complete leaves the list; a task ending in any other
                // state stays visible.
                if (done != null && done.Status == ImportStatus.Complete)
                {
                    tasks.Remove(done);
                }

                if (IsImporting)
                {
                    bool stillImporting = false;
                    // Stops at the first Waiting task in list order and starts it; stillImporting
                    // also turns true if an Importing task appears before that point.
                    foreach (ImportTask task in tasks)
                    {
                        if (task.Status == ImportStatus.Waiting)
                        {
                            stillImporting = true;
                            task.DoConversion();
                            break;
                        }
                        if (task.Status == ImportStatus.Importing)
                        {
                            stillImporting = true;
                        }
                    }
                    // False only when the scan found no Waiting and no Importing task, which turns
                    // Cancel off and Import and AddFiles back on in SetButtons.
                    IsImporting = stillImporting;
                }
                SetButtons();
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        #region Add / Remove files
        
        /// <summary>
        /// Opens a multi-select file dialog and adds one waiting ImportTask per file picked; any
        /// exception is logged and leaves the list as built so far.
        /// </summary>
        private void AddFiles_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog1 = new Microsoft.Win32.OpenFileDialog();
                openFileDialog1.RestoreDirectory = false;
                // The saved folder is used only when it is set and still exists; otherwise the
                // dialog starts from an empty initial directory.
                if (!string.IsNullOrEmpty(this.PreviousLocation) && Directory.Exists(this.PreviousLocation))
                {
                    openFileDialog1.RestoreDirectory = true;
                    openFileDialog1.InitialDirectory = this.PreviousLocation;
                }
                else
                {
                    openFileDialog1.RestoreDirectory = false;
                    openFileDialog1.InitialDirectory = "";
                }
                openFileDialog1.DefaultExt = ".*";
                openFileDialog1.Filter = "All Files (.*)|*.*";
                openFileDialog1.Multiselect = true;

                if (openFileDialog1.ShowDialog() == true)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    foreach (string fileName in openFileDialog1.FileNames)
                    {
                        ImportTask task = new ImportTask(m_importconfig, fileName);
                        // Every task reports its end to RenderComplete, which removes it and keeps
                        // the import queue moving.
                        task.OnImportComplete += new EventHandler(this.RenderComplete);
                        tasks.Add(task);
                        this.SetButtons();
                        // Each file overwrites this, so with a multi-folder pick the last file's
                        // folder wins.
                        this.PreviousLocation = Path.GetDirectoryName(fileName);
                    }
                }
            }
            catch
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Couldn't resolve the path to previous import location", "WPF");
            }
            // Runs after the try block whether it succeeded, failed or the dialog was cancelled,
            // so the wait cursor never stays on.
            Mouse.OverrideCursor = null;
        }

        #endregion

        /// <summary>
        /// Recomputes the three enable properties and the Remove button from the task list, the
        /// selection and IsImporting.
        /// </summary>
        private void SetButtons()
        {
            int readyCount = 0;
            foreach (ImportTask rt in tasks)
            {
                // A task counts as ready only when it is Waiting, its Destination is not the empty
                // string and a preset is selected.
                if ((rt.Status == ImportStatus.Waiting) && (rt.Destination != String.Empty) && (rt.SelectedPreset != null))
                {
                    readyCount++;
                }
            }

            // Import stays off while importing, even if more tasks are ready.
            if ((readyCount > 0) && (!this.IsImporting))
            {
                this.ImportEnable = true;
            }
            else
            {
                this.ImportEnable = false;
            }

            if (this.IsImporting)
            {
                this.CancelEnable = true;
                this.AddFilesEnable = false;
            }
            else
            {
                this.CancelEnable = false;
                this.AddFilesEnable = true;
            }

            // Remove is on only when some rows are selected and none of them is Importing;
            // selecting three rows with one importing turns it off.
            if (this.listView.SelectedItems.Count > 0)
            {
                bool hasRemainders = false;
                foreach (var file in this.listView.SelectedItems)
                {
                    if (((ImportTask)file).Status == ImportStatus.Importing)
                    {
                        hasRemainders = true;
                    }
                }
                if (hasRemainders)
                {
                    this.Remove_Button.IsEnabled = false;
                }
                else
                {
                    this.Remove_Button.IsEnabled = true;
                }

            }
            else
            {
                this.Remove_Button.IsEnabled = false;
            }
        }

        /// <summary>
        /// Re-applies the primary-screen cursor clip and, once the button is up, stops the resize
        /// poll and restores the arrow.
        /// </summary>
        private void ResetCursor(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Set the mouse clipping rectangle to the bounds of the Screen
            System.Windows.Forms.Cursor.Clip = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                MouseTimer.Stop();
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Tick handler: keeps polling while the left button is held and restores the arrow once it
        /// is released.
        /// </summary>
        private void MouseTimerEvent(object sender, EventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                MouseTimer.Stop();
                this.Cursor = Cursors.Arrow;
            }
            else
            {
                MouseTimer.Start();
            }
        }

        /// <summary>
        /// Mouse-down on a border rectangle: picks the edge or corner within 10 units of the press
        /// point, sets the matching cursor and hands the drag to the system resize.
        /// </summary>
        private void Resize(object sender, MouseButtonEventArgs e)
        {
            if (sender is System.Windows.Shapes.Rectangle)
            {
                MouseTimer.Stop();
                // The Tick handler is subscribed on every press.
                MouseTimer.Tick += new EventHandler(MouseTimerEvent);
                MouseTimer.Interval = new TimeSpan(0, 0, 1);
                MouseTimer.Start();

                System.Windows.Shapes.Rectangle rect = sender as System.Windows.Shapes.Rectangle;
                // The position is relative to the window but is compared against the rectangle's
                // size, so the zones match the window edges when the rectangle spans the whole
                // window.
                var position = e.GetPosition(this);
                var height = rect.ActualHeight;
                var width = rect.ActualWidth;
                double sensitivity = 10;

                // Corners are tested before edges, so a point near both the top and left sides
                // resizes diagonally: with width 800, a press at (795, 3) takes the top-right
                // branch and sends 61445.
                if (position.X <= sensitivity && position.Y <= sensitivity)
                {
                    // Top left corner 
                    this.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                    ResizeWindow(ResizeDirection.TopLeft);
                }
                else if (position.X >= width - sensitivity && position.Y <= sensitivity)
                {
                    // Top right corner 
                    this.Cursor = System.Windows.Input.Cursors.SizeNESW;
                    ResizeWindow(ResizeDirection.TopRight);
                }
                else if (position.X <= sensitivity && position.Y >= height - sensitivity)
                {
                    // Bottom left corner 
                    this.Cursor = System.Windows.Input.Cursors.SizeNESW;
                    ResizeWindow(ResizeDirection.BottomLeft);
                }
                else if (position.X >= width - sensitivity && position.Y >= height - sensitivity)
                {
                    // Bottom right corner 
                    this.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                    ResizeWindow(ResizeDirection.BottomRight);
                }
                else if (position.X > sensitivity && position.X > sensitivity && position.Y <= sensitivity)
                {
                    // Top 
                    this.Cursor = System.Windows.Input.Cursors.SizeNS;
                    ResizeWindow(ResizeDirection.Top);
                }
                else if (position.X > sensitivity && position.X > sensitivity && position.Y >= height - sensitivity)
                {
                    // Bottom 
                    this.Cursor = System.Windows.Input.Cursors.SizeNS;
                    ResizeWindow(ResizeDirection.Bottom);
                }
                else if (position.X <= sensitivity && position.Y > sensitivity && position.Y < height - sensitivity)
                {
                    // Left
                    this.Cursor = System.Windows.Input.Cursors.SizeWE;
                    ResizeWindow(ResizeDirection.Left);
                }
                else if (position.X >= width - sensitivity && position.Y > sensitivity && position.Y < height - sensitivity)
                {
                    // Right
                    this.Cursor = System.Windows.Input.Cursors.SizeWE;
                    ResizeWindow(ResizeDirection.Right);
                }
            }
        }

        /// <summary>
        /// Mouse-move feedback only: the same zone tests as Resize, but it sets the cursor and
        /// starts no resize.
        /// </summary>
        private void DisplayResizeCursor(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is System.Windows.Shapes.Rectangle)
            {
                System.Windows.Shapes.Rectangle rect = sender as System.Windows.Shapes.Rectangle;
                var position = e.GetPosition(this);
                var height = rect.ActualHeight;
                var width = rect.ActualWidth;
                // Five units here against ten in Resize, so the hover zones are narrower than the
                // press zones.
                double sensitivity = 5;

                if (position.X <= sensitivity && position.Y <= sensitivity)
                {
                    // Top left corner
                    this.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                }
                else if (position.X >= width - sensitivity && position.Y <= sensitivity)
                {
                    // Top right corner
                    this.Cursor = System.Windows.Input.Cursors.SizeNESW;
                }
                else if (position.X <= sensitivity && position.Y >= height - sensitivity)
                {
                    // Bottom left corner 
                    this.Cursor = System.Windows.Input.Cursors.SizeNESW;
                }
                else if (position.X >= width - sensitivity && position.Y >= height - sensitivity)
                {
                    // Bottom right corner
                    this.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                }
                else if (position.X > sensitivity && position.X > sensitivity && position.Y <= sensitivity)
                {
                    // Top
                    this.Cursor = System.Windows.Input.Cursors.SizeNS;
                }
                else if (position.X > sensitivity && position.X > sensitivity && position.Y >= height - sensitivity)
                {
                    // Bottom
                    this.Cursor = System.Windows.Input.Cursors.SizeNS;
                }
                else if (position.X <= sensitivity && position.Y > sensitivity && position.Y < height - sensitivity)
                {
                    // Left
                    this.Cursor = System.Windows.Input.Cursors.SizeWE;
                }
                else if (position.X >= width - sensitivity && position.Y > sensitivity && position.Y < height - sensitivity)
                {
                    // Right
                    this.Cursor = System.Windows.Input.Cursors.SizeWE;
                }
            }
        }
        #region Drag and Drop

        /// <summary>
        /// Allow a Task item to be dragged onto a new location of the ListView.
        /// </summary>
        private void OnListViewDragEnter(object sender, DragEventArgs e)
        {
            // These Effects values are used in the drag source's 
            // GiveFeedback event handler to determine which cursor to display.
            e.Effects = DragDropEffects.Move;
        }

        /// <summary>
        /// Allow a Task item to be dragged onto a new location of the ListView.
        /// </summary>
        private void OnListViewDrop(object sender, DragEventArgs e)
        {
            // Returns when the drop carries no effect; otherwise it reads the dragged ImportTask.
            if (e.Effects == DragDropEffects.None)
                return;

            // Extract the data from the DataObject-Container into a ListViewItemDragData-Object
            ImportTask viewItemDragData = e.Data.GetData(typeof(ImportTask)) as ImportTask;
        }

        #endregion

        /// <summary>
        /// Drags the window while the left button is down, and a double click toggles between
        /// maximized and normal.
        /// </summary>
        private void WindowMove_DragHandler(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove requires the left button to be pressed, hence the check above; it
                // returns only when the drag ends, so the double-click test runs afterwards.
                this.DragMove();
                if (e.ClickCount == 2)
                {
                    if (this.WindowState == WindowState.Normal)
                    {
                        this.WindowState = WindowState.Maximized;
                    }
                    else
                    {
                        this.WindowState = WindowState.Normal;
                    }
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree from the child's parent and returns the nearest ancestor of
        /// type T, or null when the root is reached without a match; the child itself is never
        /// tested.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            // Get the parent object of the child.
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            // If the parent object is null, return null.

            if (parentObject == null)
                return null;

            // Try to cast the parent object to the desired type.
            T parent = parentObject as T;
            if (parent != null)
            {
                return parent;
            }
            else
            {
                // If the cast fails, continue the traversal up the visual tree.
                return FindVisualParent<T>(parentObject);
            }
        }

        /// <summary>
        /// Removes the selected tasks that are not importing, then refreshes the buttons.
        /// </summary>
        private void Remove_Button_Click(object sender, RoutedEventArgs e)
        {
            Collection<ImportTask> removeTasks = new Collection<ImportTask>();

            // The selection is copied first because removing items from tasks changes
            // SelectedItems, which is being enumerated.
            foreach (var item in this.listView.SelectedItems)
            {
                ImportTask view = item as ImportTask;
                if (view != null)
                {
                    removeTasks.Add(view);
                }
            }

            // Removed each view model
            foreach (var task in removeTasks)
            {
                // Importing tasks are skipped and stay in the list and in the selection.
                if (task.Status != ImportStatus.Importing)
                {
                    tasks.Remove(task);
                }
            }

            SetButtons();
        }

        /// <summary>
        /// The Delete key does the same as Remove_Button_Click: it copies the selection, then drops
        /// every selected task that is not importing.
        /// </summary>
        private void listView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                Collection<ImportTask> removeTasks = new Collection<ImportTask>();

                foreach (var item in this.listView.SelectedItems)
                {
                    ImportTask view = item as ImportTask;
                    if (view != null)
                    {
                        removeTasks.Add(view);
                    }
                }

                // Removed each view model
                foreach (var task in removeTasks)
                {
                    if (task.Status != ImportStatus.Importing)
                    {
                        tasks.Remove(task);
                    }
                }

                SetButtons();
            }
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetButtons();
        }

        /// <summary>
        /// A click that lands on the list's ScrollViewer rather than on a row clears the selection,
        /// and marking the event handled keeps it from going further.
        /// </summary>
        private void listView_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource.GetType() == typeof(ScrollViewer))
            {
                listView.SelectedIndex = -1;
                e.Handled = true;
                SetButtons();
            }

        }

    }
}
