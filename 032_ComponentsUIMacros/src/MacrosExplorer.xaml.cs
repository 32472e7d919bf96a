using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;  // For the KeyEventArgs in the Key event handlers
using FrameWork.Versions.CLR;
using System.Windows.Media;   // For the VisualTreeHelper (to access the ScrollViewer)
using Components.UI.Macros;
using System.ComponentModel;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Framework.UI;
using Framework.UI.UnifiedDisplayManager;
using Framework.UI.Graphics;
using DisplayMode = Framework.UI.Graphics.DisplayMode;
using DisplayManager = Framework.UI.Graphics.DisplayManager;


namespace Components.UI.Macros
{
	/// <summary>
	/// Interaction logic for MacrosExplorer.xaml
	/// </summary>
	public partial class MacrosExplorer : Window
	{
		#region Members

		// Cached template scrollviewer.
		private ScrollViewer _ScrollViewer;
		private static readonly bool _supportsMacroVars = FrameWork.Versions.CLR.Access.Setting("/features/macro_variables").Equals("true", StringComparison.OrdinalIgnoreCase);

		#endregion


		#region Properties

		// Indicates if the window is closing
		public static bool IsClosing { get; set; }

		#endregion

		////////////////////////////////////////////////
		// Controls.
		////////////////////////////////////////////////

		#region Controls

		private MacroExplorerController Controller;
		private Action SetFocusOnThis;
		private MacroEditor MacroEditor;
		private MacroEditorController MacroEditorController;

		// Utility methods for the context menu
		private List<Separator> Separators = [];
		private Dictionary<string, MenuItem> MenuItems = [];

		private Key[] InputKeys;
		private Key[] InputModifierKeys;
		#endregion

		#region Constructor

		/// <summary>
		/// The window shows the state of its own MacroExplorerController (its DataContext); the
		/// keys in InputKeys move through and act on the macro list.
		/// </summary>
		public MacrosExplorer()
		{
			Controller = new MacroExplorerController();
			InputKeys = new[] { Key.Down, Key.Up, Key.Home, Key.End, Key.PageDown, Key.PageUp, Key.Delete, Key.Escape, Key.Left, Key.Right };

			if (!DesignerProperties.GetIsInDesignMode(this))
			{
				Loaded += OnLoaded;
				Loaded += MacrosExplorer_Loaded;
				IsVisibleChanged += OnVisibilityChanged;
				Controller.TransportControl.RequestItemSourceRefresh += TransportControl_RequestItemSourceRefresh;
				DataContext = Controller;
			}

			InitializeComponent();
			positioner.PreviewMouseLeftButtonDown += OnPositionerPreviewMouseLeftButtonDown;
		}

		#endregion

		#region Event Handlers

		void TransportControl_RequestItemSourceRefresh(object sender, EventArgs e)
		{
			var view = CollectionViewSource.GetDefaultView(Controller.SelectedFolder.Children);
			view.Refresh();
		}

		private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			///If we are opening the Macros Explorer, and SystemMacrosOnly is true, we want to open
			///to the first system folder, if there is one.
			if ((bool)e.NewValue && Controller.SystemMacrosOnly)
			{
				foreach (var folder in Controller.Items)
				{
					if (folder.Type == ElementType.SystemFolder)
					{
						ConfigurationManager.SelectFolder(folder, true);
						break;
					}
				}
			}
		}

