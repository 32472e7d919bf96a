/*
 * Code-behind for a panel that lists the animation-state presets (CgState) and text-data presets
 * (CgData) of the FBBinDataItem in its DataContext. Each button handler reads the CgState or
 * CgData from the clicked element's DataContext. It then turns the action into a named shortcut,
 * built from the item's ShortcutsPrefix plus a fixed suffix, and fires it through the shared
 * Shortcuts instance with the preset index and name as values. HasEdit gates storing presets and
 * the context menu. Renaming shows a ClickAwayTextBox inside the item template and hides it again
 * when editing finishes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Components.UI.Controls;
using Components.UI.Shortcuts;
using Components.UI.VideoControls;
using Components.UI.VideoControls.CG;
using Framework.UI;
using Framework.UI.Commands;
using ThumbnailGenerator = Components.UI.FileBrowsers.ThumbnailGenerator;

namespace Components.UI.CG {
	/// <summary>
	/// Interaction logic for TitlePresetsPanel.xaml
	/// </summary>
	public partial class TitlePresetsPanel : UserControl {

		/// <summary>
		/// Defaults to true. When false, both store handlers and the context menu do nothing, so
		/// select clicks that fall back to storing also end without a shortcut.
		/// </summary>
		public static readonly DependencyProperty HasEditProperty = DependencyProperty.Register("HasEdit", typeof(bool), typeof(TitlePresetsPanel), new PropertyMetadata(true));
		[System.ComponentModel.Category("ZennoNia")]
		[System.ComponentModel.Description("Do the items in this panel allow editing?")]
		public bool HasEdit {
			get {
				return (bool)GetValue(HasEditProperty);
			}
			set {
				SetValue(HasEditProperty, value);
			}
		}
		/// <summary>
		/// Registered with a default of false and not read by any handler here.
		/// </summary>
		public static readonly DependencyProperty HasEditTitleButtonProperty = DependencyProperty.Register("HasEditTitleButton", typeof(bool), typeof(TitlePresetsPanel), new PropertyMetadata(false));
		[System.ComponentModel.Category("ZennoNia")]
		[System.ComponentModel.Description("Hide the Edit Title button?")]
		public bool HasEditTitleButton {
			get {
				return (bool)GetValue(HasEditTitleButtonProperty);
			}
			set {
				SetValue(HasEditTitleButtonProperty, value);
			}
		}

		/// <summary>
		/// Default true; like the two size properties below, it is not read in this code-behind.
		/// </summary>
		public static readonly DependencyProperty AllowVerticalLayoutProperty = DependencyProperty.Register("AllowVerticalLayout", typeof(bool), typeof(TitlePresetsPanel), new PropertyMetadata(true));
		public bool AllowVerticalLayout {
			get {
				return (bool)GetValue(AllowVerticalLayoutProperty);
			}
			set {
				SetValue(AllowVerticalLayoutProperty, value);
			}
		}

		/// <summary>
		/// The default must be the double literal 110.0, because Register checks the default
		/// against typeof(double) and an int default would throw during type initialization.
		/// </summary>
		public static readonly DependencyProperty PresetWidthProperty = DependencyProperty.Register("PresetWidth", typeof(double), typeof(TitlePresetsPanel), new PropertyMetadata(110.0));
		public double PresetWidth {
			get {
				return (double)GetValue(PresetWidthProperty);
			}
			set {
				SetValue(PresetWidthProperty, value);
			}
		}

		/// <summary>
		/// Default of 36.0, kept as a double literal for the same reason as PresetWidth.
		/// </summary>
		public static readonly DependencyProperty DataPresetHeightProperty = DependencyProperty.Register("DataPresetHeight", typeof(double), typeof(TitlePresetsPanel), new PropertyMetadata(36.0));
		public double DataPresetHeight {
			get {
				return (double)GetValue(DataPresetHeightProperty);
			}
			set {
				SetValue(DataPresetHeightProperty, value);
			}
		}

		public TitlePresetsPanel() {
			InitializeComponent();
		}

		private void OnLoaded(object sender, RoutedEventArgs e) {
			// The handler removes itself first, so a later reload of the control does not hand the
			// same layer states to ThumbnailGenerator again.
			Loaded -= new RoutedEventHandler(OnLoaded);            // We only need this to work once, so unsubscribe

			// Without a bin item as DataContext there are no layer states to process.
			if (DataContext is not FBBinDataItem bin) {
				return;
			}
			
			foreach(var state in bin.LayerStates)
				ThumbnailGenerator.Add(state);
		}

		/// <summary>
		/// Stores the clicked animation preset. With a prefix of "cg" the shortcut is
		/// "cg_title_store_anim_preset", carrying the preset index and its alias.
		/// </summary>
		private void OnSnapshotAnimClicked(object sender, RoutedEventArgs e) {
			// Allow us to bypass this if we are not available for editing
			if (HasEdit == false)
				return;

			// find the state object
			var button = (FrameworkElement)sender;
			if (button == null) {
				return;
			}
			var state = (CgState)button.DataContext;
			if (state == null) {
				return;
			}
			// Without a prefix no shortcut name can be built, so the click is ignored; every
			// handler below makes the same check.
			if (string.IsNullOrEmpty(state.ShortcutsPrefix)) {
				return;
			}

			var se = new ShortcutEventArgs {
				ShortcutName = state.ShortcutsPrefix + "_title_store_anim_preset"
			};
			se.SetValue("preset", state.Index);
			se.SetValue("preset_name", state.Alias);
			Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(se.ShortcutName, se);
		}

		/// <summary>
		/// A new DelegateCommandWithParameter is built on every get; its parameter reaches
		/// AliasEditFinished, which expects the edited CgState or CgData.
		/// </summary>
		public ICommand AliasEditFinishedCommand {
			get {
				return new DelegateCommandWithParameter(AliasEditFinished);
			}
		}
		private void AliasEditFinished(object sender) {
			// This is an exact type comparison, so a subclass of CgState or CgData matches neither
			// branch and nothing is sent.
			if (sender.GetType() == typeof(CgState)) {
				var state = (CgState)sender;
				if (state == null) {
					return;
				}
				if (string.IsNullOrEmpty(state.ShortcutsPrefix)) {
					return;
				}

				var se = new ShortcutEventArgs {
					ShortcutName = state.ShortcutsPrefix + "_title_rename_anim_preset"
				};
				se.SetValue("preset", state.Index);
				se.SetValue("preset_name", state.Alias);
				Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(se.ShortcutName, se);
			}
			else if (sender.GetType() == typeof(CgData)) {
				var data = (CgData)sender;
				if (data == null) {
					return;
				}
				if (string.IsNullOrEmpty(data.ShortcutsPrefix)) {
					return;
				}

				// Data presets report their Name rather than an alias and use the rename_data
				// suffix.
				var se = new ShortcutEventArgs {
					ShortcutName = data.ShortcutsPrefix + "_title_rename_data_preset"
				};
				se.SetValue("preset", data.Index);
				se.SetValue("preset_name", data.Name);
				Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(se.ShortcutName, se);
			}
		}

		/// <summary>
		/// Selects an animation preset. When HasClear is false it calls OnSnapshotAnimClicked
		/// instead, so that click then depends on HasEdit.
		/// </summary>
		private void OnSelectAnimClicked(object sender, RoutedEventArgs e) {
			// find the state object
			var button = (FrameworkElement)sender;
			if (button == null) {
				return;
			}
			var state = (CgState)button.DataContext;
			if (state == null) {
				return;
			}
			if (string.IsNullOrEmpty(state.ShortcutsPrefix)) {
				return;
			}

			// SelectAnimClicked only sends the shortcut if the preset can be cleared,
			// else we will try an initial store animstate
			if (state.HasClear == false) {
				OnSnapshotAnimClicked(sender, e);
				return;
			}

			// The select shortcut carries only the preset index, with no name.
			var se = new ShortcutEventArgs {
				ShortcutName = state.ShortcutsPrefix + "_title_select_anim_preset"
			};
			se.SetValue("preset", state.Index);
			Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(se.ShortcutName, se);
		}

		/// <summary>
		/// Stores a text-data preset. Unlike the animation store, it also sends a fixed
		/// playlist_index of 0.
		/// </summary>
		private void OnSnapshotDataClicked(object sender, RoutedEventArgs e) {
			// Allow us to bypass this if we are not available for editing
			if (HasEdit == false)
				return;

			// find the state object
			var button = (FrameworkElement)sender;
			if (button == null) {
				return;
			}
			var data = (CgData)button.DataContext;
			if (data == null) {
				return;
			}
			if (string.IsNullOrEmpty(data.ShortcutsPrefix)) {
				return;
			}

			var se = new ShortcutEventArgs {
				ShortcutName = data.ShortcutsPrefix + "_title_store_data_preset"
			};
			se.SetValue("playlist_index", 0);
			se.SetValue("preset", data.Index);
			// The name is sent only when it is user-given, so a Name the user did not choose is
			// left out of the shortcut.
			if (data.IsUserGivenName) {
				se.SetValue("preset_name", data.Name);
			}
			Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(se.ShortcutName, se);
		}

		/// <summary>
		/// Clearing sends an empty preset_name along with the index, and it is not gated by
		/// HasEdit.
		/// </summary>
		public void OnClearAnimClicked(object sender, RoutedEventArgs e) {
			// find the state object
			var button = (FrameworkElement)sender;
			if (button == null) {
				return;
			}
			var state = (CgState)button.DataContext;
			if (state == null) {
				return;
			}
			if (string.IsNullOrEmpty(state.ShortcutsPrefix)) {
				return;
			}

			var se = new ShortcutEventArgs {
				ShortcutName = state.ShortcutsPrefix + "_title_clear_anim_preset"
			};
			se.SetValue("preset", state.Index);
			se.SetValue("preset_name", string.Empty);
			Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(se.ShortcutName, se);
		}

		/// <summary>
		/// Same shape as OnClearAnimClicked, using the clear_data suffix and the CgData index.
		/// </summary>
		private void OnClearDataClicked(object sender, RoutedEventArgs e) {
			// find the state object
			var button = (FrameworkElement)sender;
			if (button == null) {
				return;
			}
			var data = (CgData)button.DataContext;
			if (data == null) {
				return;
			}
			if (string.IsNullOrEmpty(data.ShortcutsPrefix)) {
				return;
			}

			var se = new ShortcutEventArgs {
				ShortcutName = data.ShortcutsPrefix + "_title_clear_data_preset"
			};
			se.SetValue("preset", data.Index);
			se.SetValue("preset_name", string.Empty);
			Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(se.ShortcutName, se);
		}

		private void OnSelectDataClicked(object sender, RoutedEventArgs e) {
			// find the state object
			var button = (FrameworkElement)sender;
			if (button == null) {
				return;
			}
			var data = (CgData)button.DataContext;
			if (data == null) {
				return;
			}
			if (string.IsNullOrEmpty(data.ShortcutsPrefix)) {
				return;
			}

			// SelectDataClicked only sends the shortcut if the name is != null || string.Empty
			// else we will try an initial store data
			if (string.IsNullOrEmpty(data.Name))  {
				// An empty name goes through the store handler instead, which returns early when
				// HasEdit is false.
				OnSnapshotDataClicked(sender, e);
				return;
			}

			var se = new ShortcutEventArgs {
				ShortcutName = data.ShortcutsPrefix + "_title_select_data_preset"
			};
			
			se.SetValue("preset", data.Index);
			Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(se.ShortcutName, se);
		}

		/// <summary>
		/// Finds the list item container of the clicked preset in AnimationStateListView or
		/// TextDataListView, then reveals the TheTextEntryBox editor inside that item's data
		/// template.
		/// </summary>
		public void OnRenameClicked(object sender, RoutedEventArgs e) {
			var button = (FrameworkElement)sender;
			if (button == null) {
				return;
			}

			if (button.DataContext == null)
				return;

			ListBoxItem lbitem = null;
			if (button.DataContext.GetType() == typeof(CgState)) {
				// find the state object
				var state = (CgState)button.DataContext;
				if (state == null) {
					return;
				}
				// IndexOf returns -1 when the item is not in this list, which ends the rename.
				int i = AnimationStateListView.Items.IndexOf(state);
				if (i < 0)
					return;

				// ContainerFromIndex returns null when no container has been generated for the
				// item, for example when it is scrolled out of a virtualized list; the lbitem null
				// check below handles that case.
				lbitem = (ListBoxItem)AnimationStateListView.ItemContainerGenerator.ContainerFromIndex(i);
			}
			else if(button.DataContext.GetType() == typeof(CgData)) {
				// find the state object
				var data = (CgData)button.DataContext;
				if (data == null) {
					return;
				}
				int i = TextDataListView.Items.IndexOf(data);
				if (i < 0)
					return;

				lbitem = (ListBoxItem)TextDataListView.ItemContainerGenerator.ContainerFromIndex(i);
			}

			// doing this for runtime robustness
			if (lbitem == null)
				return;

			// this is a lot for a TextBox :)
			var cp = WpfUtilities.FindVisualChild<ContentPresenter>(lbitem);
			if (cp == null)
				return;

			// FindName needs both the template and the element it was applied to, so the presenter
			// and its ContentTemplate are both required.
			var dt = cp.ContentTemplate;
			if (dt == null)
				return;

			// find our ClickAwayTextBox - it is the "TheTextEntryBox" element inside the DataTemplate
			var ctb = (ClickAwayTextBox)dt.FindName("TheTextEntryBox", cp);
			if (ctb == null)
				return;

			// otherwise we are good to show it now
			ctb.FinishedEditing += OnTextEntryFinishedEditing;      // clean this up when done
			ctb.Visibility = Visibility.Visible;
			// Calling Focus and Keyboard.Focus together makes the box take keyboard input at once,
			// so typing goes straight into it.
			ctb.Focus();
			Keyboard.Focus(ctb);
		}

		/// <summary>
		/// Hides the editor again and unsubscribes, so the next rename's subscription does not add
		/// a second handler to the same box.
		/// </summary>
		public void OnTextEntryFinishedEditing(object sender, FinishedEditingEventArgs e) {
			var box = (ClickAwayTextBox)sender;
			if (box == null) {
				return;
			}

			box.Visibility = Visibility.Hidden;
			box.FinishedEditing -= OnTextEntryFinishedEditing;      // unsub from this event            
		}

		private void OnContextMenuOpening(object sender, ContextMenuEventArgs e) {
			// if we are not supposed to Edit this thing, then we can wave goodbye now 
			if (HasEdit == false) {
				// Marking the event handled stops WPF from opening the context menu.
				e.Handled = true;
				return;
			}
		}

		/// <summary>
		/// Always targets LayerStates[0]; a missing or empty list, a null state or a missing prefix
		/// sends nothing. The shortcut is the prefix plus "_open_title_editor", with no values
		/// attached.
		/// </summary>
		private void OnEditButtonClicked(object sender, RoutedEventArgs e) {
			// Open the title editor for the first layer state
			if (DataContext is not FBBinDataItem bin) {
				return;
			}
			if ((bin.LayerStates == null) || (bin.LayerStates.Count < 1)) {
				return;
			}

			var state = bin.LayerStates[0];
			if (state == null) {
				return;
			}
			if (string.IsNullOrEmpty(state.ShortcutsPrefix)) {
				return;
			}

			var se = new ShortcutEventArgs();
			Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(state.ShortcutsPrefix + "_open_title_editor", se);
		}
	}
}
