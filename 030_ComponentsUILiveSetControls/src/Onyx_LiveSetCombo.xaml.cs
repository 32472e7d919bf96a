/*
 * Pairs a preset button with a popup list of live sets. Clicking the button opens the popup;
 * picking an item in the list updates the preset title, closes the popup and raises
 * SelectionChanged, and closing the popup reactivates the application's main window. Most state
 * lives in dependency properties, and the change callbacks for MaximumZoom, PopupWidth and
 * IsAnimating push new values into the controller, the list's scale and the button's border
 * storyboard. Gear clicks from the list and from the thumbnail are both re-raised as
 * GearButtonClicked, with this control as sender.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Components.UI.Styles;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Interfaces;
using System.Windows.Media.Animation;

namespace Components.UI.LiveSetControls;

/// <summary>
/// Interaction logic for Onyx_LiveSetCombo.xaml
/// </summary>
public partial class Onyx_LiveSetCombo : UserControl
{
    public event EventHandler SelectionChanged;
    public event EventHandler<GearButtonEventArgs> GearButtonClicked;
    /// <summary>
    /// No handler is stored here; adding or removing goes straight to the inner list control's
    /// ItemPasted event.
    /// </summary>
    public event EventHandler<LiveSetPresetItemEventArgs> ItemPasted
    {
        add
        {
            _liveSetsList.ItemPasted += value;
        }
        remove
        {
            _liveSetsList.ItemPasted -= value;
        }
    }
    public event EventHandler PopupOpened;

    public Onyx_LiveSetCombo()
    {
        // This is attached before InitializeComponent, but size changes only arrive once layout
        // runs, and by then preset has been created.
        SizeChanged += Onyx_LiveSetCombo_LayoutUpdated;
        InitializeComponent();
        CanOpenPopup = true;
        // Each combo gets its own controller instead of the metadata default, which is one
        // instance shared by every combo that never sets Controller.
        Controller = new PanAndZoomController() { Version = "5.0", HasLiveSet3Features = true };
    }

    private void Onyx_LiveSetCombo_LayoutUpdated(object sender, SizeChangedEventArgs e)
    {
        preset.Width = ActualWidth;
        preset.Height = ActualHeight;
        // The preset's base size is 98 by 55, scaled evenly by the tighter side: 110 high by 196
        // wide gives min(2, 2) = 2, while 55 high by 196 wide gives min(1, 2) = 1.
        preset.HolosetScale = Math.Min(ActualHeight / 55, ActualWidth / 98);
    }

    public bool IsLoadingLiveset
    {
        get { return (bool)GetValue(IsLoadingLivesetProperty); }
        set { SetValue(IsLoadingLivesetProperty, value); }
    }

    public static readonly DependencyProperty IsLoadingLivesetProperty =
        DependencyProperty.Register("IsLoadingLiveset", typeof(bool), typeof(Onyx_LiveSetCombo),
            new UIPropertyMetadata(false));

    public ObservableCollection<LiveSetItem> PresetItems
    {
        get { return (ObservableCollection<LiveSetItem>)GetValue(PresetItemsProperty); }
        set { SetValue(PresetItemsProperty, value); }
    }

    public static readonly DependencyProperty PresetItemsProperty =
        DependencyProperty.Register("PresetItems", typeof(ObservableCollection<LiveSetItem>),
            typeof(Onyx_LiveSetCombo));

    public Onyx_LiveSetPreset Preset => preset;

    public LiveSetsList_Control LiveSetsList => _liveSetsList;

    public string Path
    {
        get { return (string)GetValue(PathProperty); }
        set { SetValue(PathProperty, value); }
    }

    public static readonly DependencyProperty PathProperty =
        DependencyProperty.Register("Path", typeof(string), typeof(Onyx_LiveSetCombo),
            new UIPropertyMetadata(null));

    public ImageSource ThumbnailSource
    {
        get { return (ImageSource)GetValue(ThumbnailSourceProperty); }
        set { SetValue(ThumbnailSourceProperty, value); }
    }

    public static readonly DependencyProperty ThumbnailSourceProperty =
        DependencyProperty.Register("ThumbnailSource", typeof(ImageSource), typeof(Onyx_LiveSetCombo));

    public IPanAndZoomController Controller
    {
        get { return (IPanAndZoomController)GetValue(ControllerProperty); }
        set
        {
            SetValue(ControllerProperty, value);
        }
    }

    /// <summary>
    /// A reference-type default in metadata is a single object shared by all instances, so the
    /// constructor replaces it.
    /// </summary>
    public static readonly DependencyProperty ControllerProperty =
        DependencyProperty.Register("Controller", typeof(IPanAndZoomController), typeof(Onyx_LiveSetCombo),
            new PropertyMetadata(new PanAndZoomController() { }));

    public double MaximumZoom
    {
        get { return (double)GetValue(MaximumZoomProperty); }
        set { SetValue(MaximumZoomProperty, value); }
    }

    /// <summary>
    /// The callback runs only when the value changes, so the 5.0 default is never pushed into the
    /// controller by this property.
    /// </summary>
    public static readonly DependencyProperty MaximumZoomProperty =
        DependencyProperty.Register("MaximumZoom", typeof(double), typeof(Onyx_LiveSetCombo),
            new PropertyMetadata(5.0, DP_MaximumZoomChanged));

    public double PopupWidth
    {
        get { return (double)GetValue(PopupWidthProperty); }
        set { SetValue(PopupWidthProperty, value); }
    }

    /// <summary>
    /// As with MaximumZoom, the 90.0 default does not fire the callback, so the list keeps its own
    /// scale until PopupWidth is set.
    /// </summary>
    public static readonly DependencyProperty PopupWidthProperty =
        DependencyProperty.Register("PopupWidth", typeof(double), typeof(Onyx_LiveSetCombo),
            new PropertyMetadata(90.0, DP_PopupWidthChanged));

    public bool HasSettingsOnThumbnail
    {
        get { return (bool)GetValue(HasSettingsOnThumbnailProperty); }
        set { SetValue(HasSettingsOnThumbnailProperty, value); }
    }

    public static readonly DependencyProperty HasSettingsOnThumbnailProperty =
        DependencyProperty.Register("HasSettingsOnThumbnail", typeof(bool), typeof(Onyx_LiveSetCombo), new PropertyMetadata(true));

    public bool HasSettingsOnPresets
    {
        get { return (bool)GetValue(HasSettingsOnPresetsProperty); }
        set { SetValue(HasSettingsOnPresetsProperty, value); }
    }

    public static readonly DependencyProperty HasSettingsOnPresetsProperty =
        DependencyProperty.Register("HasSettingsOnPresets", typeof(bool), typeof(Onyx_LiveSetCombo), new PropertyMetadata(true));

    public bool IsHoloset
    {
        get { return (bool)GetValue(IsHolosetProperty); }
        set
        {
            SetValue(IsHolosetProperty, value);
        }
    }

    public static readonly DependencyProperty IsHolosetProperty =
        DependencyProperty.Register("IsHoloset", typeof(bool), typeof(Onyx_LiveSetCombo));

    public HolosetPreview HolosetPreview
    {
        get { return (HolosetPreview)GetValue(HolosetPreviewProperty); }
        set { SetValue(HolosetPreviewProperty, value); }
    }

    public static readonly DependencyProperty HolosetPreviewProperty =
        DependencyProperty.Register("HolosetPreview", typeof(HolosetPreview), typeof(Onyx_LiveSetCombo));

    public void Close()
    {
        popup.IsOpen = false;
    }

    public bool IsAnimating
    {
        get { return (bool)GetValue(IsAnimatingProperty); }
        set
        {
            SetValue(IsAnimatingProperty, value);
        }
    }

    /// <summary>
    /// The callback starts the border storyboard when this turns true and stops it when it turns
    /// false.
    /// </summary>
    public static DependencyProperty IsAnimatingProperty =
    DependencyProperty.Register("IsAnimating", typeof(bool), typeof(Onyx_LiveSetCombo), new PropertyMetadata(DP_IsAnimatingChanged));

    public bool IsHolosetUpdateSuspended
    {
        get { return (bool)GetValue(IsHolosetUpdateSuspendedProperty); }
        set { SetValue(IsHolosetUpdateSuspendedProperty, value); }
    }

    public static readonly DependencyProperty IsHolosetUpdateSuspendedProperty =
        DependencyProperty.Register("IsHolosetUpdateSuspended", typeof(bool), typeof(Onyx_LiveSetCombo));

    public void RefreshPresets()
    {
        // Outside holoset mode the list is left as it is.
        if (!IsHoloset) return;
        _liveSetsList.RefreshPresets();
    }

    public bool CanOpenPopup { get; private set; }

    public bool ShowTitle
    {
        get { return (bool)GetValue(ShowTitleProperty); }
        set { SetValue(ShowTitleProperty, value); }
    }

    public static readonly DependencyProperty ShowTitleProperty =
        DependencyProperty.Register("ShowTitle", typeof(bool), typeof(Onyx_LiveSetCombo), new PropertyMetadata(true));

    /// <summary>
    /// Storyboard.Stop only affects a storyboard that was begun as controllable, so the true passed
    /// to Begin is what lets the false branch stop the animation.
    /// </summary>
    private static void DP_IsAnimatingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var value = (bool)e.NewValue;
        if (d is not Onyx_LiveSetCombo) return;
        var button = (d as Onyx_LiveSetCombo).presetButton;
        // And here is our trigger from the resource dictionary
        var eventTrigger = (Storyboard)button.Template.Resources["AnimateBorder"];
        // If the button's template has no AnimateBorder resource, nothing happens either way.
        if (eventTrigger == null) return;
        if (value)
        {
            // Play the storyboard
            eventTrigger.Begin(button, true);
        }
        else
        {
            eventTrigger.Stop(button);
        }
    }

    private void LiveSetsList_SelectionChanged(object sender, EventArgs e)
    {
        // With nothing selected the title falls back to "M" and the method returns early, so the
        // popup stays open and no event is raised.
        preset.Title = _liveSetsList.SelectedItem == null ? "M" : _liveSetsList.SelectedItem.Title;
        if (_liveSetsList.SelectedItem == null) return;
        popup.IsOpen = false;
        if (SelectionChanged != null) SelectionChanged(this, new EventArgs());
    }

    private void PresetButton_Click(object sender, RoutedEventArgs e)
    {
        // CanOpenPopup is set true in the constructor and has a private setter, so opening depends
        // on that state.
        if (!CanOpenPopup) return;
        popup.IsOpen = true;
        // Removing before adding keeps one subscription however often the popup is opened, so the
        // main window is activated only once per close.
        popup.Closed -= ActivateMainWindowOnPopupClosed;
        popup.Closed += ActivateMainWindowOnPopupClosed;

        PopupOpened?.Invoke(this, new EventArgs());
    }

    private void ActivateMainWindowOnPopupClosed(object sender, EventArgs e)
    {
        // Either may be null, for example in a designer host or during shutdown, so activation is
        // skipped.
        if (System.Windows.Application.Current == null) return;
        if (System.Windows.Application.Current.MainWindow == null) return;

        System.Windows.Application.Current.MainWindow.Activate();
    }

    private static void DP_MaximumZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var live_set_preset = (Onyx_LiveSetCombo)d;
        // Only the concrete PanAndZoomController receives the new zoom; any other
        // IPanAndZoomController implementation ignores this property.
        if (live_set_preset.Controller is not PanAndZoomController) return;
        ((PanAndZoomController)live_set_preset.Controller).MaximumZoom = (double)e.NewValue;
    }

    /// <summary>
    /// A gear click inside the list passes its arguments through unchanged.
    /// </summary>
    private void List_GearButton_Clicked(object sender, GearButtonEventArgs e)
    {
        if (GearButtonClicked == null) return;
        GearButtonClicked(this, e);
    }

    /// <summary>
    /// A gear click on the thumbnail raises the same event with null arguments, so handlers must
    /// accept a null GearButtonEventArgs.
    /// </summary>
    private void GearButton_Clicked(object sender, EventArgs e)
    {
        if (GearButtonClicked == null) return;
        GearButtonClicked(this, null);
    }

    private static void DP_PopupWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var liveset_combo = (Onyx_LiveSetCombo)d;
        // The list scales against a base width of 800: a popup width of 400 gives 0.5, and the
        // 90.0 default would give 0.1125.
        liveset_combo.LiveSetsList.TransformScale = (double)e.NewValue / 800;
    }
}
