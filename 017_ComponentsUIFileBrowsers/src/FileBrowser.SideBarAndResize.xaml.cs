using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.Services;
using Components.UI.WindowedControls;
using Framework.UI.Video;
using FrameWork.Win32Utilities;
using IWshRuntimeLibrary;
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Components.UI.Macros;
using WindowsInput;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Control = System.Windows.Controls.Control;
using DataFormats = System.Windows.DataFormats;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = System.Windows.DragEventArgs;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using ListView = System.Windows.Controls.ListView;
using ListViewItem = System.Windows.Controls.ListViewItem;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Thread = System.Threading.Thread;
using TreeView = System.Windows.Controls.TreeView;
using TreeViewItem = System.Windows.Controls.TreeViewItem;
#pragma warning disable 618

namespace Components.UI.FileBrowsers
{
	/// <summary>
	/// Interaction logic for FileBrowser.xaml
	/// </summary>
	public partial class FileBrowser : ModalWindow, IDisposable, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
	{
		public class TreeViewItemDataProcess : EventArgs
		{
			public enum ProcessData
			{
				Started,
				Completed
			}
			public string Path { get; set; }
			public ProcessData process;
		}

		public partial class CatTVINameFilesPerExpander
		{
			public List<string> ListOfKeys = new List<string>();
			public DirectoryProperties.ShortcutType TheCat { get; set; }
			public String InitDir { get; set; }
			public bool ProcessedAlready { get; set; }
			public String SideBarItemPath { get; set; }
			private Dictionary<string, NotifyCollectionChangedEventHandler> _notifyCollChgdEventHandlerDict;
			public ConcurrentDictionary<String, HashSet<String>> TheFilesPerExpander { get; set; }
			public ConcurrentDictionary<String, ThreadSafeObservableCollection<FileIconSource>> TheWBUSListPerExpander { get; set; }
			private int? _initProcessingComplete = 0;      // nullable INT*****

			ReaderWriterLockSlim CTFPErwLock = new ReaderWriterLockSlim();
			public FileBrowser.eCameFrom CameFrom { get; set; }
			public void AddFilePath(String Path)
			{
				if (ListOfKeys.Contains(Path))
					return;

				ListOfKeys.Add(Path);
				if (TheFilesPerExpander == null)
					TheFilesPerExpander = new ConcurrentDictionary<string, HashSet<String>>();
				TheFilesPerExpander.Init(Path);
				if (TheWBUSListPerExpander == null)
					TheWBUSListPerExpander = new ConcurrentDictionary<string, ThreadSafeObservableCollection<FileIconSource>>();
				if (!TheWBUSListPerExpander.ContainsKey(Path))
					TheWBUSListPerExpander.TryAdd(Path, new ThreadSafeObservableCollection<FileIconSource>());
			}
			public CatTVINameFilesPerExpander()
			{
				ProcessedAlready = false;
				_notifyCollChgdEventHandlerDict = new Dictionary<string, NotifyCollectionChangedEventHandler>(); 
			}

			public bool SubscribeToTheWBUSListPerExpander(string FolderName, Action<Object, NotifyCollectionChangedEventArgs> subscribeAction)
			{
				bool FoundObList = false;
				if (TheWBUSListPerExpander.TryGetValue(FolderName, out ThreadSafeObservableCollection<FileIconSource> value)&& !value.IsDisposed)
				{
					try
					{
						if (!_notifyCollChgdEventHandlerDict.ContainsKey(FolderName))
							value.CollectionChanged += _notifyCollChgdEventHandlerDict[FolderName] = new NotifyCollectionChangedEventHandler(subscribeAction);
					}
					catch
					{
					}
					FoundObList = true;
				}

				return FoundObList;
			}

			public void IncrementProcessingCounter()
			{
				if (CTFPErwLock != null)
				{
					using (CTFPErwLock.Write())
					{
						if ((_initProcessingComplete.HasValue))
						{
							ProcessedAlready = false;
							_initProcessingComplete = _initProcessingComplete + 1;
						}
					}
				}
			}

		}

		public string CaptureStills { get; set; }
		public string CaptureClips { get; set; }
		public string ImportClips { get; set; }
		public string ImportStills { get; set; }
		public string SavedStreams { get; set; }
		public List<String> CustomRecordings { get; set; }
		public List<String> NewlyReceivedClips { get; set; }
		public List<String> NewlyReceivedStills { get; set; }