		private void MacrosExplorer_Loaded(object sender, RoutedEventArgs e)
		{
			///Center the window on the main screen. This is the windoe that contains the
			///main menu.
			Framework.UI.UnifiedDisplayManager.DisplayManager.CenterWindowOnPrimaryDisplay(this);
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			///Avoid messing with Visual Studio's Designer.
			if (Application.Current != null && Application.Current.MainWindow != null && DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
				return;

			FolderItems.SetBinding(ItemsControl.ItemsSourceProperty, new Binding { Source = Controller.Items });
			Loaded -= OnLoaded;
		}

		protected override void OnInitialized(EventArgs e)
		{
			if (!DesignerProperties.GetIsInDesignMode(this))
			{
				///Populate the ConfigurationManager.
				Task.Run(() =>
				{
					ConfigurationManager.Load();
				}).ConfigureAwait(false);

				///Create the MacroEditor.
				MacroEditorController = new MacroEditorController
				{
					Visibility = Visibility.Hidden
				};
				MacroEditor = new MacroEditor(MacroEditorController);
				MacroEditor.IsVisibleChanged += OnMacroEditorVisibilityChanged;

				///Wire the editor button event handlers.
				Add_Macro_Button.Click += OnMacroButtonClicked;
				Add_Folder_Button.Click += OnFolderButtonClicked;
				Edit_Macro_Button.Click += OnEditorButtonClicked;
				Import_Button.Click += OnMacroImportButtonClicked;
				CloseButton.Click += OnCloseButtonClicked;
				PreviewKeyDown += OnPreviewKeyDown;

				///Set the window position.
				DisplayMode currentMode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
				var left = currentMode.Left + (currentMode.Width - MinWidth) * .5;
				var top = currentMode.Top + (currentMode.Height - MinHeight) * .5;
				Left = left;
				Top = top;

				Closing += OnWindowClosing;
				Activated += OnActivated;
				ConfigurationManager.ScrollRequest += OnConfigurationScrollRequest;
				CreateContextMenu();
				MacroItems.ContextMenuOpening += OnMacrosItemContextMenuOpening;
			}

			base.OnInitialized(e);
		}

		private void OnMacrosItemContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			///Get the mouse position within the ItemsControl
			Point position = Mouse.GetPosition(MacroItems);
			if (position.X > MacroItems.RenderSize.Width - 17d)
				return;

			InitializeContextMenu();

			if (MacroItems.ContextMenu != null)
			{
				MacroItems.ContextMenu.IsOpen = true;
				MacroItems.ContextMenu.Visibility = Visibility.Visible;
			}
		}

		void OnMacroImportButtonClicked(object sender, RoutedEventArgs e)
		{
			// Open file dialog to import Macros.
			ConfigurationManager.ImportConfiguration();
			e.Handled = true;
		}

		private void Save_Globals_Button_Click(object sender, RoutedEventArgs e)
		{
			ConfigurationManager.SnapshotGlobalsToMacro("Global Variables Snapshot");
			e.Handled = true;
		}

		void OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			Key previewKey = Key.None;
			var handlePreview = false;
			// Keyboard.Modifiers is read once here, so the system-key branch below compares
			// against the modifier state at the moment the key went down.
			var modifier = Keyboard.Modifiers;

			///Check to see if the key event is a System key event.
			///If it's a System key event, set the preview key to the SystemKey
			///key and if its one of the keys we handle, its set to true.
			if (e.Key == Key.System)
			{
				previewKey = e.SystemKey;
				if (modifier == ModifierKeys.Alt)
				{
					// Alt+Space and Alt+F4 are swallowed so the system menu and the default close
					// do not act on this borderless window; F10 alone would otherwise move focus
					// to the menu.
					e.Handled = previewKey is Key.Space or Key.F4;
				}
				else
				{
					e.Handled = previewKey == Key.F10;
				}

				// A handled system key still reaches the shortcut processor at the end, because
				// handlePreview forces that final check even when e.Handled is already true.
				handlePreview = e.Handled;
			}


			Type focusedElement = Keyboard.FocusedElement?.GetType();
			///Leave the keys to the text input.
			if (focusedElement != null)
			{
				// Only the exact types TextBox and TextBlock are matched, so subclasses of them do
				// not return early here and fall through to list navigation and shortcuts.
				if (focusedElement == typeof(TextBox) || focusedElement == typeof(TextBlock))
				{
					return;
				}
			}

