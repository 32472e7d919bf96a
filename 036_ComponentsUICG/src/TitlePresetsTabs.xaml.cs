/*
 * Code-behind for a panel whose two lists, AnimationStateListView and TextDataListView, hold
 * CgState and CgData presets, and which turns clicks on them into named shortcut commands. Each
 * handler reads the clicked element's DataContext and builds a name from the preset's
 * ShortcutsPrefix plus a fixed suffix. It attaches the preset index and sometimes a name, then
 * fires the command through Shortcuts.GetShortcuts().TriggerShortcut. HasEdit gates storing
 * presets and the context menu. Renaming shows a text box inside the item's template, and
 * AliasEditFinishedCommand reports the new alias or name as another shortcut.
 */
namespace Components.UI.CG
{
    using System;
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

    public partial class TitlePresetsTabs : UserControl
    {
        /// <summary>
        /// Defaults to true. When it is false, the two snapshot handlers return at once and
        /// OnContextMenuOpening suppresses the menu, while the select and clear handlers still
        /// fire.
        /// </summary>
        public static readonly DependencyProperty HasEditProperty = DependencyProperty.Register("HasEdit", typeof(bool), typeof(TitlePresetsTabs), new PropertyMetadata(true));

        [System.ComponentModel.Category("ZennoNia")]
        [System.ComponentModel.Description("Do the items in this panel allow editing?")]
        public bool HasEdit
        {
            get { return (bool)GetValue(HasEditProperty); }
            set { SetValue(HasEditProperty, value); }
        }

        /// <summary>
        /// Layout sizes held as dependency properties, with defaults of 110.0 and 36.0.
        /// </summary>
        public static readonly DependencyProperty PresetWidthProperty = DependencyProperty.Register("PresetWidth", typeof(double), typeof(TitlePresetsTabs), new PropertyMetadata(110.0));

        public double PresetWidth
        {
            get { return (double)GetValue(PresetWidthProperty); }
            set { SetValue(PresetWidthProperty, value); }
        }

        public static readonly DependencyProperty DataPresetHeightProperty = DependencyProperty.Register("DataPresetHeight", typeof(double), typeof(TitlePresetsTabs), new PropertyMetadata(36.0));

        public double DataPresetHeight
        {
            get { return (double)GetValue(DataPresetHeightProperty); }
            set { SetValue(DataPresetHeightProperty, value); }
        }

        public TitlePresetsTabs() { InitializeComponent(); }

        /// <summary>
        /// Runs on every visibility change, whether the panel is shown or hidden. For a
        /// non-animated item the data presets tab is forced selected each time, while an animated
        /// item keeps whichever tab was last chosen.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FBBinDataItem item = DataContext as FBBinDataItem;
            if (item == null)
            {
                return;
            }

            // Select the data presets tab if the item is not animated
            if (!item.IsAnimated) { DataPresets_tab.IsSelected = true; }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first means thumbnails are queued only on the first load, even if the
            // control is later unloaded and loaded again. If DataContext is not yet an
            // FBBinDataItem at that moment, nothing is queued and no retry happens.
            this.Loaded -= OnLoaded;

            FBBinDataItem item = DataContext as FBBinDataItem;
            if (item == null)
            {
                return;
            }

            foreach (CgState state in item.LayerStates)
            {
                ThumbnailGenerator.Add(state);
            }
        }

        private void OnSnapshotAnimClicked(object sender, RoutedEventArgs e)
        {
            if (!HasEdit) { return; }
            FrameworkElement fe = (FrameworkElement)sender;
            if (fe == null) { return; }
            CgState state = (CgState)fe.DataContext;
            if (state == null || string.IsNullOrEmpty(state.ShortcutsPrefix)) { return; }
            ShortcutEventArgs sea = new ShortcutEventArgs();
            // With a prefix of "cg1", for example, the shortcut is "cg1_title_store_anim_preset",
            // carrying the state's Index and Alias.
            sea.ShortcutName = state.ShortcutsPrefix + "_title_store_anim_preset";
            sea.SetValue("preset", state.Index);
            sea.SetValue("preset_name", state.Alias);
            Shortcuts.GetShortcuts().TriggerShortcut(sea.ShortcutName, sea);
        }