		private Boolean FilterByFileName(Object lbitem)
		{
			FileIconSource fis = lbitem as FileIconSource;
			bool retval = System.IO.Path.GetFileName(fis.Filename.ToLower()).Contains(_filterText.ToString().ToLower());
			return retval;
		}

		private void Resize(object sender, MouseButtonEventArgs e)
		{
			TheFileBrowser.ModalCaptured = false;
			if (sender is Rectangle)
			{
				_mouseTimer.Stop();
				_mouseTimer.Tick += MouseTimerEvent;
				_mouseTimer.Interval = new TimeSpan(0, 0, seconds: 1);
				_mouseTimer.Start();
				var pos = e.GetPosition(this);
				var height = ((Rectangle) sender).ActualHeight;
				var width = ((Rectangle) sender).ActualWidth;
				var mousePosThreshold = 10.0;

				//TopLeft
				if ((pos.X <= mousePosThreshold) && (pos.Y <= mousePosThreshold))
				{
					Cursor = Cursors.SizeNWSE;
					ResizeWindow(ResizeDirection.TopLeft);
				}
				//TopRight
				else if ((pos.X >= (width - mousePosThreshold)) && (pos.Y <= mousePosThreshold))
				{
					Cursor = Cursors.SizeNESW;
					ResizeWindow(ResizeDirection.TopRight);
				}
				//BottomLeft
				else if ((pos.X <= mousePosThreshold) && pos.Y >= (height - mousePosThreshold))
				{
					Cursor = Cursors.SizeNESW;
					ResizeWindow(ResizeDirection.BottomLeft);
				}
				//BottomRight
				else if ((pos.X >= (width - mousePosThreshold)) && (pos.Y >= (height - mousePosThreshold)))
				{
					Cursor = Cursors.SizeNWSE;
					ResizeWindow(ResizeDirection.BottomRight);
				}
				//Top
				else if (pos.X > mousePosThreshold && pos.Y <= mousePosThreshold)
				{
					Cursor = Cursors.SizeNS;
					ResizeWindow(ResizeDirection.Top);
				}
				//Bottom
				else if (pos.X > mousePosThreshold && pos.Y >= (height - mousePosThreshold))
				{
					Cursor = Cursors.SizeNS;
					ResizeWindow(ResizeDirection.Bottom);
				}
				//Left
				else if (pos.X <= mousePosThreshold && pos.Y > mousePosThreshold && (pos.Y < height - mousePosThreshold))
				{
					Cursor = Cursors.SizeWE;
					ResizeWindow(ResizeDirection.Left);
				}
				//Right
				else if ((pos.X >= width - mousePosThreshold) && pos.Y > mousePosThreshold && (pos.Y < height - mousePosThreshold))
				{
					Cursor = Cursors.SizeWE;
					ResizeWindow(ResizeDirection.Right);
				}
				e.Handled = true;
			}
		}

		private void DisplayResizeCursor(object sender, MouseEventArgs e)
		{
			if (sender is Rectangle)
			{
				var pos = e.GetPosition(this);
				var height = ((Rectangle) sender).ActualHeight;
				var width = ((Rectangle) sender).ActualWidth;
				var mousePosThreshold = 5.0;

				//TopLeft
				if (pos.X <= mousePosThreshold && pos.Y <= mousePosThreshold)
				{
					Cursor = Cursors.SizeNWSE;
				}
				//TopRight
				else if (pos.X >= (width - mousePosThreshold) && pos.Y <= mousePosThreshold)
				{
					Cursor = Cursors.SizeNESW;
				}
				//BottomLeft
				else if (pos.X <= mousePosThreshold && pos.Y >= (height - mousePosThreshold))
				{
					Cursor = Cursors.SizeNESW;
				}
				//BottomRight
				else if ((pos.X >= (width - mousePosThreshold)) && (pos.Y >= (height - mousePosThreshold)))
				{
					Cursor = Cursors.SizeNWSE;
				}
				//Top
				else if (pos.X > mousePosThreshold && pos.X > mousePosThreshold && pos.Y <= mousePosThreshold)
				{
					Cursor = Cursors.SizeNS;
				}
				//Bottom
				else if (pos.X > mousePosThreshold && pos.Y >= (height - mousePosThreshold))
				{
					Cursor = Cursors.SizeNS;
				}
				//Left
				else if (pos.X <= mousePosThreshold && pos.Y > mousePosThreshold && (pos.Y < height - mousePosThreshold))
				{
					Cursor = Cursors.SizeWE;
				}
				//Right
				else if ((pos.X >= width - mousePosThreshold) && pos.Y > mousePosThreshold && (pos.Y < height - mousePosThreshold))
				{
					Cursor = Cursors.SizeWE;
				}
			}
		}

