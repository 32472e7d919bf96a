/*
 * Shows a bindable collection of live-set items in a list box whose panel, scroll bars and wrap
 * width follow the control's dependency properties. Mouse clicks, gear-button clicks and code
 * selecting an item meet in a shared `_lockSelectionChanged` flag, which keeps the list's own
 * selection handler from re-raising `SelectionChanged` when the change comes from this control.
 * Item context actions reset, copy or paste an item's offset and scale through a custom clipboard
 * format. Layout properties must be applied after `InitializeComponent`, because they write into
 * `presetsList` and read panel templates from `Icon_Grid`'s resources.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Components.UI.FileBrowsers;

using Framework;
using Framework.UI;

using Components.UI.Styles;
using Components.UI.Services;
using Components.UI.VideoControls.Interfaces;
using Point = System.Windows.Point;

namespace Components.UI.LiveSetControls {
    /// <summary>
    /// Interaction logic for LiveSetsList_Control.xaml
    /// </summary>
    public partial class LiveSetsList_Control : UserControl {
        /// <summary>
        /// The accessor keeps a single handler: `add` overwrites any earlier subscriber and
        /// `remove` clears the field whatever handler is passed, so only the most recent subscriber
        /// is notified.
        /// </summary>
        public event EventHandler SelectionChanged {
            add { _SelectionChanged = value; }
            remove { _SelectionChanged = null; }
        }
        public event EventHandler<GearButtonEventArgs> GearButtonClicked;
        public event EventHandler ItemActivated;
        public event EventHandler PlaceHolderUpdated;

        event EventHandler _SelectionChanged;

        public event EventHandler<LiveSetPresetItemEventArgs> ItemPasted;

        /// <summary>
        /// `InitializeComponent` must run first so `presetsList` and `Icon_Grid` exist before the
        /// initial panel and scroll-bar settings are applied from the default property values.
        /// </summary>
        public LiveSetsList_Control() {
            this.InitializeComponent();

            this.OnItemsPanelChanged();
        }

        public string Path {
            get { return (string) this.GetValue(LiveSetsList_Control.PathProperty); }
            set { this.SetValue(LiveSetsList_Control.PathProperty, value); }
        }

        public ImageSource ThumbnailSource {
            get { return (ImageSource) this.GetValue(LiveSetsList_Control.ThumbnailSourceProperty); }
            set { this.SetValue(LiveSetsList_Control.ThumbnailSourceProperty, value); }
        }

        public ObservableCollection<LiveSetItem> PresetItems {
            get { return (ObservableCollection<LiveSetItem>) this.GetValue(LiveSetsList_Control.PresetItemsProperty); }
            set { this.SetValue(LiveSetsList_Control.PresetItemsProperty, value); }
        }

        #region Orientation

        public Orientation Orientation {
            get { return (Orientation) this.GetValue(LiveSetsList_Control.OrientationProperty); }
            set { this.SetValue(LiveSetsList_Control.OrientationProperty, value); }
        }

        #endregion

        #region Item Wrapping

        public bool AllowWrap {
            get { return (bool) this.GetValue(LiveSetsList_Control.AllowWrapProperty); }
            set { this.SetValue(LiveSetsList_Control.AllowWrapProperty, value); }
        }

        public bool ShowScrollbar {
            get { return (bool) this.GetValue(LiveSetsList_Control.ShowScrollbarProperty); }
            set { this.SetValue(LiveSetsList_Control.ShowScrollbarProperty, value); }
        }

        #endregion

        /// <summary>
        /// Reads the index by looking the list's selected item up in `PresetItems`, so it is -1
        /// when nothing is selected. Writing an index outside 0..Count-1, or writing while
        /// `PresetItems` is null, clears the selection instead of throwing.
        /// </summary>
        public int SelectedIndex { 
            get {
                return this.PresetItems.IndexOf((LiveSetItem) 
                                                this.presetsList.SelectedItem);
            }
            set {
                this.presetsList.SelectedItem =
                    (this.PresetItems == null || value < 0 || value >= this.PresetItems.Count)
                        ? null : this.PresetItems[value];
            } 
        }

        /// <summary>
        /// The flag makes `PresetList_SelectionChanged` return early, so the list changes its
        /// selection without this control raising `SelectionChanged`. A call made while the flag is
        /// already set is ignored. The `finally` block clears the flag even if the assignment
        /// throws.
        /// </summary>
        public void SelectIndexWithoutEvent(int index) {
            if (_lockSelectionChanged) return;
            _lockSelectionChanged = true;
            try {
                this.presetsList.SelectedIndex = index;
            } finally {
                _lockSelectionChanged = false;
            }
        }

        public bool HasGearButton {
            get { return (bool)this.GetValue(LiveSetsList_Control.HasGearButtonProperty); }
            set { this.SetValue(LiveSetsList_Control.HasGearButtonProperty, value); }
        }

        /// <summary>
        /// Setting takes the same lock as `SelectIndexWithoutEvent`, so code that assigns this
        /// property gets no `SelectionChanged` from the list handler. Callers that need the event
        /// raise it themselves, as the mouse and gear handlers do. The list also takes keyboard
        /// focus.
        /// </summary>
        public LiveSetItem SelectedItem {
            get { return (LiveSetItem) this.presetsList.SelectedItem; }
            set {
                if (_lockSelectionChanged) return;
                _lockSelectionChanged = true;
                try {
                    this.presetsList.SelectedItem = value;
                    this.presetsList.Focus();
                } finally {
                    _lockSelectionChanged = false;
                }
            }
        }

        public double TransformScale {
            get { return (double)this.GetValue(LiveSetsList_Control.TransformScaleProperty); }
            set { this.SetValue(LiveSetsList_Control.TransformScaleProperty, value); }
        }

        public Transform PresetsRenderTransform {
            get { return (Transform) this.GetValue(LiveSetsList_Control.PresetsRenderTransformProperty); }
            set { this.SetValue(LiveSetsList_Control.PresetsRenderTransformProperty, value); }
        }

        public Thickness PresetsMargin {
            get { return (Thickness) this.GetValue(LiveSetsList_Control.PresetsMarginProperty); }
            set { this.SetValue(LiveSetsList_Control.PresetsMarginProperty, value); }
        }

        public bool IsHoloset {
            get { return (bool) this.GetValue(LiveSetsList_Control.IsHolosetProperty); }
            set { this.SetValue(LiveSetsList_Control.IsHolosetProperty, value); }
        }

        public HolosetPreview HolosetPreview {
            get { return (HolosetPreview) this.GetValue(LiveSetsList_Control.HolosetPreviewProperty); }
            set { this.SetValue(LiveSetsList_Control.HolosetPreviewProperty, value); }
        }

        public IPanAndZoomController Controller {
            get { return (IPanAndZoomController) this.GetValue(LiveSetsList_Control.ControllerProperty); }
            set { this.SetValue(LiveSetsList_Control.ControllerProperty, value); }
        }

        public bool IsSelectionLocked {
            get { return (bool) this.GetValue(LiveSetsList_Control.IsSelectionLockedProperty); }
            set { this.SetValue(LiveSetsList_Control.IsSelectionLockedProperty, value); }
        }

        /// <summary>
        /// Only runs for holosets and only once the generator reports all containers generated.
        /// Items without a realized container are skipped. For each realized item it finds the
        /// `ContentPresenter` inside the `ListBoxItem`, looks up the template element named
        /// "preset" and asks it to redraw its thumbnail.
        /// </summary>
        public void RefreshPresets() {
            if (!IsHoloset) return;
            if (presetsList.ItemContainerGenerator
                    .Status == System.Windows.Controls.Primitives
                                     .GeneratorStatus.ContainersGenerated) {
                foreach (LiveSetItem item in this.PresetItems) {
                    ListBoxItem container = (ListBoxItem)
                        presetsList.ItemContainerGenerator.ContainerFromItem(item);

                    if (container != null) {
                        ContentPresenter presenter =
                            WpfUtilities.FindVisualChild<ContentPresenter>(container);
                        Onyx_LiveSetPreset preset = (Onyx_LiveSetPreset)
                            presenter.ContentTemplate.FindName("preset", presenter);
                        if (preset != null) preset.RefreshThumbnail();
                    }
                }
            }
        }

        public bool IsHolosetUpdateSuspended {
            get { return (bool) this.GetValue(LiveSetsList_Control.IsHolosetUpdateSuspendedProperty); }
            set { this.SetValue(LiveSetsList_Control.IsHolosetUpdateSuspendedProperty, value); }
        }

        /// <summary>
        /// The wrap and vertical layouts set the scroll bars the same way: the vertical bar is
        /// Visible and the horizontal bar is Disabled when `ShowScrollbar` is true. The horizontal
        /// layout swaps the two. With `ShowScrollbar` false, both bars are Hidden in every layout.
        /// `AllowWrap` takes precedence over `Orientation`. In design mode nothing is changed.
        /// </summary>
        protected virtual void OnItemsPanelChanged() {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
    
            if (this.AllowWrap) {
                ScrollViewer.SetHorizontalScrollBarVisibility(
                    presetsList, 
                    this.ShowScrollbar ? ScrollBarVisibility.Disabled : ScrollBarVisibility.Hidden);
                ScrollViewer.SetVerticalScrollBarVisibility(
                    presetsList, 
                    this.ShowScrollbar ? ScrollBarVisibility.Visible : ScrollBarVisibility.Hidden);
                this.presetsList.ItemsPanel = (ItemsPanelTemplate)
                    Icon_Grid.FindResource("listWrapPanel");
                return;
            } 
            
            if (Orientation == Orientation.Vertical) {
                ScrollViewer.SetHorizontalScrollBarVisibility(
                    presetsList, 
                    this.ShowScrollbar ? ScrollBarVisibility.Disabled : ScrollBarVisibility.Hidden);
                ScrollViewer.SetVerticalScrollBarVisibility(
                    presetsList, 
                    this.ShowScrollbar ? ScrollBarVisibility.Visible : ScrollBarVisibility.Hidden);
                this.presetsList.ItemsPanel = (ItemsPanelTemplate)
                    Icon_Grid.FindResource("listVerticalPanel");
                return;
            } 

            ScrollViewer.SetHorizontalScrollBarVisibility(
                presetsList, 
                this.ShowScrollbar ? ScrollBarVisibility.Visible : ScrollBarVisibility.Hidden);
            ScrollViewer.SetVerticalScrollBarVisibility(
                presetsList, 
                this.ShowScrollbar ? ScrollBarVisibility.Disabled : ScrollBarVisibility.Hidden);
            this.presetsList.ItemsPanel = (ItemsPanelTemplate)
                Icon_Grid.FindResource("listHorizontalPanel");
        }

        /// <summary>
        /// Raises whichever single handler the custom `SelectionChanged` accessor last stored.
        /// </summary>
        protected virtual void OnSelectionChanged() {
            if (_SelectionChanged != null) {
                _SelectionChanged(this, new EventArgs());
            }
        }

        protected virtual void OnItemActivated() {
            if (ItemActivated != null) {
                ItemActivated(this, new EventArgs());
            }
        }

        protected virtual void OnItemPasted(LiveSetItem item, int index) {
            if (ItemPasted != null) {
                ItemPasted(this, new LiveSetPresetItemEventArgs(item, index));
            }
        }

        /// <summary>
        /// The event is marked handled before the lock check, so a click on a preset never bubbles
        /// further, even when selection is locked or the right button is down. The preset's `Tag`
        /// must hold its `LiveSetItem`.
        /// </summary>
        void Onyx_Preset_MouseDown(object sender, MouseButtonEventArgs e) {
            e.Handled = true;
            if (this.IsSelectionLocked) return;
            if (e.RightButton == MouseButtonState.Pressed) return;
            LiveSetItem item = (LiveSetItem)((FrameworkElement)sender).Tag;
            // Assigning through `SelectedItem` suppresses the list's own notification, so the
            // explicit call below raises `SelectionChanged` exactly once. On a double click,
            // `ItemActivated` fires before it.
            this.SelectedItem = item;
            if (e.ClickCount == 2) {
                OnItemActivated();
            }
            OnSelectionChanged();
        }

        private void ShowListWindowButton_Click(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// Does not take the item out of `PresetItems`. It only resets the item's placement to
        /// offset (0,0) and scale 1.
        /// </summary>
        private void RemovePreset_Click(object sender, RoutedEventArgs e) {
            LiveSetItem item = (LiveSetItem)((FrameworkElement)sender).Tag;
            item.Offset = new Point(0, 0);
            item.Scale = 1;
        }

        private void CopyPreset_Click(object sender, RoutedEventArgs e) {
            LiveSetItem item = (LiveSetItem)((FrameworkElement)sender).Tag;
            // Stores a two-element array, with the offset first and the scale second, under a
            // custom format name. `PastePreset_Click` reads the same name and expects that same
            // order and those types.
            Clipboard.SetData("LiveSetPresetItem", 
                new object[] { item.Offset, item.Scale });
        }

        /// <summary>
        /// Leaves the item unchanged when the clipboard is empty, lacks the custom format, or
        /// yields no array. The reported index comes from `IndexOf`, so it is -1 if the item is not
        /// in `PresetItems`.
        /// </summary>
        private void PastePreset_Click(object sender, RoutedEventArgs e) {
            LiveSetItem item = (LiveSetItem)((FrameworkElement)sender).Tag;
            IDataObject data = Clipboard.GetDataObject();
            if (data == null) return;
            if (!data.GetDataPresent("LiveSetPresetItem")) return;
            object[] values = (object[])data.GetData("LiveSetPresetItem");
            if (values == null) return;
            item.Offset = (Point)values[0];
            item.Scale = (double)values[1];
            OnItemPasted(item, PresetItems.IndexOf(item));
        }

        private void Settings_Click(object sender, RoutedEventArgs e) {
        }

        #region Handlers

        /// <summary>
        /// Shared callback for `Orientation`, `AllowWrap` and `ShowScrollbar`, so any of them
        /// rebuilds the panel and scroll-bar settings from all three current values.
        /// </summary>
        private static void DP_ItemsPanelChanged(
                DependencyObject d, DependencyPropertyChangedEventArgs e) {
            LiveSetsList_Control @this = (LiveSetsList_Control) d;
            @this.OnItemsPanelChanged();
        }

        /// <summary>
        /// Skipped while the lock is held. Otherwise it copies the list's selection back through
        /// `SelectedIndex` and `SelectedItem`, where `SelectedItem` takes the lock for its own
        /// assignment and sets focus, and then raises `SelectionChanged` once.
        /// </summary>
        private void PresetList_SelectionChanged(object sender, EventArgs e) {
            if (_lockSelectionChanged) return;
            SelectedIndex = this.presetsList.SelectedIndex;
            SelectedItem = (LiveSetItem) this.presetsList.SelectedItem;
            OnSelectionChanged();
        }

        private void SaveHere_Click(object sender, RoutedEventArgs e) {
            if (PlaceHolderUpdated != null) PlaceHolderUpdated(this, new EventArgs());
        }

        /// <summary>
        /// The sender must be an `Onyx_LiveSetPreset`. Subscribers decide the outcome by setting
        /// `SelectPreset` and `FireSelectionChanged` on the shared args. Both default to false, so
        /// with no subscriber nothing is selected. Selecting through `SelectedItem` raises no event
        /// unless `FireSelectionChanged` is also set.
        /// </summary>
        public void GearButton_Clicked(object sender, EventArgs e) {
            var preset = (Onyx_LiveSetPreset)sender;
            var args = new GearButtonEventArgs(preset);
            GearButtonClicked?.Invoke(this, args);
            if (args.SelectPreset) {
                this.SelectedItem = (LiveSetItem)preset.Tag;
                if (args.FireSelectionChanged) this.OnSelectionChanged();
            }
        }

        private static void DP_TransformScaleChanged(
                DependencyObject d, DependencyPropertyChangedEventArgs e) {
            LiveSetsList_Control @this = (LiveSetsList_Control) d;
            @this.UpdateWrapPanel();
        }

        /// <summary>
        /// Keeps the wrap panel that the items template produced, so later `TransformScale` changes
        /// can resize it.
        /// </summary>
        private void WrapPanel_Loaded(object sender, RoutedEventArgs e) {
            _wrapPanel = (WrapPanel) sender;
            UpdateWrapPanel();
        }
        /// <summary>
        /// Scales a base width of 456 by the ratio of the current scale to the registered default
        /// of 0.1225. At the default scale the width is 456, and at 0.245 it is 456 × 2 = 912. The
        /// method does nothing until a wrap panel has loaded.
        /// </summary>
        private void UpdateWrapPanel() {
            if (_wrapPanel == null) return;
            _wrapPanel.MaxWidth =
                456 * (TransformScale / (double)TransformScaleProperty.DefaultMetadata.DefaultValue);
        }

        /// <summary>
        /// Forwards the new collection straight to the list box's `ItemsSource`, so a null value
        /// empties the list.
        /// </summary>
        private static void DP_PresetItemsChanged(
               DependencyObject d, DependencyPropertyChangedEventArgs e) {
            LiveSetsList_Control @this = (LiveSetsList_Control)d;
            ObservableCollection<LiveSetItem> newItemsSource
                = (ObservableCollection<LiveSetItem>)e.NewValue;
            @this.presetsList.ItemsSource = newItemsSource;
        }

        /// <summary>
        /// Preview events tunnel down before the list box handles the click. Marking the event
        /// handled here stops a locked list from changing its selection by mouse.
        /// </summary>
        private void PresetsList_PreviewMouseDown(
                object sender, MouseButtonEventArgs e) {
            if (this.IsSelectionLocked) {
                e.Handled = true;
            }
        }

        #endregion

        #region Members

        /// <summary>
        /// Set only inside the selection setters' try/finally blocks, and checked by the list
        /// handler to tell this control's own selection changes from the user's.
        /// </summary>
        private bool _lockSelectionChanged;
        /// <summary>
        /// Null until a wrap panel raises `Loaded`.
        /// </summary>
        private WrapPanel _wrapPanel;

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty PresetItemsProperty =
            DependencyProperty.Register("PresetItems", typeof(ObservableCollection<LiveSetItem>), typeof(LiveSetsList_Control),
                new PropertyMetadata(new PropertyChangedCallback(DP_PresetItemsChanged)));

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(LiveSetsList_Control),
                new PropertyMetadata(Orientation.Vertical, new PropertyChangedCallback(DP_ItemsPanelChanged)));

        public static readonly DependencyProperty AllowWrapProperty =
            DependencyProperty.Register("AllowWrap", typeof(bool), typeof(LiveSetsList_Control),
                new PropertyMetadata(false, new PropertyChangedCallback(DP_ItemsPanelChanged)));

        public static readonly DependencyProperty ShowScrollbarProperty =
            DependencyProperty.Register("ShowScrollbar", typeof(bool), typeof(LiveSetsList_Control),
                new PropertyMetadata(false, new PropertyChangedCallback(DP_ItemsPanelChanged)));

        public static readonly DependencyProperty PathProperty =
            DependencyProperty.Register("Path", typeof(string), typeof(LiveSetsList_Control),
                new UIPropertyMetadata((PropertyChangedCallback) null));

        public static readonly DependencyProperty ThumbnailSourceProperty =
            DependencyProperty.Register("ThumbnailSource", typeof(ImageSource), typeof(LiveSetsList_Control));

        public static readonly DependencyProperty ControllerProperty =
            DependencyProperty.Register("Controller", typeof(IPanAndZoomController), typeof(LiveSetsList_Control));

        public static readonly DependencyProperty HasGearButtonProperty =
            DependencyProperty.Register("HasGearButton", typeof(bool), typeof(LiveSetsList_Control),
                new PropertyMetadata(true));

        /// <summary>
        /// This default is also the reference value in `UpdateWrapPanel`'s width ratio, so changing
        /// it changes the wrap width at every scale.
        /// </summary>
        public static readonly DependencyProperty TransformScaleProperty =
            DependencyProperty.Register("TransformScale", typeof(double), typeof(LiveSetsList_Control),
                new PropertyMetadata(0.1225, new PropertyChangedCallback(DP_TransformScaleChanged)));

        public static readonly DependencyProperty IsHolosetProperty =
            DependencyProperty.Register("IsHoloset", typeof(bool), typeof(LiveSetsList_Control));

        public static readonly DependencyProperty HolosetPreviewProperty =
            DependencyProperty.Register("HolosetPreview", typeof(HolosetPreview), typeof(LiveSetsList_Control));

        public static readonly DependencyProperty IsSelectionLockedProperty =
            DependencyProperty.Register("IsSelectionLocked", typeof(bool), typeof(LiveSetsList_Control));

        public static readonly DependencyProperty IsHolosetUpdateSuspendedProperty =
            DependencyProperty.Register("IsHolosetUpdateSuspended", typeof(bool), typeof(LiveSetsList_Control));

        public static readonly DependencyProperty PresetsRenderTransformProperty =
            DependencyProperty.Register("PresetsRenderTransform", typeof(Transform), typeof(LiveSetsList_Control));

        public static readonly DependencyProperty PresetsMarginProperty =
            DependencyProperty.Register("PresetsMargin", typeof(Thickness), typeof(LiveSetsList_Control),
                new PropertyMetadata(new Thickness(1, 1, 1, 1)));

        #endregion
    }

    /// <summary>
    /// Carries the clicked preset to subscribers and returns their choices through the two settable
    /// flags.
    /// </summary>
    public class GearButtonEventArgs : EventArgs {
        /// <summary>
        /// A null preset leaves both `Preset` and `Item` null. Otherwise `Item` is taken from the
        /// preset's `Tag`.
        /// </summary>
        public GearButtonEventArgs(Onyx_LiveSetPreset preset) {
            if (preset != null) {
                this.Preset = preset;
                this.Item = (LiveSetItem) preset.Tag;
            }
        }

        /// <summary>
        /// Sets only `Scale` and `Offset`, so `Item` and `Preset` stay null.
        /// </summary>
        public GearButtonEventArgs(double scale, Point offset) {
            this.Scale = scale;
            this.Offset = offset;
        }

        public LiveSetItem Item { get; private set; }
        public Onyx_LiveSetPreset Preset { get; private set; }
        public double Scale { get; private set; }
        public Point Offset { get; private set; }
        public bool SelectPreset { get; set; }
        public bool FireSelectionChanged { get; set; }
    }

    /// <summary>
    /// `Index` is the item's position in `PresetItems` at paste time, or -1 when it is not in the
    /// collection.
    /// </summary>
    public class LiveSetPresetItemEventArgs : EventArgs {
        public LiveSetPresetItemEventArgs(LiveSetItem item, int index) {
            this.Item = item;
            this.Index = index;
        }

        public LiveSetItem Item { get; private set; }
        public int Index { get; private set; }
    }
}
