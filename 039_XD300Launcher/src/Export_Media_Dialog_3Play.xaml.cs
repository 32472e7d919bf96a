/*
 * Builds and runs a queue of media export jobs in a custom-chromed WPF dialog. Clips picked in a
 * separate picker become RenderTask rows, each with a destination, target and preset that can be
 * set per row or for the whole multi-selection. The constructor reads the session format, the
 * preset folder and the user's last choices, which become the defaults for every new task. For
 * multi-angle clips, in and out points are snapped to the nearest frame in a per-file index,
 * loaded once and cached. Export starts up to MAXRENDERS conversions, and RenderComplete starts
 * the next waiting one as each finishes. A message hook keeps the window from being dragged past
 * the primary screen's right edge, and border rectangles resize the window through system
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;



using Components.UI;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Localization;
using Components.UI.WindowedControls;
using Components.UI.Config;
using System.Text.RegularExpressions;
using Components.UI.Styles;
using Modules2.Replay.WPF;
using Framework.Publishing.Descriptors;

namespace XD300_Launcher {
public partial class Export_Media_Dialog_3Play : Window {
	#region Render Functions
	public Framework.UI.Admin.ProductConfig ProductConfig
	{
		get;
		set;
	}
	public string LauncherPath
	{
		get;
		set;
	}
	public string SessionPath
	{
		get;
		set;
	}
	public string SessionName
	{
		get;
		set;
	}
	/// <summary>
	/// Destination handed to each new task and updated whenever a folder is picked; the constructor
	/// sets it to the newest remembered folder, or to the browse shortcut folder plus "Exports"
	/// when none remain.
	/// </summary>
	public string PreviousDestination
	{
		get;
		set;
	}
	/// <summary>
	/// Preset name, as a RenderPreset's ToString text, passed to each new RenderTask; seeded from
	/// the user's LastFormat setting and replaced by OnFormatSelected.
	/// </summary>
	public string PreviousPreset
	{
		get;
		set;
	}
	/// <summary>
	/// Target passed to each new RenderTask; seeded from the user's LastTarget setting and replaced
	/// by OnTargetSelected and OnFormatSelected.
	/// </summary>
	public string PreviousTarget
	{
		get;
		set;
	}
	/// <summary>
	/// Dependency-property wrappers so XAML bindings see changes; SetButtons is the method that
	/// assigns CancelEnable, ExportEnable and AddFilesEnable.
	/// </summary>
	public bool CancelEnable
	{
		get
		{
			return (bool)GetValue(CancelEnableProperty);
		}
		set
		{
			SetValue(CancelEnableProperty, value);
		}
	}
	public bool ExportEnable
	{
		get
		{
			return (bool)GetValue(ExportEnableProperty);
		}
		set
		{
			SetValue(ExportEnableProperty, value);
		}
	}
	public bool AddFilesEnable
	{
		get
		{
			return (bool)GetValue(AddFilesEnableProperty);
		}
		set
		{
			SetValue(AddFilesEnableProperty, value);
		}
	}
	/// <summary>
	/// Copied into each task's ClipHandles just before that task's conversion starts, in both
	/// Export_Click and RenderComplete, so a change takes effect for tasks not yet started;
	/// defaults to 4.0.
	/// </summary>
	public double ClipHandle
	{
		get
		{
			return (double)GetValue(ClipHandleProperty);
		}
		set
		{
			SetValue(ClipHandleProperty, value);
		}
	}
	#endregion
	/// <summary>
	/// Defaults are false, false and true, so on open Add Files is the only one of the three
	/// actions enabled.
	/// </summary>
	public static readonly DependencyProperty CancelEnableProperty = DependencyProperty.RegisterAttached("CancelEnable",
		typeof(bool), typeof(Export_Media_Dialog_3Play), new UIPropertyMetadata(false));
	public static readonly DependencyProperty ExportEnableProperty = DependencyProperty.RegisterAttached("ExportEnable",
		typeof(bool), typeof(Export_Media_Dialog_3Play), new UIPropertyMetadata(false));
	public static readonly DependencyProperty AddFilesEnableProperty = DependencyProperty.RegisterAttached("AddFilesEnable",
		typeof(bool), typeof(Export_Media_Dialog_3Play), new UIPropertyMetadata(true));
	public static readonly DependencyProperty ClipHandleProperty = DependencyProperty.Register("ClipHandle",
		typeof(double), typeof(Export_Media_Dialog_3Play), new UIPropertyMetadata(4.0));

	private IntPtr retInt = IntPtr.Zero;
	/// <summary>
	/// Win32 WM_SYSCOMMAND, used by ResizeWindow to start a native resize.
	/// </summary>
	private const int WM_SYSCOMMAND = 0x0112;
	private HwndSource hwndSource;
	/// <summary>
	/// 70 is 0x46, the Win32 WM_WINDOWPOSCHANGING message, sent before the window moves with the
	/// proposed position in a WINDOWPOS pointed to by lParam.
	/// </summary>
	private const int WINDOWPOSCHANGING = 70;


	#region WinProc
	/// <summary>
	/// Managed mirror of the native WINDOWPOS; sequential layout and this field order must match
	/// the native struct so PtrToStructure and StructureToPtr read and write the right fields.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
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

	/// <summary>
	/// Hooked in InitializeWindowSource. Only the position-changing message is acted on: the
	/// proposed left edge is capped so the window cannot go past the primary screen's right edge.
	/// </summary>
	private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
	{
		switch(msg)
		{

			case WM_SYSCOMMAND:
				break;
			case WINDOWPOSCHANGING:
				WINDOWPOS wp = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
				// Example: on a 1920-wide primary screen with Width 800, nMaxX is 1120, so a drag
				// proposing x = 1300 is rewritten to 1120 in the native struct.
				int nMaxX = Convert.ToInt32(System.Windows.SystemParameters.PrimaryScreenWidth - (this.Width));
				if(wp.x >= nMaxX) {
					wp.x = nMaxX;
					Marshal.StructureToPtr(wp, lParam, true);
					handled = true;

					//Keep mouse within the screen...  
					nMaxX = Convert.ToInt32(SystemParameters.PrimaryScreenWidth - 16);
					// With the window pinned, the cursor is held at least 16 units inside the
					// right edge; on a 1920 screen a cursor at 1915 is moved to 1904.
					System.Drawing.Point pt = System.Windows.Forms.Cursor.Position;
					if(pt.X >= nMaxX) {
						pt.X = nMaxX;
						System.Windows.Forms.Cursor.Position = pt;
					}
				}


				break;
		}
		// Always returns zero; the clamp takes effect by rewriting the struct in lParam, not
		// through the return value.
		return IntPtr.Zero;
	}
	#endregion

	#region Resize support
	/// <summary>
	/// 61440 is 0xF000, the Win32 SC_SIZE command, and adding the enum value 1 to 8 picks the edge
	/// or corner to drag, as in the WMSZ codes. Needs hwndSource, which is only set once
	/// SourceInitialized has fired.
	/// </summary>
	private void ResizeWindow(ResizeDirection direction)
	{
		NativeMethods.SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (int)(61440 + direction), IntPtr.Zero);
	}
	/// <summary>
	/// Polls once a second during a resize so the cursor can be reset to an arrow after the button
	/// is released.
	/// </summary>
	private DispatcherTimer MouseTimer = new DispatcherTimer();
	/// <summary>
	/// Limits the cursor to the primary screen bounds and, once the left button is up, stops
	/// polling and restores the arrow.
	/// </summary>
	private void ResetCursor(object sender, MouseEventArgs e)
	{
		System.Windows.Forms.Cursor.Clip = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
		if(Mouse.LeftButton != MouseButtonState.Pressed) {
			MouseTimer.Stop();
			Cursor = Cursors.Arrow; // small hack to make sure the cursor is reset.
		}
	}
	/// <summary>
	/// Keeps polling while the left button is held; on release, stops the timer and puts back the
	/// arrow cursor.
	/// </summary>
	private void MouseTimerEvent(object sender, EventArgs e)
	{
		if(Mouse.LeftButton != MouseButtonState.Pressed) {
			MouseTimer.Stop();
			Cursor = Cursors.Arrow; // small hack to make sure the cursor is reset.
		}
		else
			MouseTimer.Start();

	}

	/// <summary>
	/// Handles a press on a border rectangle: picks the edge or corner under the pointer, shows the
	/// matching cursor and hands the drag to a native resize.
	/// </summary>
	private void Resize(object sender, MouseButtonEventArgs e)
	{
		if(sender is System.Windows.Shapes.Rectangle) {
			MouseTimer.Stop();
			MouseTimer.Tick += new EventHandler(MouseTimerEvent);
			MouseTimer.Interval = new TimeSpan(0, 0, 1);
			MouseTimer.Start();

			// The position is relative to the window while the bounds come from the rectangle's
			// size, so the zones line up when the rectangle covers the whole window.
			Point position = e.GetPosition(this);
			double _RectBorderHeight = ((System.Windows.Shapes.Rectangle)sender).ActualHeight;
			double _RectBorderWidth = ((System.Windows.Shapes.Rectangle)sender).ActualWidth;
			// The press zone is 10 units deep, twice the 5 units DisplayResizeCursor uses for the
			// hover cursor. Corners are tested first, so a point inside both a corner and an edge
			// resizes diagonally.
			double _nDefaultBorderThickness = 10;

			if(position.X <= _nDefaultBorderThickness && position.Y <= _nDefaultBorderThickness) {
				Cursor = Cursors.SizeNWSE;
				this.ResizeWindow(ResizeDirection.TopLeft);
			}
			else if(position.X >= _RectBorderWidth - _nDefaultBorderThickness && position.Y <= _nDefaultBorderThickness) {
				Cursor = Cursors.SizeNESW;
				this.ResizeWindow(ResizeDirection.TopRight);
			}
			else if(position.X <= _nDefaultBorderThickness && position.Y >= _RectBorderHeight - _nDefaultBorderThickness) {
				Cursor = Cursors.SizeNESW;
				this.ResizeWindow(ResizeDirection.BottomLeft);
			}
			else if(position.X >= _RectBorderWidth - _nDefaultBorderThickness && position.Y >= _RectBorderHeight - _nDefaultBorderThickness) {
				Cursor = Cursors.SizeNWSE;
				this.ResizeWindow(ResizeDirection.BottomRight);
			}
			else if(((position.X > _nDefaultBorderThickness) && (position.X > _nDefaultBorderThickness)) &&
				(position.Y <= _nDefaultBorderThickness)) {
				Cursor = Cursors.SizeNS;
				this.ResizeWindow(ResizeDirection.Top);
			}
			else if(((position.X > _nDefaultBorderThickness) && (position.X > _nDefaultBorderThickness)) &&
				(position.Y >= _RectBorderHeight - _nDefaultBorderThickness)) {
				Cursor = Cursors.SizeNS;
				this.ResizeWindow(ResizeDirection.Bottom);
			}
			else if((position.X <= _nDefaultBorderThickness && position.Y > _nDefaultBorderThickness) &&
				(position.Y < _RectBorderHeight - _nDefaultBorderThickness)) {
				Cursor = Cursors.SizeWE;
				this.ResizeWindow(ResizeDirection.Left);
			}
			else if((position.X >= _RectBorderWidth - _nDefaultBorderThickness && position.Y > _nDefaultBorderThickness) &&
				(position.Y < _RectBorderHeight - _nDefaultBorderThickness)) {
				Cursor = Cursors.SizeWE;
				this.ResizeWindow(ResizeDirection.Right);
			}
		}
	}

	/// <summary>
	/// Hover counterpart of Resize: sets the same cursors over the same zones, 5 units deep,
	/// without starting a resize. A point outside every zone leaves the cursor unchanged.
	/// </summary>
	private void DisplayResizeCursor(object sender, MouseEventArgs e)
	{
		if(sender is System.Windows.Shapes.Rectangle) {
			Point position = e.GetPosition(this);
			double nRectBorderHeight = ((System.Windows.Shapes.Rectangle)sender).ActualHeight;
			double nRectBorderWidth = ((System.Windows.Shapes.Rectangle)sender).ActualWidth;
			double nDefaultBorderThickness = 5;

			if(position.X <= nDefaultBorderThickness && position.Y <= nDefaultBorderThickness) {
				Cursor = Cursors.SizeNWSE;
			}
			else if(position.X >= nRectBorderWidth - nDefaultBorderThickness && position.Y <= nDefaultBorderThickness) {
				Cursor = Cursors.SizeNESW;
			}
			else if(position.X <= nDefaultBorderThickness && position.Y >= nRectBorderHeight - nDefaultBorderThickness) {
				Cursor = Cursors.SizeNESW;
			}
			else if(position.X >= nRectBorderWidth - nDefaultBorderThickness && position.Y >= nRectBorderHeight - nDefaultBorderThickness) {
				Cursor = Cursors.SizeNWSE;
			}
			else if(((position.X > nDefaultBorderThickness) && (position.X > nDefaultBorderThickness)) && (position.Y <= nDefaultBorderThickness)) {
				Cursor = Cursors.SizeNS;
			}
			else if(((position.X > nDefaultBorderThickness) && (position.X > nDefaultBorderThickness)) &&
				(position.Y >= nRectBorderHeight - nDefaultBorderThickness)) {
				Cursor = Cursors.SizeNS;
			}
			else if((position.X <= nDefaultBorderThickness && position.Y > nDefaultBorderThickness) &&
				(position.Y < nRectBorderHeight - nDefaultBorderThickness)) {
				Cursor = Cursors.SizeWE;
			}
			else if((position.X >= nRectBorderWidth - nDefaultBorderThickness && position.Y > nDefaultBorderThickness) &&
				(position.Y < nRectBorderHeight - nDefaultBorderThickness)) {
				Cursor = Cursors.SizeWE;
			}
		}
	}


	/// <summary>
	/// Values 1 to 8 are added to SC_SIZE in ResizeWindow, so the numbers, not just the names, must
	/// stay as they are.
	/// </summary>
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
	#endregion

#region Window Move
	/// <summary>
	/// DragMove runs a move loop that returns once the button is released; a double-click then
	/// switches between Maximized and Normal.
	/// </summary>
	private void WindowMove_DragHandler(object sender, MouseButtonEventArgs e)
	{
		if(Mouse.LeftButton == MouseButtonState.Pressed) {
			this.DragMove();
			if(e.ClickCount == 2) {
				if(this.WindowState == WindowState.Normal) {
					WindowState = WindowState.Maximized;
				}
				else {
					WindowState = WindowState.Normal;
				}
			}
		}
	}

	#endregion
	/// <summary>
	/// Order matters here: SessionFormat and PalSession must be set before any task is built, and
	/// presetsdir must be set before GetRenderFormats reads it.
	/// </summary>
	public Export_Media_Dialog_3Play()
	{
		InitializeComponent();

		string exepath = Assembly.GetExecutingAssembly().Location;

		//use the session's format setting to weed out conflicting
		//settings in the previous presets file. if the session is
		//interlaced then it is unlikely to be possible to reformat
		//a progressive clip, however if a session is progressive
		//its possible to reformat an interlaced clip.
		//also apply to palness of session
		SessionFormat = SessionHandler.GetSessionHandler().GetAttribute("format");
		// PalSession becomes true only when the session has a format whose encoding_system
		// attribute contains "pal" in any case; a missing format or attribute leaves it false.
		PalSession = false;

		if(!string.IsNullOrEmpty(SessionFormat)) {
			XElement format = RetrieveFormat.Retrieve(SessionFormat);
			if(format != null &&
				format.Attribute("encoding_system") != null &&
				format.Attribute("encoding_system").Value.ToLower().Contains("pal"))
				PalSession = true;
		}

		// Looks first for an "Export Presets" folder next to the assembly's parent folder.
		presetsdir = Path.GetDirectoryName(exepath) + "\\..\\Export Presets\\";

		
		// If that folder is missing, it falls back to an "Export Presets" folder beside the
		// assembly, whether or not that one exists; GetRenderFormats then loads nothing.
		if(!Directory.Exists(presetsdir)) {
			exepath = Assembly.GetExecutingAssembly().Location;
			presetsdir = Path.GetDirectoryName(exepath) + "\\Export Presets\\";


		}


		// The ListView is bound to tasks, so adding or removing tasks updates the rows directly.
		tasks = new ObservableCollection<RenderTask>();
		listView.ItemsSource = tasks;

		GetRenderFormats();

		PreviousTarget = string.Empty;
		// Empty or missing stored values leave the defaults as empty strings rather than null.
		string _lastTarget = UserHandler.GetUserHandler().GetAttribute("LastTarget", "ExportMedia_Settings");
		if(!string.IsNullOrEmpty(_lastTarget))
			PreviousTarget = _lastTarget;

		PreviousPreset = string.Empty;
		string _lastPreset = UserHandler.GetUserHandler().GetAttribute("LastFormat", "ExportMedia_Settings");
		if(!string.IsNullOrEmpty(_lastPreset))
			PreviousPreset = _lastPreset;

		#region Load previous user Dest Paths

		// Reads RecentDestination0, RecentDestination1 and so on until the first missing or empty
		// entry. Despite its name, noMoreFolders stays true while entries keep appearing.
		int folderCount = 0;
		bool noMoreFolders = true;
		while(noMoreFolders) {
			string folder = UserHandler.GetUserHandler().GetAttribute("RecentDestination" + folderCount.ToString(), "ExportMedia_Settings");
			if((folder == null) || (folder == String.Empty)) {
				noMoreFolders = false;
			}
			else {
				// Folders that no longer exist, or repeat an earlier entry, are dropped, so a gap
				// from a deleted folder does not stop the scan but a missing key does.
				if(Directory.Exists(folder) && (!MRUdestinations.Contains(folder)))
					MRUdestinations.Add(folder);
			}

			folderCount++;
		}

		// The newest remembered folder becomes the default destination for new tasks.
		if(MRUdestinations.Count > 0)
			PreviousDestination = MRUdestinations.First();
		else
			PreviousDestination = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Browse) + @"Exports";

		#endregion
		// The native handle does not exist yet in the constructor, so hooking WndProc waits for
		// SourceInitialized.
		this.SourceInitialized += InitializeWindowSource;
	}


	/// <summary>
	/// Most-recent-first list of destination folders, capped at 5 by AddMRUdestination and used to
	/// rebuild the destination drop-down.
	/// </summary>
	public ObservableCollection<string> MRUdestinations = new ObservableCollection<string>();
	public ObservableCollection<object> RenderPresets;
	private string presetsdir = "";

	
	/// <summary>
	/// Sets hwndSource, which ResizeWindow depends on, and installs WndProc so the right-edge clamp
	/// runs.
	/// </summary>
	private void InitializeWindowSource(object sender, EventArgs e)
	{
		hwndSource = PresentationSource.FromVisual(sender as System.Windows.Media.Visual) as HwndSource;
		hwndSource.AddHook(WndProc);

	}

	#region Control Events
	/// <summary>
	/// Clears the selection so the combobox never shows a chosen item; the actual choice is handled
	/// by OnDestinationSelect on the item's mouse-up.
	/// </summary>
	private void DestinationChanged(object sender, SelectionChangedEventArgs e)
	{
		ComboBox cb = sender as ComboBox;
		if(cb == null)
			return;
		cb.SelectedIndex = -1;
	}

	/// <summary>
	/// when a different destination path is selected for in the main window.
	/// </summary>
	/// <param name="sender">the combobox UI</param>
	/// <param name="e">the event args</param>
	private void OnDestinationSelect(object sender, RoutedEventArgs e)
	{
		// Each item's Tag is the RenderTask of its row, copied from the combobox's Tag in
		// MenuItem_PreviewMouseLeftButtonDown.
		ComboBoxItem item = sender as ComboBoxItem;
		if(item == null)
			return;

		// The Browse entry is recognised by the name given to it when the drop-down was built.
		if(item.Name == "BrowseMenuItem") {
			RenderTask rt = item.Tag as RenderTask;
			if(rt == null)
				return;

			int index = tasks.IndexOf(rt);
			if(index < 0)
				return;

			RenderTask task = tasks[index];

			System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
			// Cancelling the folder dialog leaves the task and defaults untouched.
			if(dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
				PreviousDestination = dlg.SelectedPath;
				AddMRUdestination(PreviousDestination);
				task.Destination = PreviousDestination;
				task.Status = RenderStatus.Waiting;

				ListViewItem listViewItem = listView.ItemContainerGenerator.ContainerFromItem(task) as ListViewItem;
				// If the edited row is part of a selection of two or more, every selected task
				// that is not exporting gets the same destination and returns to Waiting.
				if(listViewItem != null && listViewItem.IsSelected && listView.SelectedItems.Count > 1) {
					foreach(RenderTask selectedTask in listView.SelectedItems) {
						if(selectedTask == null)
							continue;
						if(selectedTask.Status == RenderStatus.Exporting)
							continue;
						index = tasks.IndexOf(selectedTask);
						if(index > -1) {
							task = tasks[index];
							task.Destination = PreviousDestination;
							task.Status = RenderStatus.Waiting;
						}
					}
				}
				SetButtons();
			}
		}
		else {
			RenderTask rt = item.Tag as RenderTask;
			if(rt == null)
				return;

			int index = tasks.IndexOf(rt);
			if(index < 0)
				return;

			RenderTask task = tasks[index];

			// A remembered folder that has since been deleted is ignored, leaving the task
			// unchanged.
			string destination = item.Content as string;
			if(destination == null || destination == string.Empty || !Directory.Exists(destination))
				return;

			PreviousDestination = destination;
			AddMRUdestination(PreviousDestination);
			task.Destination = PreviousDestination;
			task.Status = RenderStatus.Waiting;
			ListViewItem listViewItem = listView.ItemContainerGenerator.ContainerFromItem(task) as ListViewItem;
			if(listViewItem != null && listViewItem.IsSelected && listView.SelectedItems.Count > 1) {
				foreach(RenderTask selectedTask in listView.SelectedItems) {
					if(selectedTask == null)
						continue;
					if(selectedTask.Status == RenderStatus.Exporting)
						continue;
					index = tasks.IndexOf(selectedTask);
					if(index > -1) {
						task = tasks[index];
						task.Destination = PreviousDestination;
						task.Status = RenderStatus.Waiting;
					}
				}
			}
			SetButtons();
		}
	}
	/// <summary>
	/// Rebuilds the destination drop-down on each press so it reflects the current MRU list, in the
	/// order: folders, a separator if any exist, then Browse.
	/// </summary>
	private void MenuItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		if(e.Source.GetType() == typeof(ComboBox)) {
			ComboBox combobox = e.Source as ComboBox;
			if(combobox == null)
				return;

			if(combobox.Name == "DestinationCombobox") {
				//Clear out comboboxItems for a repopulate
				combobox.Items.Clear();

				#region Existing MRU Destinations
				// Each item carries the row's RenderTask in Tag so OnDestinationSelect knows which
				// task to update.
				foreach(string mruDestination in MRUdestinations) {
					ComboBoxItem dynamicItem = new ComboBoxItem();
					dynamicItem.PreviewMouseLeftButtonUp += OnDestinationSelect;
					dynamicItem.Tag = combobox.Tag;
					dynamicItem.Content = mruDestination;
					combobox.Items.Add(dynamicItem);
				}
				#endregion
				#region Separator
				if(MRUdestinations.Count > 0) {
					Separator sep = new Separator();
					combobox.Items.Add(sep);
				}
				#endregion
				#region Add Browse Option
				// The name BrowseMenuItem is what OnDestinationSelect checks to open the folder
				// dialog.
				ComboBoxItem browseItem = new ComboBoxItem();
				browseItem.Name = "BrowseMenuItem";
				browseItem.PreviewMouseLeftButtonUp += OnDestinationSelect;
				browseItem.Tag = combobox.Tag;
				browseItem.Content = LocalizedString.GetStringResource("Browse");
				combobox.Items.Add(browseItem);
				#endregion
			}
		}
	}
	#endregion
	#region Destination MRU

	/// <summary>
	/// Moves or inserts the folder to the front and trims the list to 5. Example: with [A,B,C,D,E],
	/// adding F gives [F,A,B,C,D]; adding C instead gives [C,A,B,D,E].
	/// </summary>
	public void AddMRUdestination(string newfile)
	{
		if(MRUdestinations.Contains(newfile))
			MRUdestinations.Remove(newfile);
		MRUdestinations.Insert(0, newfile);
		while(MRUdestinations.Count > 5)
			MRUdestinations.Remove(MRUdestinations.Last());
	}
	#endregion
	/// <summary>
	/// Clips the cursor to the primary screen and attaches drag-and-drop row handling to the list.
	/// </summary>
	private void OnLoaded(object sender, RoutedEventArgs e)
	{
		System.Windows.Forms.Cursor.Clip = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
		

		dragMgr = new ListViewDragDropManager<RenderTask>(listView);
		listView.DragEnter += OnListViewDragEnter;
		listView.Drop += OnListViewDrop;
	}

	#region Playback and Buttons

	/// <summary>
	/// Starts conversions for tasks in ReadyToConvert, at most MAXRENDERS at once. Example: with 10
	/// ready tasks, 7 start now and RenderComplete starts the other 3 one at a time as running
	/// tasks finish.
	/// </summary>
	private void Export_Click(object sender, RoutedEventArgs e)
	{
		int renderOrder = 0;
		m_totallength = new TimeSpan();

		foreach(RenderTask rt in tasks) {
			if(rt.Status == RenderStatus.ReadyToConvert)
				renderOrder++;
		}
		// maxRenders counts down as tasks start; the loop stops when it reaches zero.
		int maxRenders = Math.Min(MAXRENDERS, renderOrder);

		if(renderOrder > 0) {
			foreach(RenderTask rt in tasks) {
				if(rt.Status == RenderStatus.ReadyToConvert) {
					rt.ClipHandles = ClipHandle;
					// m_totallength is reset each click and sums only the durations of tasks
					// started by this click.
					m_totallength += rt.m_duration;
					IsExporting = true;
					rt.DoConversion();
					maxRenders--;
					if(maxRenders < 1)
						break;
				}
			}
		}
		SetButtons();
	}

	/// <summary>
	/// Cancels every task currently exporting. Clearing IsExporting afterwards stops RenderComplete
	/// from starting further waiting tasks.
	/// </summary>
	private void Cancel_Click(object sender, RoutedEventArgs e)
	{
		if(IsExporting) {
			foreach(RenderTask rt in tasks) {
				if(rt.Status == RenderStatus.Exporting)
					rt.CancelConversion();
			}
		}

		IsExporting = false;
		SetButtons();
	}

	TimeSpan m_totallength = new TimeSpan();
	/// <summary>
	/// Converts the given timecode to its nearest ancestor in the specified index.
	/// </summary>
	/// <param name="index">A reverse lookup index for frames sorted by ascending timecode.</param>
	/// <param name="timeCode">The timecode of the frame in seconds.</param>
	/// <returns>The timecode of the nearest ancestor.</returns>
	private double GetAdjustedEndPoint<T, U>(Index<T, U> index, double timeCode) 
		where T : struct
		where U : struct, IIndexItem {
		// With an empty index the time is returned unchanged.
		if(index.Items.Count == 0)
			return timeCode;

		// Seconds are converted to TimeSpan ticks (10,000,000 per second) to match the index's
		// TimeCode units.
		long ticks = (long)(timeCode * TimeSpan.TicksPerSecond);
		// Builds a probe item from the tick count; U must have a constructor taking one long, or
		// this throws.
		U item = (U)Activator.CreateInstance(typeof(U), new object[] { ticks });
		int i = index.Items.BinarySearch(item);
		// A negative result is the complement of the insertion point, and the nearer-neighbour
		// check below can step back.
		if(i < 0) {
			i = ~i;
		}

		// A time past the last entry uses the last entry, a time before the first uses the first,
		// and otherwise the nearer neighbour wins. Example: entries at 0, 400000 and 800000 ticks
		// and a time of 0.05 s (500000) give insertion point 2; 400000 is nearer, so i becomes 1.
		if(i == index.Items.Count) {
			i--; // fix index because we know the item is smaller than the last item 
			//since i > Items.Count
		}
		else if(i == 0) {
			//the first item in the index is used as it is
		}
		else if(index.Items[i].TimeCode != ticks) {
			//the frame is not in the lookup table, so use
			//whichever neighbouring item is nearer

			if(Math.Abs(index.Items[i - 1].TimeCode - ticks) < Math.Abs(index.Items[i].TimeCode - ticks))
				i--;
		}

		// For MPEG items the stored PTS is replaced by the frame position divided by the header
		// frame rate: i = 1 at 25 fps gives 400000 ticks, so 0.04 s is returned.
		long pts = index.Items[i].PTS;

		if(index.Items[i] is MpgItem) {
			MpgHeader m = (MpgHeader)(object)index.Header;
			pts = (long)(((double)i * TimeSpan.TicksPerSecond) / m.FrameRate);
		}
		return (double)pts / TimeSpan.TicksPerSecond;
	}

	/// <summary>
	/// Header plus the list of frame entries for one media file. The struct is copied when
	/// returned, but the copies share the same Items list.
	/// </summary>
	struct Index<T, U>
		where T : struct
		where U : struct, IIndexItem {
		public T Header;
		public List<U> Items;
	}

	/// <summary>
	/// Cap on conversions started by one Export click; later ones start one per completion in
	/// RenderComplete.
	/// </summary>
	const int MAXRENDERS = 7;
	const int MAXMRUDEST = 5;

	/// <summary>
	/// Returns the cached index for the path, loading and caching it on first use. The key is
	/// lowercased, so paths differing only in case share one entry.
	/// </summary>
	private bool GetIndex<T, U>(string path, Dictionary<string, Index<T, U>> indexes, out Index<T, U> index)
		where T : struct
		where U : struct, IIndexItem {
		path = path.ToLower();
		if(!indexes.ContainsKey(path)) {
			index = new Index<T, U>() {
				Header = new T(),
				Items = new List<U>()
			};
			// A failed load returns false without caching, so the next call for that path tries to
			// load again.
			if(!IndexLoader.Load(path, ref index.Header, index.Items, int.MaxValue)) {
				return false;
			}
			indexes.Add(path, index);
		}
		else {
			index = indexes[path];
		}
		return true;
	}

	/// <summary>
	/// Extends the endpoints to the nearest ancestor to make the selections
	/// sample accurate.
	/// </summary>
	/// <param name="path">The path in the AVFChunk file (path + AVFChunk name).</param>
	/// <param name="indexes">A reference to a cache of indexes.</param>
	/// <param name="inTimeCode">The incoming timecode in seconds.</param>
	/// <param name="outTimeCode">The outgoing timecode in seconds.</param>
	private void AdjustEndPoints<T, U>(string path, Dictionary<string, Index<T, U>> indexes,
		ref double inTimeCode, ref double outTimeCode)
		where T : struct
		where U : struct, IIndexItem {
		Index<T, U> index;
		if(!GetIndex(path, indexes, out index))
			return;
		inTimeCode = GetAdjustedEndPoint(index, inTimeCode);
		outTimeCode = GetAdjustedEndPoint(index, outTimeCode);
	}

	/// <summary>
	/// Returns the frame rate stored in an MPEG or MOV index header, or estFrameRate when the index
	/// cannot be loaded or has another header type.
	/// </summary>
	private double GetFrameRate<T, U>(string path, Dictionary<string, Index<T, U>> indexes, double estFrameRate)
		where T : struct
		where U : struct, IIndexItem {
		Index<T, U> index;
		if(!GetIndex(path, indexes, out index))
			return estFrameRate;
		if(index.Header is MpgHeader) {
			return ((MpgHeader)(object)index.Header).FrameRate;
		}
		else if(index.Header is MovHeader) {
			return ((MovHeader)(object)index.Header).FrameRate;
		}
		return estFrameRate;
	}

	/// <summary>
	/// Makes an alias usable in a file name. Example: "Cam  A/ B" loses the slash to become "Cam  A
	/// B", then whitespace is condensed and trimmed to "Cam A B".
	/// </summary>
	string GetFormattedFileName(string fileName)
	{
		//strip off invalid characters
		foreach(char invalidChar in Path.GetInvalidFileNameChars()) {
			fileName = fileName.Replace(invalidChar.ToString(), "");
		}

		//condense whitespace to a single space
		//trim leading and trailing space
		return Regex.Replace(fileName, @"\s+", " ").Trim();
	}

	/// <summary>
	/// Opens the clip picker and adds one task per selected clip, or per selected angle, using the
	/// current default destination, target and preset.
	/// </summary>
	private void AddFiles_Click(object sender, RoutedEventArgs e)
	{
		ExportDataGrid dlg = new ExportDataGrid();
		dlg.Owner = this;
		if(dlg.ShowDialog() != true)
			return;

		Components.UI.Config.Config2.Show show = dlg.SessionShow;
		System.Collections.Generic.List<SelectedClip> clips = dlg.SelectedClips;
		// Nothing is added if the picker was cancelled, returned no show or selected no clips.
		if(show == null || clips.Count == 0)
			return;

		//because we have just read in the path of the media files
		//from the session file, we have the path to the original online media
		//however we may have moved our drives to a different mapping
		//on this system and need to update our shortcut paths as a result

		show.ValidateDrives();

		//now the shortcuts have been fixed up to reflect the current mapping
		//we can now calculate the full file paths to the media files

		//get a list of all the paths for each proxy media file
		//for this show and the clips selected for export
		Dictionary<int, string> mediaFiles = dlg.GetRecordPaths(show);



		System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;

		// progressiveMedia is true only when a session format is known and has no lowercase "i";
		// with no session format it stays false. It applies only to angle tasks.
		bool progressiveMedia = false;


		//use the session's format setting to weed out conflicting
		//settings in the previous presets file. if the session is
		//interlaced then it is unlikely to be possible to reformat
		//a progressive clip, however if a session is progressive
		//its possible to reformat an interlaced clip.
		if(!string.IsNullOrEmpty(SessionFormat)) {
			progressiveMedia = !SessionFormat.Contains("i");
		}

		foreach(SelectedClip selection in clips) {
			// A clip with no selected angles is exported from its own FilePath with a 0 angle
			// argument.
			if(selection.SelectedAngles.Count == 0) {
				double inTC = selection.Clip.InTC;

				// In is made relative to the clip's start, and out is taken before clamping.
				// Example: InTC 12.5, StartTC 10 and Duration 4 give 2.5 to 6.5; InTC 8 gives in
				// -2, out 2, then in is clamped to 0.
				double adjusted_in = (inTC - selection.Clip.StartTC);
				double dur = selection.Clip.Duration;
				double adjusted_out = adjusted_in + dur;
				if(adjusted_in < 0.0)
					adjusted_in = 0.0;

				string fileName = Path.GetFileNameWithoutExtension(selection.Clip.FilePath);
				#region Create Render Task List
				RenderTask task = new RenderTask(selection.Clip.FilePath, PreviousDestination,
				   fileName, presetsdir, SessionFormat, PalSession,
				   PreviousTarget, PreviousPreset, selection.Clip, selection.SelectedAngles.Count);

				task.StartTimecode = adjusted_in;
				task.InPoint = adjusted_in;
				task.OutPoint = adjusted_out;
				// Whole-clip tasks are always marked progressive, whatever the session format is.
				task.Progressive = true;
				task.OnExportComplete += RenderComplete;

				tasks.Add(task);
				SetButtons();

				#endregion
			}
			else {
				foreach(int proxyIndex in selection.SelectedAngles) {
					if(mediaFiles.ContainsKey(proxyIndex)) {
						// Angles with no media path are skipped silently. The alias is cleaned by
						// GetFormattedFileName, and if nothing is left the camera-number form is
						// used.
						string description = selection.Clip.Aliases[proxyIndex];
						if(!string.IsNullOrEmpty(description)) {
							description = GetFormattedFileName(description);
						}

						string fileName;
						// Example: ParentId 3, Id 7 and angle index 0 give "3-7_Cam_1"; with alias
						// "Wide" the name is "3-7_Wide_1". The angle number is one-based.
						if(string.IsNullOrEmpty(description)) {
							fileName = string.Format("{0}-{1}_Cam_{2}",
								selection.Clip.ParentId, selection.Clip.Id, proxyIndex + 1);
						}
						else {
							fileName = string.Format("{0}-{1}_{2}_{3}",
								selection.Clip.ParentId, selection.Clip.Id,
								description, proxyIndex + 1);
						}

						string file = mediaFiles[proxyIndex];
						// The media path holds "%d" where the clip's track number goes.
						file = file.Replace("%d", selection.Clip.TrackNum.ToString());

						double inTC = selection.Clip.InTC;
						double outTC = selection.Clip.OutTC;
						double frameRate = selection.Clip.FrameRate;

						// Only .mpg and .mov paths, matched case-sensitively, get frame-snapped
						// end points and an index frame rate; other files keep the clip's own
						// times and rate.
						if(file.EndsWith(".mpg")) {
							AdjustEndPoints(file + ":Mpeg_LiveIndex24", m_MpgIndexes, ref inTC, ref outTC);
							//mpg indexes always store the frame rate.
							frameRate = GetFrameRate(file + ":Mpeg_LiveIndex24", m_MpgIndexes, frameRate);
						}
						else if(file.EndsWith(".mov")) {
							//mov indexes don't always store the frame rate.
							AdjustEndPoints(file + ":VideoIndex2", m_MovIndexes, ref inTC, ref outTC);
							frameRate = GetFrameRate(file + ":VideoIndex2", m_MovIndexes, frameRate);
						}
						#region Create Render Task List
						RenderTask task = new RenderTask(file, PreviousDestination, fileName,
						presetsdir, SessionFormat, PalSession, PreviousTarget, PreviousPreset,
						selection.Clip, proxyIndex);
						// StartTimecode keeps the unsnapped InTC, while InPoint and OutPoint take
						// the snapped values.
						task.StartTimecode = selection.Clip.InTC;
						task.FrameRate = frameRate;
						task.InPoint = inTC;
						task.OutPoint = outTC;
						task.Progressive = progressiveMedia;
						task.OnExportComplete += RenderComplete;

						tasks.Add(task);
						SetButtons();
						#endregion
					}
				}
			}
		}

		System.Windows.Input.Mouse.OverrideCursor = null;
	}

	/// <summary>
	/// Loads every .pst file in presetsdir as an XML-serialized RenderPreset. A file that fails to
	/// open or deserialize is skipped, so a broken preset just does not appear.
	/// </summary>
	private void GetRenderFormats()
	{
		RenderPresets = new ObservableCollection<object>();
		XmlSerializer xs = new XmlSerializer(typeof(RenderPreset));

		if(Directory.Exists(presetsdir)) {
			foreach(var file in Directory.GetFiles(presetsdir, "*.pst")) {
				try {
					FileStream f = System.IO.File.OpenRead(file);
					RenderPreset s = xs.Deserialize(f) as RenderPreset;
					f.Close();
					RenderPresets.Add(s);
				}
				catch(Exception) {
				}
			}
		}
	}

	/// <summary>
	/// Recomputes every button state from tasks, the selection and IsExporting; called after any
	/// change to these.
	/// </summary>
	private void SetButtons()
	{
		int pendingExportCount = 0;

		foreach(RenderTask rt in tasks) {
			// A task counts as exportable only if it is ReadyToConvert, has a non-empty
			// destination and has a preset.
			if((rt.Status == RenderStatus.ReadyToConvert) &&
				(rt.Destination != string.Empty) &&
				(rt.SelectedPreset != null)) {
				pendingExportCount++;
			}
		}

		// Export is on only when something is exportable and nothing is running; Cancel and Add
		// Files are exact opposites driven by IsExporting.
		if((pendingExportCount > 0) && (!IsExporting))
			ExportEnable = true;
		else
			ExportEnable = false;

		if(IsExporting) {
			CancelEnable = true;
			AddFilesEnable = false;
			Duplicate_Button.IsEnabled = false;
		}
		else // not exporting
		{
			CancelEnable = false;
			AddFilesEnable = true;
		}

		// Duplicate needs a selection and no export in progress. Remove needs a selection with no
		// selected task currently exporting.
		if(listView.SelectedItems.Count > 0) {
			if(IsExporting) {
				Duplicate_Button.IsEnabled = false;
			}
			else {
				Duplicate_Button.IsEnabled = true;
			}

			bool selected_exporting = false;
			foreach(RenderTask rel in listView.SelectedItems) {
				if(rel.Status == RenderStatus.Exporting)
					selected_exporting = true;
			}
			if(selected_exporting) {
				Remove_Button.IsEnabled = false;
			}
			else {
				Remove_Button.IsEnabled = true;
			}
		}
		else {
			Duplicate_Button.IsEnabled = false;

			Remove_Button.IsEnabled = false;

		}
	}
	#endregion

	#region Renderings
	List<RenderTask> m_renders = new List<RenderTask>();

	#region MRU Index Cache
	Dictionary<string, Index<MpgHeader, MpgItem>> m_MpgIndexes
		= new Dictionary<string, Index<MpgHeader, MpgItem>>();
	Dictionary<string, Index<MovHeader, MovItem>> m_MovIndexes
		= new Dictionary<string, Index<MovHeader, MovItem>>();
	#endregion

	#endregion
	#region MultiSelection
	private void listView_KeyUp(object sender, KeyEventArgs e)
	{
		switch(e.Key) {
			#region Delete
			case Key.Delete:
				// The selection is copied first because removing a task from tasks also drops it
				// from SelectedItems, which would break enumeration of it. Tasks that are
				// exporting stay in the list.
				Collection<RenderTask> tasksToRemove = new Collection<RenderTask>();
				foreach(object task in listView.SelectedItems) {
					RenderTask rt = task as RenderTask;
					if(rt == null)
						continue;

					tasksToRemove.Add(rt);
				}
				foreach(RenderTask reference in tasksToRemove) {
					if(reference.Status != RenderStatus.Exporting)
						tasks.Remove(reference);
				}
				SetButtons();
				break;
			#endregion
		}
	}

	#endregion
	#region DragDrop events
	/// <summary>
	/// Marks every drag over the list as a move; ListViewDragDropManager does the reordering.
	/// </summary>
	private void OnListViewDragEnter(object sender, DragEventArgs e)
	{
		e.Effects = DragDropEffects.Move;
	}

	private void OnListViewDrop(object sender, DragEventArgs e)
	{
		if(e.Effects == DragDropEffects.None)
			return;

		e.Data.GetData(typeof(RenderTask));
	}
	#endregion

	/// <summary>
	/// Applies the chosen target to the row's task, and to the other selected tasks that are not
	/// exporting if the row is selected, and records it as the default for new tasks.
	/// </summary>
	private void OnTargetSelected(object sender, SelectionChangedEventArgs e)
	{
		// m_BlockSelection stops re-entry while tasks are being updated; every exit path must
		// clear it, or all later target and format choices would be ignored.
		if(m_BlockSelection)
			return;

		m_BlockSelection = true;

		ComboBox cb = sender as ComboBox;
		if(cb == null) {
			m_BlockSelection = false;
			return;
		}

		string target = cb.SelectedItem as string;
		if(string.IsNullOrEmpty(target)) {
			m_BlockSelection = false;
			return;
		}
		// The default target changes even if the task lookup below fails.
		PreviousTarget = target;

		RenderTask rt = cb.Tag as RenderTask;
		if(rt == null) {
			m_BlockSelection = false;
			return;
		}

		int index = tasks.IndexOf(rt);
		if(index < 0) {
			m_BlockSelection = false;
			return;
		}

		rt.SelectedTarget = target;
		rt.Status = RenderStatus.Waiting;

		// The combobox sits inside a row, so the row's container is found by walking up the visual
		// tree.
		ListViewItem listViewItem = FindVisualParent<ListViewItem>(cb);
		// Here any selection count above zero is enough, unlike the destination handler which
		// needs two or more.
		if(listViewItem != null && listViewItem.IsSelected && listView.SelectedItems.Count > 0) {
			foreach(RenderTask selectedTask in listView.SelectedItems) {
				if(selectedTask == null)
					continue;
				if(selectedTask.Status == RenderStatus.Exporting)
					continue;
				index = tasks.IndexOf(selectedTask);
				if(index > -1) {
					RenderTask task = tasks[index];
					task.SelectedTarget = target;
					task.Status = RenderStatus.Waiting;
				}
			}
		}
		// Cleared at the end so the next user choice is handled.
		m_BlockSelection = false;
	}

	/// <summary>
	/// Same flow as OnTargetSelected but for the preset, with the same m_BlockSelection rule on
	/// every exit path.
	/// </summary>
	private void OnFormatSelected(object sender, SelectionChangedEventArgs e)
	{
		if(m_BlockSelection)
			return;

		m_BlockSelection = true;
		ComboBox cb = sender as ComboBox;
		if(cb == null) {
			m_BlockSelection = false;
			return;
		}

		RenderPreset rf = cb.SelectedItem as RenderPreset;
		if(rf == null) {
			m_BlockSelection = false;
			return;
		}

		// Stored as the preset's ToString text because that is the form the RenderTask constructor
		// takes.
		PreviousPreset = rf.ToString();

		RenderTask rt = cb.Tag as RenderTask;
		if(rt == null) {
			m_BlockSelection = false;
			return;
		}

		// The row's current target also becomes the default, so new tasks get the pair last used
		// together.
		PreviousTarget = rt.SelectedTarget;

		int index = tasks.IndexOf(rt);
		if(index < 0) {
			m_BlockSelection = false;
			return;
		}

		rt.SelectedPreset = rf;
		rt.Status = RenderStatus.Waiting;

		ListViewItem listViewItem = FindVisualParent<ListViewItem>(cb);
		if(listViewItem != null && listViewItem.IsSelected && listView.SelectedItems.Count > 0) {
			foreach(RenderTask selectedTask in listView.SelectedItems) {
				if(selectedTask == null)
					continue;
				if(selectedTask.Status == RenderStatus.Exporting)
					continue;
				index = tasks.IndexOf(selectedTask);
				if(index > -1) {
					RenderTask task = tasks[index];
					task.SelectedPreset = rf;
					task.Status = RenderStatus.Waiting;
				}
			}
		}
		m_BlockSelection = false;
	}


	private bool IsExporting = false;
	private bool PalSession;
	/// <summary>
	/// Walks up the visual tree one parent at a time and returns the nearest ancestor of type T, or
	/// null if the root is reached first.
	/// </summary>
	public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
	{
		DependencyObject parentObject = VisualTreeHelper.GetParent(child);

		//we've reached the end of the tree
		if(parentObject == null) return null;

		//check if the parent matches the type we're looking for
		T parent = parentObject as T;
		if(parent != null)
			return parent;
		else
			return FindVisualParent<T>(parentObject);
	}


	#region ListView Events
	private string SessionFormat = "";
	private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		SetButtons();
	}
	/// <summary>
	/// A click landing on the list's ScrollViewer, the empty area rather than a row, clears the
	/// selection.
	/// </summary>
	private void listView_PreviewMouseUp(object sender, MouseButtonEventArgs e)
	{
		if(e.OriginalSource.GetType() == typeof(ScrollViewer)) {
			listView.SelectedIndex = -1;
			e.Handled = true;
			SetButtons();
		}
	}
	#endregion
	/// <summary>
	/// Re-entry guard shared by OnTargetSelected and OnFormatSelected.
	/// </summary>
	private bool m_BlockSelection = false;

	#region Duplicate and Remove

	/// <summary>
	/// Adds a copy of each selected task at the end of the list, including tasks that are
	/// exporting.
	/// </summary>
	private void Duplicate_Button_Click(object sender, RoutedEventArgs e)
	{
		foreach(RenderTask rt in listView.SelectedItems) {
			// A null target or preset is passed as an empty string. Only the settings shown are
			// copied, so export progress is not carried over.
			RenderTask task = new RenderTask(rt.SrcFileName, rt.Destination, rt.DstFileName,
				presetsdir, SessionFormat, PalSession, rt.SelectedTarget ?? string.Empty,
				rt.SelectedPreset != null ? rt.SelectedPreset.ToString() : string.Empty, rt.SelectedClip, rt.CameraAngle);
			task.StartTimecode = rt.StartTimecode;
			task.FrameRate = rt.FrameRate;
			task.InPoint = rt.InPoint;
			task.OutPoint = rt.OutPoint;
			task.Progressive = rt.Progressive;
			task.OnExportComplete += RenderComplete;
			tasks.Add(task);
		}
		SetButtons();
	}

	/// <summary>
	/// Same rule as the Delete key: the selection is copied first, and tasks that are exporting are
	/// kept.
	/// </summary>
	private void Remove_Button_Click(object sender, RoutedEventArgs e)
	{
		Collection<RenderTask> tasksToRemove = new Collection<RenderTask>();
		foreach(object task in listView.SelectedItems) {
			RenderTask rt = task as RenderTask;
			if(rt == null)
				continue;
			tasksToRemove.Add(rt);
		}
		foreach(RenderTask task in tasksToRemove) {
			if(task.Status != RenderStatus.Exporting) {
				tasks.Remove(task);
			}
		}
		SetButtons();
	}
	#endregion

	private ObservableCollection<RenderTask> tasks;
	private ListViewDragDropManager<RenderTask> dragMgr;
	/// <summary>
	/// Serialises RenderComplete calls, which may arrive on different threads.
	/// </summary>
	private object locknewrender = new object();
	private void Close_Click(object sender, RoutedEventArgs e)
	{
		Close();
	}

	/// <summary>
	/// Called by each task's OnExportComplete: removes the task once it is Complete, starts at most
	/// one more waiting task, and ends the export when nothing is left running or waiting.
	/// </summary>
	private void RenderComplete(object sender, EventArgs e)
	{
		lock(locknewrender) { // render complete has the possibility of being on multiple threads.

			RenderTask rtdone = sender as RenderTask;
			if(rtdone != null) {
				// The removal is marshalled to the UI thread because tasks is bound to the
				// ListView.
				this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
					if(rtdone.Status == RenderStatus.Complete)
						tasks.Remove(rtdone);

				}));
			}

			if(IsExporting) {
				bool stillExporting = false;

				// Starting one task per completion keeps the number running at or below the count
				// Export_Click began with.
				foreach(RenderTask task in tasks) {
					if(task.Status == RenderStatus.ReadyToConvert) {
						task.ClipHandles = ClipHandle;
						stillExporting = true;
						task.DoConversion();
						break;
					}

					if(task.Status == RenderStatus.Exporting)
						stillExporting = true;
				}

				// When nothing is exporting or waiting, the export is over; the OK dialog appears
				// only if every task was removed as complete.
				if(!stillExporting) {
					IsExporting = false;
					if(tasks.Count == 0) {
						Window pop_ok = new OKDialog();
						pop_ok.Owner = this;
						pop_ok.ShowDialog();
					}
				}
			}
			SetButtons();
		}
	}


}
}