		public static Components.UI.Config.DirectoryProperties.ShortcutType ValidateCategoryEnum(Components.UI.Config.DirectoryProperties.ShortcutType value)
		{
			if (value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Review) ||
			    value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Import) ||
			    value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Grabs) ||
			    value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Scans) ||
			    value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Motions) ||
			    value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Masters) ||
			    value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Timelines) ||
			    value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Graphics) ||
			    value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Audios) ||
			    value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Captures) ||
			    value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Patterns))
			{

				return (Components.UI.Config.DirectoryProperties.ShortcutType) 9158783;
			}

			return value;
		}

		static public bool IsValidMediaBrowserCategory(Components.UI.Config.DirectoryProperties.ShortcutType value)
		{
			if (value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Review) ||
			    value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Import) ||
			    value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Grabs) ||
			    value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Scans) ||
			    value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Motions) ||
			    value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Masters) ||
			    value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Timelines) ||
			    value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Graphics) ||
			    value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Audios) ||
			    value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Captures) ||
			    value.HasFlag(Components.UI.Config.DirectoryProperties.ShortcutType.Patterns))
				return false;

			return true;
		}
		
		static internal bool FilterHiddenExtensions(string strExt)
		{
			return _isFiltering && DictOfFilterHiddenExtensions.Any(kv => kv.Value.Equals(strExt));
		}
		
		private void OpenLocationInBrowser_Click(Object zender, RoutedEventArgs ee)
		{
			var menuItem = zender as MenuItem;
			var menu = menuItem?.Parent as ContextMenu;
			if (menu != null)
			{
				var location = menu.DataContext as MediaLocation;
				OpenBrowser((location != null) ? location.Path : Environment.SpecialFolder.MyComputer.ToString());
			}
		}

		public IntPtr SwitcherWindowIntPrt { get; set; }
		public IntPtr PopupIntPrt { get; set; }
		internal InputSimulator TheInputSimulator { get; set; }

		internal void OnFileBrowserNewReceived(RecentFilesChangedEventArgs rfcea)
		{
			FileBrowserNewReceived?.Invoke(this, rfcea);
		}

		private void FileBrowser_FileBrowserNewReceived(object sender, RecentFilesChangedEventArgs e)
		{
			bool FB_First = ControlsHelper.FastEquals(UserHandlerFolder, SessionName);
			bool bMyTest = ControlsHelper.FastEquals(FolderName, "Recent") && CurrentCategory == DirectoryProperties.ShortcutType.Clips;
			bool bMyTestV = ControlsHelper.FastEquals(FolderName, "Recent") && CurrentCategory == DirectoryProperties.ShortcutType.Stills;
			CatTVINameFilesPerExpander catTVINamesPerExpander = null;
			String recentsPath = String.Empty;
			try
			{
				if ((FB_First && CurrentCategory == DirectoryProperties.ShortcutType.Clips) || bMyTest)
				{
					recentsPath = CaptureClips;
					if (SyncMotherListItemAndCategory() && LookUpMotherListBySideBarItemPath != null && LookUpMotherListBySideBarItemPath.Contains(SessionName))
					{
						catTVINamesPerExpander = LookUpMotherListBySideBarItemPath[SessionName].FirstOrDefault(CCC => CCC?.TheCat == DirectoryProperties.ShortcutType.Clips);
					}
				}
				else if ((FB_First && (CurrentCategory == DirectoryProperties.ShortcutType.Stills)) || bMyTestV)
				{
					recentsPath = CaptureStills;
					if (SyncMotherListItemAndCategory() && LookUpMotherListBySideBarItemPath != null && LookUpMotherListBySideBarItemPath.Contains(SessionName))
					{
						catTVINamesPerExpander = LookUpMotherListBySideBarItemPath[SessionName].FirstOrDefault(CCC => CCC?.TheCat == DirectoryProperties.ShortcutType.Stills);
					}
				}

				if (!String.IsNullOrEmpty(recentsPath) && DeferEventFBNewlyReceived != null && catTVINamesPerExpander != null)
				{
					DeferEventFBNewlyReceived.Defer(TimeSpan.FromMilliseconds(333.50), catTVINamesPerExpander, CurrentCategory, recentsPath);
				}
				if (_fileBrowserLoaded == false)
					_rfceaStored = e;
				else _rfceaStored = null;
			}
			catch (Exception ex)
			{
				Utilities.FrameworkDebugOutput(ex.ToString(), "MEDIA.BROWSER:FileBrowserNewReceived");
			}
		}

		private void SelectMediaLocation(MediaCategory category, MediaLocation location, bool updateList)
		{
			if (m_LastSelectedCategory != null && m_LastSelectedCategory != category)
			{
				m_LastSelectedCategory.SelectedLocation = null;
			}
			if (m_LastSelectedLocation == location)
			{
				return;
			}
			if (m_LastSelectedLocation != null)
			{
				m_LastSelectedCategory.ContainsSelection = false;
			}
			m_LastSelectedLocation = location;
			m_LastSelectedCategory = category;
			category.SelectedLocation = location;
			category.IsExpanded = true;
			category.ContainsSelection = true;
			CurrentCategory = category.Type;
			_category = CurrentCategory.ToString();
			if (updateList)
			{
				_listOfExpanders.ForEach(ex =>
				{
					var lv = (ex.Content as ListBox);
					lv.SelectedItem = null;
				});
				_listOfDeletedFiles.Clear();
				DisplayLocationContentsAsync(location);
			}
		}

		private void SideBarListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			e.Handled = true; // Don't Bubble Selection
			if (e.AddedItems.Count != 1)
			{
				return;
			}
			ListView listView = sender as ListView;
			MediaCategory category = listView?.DataContext as MediaCategory;
			if (category == null)
			{
				return;
			}
			MediaLocation location = e.AddedItems[0] as MediaLocation;
			if (location != null)
			{
				SelectMediaLocation(category, location, true);
				if (m_isInitialSelection)
				{
					m_isInitialSelection = false;
					if (listView.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
					{
						var listViewItem = listView.ItemContainerGenerator.ContainerFromItem(m_LastSelectedLocation) as ListViewItem;
						if (listViewItem != null)
						{
							listViewItem.BringIntoView();
							return;
						}
					}
					listView.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
				}
			}
		}

		private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
		{
			ItemContainerGenerator generator = sender as ItemContainerGenerator;
			if (generator != null && generator.Status == GeneratorStatus.ContainersGenerated)
			{
				generator.StatusChanged -= ItemContainerGenerator_StatusChanged;
				var listViewItem = generator.ContainerFromItem(m_LastSelectedLocation) as ListViewItem;
				if (listViewItem != null)
				{
					listViewItem.BringIntoView();
				}
			}
		}

		private void SideBarListView_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			ListView listView = sender as ListView;
			if (listView != null)
			{
				MediaLocation location = listView.SelectedItem as MediaLocation;
				if (location != null)
				{
					if (location.Type != MediaLocationType.CustomDirectory)
					{
						return;
					}
					
					_cm.DataContext = listView.SelectedItem;
					_cm.PlacementTarget = listView;
					_cm.IsOpen = true;
					
				}
			}
		}