			///If none of the gestures are currently being recorded, we can handle
			///the PreviewKeyDown event.
			if (!Controller.TransportControl.IsRecordingAlternateGesture &
				!Controller.TransportControl.IsRecordingPrimaryGesture &
				!Controller.TransportControl.IsRecordingSecondAlternateGesture &
				!Controller.TransportControl.IsRecordingSecondaryGesture)
			{
				///******
				///START: Non-Gesture Recording Key Responses.
				///******
				if (Keyboard.Modifiers == ModifierKeys.Control)
				{
					// Ctrl+C and Ctrl+V are marked handled but do nothing here, so they never
					// reach ProcessKeyCombo; only Ctrl+A acts.
					if (e.Key == Key.A || e.Key == Key.C || e.Key == Key.V)
					{
						Key key = e.Key;
						if (key == Key.A)
						{
							ConfigurationManager.SelectAll();
						}

						e.Handled = true;
					}
				}
				else if (InputKeys.Contains(e.Key))
				{
					///First get the scrollview in case we need it.
					var sv = GetScrollViewer();
					switch (e.Key)
					{
						case Key.Down:
							{
								ConfigurationManager.SelectNextItem();
								break;
							}
						case Key.Up:
							{
								ConfigurationManager.SelectPreviousItem();
								break;
							}
						case Key.Home:
							{
								ConfigurationManager.SelectFirstItem();
								break;
							}
						case Key.End:
							{
								ConfigurationManager.SelectLastItem();
								break;
							}
						case Key.PageDown:
							{
								// Paging needs the live ScrollViewer offset and height;
								// GetScrollViewer is assumed to have found one once the list is
								// shown.
								ConfigurationManager.SelectNextPage(sv.VerticalOffset, sv.ViewportHeight);
								break;
							}
						case Key.PageUp:
							{
								ConfigurationManager.SelectPreviousPage(sv.VerticalOffset, sv.ViewportHeight);
								break;
							}
						case Key.Delete:
							{
								ConfigurationManager.DeleteSelections(this);
								break;
							}
						case Key.Escape: // Close.
							{
								// Escape hides the window through the controller and saves without
								// closing it, so the window instance and its handlers stay alive.
								Controller.Visibility = Visibility.Collapsed;
								ConfigurationManager.Save(false);
								break;
							}
						case Key.Left:
							{
								// Left and Right are still listed in InputKeys, so they are marked
								// handled below even though they take no action.
								break;
							}
						case Key.Right:
							{
								break;
							}
					}

					e.Handled = true;
				}
			}
			else
			{
				/////Cancel any active shortcut recording.
				if (e.Key == Key.Escape)
				{
					if (Controller.TransportControl.IsRecordingAlternateGesture)
					{
						ConfigurationManager.CancelOrResetAlternateGesture();
					}

					if (Controller.TransportControl.IsRecordingPrimaryGesture)
					{
						ConfigurationManager.CancelOrResetPrimaryGesture();
					}

					if (Controller.TransportControl.IsRecordingSecondAlternateGesture)
					{
						ConfigurationManager.CancelOrResetSecondAlternateGesture();
					}

					if (Controller.TransportControl.IsRecordingSecondaryGesture)
					{
						ConfigurationManager.CancelOrResetSecondaryGesture();
					}

					e.Handled = true;
				}
			}
			///******
			///END: Non-Gesture Recording Key Responses.
			///******

