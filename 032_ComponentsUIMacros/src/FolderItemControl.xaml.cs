namespace Components.UI.Macros {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
		using System.Linq;
		using System.Windows;
		using System.Windows.Controls;
		using System.Windows.Documents;
		using System.Windows.Input;
		using System.Windows.Shapes;
	using Components.UI;
	/// <summary>
	/// Interaction logic for FolderItemControl
	/// </summary>
	public partial class FolderItemControl : UserControl {
		
		private bool IsAlternateSelect;
		private List<Separator> Separators = new List<Separator>();
		private Dictionary<string, MenuItem> MenuItems = new Dictionary<string, MenuItem>();

		#region User Controls

		/// <seealso cref="FolderItemControl.Controller"/>
		public MacroController Controller {
			get;
			private set;
		}
		#endregion User Controls
		public FolderItemControl() {
			if (!DesignerProperties.GetIsInDesignMode(this)) {
				Loaded += OnLoaded;
				Unloaded += OnUnloaded;
				DataContextChanged += OnDataContextChanged;
			}
			

			InitializeComponent();
		}

		/// <summary>
		/// Unsubscribes from Loaded first so that a control loaded more than once, for example on
		/// re-templating, never attaches its handlers twice.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e) {
			// Do this only once if for some reason it's raised multiple times.
			Loaded -= OnLoaded;
			if (!DesignerProperties.GetIsInDesignMode(this)) {
				Drop                                += OnPreviewDrop;
				ItemName.PreviewMouseLeftButtonDown += OnSelected;
				ItemName.PreviewMouseLeftButtonUp   += OnMouseButtonUp;
				ItemName.PreviewMouseRightButtonUp  += OnPrependContextMenuOpening;
				ItemName.TextChanged                += OnItemTextChanged;

				Selection_Rectangle.PreviewMouseLeftButtonDown += OnSelected;
				Selection_Rectangle.PreviewMouseLeftButtonUp   += OnMouseButtonUp;

				checkbox.Checked                    += OnCheckboxChecked;
				checkbox.Unchecked                  += OnCheckboxChecked;
				checkbox.PreviewMouseRightButtonUp  += OnSuppressContextMenuOpening;
				Checkbox_Selector.MouseLeftButtonDown += OnCheckboxMouseDown;
				Checkbox_Selector.PreviewMouseLeftButtonUp += OnMouseButtonUp;

				isFavoriteToggle.ClickMode          =  ClickMode.Press;
				isFavoriteToggle.Click              += OnIsFavoriteClicked;
				CreateContextMenu();

				isFavoriteToggle.PreviewMouseRightButtonUp += OnSuppressContextMenuOpening;
				Checkbox_Selector.PreviewMouseRightButtonUp += OnSuppressContextMenuOpening;


				ConfigurationManager.ControllersPlayingChanged += OnConfigurationMangerIsPlayingChanged;
			}
		}

		private void OnUnloaded(object sender, RoutedEventArgs e) {
			ConfigurationManager.ControllersPlayingChanged -= OnConfigurationMangerIsPlayingChanged;
			Loaded -= OnReloaded;
			Loaded += OnReloaded;
		}

		private void OnReloaded(object sender, RoutedEventArgs e) {
			Loaded -= OnReloaded;
			ConfigurationManager.ControllersPlayingChanged -= OnConfigurationMangerIsPlayingChanged;
			ConfigurationManager.ControllersPlayingChanged += OnConfigurationMangerIsPlayingChanged;
		}

		/// <summary>
		/// Gestures are checked in a fixed order: primary, secondary, alternate, then second
		/// alternate. Only the first conflicted one is passed on, so later conflicts on the same
		/// controller are reached only through the next-conflict cycling.
		/// </summary>
		private void OnConflictLabelClicked(object sender, MouseButtonEventArgs e) {
			// Determine the gesture type we want to cycle.
			GestureType foundType          = GestureType.None;
			string      foundUserFriendlyValue = string.Empty;

			if (Controller.PrimaryGesture.IsConflicted) {
				foundType      = Controller.PrimaryGesture.Type;
				foundUserFriendlyValue = Controller.PrimaryGesture.UserFriendlyValue;
			}
			else if (Controller.SecondaryGesture.IsConflicted) {
				foundType      = Controller.SecondaryGesture.Type;
				foundUserFriendlyValue = Controller.SecondaryGesture.UserFriendlyValue;
			}
			else if (Controller.AlternateGesture.IsConflicted) {
				foundType      = Controller.AlternateGesture.Type;
				foundUserFriendlyValue = Controller.AlternateGesture.UserFriendlyValue;
			}
			else if (Controller.SecondAlternateGesture.IsConflicted) {
				foundType      = Controller.SecondAlternateGesture.Type;
				foundUserFriendlyValue = Controller.SecondAlternateGesture.UserFriendlyValue;
			}

			// foundType should not None.  Our Visibility should not have be visible if that were the case.
			if (foundType != GestureType.None) {
				ConfigurationManager.GotoNextGestureConflictFromLastSelected(foundType, foundUserFriendlyValue);
			}

			e.Handled = true;
		}

		private void OnConfigurationMangerIsPlayingChanged(object sender, EventArgs e) {
			// Ignore folders.
			if (Controller == null || Controller.Type != ElementType.Macro) return;

			// The playing-state event may be raised off the UI thread, so the menu is touched only
			// through the Dispatcher. The menu is rebuilt only while it is open, because a closed
			// menu is rebuilt anyway when it next opens.
			Dispatcher.Invoke(() => {
				// If the context menu is opened, need to reset the properties to their correct values.
				if (Selection_Rectangle?.ContextMenu != null && Selection_Rectangle.ContextMenu.IsOpen) {
					InitializeContextMenu();
				}
			});
		}

		private void OnSuppressContextMenuOpening(object sender, MouseButtonEventArgs e) {
			e.Handled = true;
		}
		/// <summary>
		/// ItemName is a sibling of Selection_Rectangle, so a right click on the name would not
		/// reach the rectangle's menu. The menu is opened here by hand on button up and the event
		/// is marked handled so the default opening does not cause a flicker.
		/// </summary>
		private void OnPrependContextMenuOpening(object sender, MouseButtonEventArgs e) {
			// Handling the event of the mouse going down prior to prevent flickering of
			// the context menu when the Items is right clicked.  The Items is a sibling
			// of the Selection Rectangle which handles the loading and opening of the
			// context menu.
			if (Controller != null) {
				// If the Controller is not selected, selected it and render the context menu.
				if (Controller.IsSelected == false) {
					ConfigurationManager.Select(Controller, false);

					// This has to be delayed so that the selection gets updated prior to
					// displaying.
					Dispatcher.BeginInvoke(() => {
						InitializeContextMenu();

						if (Selection_Rectangle?.ContextMenu != null) {
							Selection_Rectangle.ContextMenu.IsOpen = true;
							Selection_Rectangle.ContextMenu.Visibility = Visibility.Visible;
						}
					}, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
				}
				else {
					InitializeContextMenu();

					if (Selection_Rectangle?.ContextMenu != null) {
						Selection_Rectangle.ContextMenu.IsOpen     = true;
						Selection_Rectangle.ContextMenu.Visibility = Visibility.Visible;
					}
				}
			}

			e.Handled = true;
		}

		private void OnIsFavoriteClicked(object sender, RoutedEventArgs e) {
			if (Controller == null) return;

			// If the item should be added to favorites.
			isFavoriteToggle.Click -= OnIsFavoriteClicked;
			// A selected item applies the toggle through SetFavorite, which works on the
			// selection. An unselected item changes only its own entry in Favorites.
			if (Controller.IsSelected) {
				ConfigurationManager.SetFavorite(isFavoriteToggle.IsChecked.GetValueOrDefault());
			}
			else {
				if (isFavoriteToggle.IsChecked.GetValueOrDefault()) {
					ConfigurationManager.Favorites.Add(Controller);
				}
				else {
					ConfigurationManager.Favorites.Remove(Controller);
				}
			}
			isFavoriteToggle.Click += OnIsFavoriteClicked;
		}

		private void OnItemTextChanged(object sender, DependencyPropertyChangedEventArgs e) {
			ConfigurationManager.Save(false);
		}

		private void OnCheckboxMouseDown(object sender, MouseButtonEventArgs e) {
			// If the control is disabled because it's parent is disabled, we want to set
			// IsChecked to false since with current binding bug its left enabled.
			// Normally some code here would be ok for fixing, but its tricky because of how
			// the multi selects work.
			if (Controller.IsParentDisabled) {
				// While the parent is disabled, the checkbox is flipped by hand and the click is
				// swallowed, so the normal toggle path does not run.
				if (checkbox.IsChecked.GetValueOrDefault()) {
					checkbox.IsChecked = false;
				}
				else {
					checkbox.IsChecked = true;
				}
				e.Handled = true;
			}
		}

		private void OnCheckboxChecked(object sender, RoutedEventArgs e) {
			// If the Controller is separately selected apply the disabled state to it
			// separately or the entire folder of Macros.
			if (Controller.IsSelected == false) {
				if (checkbox.IsChecked.GetValueOrDefault()) {
					if (Controller.IsFavorite) ConfigurationManager.AddToFavorites(Controller);

					if (Controller.Children.Count > 0) {
						foreach (MacroController childController in Controller.Children) {
							childController.IsParentDisabled = false;
							if (childController.IsFavorite) ConfigurationManager.AddToFavorites(childController);
						}
					}
				}
				else if (checkbox.IsChecked == false) {
					if (Controller.IsFavorite) ConfigurationManager.RemoveFromFavorites(Controller);

					if (Controller.Children.Count > 0) {
						foreach (MacroController childController in Controller.Children) {
							childController.IsParentDisabled = true;
							if (childController.IsFavorite) ConfigurationManager.RemoveFromFavorites(childController);
						}
					}
				}
				ConfigurationManager.UpdateConflicts();
				ConfigurationManager.UpdateTransportControls();
			}
			else {
				// The disabled set method will handle the conflicts update.
				ConfigurationManager.SetDisabled(Controller, !checkbox.IsChecked.GetValueOrDefault());
			}
		}

		private void OnIsEditChanged(object sender, EventArgs e) {
			if (Controller.IsEditing) {
				ItemName.BeginLabelEdit();
			}
			else {
				ItemName.EndLabelEdit();
			}
		}

		private void OnSelected(object sender, MouseButtonEventArgs e) {
			if (Controller != null && !Controller.IsSelected) {
				ConfigurationManager.SelectFolder(Controller, true);
			}
			e.Handled = true;
		}

		private void OnExpanderExpanded(object sender, CancelEventArgs e) {

		}

		#region Context Click Working

		private static int DoubleClickTime = System.Windows.Forms.SystemInformation.DoubleClickTime;

		/// <summary>
		/// Shared button-up handler for the name, the selection rectangle and the checkbox
		/// selector. It always marks the event handled. Work is done only when IsAlternateSelect is
		/// set, and the flag is cleared at once so it applies to a single click.
		/// </summary>
		private void OnMouseButtonUp(object sender, MouseButtonEventArgs e) {
			if (sender != null && sender is FrameworkElement sourceElement) {
				// If the IsAlternateSelect flag is true, we know that the current Folder Item is alreay
				// associated with the action we want to perform (context menu/show conflicts).
				if (IsAlternateSelect) {
					IsAlternateSelect = false;

					// The mouse position is relative to the element that raised the event. The
					// conflict label's origin is translated into that same space so the hit test
					// compares points in one coordinate system.
					Point mousePosition         = e.MouseDevice.GetPosition(sourceElement);
					// We have to translate the relative position of the conflict label to the position of the
					// assumed parent in order to accomplishedthe check (mouseposition).
					Point conflictLabelPosition = conflict_lbl.TranslatePoint(new Point(0, 0), sourceElement);
					Rect  conflictLabelAreaRect = new Rect(conflictLabelPosition.X, conflictLabelPosition.Y,
						conflict_lbl.RenderSize.Width, conflict_lbl.RenderSize.Height);

					// If the user is on the conflict label, they clicked the conflict label.  Move to the next
					// gesture conflict.
					if (conflictLabelAreaRect.Contains(mousePosition)) {
						OnConflictLabelClicked(sender, e);
					}
					// Otherwise just select this item and display the context menu.
					else {
						ConfigurationManager.Select(Controller, false);
					}
				}
			}
			e.Handled = true;
		}

		#endregion Context Click Working

		/// <summary>
		/// The edit handler is detached from the old Controller before a new one is taken, so a
		/// replaced controller does not keep driving this control. If the new DataContext is not a
		/// MacroController, the old Controller reference is kept but is no longer subscribed.
		/// </summary>
		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
			if (Controller != null) {
				Controller.IsEditingChanged -= OnIsEditChanged;
			}
			if (DataContext != null && DataContext is MacroController) {
				Controller = (MacroController) DataContext;
				Controller.IsEditingChanged += OnIsEditChanged;
				// A controller that is already in edit mode when it is attached would raise no
				// change event, so the label edit is started here.
				if (Controller.IsEditing) {
					ItemName.BeginLabelEdit();
				}
			}
		}

		private void OnPreviewDrop(object sender, DragEventArgs e) {
			// Only data stored under the "Macros" format is accepted. Any other drop is still
			// marked handled, so it does not reach the parents.
			if (e.Data.GetDataPresent("Macros")) {
				var macros = (List<MacroController>) e.Data.GetData("Macros");
				ConfigurationManager.CompleteDrag(this, ref macros);
			}
			e.Handled = true;
		}

		// Context Menu -------------------------------------------------------------
		private void CreateContextMenu() {
			Selection_Rectangle.ContextMenu = new ContextMenu();

			// Program specific.
			AddContextMenuItem("Rename",    OnRenameClicked);
			AddContextMenuSeparator();
			AddContextMenuItem("Paste",     OnPasteClicked);
			AddContextMenuItem("Clone",     OnCloneClicked);
			AddContextMenuItem("Delete",    OnDeleteClicked);
			AddContextMenuSeparator();
			AddContextMenuItem("Export",    OnExportClicked);
			AddContextMenuItem("Reset Shortcuts", OnResetShortcutClicked);
			AddContextMenuItem("Stop All",  OnStopAllClicked);
			AddContextMenuSeparator();
			AddContextMenuItem("Copy GUID", OnCopyGUIDClicked);
			AddContextMenuItem("Copy Name", OnCopyNameClicked);
			Selection_Rectangle.ContextMenuOpening += OnContextMenuOpening;
		}

		/// <summary>
		/// Rebuilt every time the menu is about to open, so each item's visibility and enabled
		/// state follows the Controller's current type, read-only flag and children. It resets
		/// everything to visible and enabled first, so no state from an earlier opening carries
		/// over.
		/// </summary>
		private void InitializeContextMenu() {
			// Reset Menu.
			ShowAllContextMenuItems(true);
			EnableAllContextMenuItems(true);

			// Specific controls.
			ShowMenuItem("Delete", !Controller.IsReadOnly && (Controller.Type == ElementType.Folder ||
			                       Controller.Type == ElementType.SessionFolder && Controller.Children.Count > 0));
			EnableMenuItem("Stop All", false);
			EnableMenuItem("Rename", !Controller.IsReadOnly && Controller.Type == ElementType.Folder);
			// Separators[0] is the one added right after Rename in CreateContextMenu. It hides
			// with Rename so a read-only or non-folder item never opens its menu on a separator.
			// Adding a separator before it in CreateContextMenu would shift this index.
			Separators[0].Visibility = !Controller.IsReadOnly && Controller.Type == ElementType.Folder ? Visibility.Visible : Visibility.Collapsed;
			// Stop All stays enabled only while at least one direct child is playing or recording.
			// Deeper descendants are not checked, and with no children it stays disabled.
			foreach (MacroController macroController in Controller.Children)
			{
				if (macroController.IsPlaying || macroController.IsRecording)
				{
					EnableMenuItem("Stop All", true);
					break;
				}
			}
			

			// Paste
			ShowMenuItem("Paste", !Controller.IsReadOnly);
			EnableMenuItem("Paste", ConfigurationManager.HasItemsToPaste());
		}

		private void AddContextMenuSeparator() {
			var separator = new Separator {
				IsHitTestVisible = false
			};

			Separators.Add(separator);

			Selection_Rectangle?.ContextMenu?.Items.Add(separator);
		}

		private void AddContextMenuItem(string name, RoutedEventHandler handler) {
			MenuItem menuItem = new MenuItem() {
				Header = name
			};

			if (handler != null) {
				menuItem.Click += handler;
			}

			// Menu names are dictionary keys. Adding the same name twice throws, and the Show and
			// Enable helpers look items up by these exact strings.
			MenuItems.Add(name, menuItem);

			Selection_Rectangle?.ContextMenu?.Items.Add(menuItem);
		}

		private void RemoveContextMenuHandler(string name, RoutedEventHandler handler) {
			if (MenuItems.ContainsKey(name)) {
				MenuItems[name].Click -= handler;
			}
		}

		private void EnableMenuItem(string name, bool isEnabled) {
			if (MenuItems.ContainsKey(name)) {
				MenuItems[name].IsEnabled = isEnabled;
			}
		}

		private void ShowMenuItem(string name, bool isVisible) {
			Visibility visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
			if (MenuItems.ContainsKey(name)) {
				MenuItems[name].Visibility = visibility;
			}
		}

		private void ShowAllContextMenuItems(bool isVisible) {
			Visibility visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
			foreach (KeyValuePair<string, MenuItem> pair in MenuItems) {
				pair.Value.Visibility = visibility;
			}
			foreach (Separator separator in Separators)
			{
				separator.Visibility = visibility;
			}
		}

		private void EnableAllContextMenuItems(bool isEnabled) {
			foreach (KeyValuePair<string, MenuItem> pair in MenuItems) {
				pair.Value.IsEnabled = isEnabled;
			}
		}

		// Program specific.

		#region Event Handlers.

		private void OnPasteClicked(object sender, RoutedEventArgs e) {
			ConfigurationManager.Paste();
		}

		private void OnStopAllClicked(object sender, RoutedEventArgs e) {
			ConfigurationManager.StopAll();
			e.Handled = true;
		}

		private void OnDeleteClicked(object sender, RoutedEventArgs e) {
			ConfigurationManager.DeleteSelectedFolder(Window.GetWindow(this));
			e.Handled = true;
		}

		private void OnRenameClicked(object sender, RoutedEventArgs e) {
			ItemName.BeginLabelEdit();
			e.Handled = true;
		}

		private void OnCloneClicked(object sender, RoutedEventArgs e) {
			ConfigurationManager.CloneFolder();
			e.Handled = true;
		}

		private void OnExportClicked(object sender, RoutedEventArgs e) {
			ConfigurationManager.ExportFolder();
			e.Handled = true;
		}

		private void OnResetShortcutClicked(object sender, RoutedEventArgs e) {
			ConfigurationManager.ResetShortcuts();
			e.Handled = true;
		}

		private void OnCopyGUIDClicked(object sender, RoutedEventArgs e) {
			ConfigurationManager.CopyGuid(true);
			e.Handled = true;
		}

		private void OnCopyNameClicked(object sender, RoutedEventArgs e) {
			ConfigurationManager.CopyName(true);
			e.Handled = true;
		}

		#endregion Event Handlers.

		private void OnContextMenuOpening(object sender, ContextMenuEventArgs e) {
			if (Controller != null && sender as FrameworkElement != null) {
				// If the Controller is not selected, selected it and render the context menu.
				if (Controller.IsSelected == false) {
					ConfigurationManager.Select(Controller, false);

					// Cancels the default opening. The menu is opened later in the deferred call,
					// once the new selection has been applied, so it never shows items for the
					// previously selected element.
					e.Handled = true;

					// This has to be delayed so that the selection gets updated prior to
					// displaying.
					Dispatcher.BeginInvoke(() => {
						InitializeContextMenu();

						if (Selection_Rectangle?.ContextMenu != null) {
							Selection_Rectangle.ContextMenu.IsOpen = true;
							Selection_Rectangle.ContextMenu.Visibility = Visibility.Visible;
						}
					}, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
				}
				else {
					InitializeContextMenu();
				}
			}
		}
	}
}