#if DECOMPILED_XAML_CONNECT
		// The decompiled code that the markup compiler generates from FileBrowser.xaml
		// (InitializeComponent and the two Connect methods) stays out of the build: this part's
		// FileBrowser.xaml generates it.
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "9.0.11.0")]
		public void InitializeComponent()
		{
			if (_contentLoaded)
			{
				return;
			}

			_contentLoaded = true;
			Uri resourceLocater = new System.Uri("/Components.UI.FileBrowsers;component/filebrowser.xaml", System.UriKind.Relative);
			
#line 1 "FileBrowser.xaml"
			System.Windows.Application.LoadComponent(this, resourceLocater);
			
#line default
#line hidden
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "9.0.11.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 1:
					this.TheFileBrowser = ((Components.UI.FileBrowsers.FileBrowser)(target));
					
#line 18 "FileBrowser.xaml"
					this.TheFileBrowser.Loaded += new System.Windows.RoutedEventHandler(this.TheFileBrowser_Loaded);
					
#line default
#line hidden
					
#line 19 "FileBrowser.xaml"
					this.TheFileBrowser.Unloaded += new System.Windows.RoutedEventHandler(this.TheFileBrowser_Unloaded);
					
#line default
#line hidden
					
#line 20 "FileBrowser.xaml"
					this.TheFileBrowser.PreviewMouseMove += new System.Windows.Input.MouseEventHandler(this.ResetCursor);
					
#line default
#line hidden
					
#line 20 "FileBrowser.xaml"
					this.TheFileBrowser.Closed += new System.EventHandler(this.TheFileBrowser_Closed);
					
#line default
#line hidden
					return;
				case 5:
					this.WindowBackground = ((System.Windows.Shapes.Rectangle)(target));
					return;

				case 6:
					this.BG_border3 = ((System.Windows.Controls.Border)(target));
					return;

				case 7:
					this.BG_rect3 = ((System.Windows.Shapes.Rectangle)(target));
					return;

				case 8:
					this.Bottom_Header_BG = ((System.Windows.Controls.Border)(target));
					return;

				case 9:
					this.Top_Header_BG = ((System.Windows.Controls.Border)(target));
					return;

				case 10:
					this.TheWindowDragger = ((Framework.UI.WindowDragger)(target));
					return;

				case 11:
					this.Bottom_Buttons = ((System.Windows.Controls.StackPanel)(target));
					return;

				case 12:
					this.Ok_Button = ((Components.UI.Styles.OnyxButton)(target));
					
#line 140 "FileBrowser.xaml"
					this.Ok_Button.Click += new System.Windows.RoutedEventHandler(this.OK_Click);
					
#line default
#line hidden
					return;
				case 13:
					this.Cancel_Button = ((Components.UI.Styles.OnyxButton)(target));
					
#line 142 "FileBrowser.xaml"
					this.Cancel_Button.Click += new System.Windows.RoutedEventHandler(this.Cancel_Click);
					
#line default
#line hidden
					return;
				case 14:
					this.Window_Content = ((System.Windows.Controls.Grid)(target));
					return;

				case 15:
					this.Left_Pane_bkg = ((System.Windows.Shapes.Rectangle)(target));
					return;

				case 16:
					this.Left_Pane = ((System.Windows.Controls.Grid)(target));
					return;

				case 17:
					this.SideBarScrollViewer = ((System.Windows.Controls.ScrollViewer)(target));
					return;

				case 19:
					this.AddLocation_Button = ((Components.UI.Styles.OnyxButton)(target));
					
#line 160 "FileBrowser.xaml"
					this.AddLocation_Button.Click += new System.Windows.RoutedEventHandler(this.AddLocation_Button_Click);
					
#line default
#line hidden
					return;
				case 20:
					this.AddLocation_Icon = ((System.Windows.Shapes.Path)(target));
					return;

				case 21:
					this.OpenFileBrowser = ((Components.UI.Styles.OnyxButton)(target));
					
#line 213 "FileBrowser.xaml"
					this.OpenFileBrowser.Click += new System.Windows.RoutedEventHandler(this.AddFileBrowser);
					
#line default
#line hidden
					return;
				case 22:
					this.OpenWebBrowserButton = ((Components.UI.Styles.OnyxButton)(target));
					
#line 227 "FileBrowser.xaml"
					this.OpenWebBrowserButton.Click += new System.Windows.RoutedEventHandler(this.OpenWebBrowserButton_Clicked);
					
#line default
#line hidden
					return;
				case 23:
					this.Right_Pane = ((System.Windows.Controls.Grid)(target));
					return;

				case 24:
					this.Right_Pane_bkg = ((System.Windows.Shapes.Rectangle)(target));
					return;

				case 25:
					this.Filter_Grid = ((System.Windows.Controls.Grid)(target));
					return;

				case 26:
					this.textbox_bkg = ((System.Windows.Controls.Border)(target));
					return;

				case 27:
					this.txtFilter = ((System.Windows.Controls.TextBox)(target));
					return;

				case 28:
					this.Magnifying_Glass = ((System.Windows.Controls.Grid)(target));
					return;

				case 29:
					this.X_icon = ((System.Windows.Controls.Grid)(target));
					return;

				case 30:
					
#line 313 "FileBrowser.xaml"
					((Components.UI.Styles.OnyxButton)(target)).Click += new System.Windows.RoutedEventHandler(this.XIconMouseLeftButtonDown);
					
#line default
#line hidden
					return;
				case 31:
					this.Multi_Select_Toggle = ((Components.UI.Styles.OnyxToggleButton)(target));
					
#line 317 "FileBrowser.xaml"
					this.Multi_Select_Toggle.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.XIconMouseLeftButtonDown);
					