        /// <summary>
        /// A new command object is built on every read. The bound parameter is the edited preset
        /// itself, not a UI element.
        /// </summary>
        public ICommand AliasEditFinishedCommand
        {
            get
            {
                return new DelegateCommandWithParameter(new Action<object>(AliasEditFinished));
            }
        }

        private void AliasEditFinished(object sender)
        {
            // Matches exact runtime types, so an instance of a class derived from CgState or
            // CgData falls through both branches and nothing is sent. Animation renames send
            // Alias, while data renames send Name.
            if (sender.GetType() == typeof(CgState))
            {
                CgState ms = (CgState)sender;
                if (ms == null || string.IsNullOrEmpty(ms.ShortcutsPrefix)) { return; }
                ShortcutEventArgs cea = new ShortcutEventArgs();
                cea.ShortcutName = ms.ShortcutsPrefix + "_title_rename_anim_preset";
                cea.SetValue("preset", ms.Index);
                cea.SetValue("preset_name", ms.Alias);
                Shortcuts.GetShortcuts().TriggerShortcut(cea.ShortcutName, cea);
            }
            else if (sender.GetType() == typeof(CgData))
            {
                CgData md = (CgData)sender;
                if (md == null || string.IsNullOrEmpty(md.ShortcutsPrefix)) { return; }
                ShortcutEventArgs cea = new ShortcutEventArgs();
                cea.ShortcutName = md.ShortcutsPrefix + "_title_rename_data_preset";
                cea.SetValue("preset", md.Index);
                cea.SetValue("preset_name", md.Name);
                Shortcuts.GetShortcuts().TriggerShortcut(cea.ShortcutName, cea);
            }
        }