			///Process any shortcut keys active when the preview event occurs.
			///And only process when the event is a system event, or if none of
			///the preview events were handled above.
			if (!e.Handled | handlePreview)
			{
				// ProcessKeyCombo returns a count, and any positive value counts as the key being
				// consumed.
				e.Handled = Macros.InputHandler.ProcessKeyCombo(e) > 0 || e.Handled;
			}
		}

		void OnMacroEditorVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			///Update the controllers property when the visibility of the MacroEditor changes
			///regardless of how we got there.
			Controller.IsEditorVisible = MacroEditor.IsVisible;
			if (!Controller.IsEditorVisible)
			{
				// Focusable is switched off briefly so the editor cannot keep or take back focus
				// while it moves to the main window, and is then restored.
				if (Keyboard.FocusedElement != null && Keyboard.FocusedElement == MacroEditor)
				{
					MacroEditor.Focusable = false;
					Keyboard.Focus(Application.Current.MainWindow);
					MacroEditor.Focusable = true;
				}
				else
				{
					Keyboard.Focus(Application.Current.MainWindow);
				}
			}
		}

		void OnWindowClosing(object sender, CancelEventArgs e)
		{
			// Closing is cancelled whenever IsClosing is already set, so a second close request
			// during shutdown is refused; otherwise the editor window is closed with this one.
			if (!IsClosing)
			{
				if (MacroEditor != null && MacroEditor.IsInitialized)
				{
					MacroEditor?.Close();
				}
			}
			else
			{
				e.Cancel = true;
			}
		}

		void OnEditorButtonClicked(object sender, RoutedEventArgs e)
		{
			///Check that the MacroEditor is owned, and if not, set its owner, otherwise it wont
			///respond to activation properly.
			if (MacroEditor.Owner != this) { MacroEditor.Owner = this; }

			///Take the ConfigurationManagers Selected item...
			if (ConfigurationManager.SelectedItems.Count > 0)
			{
				var selectedMacro = ConfigurationManager.SelectedItems.FirstOrDefault();
				if (selectedMacro != null)
				{
					// A macro that is playing cannot be opened in the editor; the click is still
					// marked handled.
					if (!selectedMacro.IsPlaying)
					{
						///If all is well, Display the MacroEditor.
						MacroEditorController.Show(selectedMacro);
						MacroEditor.Visibility = Visibility.Visible;
					}
				}
			}

			e.Handled = true;
		}

		void OnCloseButtonClicked(object sender, RoutedEventArgs e)
		{
			Controller.Visibility = Visibility.Collapsed;
			Controller.TransportControl.IsRecordingAlternateGesture = false;
			Controller.TransportControl.IsRecordingPrimaryGesture = false;
			Controller.TransportControl.IsRecordingSecondAlternateGesture = false;
			Controller.TransportControl.IsRecordingSecondaryGesture = false;
			ConfigurationManager.UpdateTransportControls();
			ConfigurationManager.Save(false);

			// The window's own focus is dropped with Focusable off, so Keyboard.Focus(null) cannot
			// land back on this window before the owner is activated.
			if (Keyboard.FocusedElement != null && Keyboard.FocusedElement == this)
			{
				Focusable = false;
				Keyboard.Focus(null);
				Focusable = true;
			}

			Owner?.Activate();
			e.Handled = true;
		}

		void OnMacroButtonClicked(object sender, RoutedEventArgs e)
		{
			ConfigurationManager.CreateNewMacro("Untitled Macro");
		}

		void OnFolderButtonClicked(object sender, RoutedEventArgs e)
		{
			ConfigurationManager.CreateNewFolder("Untitled Folder");
		}

		void OnActivated(object sender, EventArgs e)
		{
			// The focus delegate is built once and reused, so BeginInvoke always queues the same
			// instance.
			SetFocusOnThis ??= () =>
				 {
					 Keyboard.Focus(this);
				 };

			// Each activation subscribes these two handlers, and OnDeactivated removes them, so
			// they stay paired only while activation and deactivation alternate.
			LostKeyboardFocus += OnKeyboardLostFocus;
			Deactivated += OnDeactivated;
			///Give the keyboard focus to ourselves.
			///Defers Keyboard focus until after the message queue is empty...
			Dispatcher.BeginInvoke(SetFocusOnThis);
		}

		void OnPositionerPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			DisplayMode currentMode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
			// On-screen state is taken before clamping; a window that was partly off screen is
			// only pulled back inside the primary display, and the drag starts on a later press.
			var isOnScreen = Top >= currentMode.Top && Top + Height <= currentMode.Bottom && Left >= currentMode.Left && Left + Width <= currentMode.Right;
			if (Top < currentMode.Top)
			{
				Top = currentMode.Top;
			}

			if (Left < currentMode.Left)
			{
				Left = currentMode.Left;
			}

			if (Left + Width > currentMode.Right)
			{
				Left = currentMode.Right - Width;
			}

			if (Top + Height > currentMode.Bottom)
			{
				Top = currentMode.Bottom - Height;
			}

			if (isOnScreen)
			{
				DragMove();
			}

			e.Handled = true;
		}
		void OnDeactivated(object sender, EventArgs e)
		{
			var transport = ConfigurationManager.TransportController;
			// Leaving the window cancels any shortcut being recorded, so a half-recorded gesture
			// cannot catch keys from another window.
			if (transport.IsRecordingAlternateGesture | transport.IsRecordingPrimaryGesture | transport.IsRecordingSecondAlternateGesture | transport.IsRecordingSecondaryGesture)
			{
				if (transport.IsRecordingPrimaryGesture)
				{
					ConfigurationManager.CancelOrResetPrimaryGesture();
				}

				if (transport.IsRecordingAlternateGesture)
				{
					ConfigurationManager.CancelOrResetAlternateGesture();
				}

				if (transport.IsRecordingSecondaryGesture)
				{
					ConfigurationManager.CancelOrResetSecondaryGesture();
				}

				if (transport.IsRecordingSecondAlternateGesture)
				{
					ConfigurationManager.CancelOrResetSecondAlternateGesture();
				}
			}

			LostKeyboardFocus -= OnKeyboardLostFocus;
			Deactivated -= OnDeactivated;
		}

		void OnKeyboardLostFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// When focus goes nowhere it is sent to the main window, so keyboard input is not
			// lost.
			if (Keyboard.FocusedElement == null)
			{
				Keyboard.ClearFocus();
				Keyboard.Focus(Application.Current.MainWindow);
			}
		}

		void OnConfigurationScrollRequest(object sender, EventArgs e)
		{
			// Scrolls the window to the desired point
			if (sender is double scroll_to)
			{
				var sv = GetScrollViewer();
				if (sv != null)
				{
					// The target is compared with the last item index, so any value at or past it
					// scrolls to the end; e.g. 12 items give max 11.
					var max = MacroItems.Items.Count - 1;
					if (scroll_to >= max)
					{
						sv.ScrollToEnd();
					}
					else if (scroll_to < max)
					{
						sv.ScrollToVerticalOffset(scroll_to);
					}
				}
			}
		}
		#endregion

		/////////////////////////////////
		// Local Methods
		/////////////////////////////////
		#region Local Methods

		ScrollViewer GetScrollViewer()
		{
			// In here, the visual tree is traversed to find the scrollviewer.
			if (_ScrollViewer == null)
			{
				// The ScrollViewer is taken as the second level of the ItemsControl template and
				// cached; this relies on that template shape and on the template having been
				// applied.
				DependencyObject child = VisualTreeHelper.GetChild(MacroItems, 0); // MacroItems == ItemsControl
				_ScrollViewer = VisualTreeHelper.GetChild(child, 0) as ScrollViewer;
			}

			return _ScrollViewer;
		}

		/// Builds the context menu for the macro list's blank space.
		/// Note that these context menu will be applied for all the items under this one, as right-clicking any space here
		/// propagates the ContextMenuOpening event with the selection of the topmost item. 
		private void CreateContextMenu()
		{
			if (FrameWork.Versions.CLR.Access.Setting("/features/enable_macros").Equals("true"))
			{
				MacroItems.ContextMenu = new ContextMenu();
				AddContextMenuItem("Create New Macro", (sender, args) =>
				{
					ConfigurationManager.CreateNewMacro("Untitled Macro");
				});

				// Display the Save Global Vars option if supported.
				if (_supportsMacroVars)
				{
					AddContextMenuItem("Save Global Vars Macro", (sender, args) =>
					{
						ConfigurationManager.SnapshotGlobalsToMacro("Global Variables Snapshot");
					});
				}

				AddContextMenuSeparator();
				AddContextMenuItem("Paste", (sender, args) =>
				{ args.Handled = true; ConfigurationManager.Paste(); });
				AddContextMenuItem("Import", (sender, args) =>
				{ ConfigurationManager.ImportConfiguration(); });
				AddContextMenuItem("Reset Shortcuts", (sender, args) =>
				{ ConfigurationManager.ResetShortcuts(); });
				AddContextMenuSeparator();
				AddContextMenuItem("Copy GUID", (sender, args) =>
				{ ConfigurationManager.CopyGuid(false); });
				AddContextMenuItem("Copy Name", (sender, args) =>
				{ ConfigurationManager.CopyName(false); });
			}
		}

		private void InitializeContextMenu()
		{
			// Each opening resets every item to visible and enabled, and then disables the ones
			// the selected folder does not allow.
			ShowAllContextMenuItems(true);
			EnableAllContextMenuItems(true);
			EnableMenuItem("Paste", ConfigurationManager.CanPaste && !Controller.SelectedFolder.IsReadOnly);
			EnableMenuItem("Save Global Vars Macro", Controller.TransportControl.CanSaveGlobalVars && !Controller.SelectedFolder.IsReadOnly);
			EnableMenuItem("Create New Macro", !Controller.SelectedFolder.IsReadOnly);
		}
		private void AddContextMenuSeparator()
		{
			var separator = new Separator
			{
				IsHitTestVisible = false
			};

			Separators.Add(separator);
			(MacroItems?.ContextMenu)?.Items.Add(separator);
		}

		private void AddContextMenuItem(string name, RoutedEventHandler handler)
		{
			var menu_item = new MenuItem { Header = name };

			if (handler != null)
				menu_item.Click += handler;

			// Menu item names are dictionary keys, so adding the same name twice throws.
			MenuItems.Add(name, menu_item);
			MacroItems?.ContextMenu?.Items.Add(menu_item);
		}

		private void RemoveContextMenuHandler(string name, RoutedEventHandler handler)
		{
			if (MenuItems.ContainsKey(name))
			{
				MenuItems[name].Click -= handler;
			}
		}

		private void EnableMenuItem(string name, bool isEnabled)
		{
			if (MenuItems.ContainsKey(name) && MenuItems[name] != null)
				MenuItems[name].IsEnabled = isEnabled;
		}

		private void ShowMenuItem(string name, bool isVisible)
		{
			var visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;

			if (MenuItems.ContainsKey(name))
				MenuItems[name].Visibility = visibility;
		}

		private void ShowAllContextMenuItems(bool isVisible)
		{
			var visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;

			foreach (var pair in MenuItems)
				pair.Value.Visibility = visibility;

			foreach (var separator in Separators)
				separator.Visibility = visibility;
		}

		private void EnableAllContextMenuItems(bool isEnabled)
		{
			foreach (var pair in MenuItems)
				pair.Value.IsEnabled = isEnabled;
		}
		#endregion
	}
}
