/*
 * Code-behind for a compact panel that shows and drives one DskModel. Setting Model unhooks the
 * old model, rebuilds the source combo and hooks source, preset and speed changes. For title PiP
 * panels it also builds a StaticFrameBuffer and loads the snapshot presets from the session. User
 * actions on the source combo, composition combo, speed control, action button and preset browse
 * become named commands through the shortcuts service rather than direct model writes. Model
 * changes come back through SourceIndexChanged and PresetIndexChanged, which refresh the combos,
 * overlay label, OpenGL preview and speed binding. Titles-bin shortcuts select, save and clear
 * snapshots stored as session XML keyed by buffer prefix and slot index.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Components.UI.CG;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.FileBrowsers;
using Components.UI.FileBrowsers.FileBrowserHelper;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Models;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Interfaces;
using Framework.UI;
using EventArgs = System.EventArgs;
using Components.UI.Services.Interfaces.Entities;

namespace Components.UI.Switcher;

public partial class CompactDSK : INotifyPropertyChanged
{
    /// <summary>
    /// Number of snapshot slots built for title PiP panels; the slots are numbered 1 through
    /// NUMPRESETS.
    /// </summary>
    private const int NUMPRESETS = 8;
    public static readonly DependencyProperty IsTitlePipProperty =
        DependencyProperty.Register("IsTitlePip", typeof(bool), typeof(CompactDSK), new PropertyMetadata(false));
    /// <summary>
    /// The Model setter binds this to the model's TBar, and the change callback is the static
    /// handler shared with DSK_Control.
    /// </summary>
    public static readonly DependencyProperty ShowProgressIndicatorProperty =
        DependencyProperty.Register("ShowProgressIndicator", typeof(bool), typeof(CompactDSK),
            new PropertyMetadata(DSK_Control.DP_ShowProgressIndicatorChanged));
    /// <summary>
    /// A static field initializer, so it holds whatever Switcher.TheColumnList was when the type
    /// was first initialized.
    /// </summary>
    internal static ColumnList m_ColumnList = Switcher.TheColumnList;
    /// <summary>
    /// Passed to EnableCollectionSynchronization so bindings can observe _presetsList under this
    /// lock; being static, it is shared by every panel instance.
    /// </summary>
    private static object _presetsListLock = new();
    private readonly ObservableCollection<FBBinDataItem> _presetsList = new();
    /// <summary>
    /// Combo index of the first colour-group entry, filled by SetupDSKSourcesStatic through ref;
    /// SourceIndexChanged adds ColorGroupIndex to it.
    /// </summary>
    private int _colorGroupsItemIndex;
    private DskModel _model;
    private string _title;
    private IShortcutsService _shortcutsService;
    /// <summary>
    /// True only while the Model setter runs, so CompSelectionChanged ignores combo changes caused
    /// by loading instead of sending them as commands.
    /// </summary>
    private bool _loading;
    private Storyboard _showSpeedStoryboard;
    public SpeedComboControl TransitionSpeedSlider;
    /// <summary>
    /// Created only for title PiP panels when Model is set; the shortcut handlers, GearClicked and
    /// SaveTosnapshot do nothing while it is null.
    /// </summary>
    private StaticFrameBuffer _frameBuffer;
    public bool IsTitlePip
    {
        get
        {
            return (bool)GetValue(IsTitlePipProperty);
        }
        set
        {
            SetValue(IsTitlePipProperty, value);
        }
    }
    public ObservableCollection<FBBinDataItem> DataItems
    {
        get
        {
            return _presetsList;
        }
    }
    public ITitleEditOwner TitleEditOwner { get; set; }
    public event PropertyChangedEventHandler PropertyChanged;

    public CompactDSK()
    {
        InitializeComponent();
        BindingOperations.EnableCollectionSynchronization(_presetsList, _presetsListLock);

        // In the designer, or when no ITCHDLiveService resolves, the preview is not attached and
        // the speed storyboard stays null, so SpeedAnimation never plays.
        if (DesignerProperties.GetIsInDesignMode(this))
            return;

        var tchdService = ServiceResolver.ResolveService<ITCHDLiveService>();
        if (tchdService == null)
            return;
        tchdService.AttachPreviewToOpenGL(openGLPreview);
        _showSpeedStoryboard = TryFindResource("ShowDSKSpeedTextGrid") as Storyboard;
    }
    public DskModel Model
    {
        get
        {
            return _model;
        }
        // Detach and attach mirror each other so the old model's events stop reaching this panel.
        // _loading is reset in finally even if a step throws.
        set
        {
            if (_model == value)
            {
                return;
            }
            try
            {
                _loading = true;
                if (_model != null)
                {
                    DependencyPropertyDescriptor.FromProperty(DskModel.SourceIndexProperty, typeof(DskModel)).RemoveValueChanged(
                        _model, SourceIndexChanged);
                    DependencyPropertyDescriptor.FromProperty(DskModel.PresetIndexProperty, typeof(DskModel)).RemoveValueChanged(
                        _model, PresetIndexChanged);
                    DependencyPropertyDescriptor.FromProperty(DskTransition.SpeedProperty, typeof(DskTransition)).RemoveValueChanged(
                        _model.Transition, SpeedAnimation);
                    _model.PropertyChanged -= Model_PropertyChanged;
                    _model.SetSpeedRequested -= _model_SetSpeedRequested;
                }
                _model = value;
                // This runs before the null check; Setup_DSK_Sources returns early when Model is
                // null.
                Setup_DSK_Sources();
                if (_model != null)
                {
                    DependencyPropertyDescriptor.FromProperty(DskModel.SourceIndexProperty, typeof(DskModel)).AddValueChanged(
                        value, SourceIndexChanged);
                    DependencyPropertyDescriptor.FromProperty(DskModel.PresetIndexProperty, typeof(DskModel)).AddValueChanged(
                        value, PresetIndexChanged);
                    DependencyPropertyDescriptor.FromProperty(DskTransition.SpeedProperty, typeof(DskTransition)).AddValueChanged(
                        value.Transition, SpeedAnimation);

                    // Each model set replaces the earlier binding, so the indicator always follows
                    // the current model's TBar.
                    SetBinding(ShowProgressIndicatorProperty, new Binding("ShowProgressIndicator")
                    {
                        Source = value.TBar
                    });

                    _model.PropertyChanged += Model_PropertyChanged;
                    _model.SetSpeedRequested += _model_SetSpeedRequested;

                    // The value-changed hooks fire only on later changes, so this direct call
                    // brings the combo and preview in line with the new model's current source.
                    SourceIndexChanged(null, null);
                }

                // Only title PiP panels keep snapshot presets. Each setting of Model rebuilds the
                // frame buffer and reloads all NUMPRESETS slots from the session. This block is
                // skipped when _model is null.
                if (IsTitlePip && _model != null)
                {
                    AttachToShortcuts();
                    _frameBuffer = new StaticFrameBuffer(_model.BufferNumber);
                    _frameBuffer.Model = _model;
                    _frameBuffer.DataItems = DataItems;

                    _presetsList.Clear();
                    for (int i = 0; i < NUMPRESETS; i++)
                    {
                        var tc = new FBBinDataItem() { Index = i + 1 };
                        // Session key is the buffer prefix plus slot number; for prefix P and slot
                        // 3 it is "P_snapshot_3". A slot with no stored element is still added and
                        // queued for a thumbnail.
                        var xml = SessionHandler.GetSessionHandler().GetXmlElement(string.Format("{0}_snapshot_{1}", _frameBuffer.ShortcutsPrefix, tc.Index));
                        if (xml != null)
                            StaticFrameBuffer.ApplyXml(xml.Element("lnkxml"), _frameBuffer.ShortcutsPrefix, tc);
                        _presetsList.Add(tc);
                        ThumbnailGenerator.Add(tc);
                    }
                }

                OnPropertyChanged("Model");
            }
            finally
            {
                _loading = false;
            }
        }
    }

    /// <summary>
    /// Runs on Transition.Speed changes. It is skipped while the model is loading, so restoring
    /// state does not play the speed storyboard.
    /// </summary>
    private void SpeedAnimation(object o, EventArgs args)
    {
        if (_model != null && !_model.IsLoading && _showSpeedStoryboard != null)
        {
            BeginStoryboard(_showSpeedStoryboard);
        }
    }

    /// <summary>
    /// The string becomes seconds at the switcher frame rate and is divided by the transition
    /// duration when that is positive. The result is clamped to between zero and the speed
    /// control's default maximum, then sent as the "speed" command. Example: a string worth 2
    /// seconds with duration 4 gives 0.5.
    /// </summary>
    private void _model_SetSpeedRequested(object sender, Models.EventArgs<string> e)
    {
        var speedString = e.UiSpeedChanged;
        if (speedString != null)
        {
            var seconds = TimeCodeUtilities.ConvertStringToSeconds(speedString,
                    SwitcherProperties.Framerate, 0);
            if (_model.Transition.Duration > 0)
                seconds /= _model.Transition.Duration;
                    
            var sec = Math.Min((double)SpeedComboControl.MaximumProperty.DefaultMetadata.DefaultValue,
                Math.Max((double)0, seconds));
            ShortcutsService.TriggerCommand(Model, "speed",sec, true);
        }
    }

    /// <summary>
    /// Only UpstreamActivated matters here; it restarts the progress animation using the current
    /// bound ShowProgressIndicator value.
    /// </summary>
    private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "UpstreamActivated")
        {
            DSK_Control.UpdateProgressbarAnimation(this, Model, (bool)GetValue(ShowProgressIndicatorProperty));
        }
    }

    public string Title
    {
        get
        {
            return _title;
        }
        set
        {
            if (_title == value)
                return;
            _title = value;
            OnPropertyChanged("Title");
        }
    }

    /// <summary>
    /// Resolved on first access and cached; a null result is not cached, so resolution is tried
    /// again on the next access.
    /// </summary>
    public IShortcutsService ShortcutsService
    {
        get
        {
            if (_shortcutsService == null)
            {
                _shortcutsService = ServiceResolver.ResolveService<IShortcutsService>();
            }
            return _shortcutsService;
        }
    }

    /// <summary>
    /// Command choice: a non-null dir_value sends "auto_directional" carrying that bool. Otherwise
    /// a true rev_value sends "reversed_auto", and anything else sends "auto" with a null value.
    /// This goes through the model's own ShortcutsService.
    /// </summary>
    public void Auto(bool? dir_value = null, bool? rev_value = null)
    {
        if (Model == null)
            return;
        Model.ShortcutsService.TriggerCommand(Model,
            dir_value != null ? "auto_directional" : rev_value != null && rev_value.Value ? "reversed_auto" : "auto",
            dir_value != null ? (object)dir_value.Value : null, true);
    }

    protected void OnPropertyChanged(string property)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(property));
    }

    /// <summary>
    /// Returns early while the model reports changes locked. Column items send select_named_input
    /// with the column Id, and colour sources send select_color_group with their Index. Any other
    /// item sends nothing but still refreshes the overlay label.
    /// </summary>
    private void DSK_Source_Combobox_SelectedItemChanged(object sender, EventArgs e)
    {
        if (ShortcutsService == null || _model == null || _model.IsChangesLocked || DesignerProperties.GetIsInDesignMode(this)
            || DSK_Source_Combobox.SelectedItem == null)
            return;

        var mitem = DSK_Source_Combobox.SelectedItem as MenuItem;

        if (mitem != null && mitem.Tag is Column)
        {
            ShortcutsService.TriggerCommand((IShortcutProvider)Model, "select_named_input",(mitem.Tag as Column).Id, true);
        }
        else if (mitem != null && mitem.Tag is IColorInputSource)
        {
            ShortcutsService.TriggerCommand((IShortcutProvider)Model, "select_color_group",(mitem.Tag as IColorInputSource).Index, true);
        }

        updateOverlayLabel();
    }

    private void Setup_DSK_Sources()
    {
        if (DesignerProperties.GetIsInDesignMode(this) || Model == null)
            return;

        // Rebuilds the combo entries for this model's PiP flag and buffer number and records where
        // the colour-group entries start.
        DSK_Control.SetupDSKSourcesStatic(DSK_Source_Combobox, ref _colorGroupsItemIndex, this, true, Model.IsPip, Model.BufferNumber);
    }

    /// <summary>
    /// The combo index is the colour-group offset plus the group index when a group is set; for
    /// example, offset 10 and group 2 give 12. Otherwise it is SourceIndex. Resume sits in finally
    /// so changes are resumed even if selection handlers throw.
    /// </summary>
    private void SourceIndexChanged(object sender, EventArgs e)
    {
        if (_model == null)
            return;
        _model.SuspendChanges();
        try
        {
            if (_model.ColorGroupIndex.HasValue)
            {
                DSK_Source_Combobox.SelectedIndex = _colorGroupsItemIndex + _model.ColorGroupIndex.Value;
                updateOverlayLabel();
            }
            else
            {
                DSK_Source_Combobox.SelectedIndex = _model.SourceIndex;
            }
            UpdateOpenGLPreview(_model.SourceColumn, false, false);
        }
        finally
        {
            _model.ResumeChanges();
        }
    }

    /// <summary>
    /// A preset change rebinds the speed control to the model's current preset.
    /// </summary>
    private void PresetIndexChanged(object sender, EventArgs e)
    {
        DSK_Control.UpdateSpeedBinding(TransitionSpeedSlider, Model);
    }

    internal void UpdateOpenGLPreview(Column column = null, bool main_switcher = false, bool row = true)
    {
        DSK_Control.UpdateOpenGLPreview(Model, openGLPreview, column, main_switcher, row);
    }

    /// <summary>
    /// A label is shown only for a colour-group index inside ColorSources. The text is bound to the
    /// CustomLongName of the column named by that source's AvailableNamedInput. The colour comes
    /// from the four-entry array, so group 1 uses colors[1], and any index past the array uses
    /// disabledColor. Otherwise the text is cleared.
    /// </summary>
    void updateOverlayLabel()
    {
        if (Model == null)
            return;
        Color disabledColor = Color.FromRgb(0xa0, 0xa0, 0xa0);
        var colors = new[] { disabledColor, Color.FromRgb(0x10, 0x10, 0x10), Color.FromRgb(0x10, 0x10, 0x10), disabledColor };
        if (_model.ColorGroupIndex != null&& _model.ColorGroupIndex.Value>=0 &&
            _model.ColorGroupIndex.Value < ColorGroupInputs.Instance.ColorSources.Length)   
        {
            DSK_Source_Combobox.SetBinding(HierarchicalCombo.OverlayLabelTextProperty,
                new Binding("ColumnList[" + ColorGroupInputs.Instance.ColorSources[_model.ColorGroupIndex.Value].AvailableNamedInput + "].CustomLongName") { Source = new ObjectDataProvider() { ObjectType = typeof(ColumnListSource) } });
            DSK_Source_Combobox.OverlayLabelColor =
                new SolidColorBrush(_model.ColorGroupIndex.Value < colors.Length
                    ? colors[_model.ColorGroupIndex.Value]
                    : disabledColor);
        }
        else
        {
            DSK_Source_Combobox.OverlayLabelText = "";
        }
    }

    /// <summary>
    /// Combo index 1 selects fade. Any other index records the raw index as shortcut state and
    /// sends select_index with one less, so 3 sends 2 and 0 sends -1. If no shortcuts service
    /// resolves, finally still resumes changes but SetSpeed is skipped.
    /// </summary>
    private void CompSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (Model == null || Model.IsChangesLocked || _loading)
            return;

        Model.SuspendChanges();
        try
        {
            if (ShortcutsService == null)
                return;
            if (CompCombo.SelectedIndex == 1) // FADE
            {
                Shortcuts.Shortcuts.GetShortcuts()
                    .SetState(Model.ParentShortcutsProvider.ShortcutPrefix + "_select_fade", null);
                ShortcutsService.TriggerCommand((IShortcutProvider)Model, "select_fade", null, true);
            }
            else
            {
                Shortcuts.Shortcuts.GetShortcuts()
                    .SetState(Model.ParentShortcutsProvider.ShortcutPrefix + "_select_index", CompCombo.SelectedIndex);
                ShortcutsService.TriggerCommand((IShortcutProvider)Model, "select_index", CompCombo.SelectedIndex - 1, true);
            }
        }
        catch
        {
        }
        finally
        {
            _model.ResumeChanges();
        }
        Model.SetSpeed();
    }

    /// <summary>
    /// Ctrl alone gives AlwaysAsLive, and any other modifier combination, including Ctrl+Shift,
    /// gives AsAppropriate. Handled stops the click from bubbling further.
    /// </summary>
    private void DelegateClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (Model == null)
            return;
        e.Handled = true;
        Model.Delegate(Keyboard.Modifiers == ModifierKeys.Control ? DelegateAction.AlwaysAsLive : DelegateAction.AsAppropriate);
    }

    /// <summary>
    /// Arguments that are not a TransitionPreset are ignored.
    /// </summary>
    private void OnTranscodeClicked(object oitem)
    {
        var item = oitem as DskModel.TransitionPreset;
        if (item == null)
            return;
        item.StartTranscode();
    }

    private void SetPreset(object oitem)
    {
        // The bin's browse gives the preset itself, or the radio button (or an element inside it)
        // that shows it.
        var item = oitem as DskModel.TransitionPreset;
        if (item == null)
        {
            var radioButton = oitem as FBRadioButton;
            object parent = radioButton ?? LogicalTreeHelper.GetParent(oitem as FrameworkElement);
            // A click may come from an element nested inside the radio button, so the code walks
            // up the logical tree until it finds the FBRadioButton that carries the preset.
            while (!(parent is FBRadioButton) && parent != null)
                parent = LogicalTreeHelper.GetParent(parent as FrameworkElement);
            if (!(parent is FBRadioButton))
                return;
            item = ((FBRadioButton)parent).DataContext as DskModel.TransitionPreset;
            oitem = item;
        }
        if (item == null)
            return;

        // The browse is set up inside a notifier callback that receives the
        // FileBrowserManagerService; the preset is registered as the subject of a "FileMuxer"
        // modifier action.
        ServiceResolver.AddServiceNotifier<FileBrowserManagerService>(
            delegate(FileBrowserManagerService service)
            {
                // Each browse attaches its own handler. The grid is shared, so a handler detaches
                // on the grid's next answer and acts only when that answer is for its own preset
                // (a cancelled browse may raise none).
                EventHandler<XDFileBrowserController.FileBrowserChangedEventArgs> onChanged = null;
                onChanged = (s, ee) =>
                {
                    service.FileBrowserPresetGrid.FileBrowserChanged -= onChanged;
                    if (service.FileBrowserPresetGrid.FileModifierSubject != item)
                        return;
                    if (!string.IsNullOrEmpty(ee.Error as string))
                        NotificationSystem.Instance.AddMessage("Unhandled Filebrowser Exception: " + ee.Error,
                            PriorityLevel.Critical);
                    // Only a single-asset result is applied. The preset Index minus 2 becomes the
                    // select_index value, so Index 3 sends 1, and set_transition carries that
                    // index with the asset's filename. The window closes whatever the result.
                    if (ee.ListOfAssets.Count == 1)
                    {
                        if (ShortcutsService != null && oitem is DskModel.TransitionPreset)
                        {
                            var index = (oitem as DskModel.TransitionPreset).Index - 2;
                            Model.ShortcutsService.TriggerCommand(Model, "select_index", index, true);
                            var xml = new ShortcutEventArgs();
                            xml.SetValue("index", index);
                            xml.SetValue("path", ee.ListOfAssets[0].Filename);
                            ShortcutsService.TriggerCommand(Model, "set_transition", xml, true);
                        }
                    }
                    CompCombo.CloseWindow();
                };
                service.FileBrowserPresetGrid.FileBrowserChanged += onChanged;
                service.FileBrowserPresetGrid.SetFileModifierAction("FileMuxer", item);
                service.FileBrowserPresetGrid.AddToHistory();
            });
    }

    /// <summary>
    /// This can run more than once. The first flag makes sure the mouse handlers are attached only
    /// once, and both mouse down and up rebind the speed.
    /// </summary>
    private void SpeedComboInitialized(object sender, EventArgs e)
    {
        if (DesignerProperties.GetIsInDesignMode(this))
            return;

        bool first = TransitionSpeedSlider == null;
        TransitionSpeedSlider = sender as SpeedComboControl;
        DSK_Control.UpdateSpeedBinding(TransitionSpeedSlider, Model);
        if (first && TransitionSpeedSlider != null)
        {  
            TransitionSpeedSlider.PreviewMouseDown += TransitionSpeedSlider_PreviewMouseDown;
            TransitionSpeedSlider.PreviewMouseUp += TransitionSpeedSlider_PreviewMouseDown;
        }
    }

    private void TransitionSpeedSlider_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        DSK_Control.UpdateSpeedBinding(TransitionSpeedSlider, Model);
    }

    /// <summary>
    /// If Seconds times DisplayMultiplier exceeds 30, Seconds is clamped and the method returns;
    /// with multiplier 2 and 20 seconds, 40 &gt; 30 gives 15. Only an active model receives the
    /// speed. The window is reactivated unless a TimeCodeDisplay holds mouse capture.
    /// </summary>
    private void TransitionSpeedSlider_TimeChanged(object sender, Components.UI.Controls.TimeDisplayChangedEventArgs e)
    {
        var speedCombo = sender as SpeedComboControl;
        if (speedCombo == null)
            return;

        if (speedCombo.Seconds * speedCombo.DisplayMultiplier > 30)
        {
            speedCombo.Seconds = 30 / speedCombo.DisplayMultiplier;
            return;
        }
        if (Model == null || !Model.IsActive)
            return;
        Model.SetSpeed(speedCombo.Seconds);
        DSK_Control.UpdateSpeedBinding(TransitionSpeedSlider, Model);
        if (Mouse.Captured is TimeCodeDisplay)
            return;
        CompCombo.ActivateWindow();
    }

    /// <summary>
    /// For a title PiP whose source is a frame buffer, the gear opens the title editor on the frame
    /// buffer and its presets. Otherwise the config panel is shown through ITCHDLiveService on the
    /// UI thread.
    /// </summary>
    private void GearClicked(object sender, EventArgs e)
    {
        if (Model == null)
            return;
        if (IsTitlePip && Model.SourceColumnType == Interfaces.Constants.ColumnType.FrameBuffer)
        {
            if (TitleEditOwner == null || _frameBuffer == null)
                return;
            var ftitle = new FrameBufferTitle() { BinItem = _frameBuffer.FbDataItem, Host = _frameBuffer, SimplePresets = DataItems };
            TitleEditOwner.OpenTitleEditor(ftitle);
            return;
        }
        ServiceResolver.AddServiceNotifier<ITCHDLiveService>(
            delegate(ITCHDLiveService service)
            {
                NetUtilities.InvokeIfNecessary(() =>
                    service.ShowConfigPanel(this, Model, Model.SourceColumn));
            });
    }

    /// <summary>
    /// Either Shift key held turns the action into a reversed auto.
    /// </summary>
    private void ActionClicked(object sender, EventArgs e)
    {
        var modkey = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
        Auto(rev_value: modkey);
    }

    private void SpeedCombo_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
    {
        CompCombo.ActivateWindow();
    }

    private void UpStreamCheckboxClicked(object sender, EventArgs e)
    {
        CompCombo.ActivateWindow();
    }

    private void SpeedButtonClicked(object sender, EventArgs e)
    {
        CompCombo.ActivateWindow();
    }

	#region fb stuff
	/// <summary>
	/// Called from the Model setter; the four titles-bin shortcut names all route to
	/// OnShortcutReceived.
	/// </summary>
	void AttachToShortcuts()
    {
        if (!IsTitlePip)
            return;
        if (Shortcuts.Shortcuts.GetShortcuts() == null)
            return;
        Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("titlesbin_select", OnShortcutReceived);
        Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("titlesbin_save", OnShortcutReceived);
        Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("titlesbin_clear", OnShortcutReceived);
        Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("titlesbin_open_title_editor", OnShortcutReceived);
    }

    /// <summary>
    /// Select, save and clear need an exactly int value inside DataItems, so a long or a string is
    /// ignored. Select and clear also need a non-empty Filename, while save writes into empty slots
    /// too.
    /// </summary>
    private void OnShortcutReceived(object sender, ShortcutEventArgs e)
    {
        if (_frameBuffer == null)
            return;
        switch (e.ShortcutName)
        {
            case "titlesbin_select":
                if (e.Value != null && e.Value.GetType() == typeof(int))
                {
                    var index = (int)e.Value;
                    if (index > -1 && index < _frameBuffer.DataItems.Count)
                    {
                        if (_frameBuffer.DataItems[index] != null && !string.IsNullOrEmpty(_frameBuffer.DataItems[index].Filename))
                        {
                            _frameBuffer.LoadFromSnapshot(StaticFrameBuffer.GetXml(_frameBuffer.DataItems[index]));
                        }
                    }
                }
                break;
            case "titlesbin_save":
                if (e.Value != null && e.Value.GetType() == typeof(int))
                {
                    var index = (int)e.Value;
                    if (index > -1 && index < _frameBuffer.DataItems.Count)
                    {
                        if (_frameBuffer.DataItems[index] != null)
                        {
                            SaveTosnapshot(_frameBuffer.DataItems[index]);
                        }
                    }
                }
                break;
            case "titlesbin_clear":
                if (e.Value != null && e.Value.GetType() == typeof(int))
                {
                    var index = (int)e.Value;
                    if (index > -1 && index < _frameBuffer.DataItems.Count)
                    {
                        if (_frameBuffer.DataItems[index] != null && !string.IsNullOrEmpty(_frameBuffer.DataItems[index].Filename))
                            OnClearClicked(_frameBuffer.DataItems[index]);
                    }
                }
                break;
            case "titlesbin_open_title_editor":
                if (TitleEditOwner == null || Model == null || _frameBuffer == null)
                    return;
                var ftitle = new FrameBufferTitle() { BinItem = _frameBuffer.FbDataItem, Host = _frameBuffer, SimplePresets = DataItems };
                TitleEditOwner.OpenTitleEditor(ftitle);
                break;
        }
    }

    /// <summary>
    /// Writes the slot's now-empty XML under the same session key, so the Model setter reloads it
    /// cleared. The model is then reset with false and the thumbnail regenerated.
    /// </summary>
    private void OnClearClicked(object sender)
    {
        var fbi = sender as FBBinDataItem;
        if (fbi == null)
            return;
        fbi.Clear();
        var xml =
            StaticFrameBuffer.GetXml(fbi);
        var xmle = new XElement(string.Format("{0}_snapshot_{1}", _frameBuffer.ShortcutsPrefix, fbi.Index), xml);
        SessionHandler.GetSessionHandler().SetXmlElement(xmle, true);
        Model.Reset(false);
        ThumbnailGenerator.Add(fbi);
    }
    
    /// <summary>
    /// Merges the frame buffer's current XML with the model state, making sure a data element
    /// exists. It strips positioning borders and every attribute from the state, removes existing
    /// dsk children of data and appends the state. The result is applied to the slot, thumbnailed
    /// and persisted under the slot's session key.
    /// </summary>
    void SaveTosnapshot(FBBinDataItem fbi)
    {
        if (fbi == null||_frameBuffer==null)
            return;
        var xml = _frameBuffer.GetCurrentXml();
        if (xml.Element("data") == null)
            xml.Add(new XElement("data"));
        var xml2 = Model.SaveState(true);
        if (xml2 != null)
        {
            if (xml2.Element("positioning") != null && xml2.Element("positioning").Element("borders") != null)
                xml2.Element("positioning").Element("borders").Remove();
            if (xml2.Attributes() != null)
                xml2.Attributes().Remove();
            var hotup = xml.Element("data");
            if (hotup != null)
            {
                hotup.Elements("dsk").Remove();
                hotup.Add(xml2);
            }
        }

        var sp = _frameBuffer.ShortcutsPrefix;
        StaticFrameBuffer.ApplyXml(xml, sp, fbi);
        ThumbnailGenerator.Add(fbi);
        var xmle = new XElement(string.Format("{0}_snapshot_{1}", sp, fbi.Index), xml);
        SessionHandler.GetSessionHandler().SetXmlElement(xmle, true);
    }
	#endregion

    private void SpeedButtonClicked(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Sets the checkbox from the model's UpstreamEnabled when it loads.
    /// </summary>
    private void CheckBox_Loaded(object sender, RoutedEventArgs e)
    {
        if (sender is CheckBox chk)
            chk.IsChecked = _model.UpstreamEnabled;
    }
}