        private void OnSelectAnimClicked(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)sender;
            if (fe == null) { return; }
            CgState state = (CgState)fe.DataContext;
            if (state == null || string.IsNullOrEmpty(state.ShortcutsPrefix)) { return; }
            // A state whose HasClear is false is treated as an empty slot, so the click stores
            // into it instead. Because that path checks HasEdit, with HasEdit false such a click
            // does nothing at all.
            if (!state.HasClear) { OnSnapshotAnimClicked(sender, e); return; }
            ShortcutEventArgs sea = new ShortcutEventArgs();
            sea.ShortcutName = state.ShortcutsPrefix + "_title_select_anim_preset";
            sea.SetValue("preset", state.Index);
            Shortcuts.GetShortcuts().TriggerShortcut(sea.ShortcutName, sea);
        }

        private void OnSnapshotDataClicked(object sender, RoutedEventArgs e)
        {
            if (!HasEdit) { return; }
            FrameworkElement fe = (FrameworkElement)sender;
            if (fe == null) { return; }
            CgData data = (CgData)fe.DataContext;
            if (data == null || string.IsNullOrEmpty(data.ShortcutsPrefix)) { return; }
            ShortcutEventArgs sea = new ShortcutEventArgs();
            sea.ShortcutName = data.ShortcutsPrefix + "_title_store_data_preset";
            // Unlike the animation store, this always sends playlist_index 0 and an empty
            // preset_name, so no name is supplied with the stored data.
            sea.SetValue("playlist_index", 0);
            sea.SetValue("preset", data.Index);
            sea.SetValue("preset_name", string.Empty);
            Shortcuts.GetShortcuts().TriggerShortcut(sea.ShortcutName, sea);
        }

        /// <summary>
        /// Has no HasEdit check, so clearing still works in a read-only panel. An empty preset_name
        /// is sent along with the index.
        /// </summary>
        public void OnClearAnimClicked(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)sender;
            if (fe == null) { return; }
            CgState state = (CgState)fe.DataContext;
            if (state == null || string.IsNullOrEmpty(state.ShortcutsPrefix)) { return; }
            ShortcutEventArgs sea = new ShortcutEventArgs();
            sea.ShortcutName = state.ShortcutsPrefix + "_title_clear_anim_preset";
            sea.SetValue("preset", state.Index);
            sea.SetValue("preset_name", string.Empty);
            Shortcuts.GetShortcuts().TriggerShortcut(sea.ShortcutName, sea);
        }

        private void OnClearDataClicked(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)sender;
            if (fe == null) { return; }
            CgData data = (CgData)fe.DataContext;
            if (data == null || string.IsNullOrEmpty(data.ShortcutsPrefix)) { return; }
            ShortcutEventArgs sea = new ShortcutEventArgs();
            sea.ShortcutName = data.ShortcutsPrefix + "_title_clear_data_preset";
            sea.SetValue("preset", data.Index);
            sea.SetValue("preset_name", string.Empty);
            Shortcuts.GetShortcuts().TriggerShortcut(sea.ShortcutName, sea);
        }

        private void OnSelectDataClicked(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)sender;
            if (fe == null) { return; }
            CgData data = (CgData)fe.DataContext;
            if (data == null || string.IsNullOrEmpty(data.ShortcutsPrefix)) { return; }
            // A data preset with an empty Name counts as unstored, so the click stores into it
            // through OnSnapshotDataClicked, which also requires HasEdit.
            if (string.IsNullOrEmpty(data.Name)) { OnSnapshotDataClicked(sender, e); return; }
            ShortcutEventArgs sea = new ShortcutEventArgs();
            sea.ShortcutName = data.ShortcutsPrefix + "_title_select_data_preset";
            sea.SetValue("preset", data.Index);
            Shortcuts.GetShortcuts().TriggerShortcut(sea.ShortcutName, sea);
        }

        /// <summary>
        /// Finds the list that holds the clicked preset's type and gets its ListBoxItem container.
        /// It then finds the template's ContentPresenter and looks up "TheTextEntryBox" by name to
        /// show and focus it. ContainerFromIndex returns null when the item's container has not
        /// been generated, for example when it is virtualized off screen, and then nothing happens.
        /// </summary>
        public void OnRenameClicked(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)sender;
            if (fe == null) { return; }
            if (fe.DataContext == null) { return; }
            ListBoxItem li = null;
            if (fe.DataContext.GetType() == typeof(CgState))
            {
                CgState cs = (CgState)fe.DataContext;
                if (cs == null) { return; }
                int itemIndex = AnimationStateListView.Items.IndexOf(cs);
                if (itemIndex < 0) { return; }
                li = (ListBoxItem)AnimationStateListView.ItemContainerGenerator.ContainerFromIndex(itemIndex);
            }
            else if (fe.DataContext.GetType() == typeof(CgData))
            {
                CgData cd = (CgData)fe.DataContext;
                if (cd == null) { return; }
                int itemIndex = TextDataListView.Items.IndexOf(cd);
                if (itemIndex < 0) { return; }
                li = (ListBoxItem)TextDataListView.ItemContainerGenerator.ContainerFromIndex(itemIndex);
            }
            if (li == null) { return; }
            ContentPresenter presenter = WpfUtilities.FindVisualChild<ContentPresenter>(li);
            if (presenter == null) { return; }
            DataTemplate dataTemplate = presenter.ContentTemplate;
            if (dataTemplate == null) { return; }
            ClickAwayTextBox tb = (ClickAwayTextBox)dataTemplate.FindName("TheTextEntryBox", presenter);
            if (tb == null) { return; }
            // Paired with the removal in OnTextEntryFinishedEditing. A separately created delegate
            // for the same method and target compares equal, so it removes this subscription. Each
            // rename therefore adds exactly one handler, which is gone after editing ends.
            tb.FinishedEditing += new EventHandler<FinishedEditingEventArgs>(OnTextEntryFinishedEditing);
            tb.Visibility = Visibility.Visible;
            tb.Focus();
            System.Windows.Input.Keyboard.Focus(tb);
        }

        public void OnTextEntryFinishedEditing(object sender, FinishedEditingEventArgs e)
        {
            ClickAwayTextBox tb = (ClickAwayTextBox)sender;
            if (tb == null) { return; }
            // Hidden keeps the box's layout space reserved, unlike Collapsed.
            tb.Visibility = Visibility.Hidden;
            tb.FinishedEditing -= new EventHandler<FinishedEditingEventArgs>(OnTextEntryFinishedEditing);
        }

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Marking the event handled stops WPF from opening the context menu.
            if (!HasEdit) { e.Handled = true; return; }
        }
    }
}