#line default
#line hidden
					return;
				case 32:
					this.scrollViewer1 = ((System.Windows.Controls.ScrollViewer)(target));
					return;

				case 33:
					this.stackPanel1 = ((System.Windows.Controls.StackPanel)(target));
					
#line 323 "FileBrowser.xaml"
					this.stackPanel1.PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.StackPanel1PreviewMouseWheel);
					
#line default
#line hidden
					return;
				case 34:
					this.Grip_Grid = ((System.Windows.Controls.Grid)(target));
					return;

				case 35:
					this.grip_1 = ((System.Windows.Shapes.Rectangle)(target));
					return;

				case 36:
					this.grip_2 = ((System.Windows.Shapes.Rectangle)(target));
					return;

				case 37:
					this.grip_3 = ((System.Windows.Shapes.Rectangle)(target));
					return;

				case 38:
					this.ResizeRectangle = ((System.Windows.Shapes.Rectangle)(target));
					
#line 382 "FileBrowser.xaml"
					this.ResizeRectangle.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.Resize);
					
#line default
#line hidden
					
#line 382 "FileBrowser.xaml"
					this.ResizeRectangle.MouseMove += new System.Windows.Input.MouseEventHandler(this.DisplayResizeCursor);
					
#line default
#line hidden
					return;
				default:
					this._contentLoaded = true;
					break;
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "9.0.11.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 2:
					
#line 559 "FileBrowser.xaml"
						((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.DeleteFiles);
						
#line default
#line hidden
					break;

				case 3:
					
#line 584 "FileBrowser.xaml"
						((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.RenameFile);
						
#line default
#line hidden
					break;

				case 4:
					
#line 649 "FileBrowser.xaml"
						((System.Windows.Style)(target)).Setters.Add(new System.Windows.EventSetter(System.Windows.Controls.Control.MouseDoubleClickEvent, new System.Windows.Input.MouseButtonEventHandler(this.ListBoxItemDoubleClick)));

					
#line default
#line hidden
					
#line 650 "FileBrowser.xaml"
						((System.Windows.Style)(target)).Setters.Add(new System.Windows.EventSetter(System.Windows.Controls.Control.PreviewMouseDoubleClickEvent, new System.Windows.Input.MouseButtonEventHandler(this.ListBoxPreviewMouseDoubleClick)));

					
#line default
#line hidden
					
#line 651 "FileBrowser.xaml"
						((System.Windows.Style)(target)).Setters.Add(new System.Windows.EventSetter(System.Windows.Controls.ListBoxItem.SelectedEvent, new System.Windows.RoutedEventHandler(this.ListBoxItemSelected)));

					
#line default
#line hidden
					
#line 652 "FileBrowser.xaml"
						((System.Windows.Style)(target)).Setters.Add(new System.Windows.EventSetter(System.Windows.Controls.ListBoxItem.UnselectedEvent, new System.Windows.RoutedEventHandler(this.ListBoxItemUnselected)));

					
#line default
#line hidden
					
#line 653 "FileBrowser.xaml"
						((System.Windows.Style)(target)).Setters.Add(new System.Windows.EventSetter(System.Windows.Controls.ListBoxItem.GotKeyboardFocusEvent, new System.Windows.Input.KeyboardFocusChangedEventHandler(this.ListBoxItemGotKeyboardFocus)));

					
#line default
#line hidden
					
#line 654 "FileBrowser.xaml"
						((System.Windows.Style)(target)).Setters.Add(new System.Windows.EventSetter(System.Windows.Controls.Control.ContextMenuOpeningEvent, new System.Windows.Controls.ContextMenuEventHandler(this.ListBoxItemContextMenuOpening)));

					
#line default
#line hidden
					
#line 655 "FileBrowser.xaml"
						((System.Windows.Style)(target)).Setters.Add(new System.Windows.EventSetter(System.Windows.Controls.Control.PreviewMouseRightButtonDownEvent, new System.Windows.Input.MouseButtonEventHandler(this.OnListViewItemPreviewMouseRightButtonDown)));

					
#line default
#line hidden
					break;

				case 18:
					
#line 202 "FileBrowser.xaml"
						((System.Windows.Controls.ListView)(target)).SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.SideBarListView_SelectionChanged);
					
#line default
#line hidden
					
#line 207 "FileBrowser.xaml"
						((System.Windows.Controls.ListView)(target)).MouseRightButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.SideBarListView_MouseRightButtonUp);
					
#line default
#line hidden
					break;
			}
		}
#endif
	}
}
