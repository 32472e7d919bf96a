using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.DDR;
using Components.UI.Ext;
using Components.UI.Ext.Controls;
using Components.UI.FileBrowsers;
using Components.UI.IsoMonitors;
using Components.UI.Record;
using Components.UI.Services.Helpers;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Interfaces.Services.InputService;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Entities;
using Components.UI.Switcher.Interfaces.Models;
using Components.UI.VideoControls;
using Components.UI.VideoControls.ViewModels;
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.Converters;
using Framework.UI.Localization;
using Framework.UI.Video;
using Framework.UI.Video.AutoColor;
using FrameWork.Versions.CLR;


namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// Interaction logic for ConfigPanel.xaml
    /// </summary>
    public partial class ConfigPanel : Window, INotifyPropertyChanged, IInputConfigPanel
    {
        public static readonly DependencyProperty IsMeRowProperty =
            DependencyProperty.Register("IsMeRow", typeof (bool), typeof (ConfigPanel), new PropertyMetadata(false));

        public static readonly DependencyProperty IsBlackProperty =
            DependencyProperty.Register("IsBlack", typeof(bool), typeof(ConfigPanel), new PropertyMetadata(false));

        public static readonly DependencyProperty IsCropOrPositionEnabledProperty =
            DependencyProperty.Register("IsCropOrPositionEnabled", typeof(bool), typeof(ConfigPanel), new PropertyMetadata(false, OnPositioEnablednChanged));

        private static readonly bool _supportsMacros =  FrameWork.Versions.CLR.Access.Setting("/features/enable_macros").Equals("true", StringComparison.OrdinalIgnoreCase);

        public static readonly DependencyProperty SwitcherAlphaMatteTextProperty =
            DependencyProperty.Register("SwitcherAlphaMatteText", typeof (string), typeof (ConfigPanel),
                                        new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty SwitcherIoNameProperty =
            DependencyProperty.Register("SwitcherIoName", typeof(string), typeof(ConfigPanel),
                                        new UIPropertyMetadata(""));

        public static readonly DependencyProperty SwitcherIoIndexProperty =
            DependencyProperty.Register("SwitcherIoIndex", typeof(int), typeof(ConfigPanel),
                                        new UIPropertyMetadata(-1));

        public static readonly DependencyProperty IsoTypeProperty =
            DependencyProperty.Register("IsoType", typeof(IsoType), typeof(ConfigPanel),
                                        new UIPropertyMetadata(IsoType.Unknown, IsoTypeChanged));

        public static readonly DependencyProperty InputProperty =
            DependencyProperty.Register("Input", typeof(IInput), typeof(ConfigPanel), new PropertyMetadata(null, InputChanged));

        public static readonly DependencyProperty SwitcherPhysicalInputNumberProperty =
            DependencyProperty.Register("SwitcherPhysicalInputNumber", typeof (int), typeof (ConfigPanel),
                                        new UIPropertyMetadata(-1));

        public static readonly DependencyProperty ExternalInputSourceControllerProperty =
            DependencyProperty.Register("ExternalInputSourceController", typeof (ExternalInputSourceController),
                                        typeof (ConfigPanel), new UIPropertyMetadata(null, DP_Changed));

        public static readonly DependencyProperty ColumnProperty =
            DependencyProperty.Register("Column", typeof (Column), typeof (ConfigPanel), new PropertyMetadata(null, DP_Changed));

        public static readonly DependencyProperty InputAutoColorConfigProperty =
            DependencyProperty.Register("InputAutoColorConfig", typeof(InputAutoColorConfig), typeof(ConfigPanel),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty InputAutoColorConfigBProperty =
            DependencyProperty.Register("InputAutoColorConfigB", typeof(InputAutoColorConfig), typeof(ConfigPanel),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty AutoColorIsListenOnlyProperty =
            DependencyProperty.Register("AutoColorIsListenOnly", typeof(bool), typeof(ConfigPanel), new PropertyMetadata(false, AutoColorChanged));

        public static readonly DependencyProperty AutoColorIsMulticamProperty =
            DependencyProperty.Register("AutoColorIsMulticam", typeof(bool), typeof(ConfigPanel), new PropertyMetadata(false, AutoColorChanged));

        public static readonly DependencyProperty AutoColorIsEnabledProperty =
            DependencyProperty.Register("AutoColorIsEnabled", typeof(bool), typeof(ConfigPanel), new PropertyMetadata(false, AutoColorChanged));

        public static readonly DependencyProperty PositioningProperty =
            DependencyProperty.Register("Positioning", typeof(IPositioning), typeof(ConfigPanel),
                                        new PropertyMetadata(DP_Changed));

        public static readonly DependencyProperty PositioningTabTitleProperty =
            DependencyProperty.Register("PositioningTabTitle", typeof(string), typeof(ConfigPanel),
                                        new PropertyMetadata("Positioning"));

        public static readonly DependencyProperty DDRVideoDelayProperty =
            DependencyProperty.Register("DDRVideoDelay", typeof(double), typeof(ConfigPanel),
                                         new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public Boolean _IsPastenabled = false;
        public Boolean IsPastenabled
        {
            get
            {
                return _IsPastenabled;
            }
            set
            {
                if (_IsPastenabled != value)
                {
                    _IsPastenabled = value;
                }
            }
        }

        public static System.Collections.ArrayList CopyPositionAndCropDataList = new System.Collections.ArrayList();

        public Boolean SupportsCopyPasteKeyData
        {
            get
            {
                return
                    FrameWork.Versions.CLR.Access.Setting("/features/supports_copy_paste_keydata")
                        .Equals("true", StringComparison.OrdinalIgnoreCase);
            }
        }

        private LutViewModel m_lutViewModel;
        public InputMonitorModeViewModel m_inputMonitorModeViewModel;
        public InputMonitorModeViewModel InputMonitorModeViewModel
        {
            get
            {
                return m_inputMonitorModeViewModel;
            }
            set
            {
                m_inputMonitorModeViewModel = value;
                NotifyPropertyChanged("InputMonitorModeViewModel");
            }
        }

        public bool CompWithKeys { get; private set; }
        public bool HasVideoDelay { get; private set; }
        public bool HasMultiCameraAutocolor { get; private set; }
        public bool BordersEdgesAndShadows { get; private set; }
        public bool SupportsFeathering { get; private set; }
        public bool InputTracker_Enabled { get; private set; }
        public bool HasPremultipliedAlphaOption { get; private set; }
        public bool UsingMatroxCaptureKeyFill { get; private set; }
        public bool HasAdvancedAspectConfig { get; private set; }
        public bool HasAdvancedInputConfig { get; private set; }
        public string GalvavikAICurrentId { get; private set; }

        public LutViewModel LutViewModel 
        {
            get
            {
                return m_lutViewModel;
            }
            set
            {                
                m_lutViewModel = value;
                NotifyPropertyChanged("LutViewModel");
                NotifyPropertyChanged("IsGalvavikAIEnabled");
            }
        }

        public event EventHandler RequestClose;

        public string SwitcherIoName
        {
            get { return (string)GetValue(SwitcherIoNameProperty); }
            set { SetValue(SwitcherIoNameProperty, value); }
        }

        public int SwitcherIoIndex
        {
            get { return (int)GetValue(SwitcherIoIndexProperty); }
            set { SetValue(SwitcherIoIndexProperty, value); }
        }

        public int SwitcherPhysicalInputNumber
        {
            get
            {
                return (int)GetValue(SwitcherPhysicalInputNumberProperty);
            }
            set
            {
                SetValue(SwitcherPhysicalInputNumberProperty, value);
            }
        }

        public IsoType IsoType
        {
            get
            {
                return (IsoType)GetValue(IsoTypeProperty);
            }
            set
            {
                SetValue(IsoTypeProperty, value);
            }
        }

        public Column Column
        {
            get
            {
                return (Column)GetValue(ColumnProperty);
            }
            set
            {
                SetValue(ColumnProperty, value);
            }
        }

        public Procamp2 ProcampControl { get { return TheProcampControl; } }

        public LiveMatte2 LiveMatteControl { get { return TheLivematteControl; } }

        public Crop2 CropControl { get { return TheCropControl; } }

        public Tracker TrackerControl { get { return TheTrackerControl; } }

        public HotSpots HotSpotsControl { get { return TheHotSpotsControl; } }

        public IInput Input
        {
            get { return (IInput)GetValue(InputProperty); }
            set
            {
                SetValue(InputProperty, value);

                // A new LUT view model is made for every assignment; a source that is not an
                // ILutSource gets a null LUT source.
                LutViewModel = new LutViewModel(Input as ILutSource);
            }
        }

        public ExternalInputSourceController ExternalInputSourceController
        {
            get
            {
                return (ExternalInputSourceController)GetValue(ExternalInputSourceControllerProperty);
            }
            set
            {
                SetValue(ExternalInputSourceControllerProperty, value);

                //create the view model
                this.InputMonitorModeViewModel = new InputMonitorModeViewModel(this);
            }
        }

        public InputAutoColorConfig InputAutoColorConfig
        {
            get
            {
                return (InputAutoColorConfig)GetValue(InputAutoColorConfigProperty);
            }
            set
            {
                SetValue(InputAutoColorConfigProperty, value);
            }
        }

        public InputAutoColorConfig InputAutoColorConfigB
        {
            get
            {
                return (InputAutoColorConfig)GetValue(InputAutoColorConfigBProperty);
            }
            set
            {
                SetValue(InputAutoColorConfigBProperty, value);
            }
        }

        public bool AutoColorIsEnabled
        {
            get { return (bool)GetValue(AutoColorIsEnabledProperty); }
            set { SetValue(AutoColorIsEnabledProperty, value); }
        }

        public bool AutoColorIsMulticam
        {
            get { return (bool)GetValue(AutoColorIsMulticamProperty); }
            set { SetValue(AutoColorIsMulticamProperty, value); }
        }

        public bool AutoColorIsListenOnly
        {
            get { return (bool)GetValue(AutoColorIsListenOnlyProperty); }
            set { SetValue(AutoColorIsListenOnlyProperty, value); }
        }

        public string SwitcherAlphaMatteText
        {
            get { return (string)GetValue(SwitcherAlphaMatteTextProperty); }
            set { SetValue(SwitcherAlphaMatteTextProperty, value); }
        }

        public bool IsMeRow
        {
            get { return (bool)GetValue(IsMeRowProperty); }
            set { SetValue(IsMeRowProperty, value); }
        }

        public bool IsBlack
        {
            get { return (bool)GetValue(IsBlackProperty); }
            set { SetValue(IsBlackProperty, value); }
        }

        public bool IsCropOrPositionEnabled
        {
            get { return (bool)GetValue(IsCropOrPositionEnabledProperty); }
            set { SetValue(IsCropOrPositionEnabledProperty, value); }
        }

        
        public IPositioning Positioning
        {
            get
            {
                return (IPositioning)GetValue(PositioningProperty);
            }
            set
            {
                SetValue(PositioningProperty, value);
            }
        }

        public string PositioningTabTitle
        {
            get
            {
                return (string)GetValue(PositioningTabTitleProperty);
            }
            set
            {
                SetValue(PositioningTabTitleProperty, value);
            }
        }

        /// <summary>
        /// For a DDR column, rotation is read from physical input A; writes go to both A and B. An
        /// out-of-range source index falls back to 0 degrees.
        /// </summary>
        public RotationMode SelectedRotation
        {
            get
            {
                if (Column != null && Column.Type == ColumnType.Ddr && Column.DdrSourceA.HasValue)
                {
                    //get input A
                    if (Column.DdrSourceA.Value >= 0 &&
                        Column.DdrSourceA.Value < ColumnList.InputSettings.PhysicalInputs.Count)
                    {
                        // First() throws if the stored rotation is not one of the six modes in
                        // RotationModes.
                        return RotationModes.Where(
                            m =>
                            m.Mode ==
                            ColumnList.InputSettings.PhysicalInputs[Column.DdrSourceA.Value].Transform.Rotation)
                                .First();
                    }
                }
                else if (Input != null && Input.Transform != null)
                {
                    return RotationModes.Where(m => m.Mode == Input.Transform.Rotation).First();
                }
                return RotationModes.Where(m => m.Mode == FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.Types.rotation_type.ROTATION_TYPE_0).First();
            }
            set
            {
                //if the column in non-null and has a transform included with the input...
                if (Column != null && Column.Type == ColumnType.Ddr && Column.DdrSourceA.HasValue)
                {
                    //for input A
                    if (Column.DdrSourceA.Value >= 0 &&
                        Column.DdrSourceA.Value < ColumnList.InputSettings.PhysicalInputs.Count)
                    {
                        // Writes skip an input with no Transform, and the value is then silently
                        // dropped.
                        if (ColumnList.InputSettings.PhysicalInputs[Column.DdrSourceA.Value].Transform != null)
                        {
                            ColumnList.InputSettings.PhysicalInputs[Column.DdrSourceA.Value].Transform.Rotation = value.Mode;
                        }
                    }

                    //for input B
                    if (Column.DdrSourceB.HasValue)
                    {
                        if (Column.DdrSourceB.Value >= 0 &&
                            Column.DdrSourceB.Value < ColumnList.InputSettings.PhysicalInputs.Count)
                        {
                            if (ColumnList.InputSettings.PhysicalInputs[Column.DdrSourceB.Value].Transform != null)
                            {
                                ColumnList.InputSettings.PhysicalInputs[Column.DdrSourceB.Value].Transform.Rotation = value.Mode;
                            }
                        }
                    }
                }
                else if (Input != null && Input.Transform != null)
                {
                    Input.Transform.Rotation = value.Mode;
                }
            }
        }

        /// <summary>
        /// PremultipliedAlpha follows the same rules as rotation: DDR columns read input A and
        /// write A and B; other sources use Input; with neither, the value is false.
        /// </summary>
        public bool PremultipliedAlpha
        {
            get
            {
                if (Column != null && Column.Type == ColumnType.Ddr && Column.DdrSourceA.HasValue)
                {
                    //for input A
                    if (Column.DdrSourceA.Value >= 0 &&
                        Column.DdrSourceA.Value < ColumnList.InputSettings.PhysicalInputs.Count)
                    {
                        return ColumnList.InputSettings.PhysicalInputs[Column.DdrSourceA.Value].PremultipliedAlpha;
                    }
                }
                else if (Input != null)
                {
                    return Input.PremultipliedAlpha;
                }
                return false;
            }
            set
            {
                //if the column is a DDR with its sources included...
                if (Column != null && Column.Type == ColumnType.Ddr && Column.DdrSourceA.HasValue)
                {
                    //for input A
                    if (Column.DdrSourceA.Value >= 0 &&
                        Column.DdrSourceA.Value < ColumnList.InputSettings.PhysicalInputs.Count)
                    {
                        ColumnList.InputSettings.PhysicalInputs[Column.DdrSourceA.Value].PremultipliedAlpha = value;
                    }

                    //for input B
                    if (Column.DdrSourceB.HasValue)
                    {
                        if (Column.DdrSourceB.Value >= 0 &&
                            Column.DdrSourceB.Value < ColumnList.InputSettings.PhysicalInputs.Count)
                        {
                            ColumnList.InputSettings.PhysicalInputs[Column.DdrSourceB.Value].PremultipliedAlpha = value;
                        }
                    }
                }
                else if (Input != null)
                {
                    Input.PremultipliedAlpha = value;
                }
            }
        }

        private SwitcherType _switcherType;
        public SwitcherType SwitcherType 
        {
            get
            {
                return this._switcherType;
            }
            set
            {
                if (this._switcherType == value)
                {
                    return;
                }

                this._switcherType = value;
                this.NotifyPropertyChanged("IsGalvavikAIEnabled");
            }
        }

        public bool IsHDR
        {
            get
            {
                return this.m_lutViewModel != null && this.m_lutViewModel.LutVisibility == Visibility.Visible;
            }
        }

        public bool IsGalvavikAIEnabled
        {
            get { return this.EnableGalvavikAIInput || this.EnableGalvavikAIDDR || this.EnableGalvavikAIME; }
        }

        public bool EnableGalvavikAIInput
        {
            get
            {
                if (this.Column == null)
                {
                    return false;
                }
                // Each variant depends on switcher type and column type and is never available
                // with HDR, where the LUT is visible.
                return this.SwitcherType == SwitcherType.Compact &&
                    this.Column.Type == ColumnType.Input &&
                    !this.IsHDR &&
                    FrameWork.Versions.CLR.Access.Setting("/features/enable_galvavik_ai_input").Equals("true", StringComparison.OrdinalIgnoreCase);
            }
        }

        public bool EnableGalvavikAIDDR
        {
            get
            {
                if (this.Column == null)
                {
                    return false;
                }
                return this.SwitcherType == SwitcherType.Modular &&
                    this.Column.Type == ColumnType.Ddr &&
                    !this.IsHDR &&
                    FrameWork.Versions.CLR.Access.Setting("/features/enable_galvavik_ai_ddr").Equals("true", StringComparison.OrdinalIgnoreCase);
            }
        }

        public bool EnableGalvavikAIME
        {
            get
            {
                if (this.Column == null)
                {
                    return false;
                }
                return this.SwitcherType == SwitcherType.Modular &&
                    this.Column.Type == ColumnType.FrameBuffer &&
                    !this.IsHDR &&
                    FrameWork.Versions.CLR.Access.Setting("/features/enable_galvavik_ai_me").Equals("true", StringComparison.OrdinalIgnoreCase);
            }
        }

        public bool IsHLC
        {
            get
            {
                return FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.HyperLiveCore;
            }
        }

        public bool DisplayHevcLccWarning
        {
            get
            {
                return FrameWork.Versions.CLR.Access.Setting("/features/live_call_connect").Equals("true", StringComparison.OrdinalIgnoreCase);
            }
        }

        public double DDRVideoDelay
        {
            get { return (double)GetValue(DDRVideoDelayProperty); }
            set { SetValue(DDRVideoDelayProperty, value); }
        }

        /// <summary>
        /// The window is shown first because its handle is needed to set the native owner.
        /// </summary>
        public void OpenCenteredOnPrimaryDisplay()
        {
            this.Show();
            var helper = new System.Windows.Interop.WindowInteropHelper(this);

            if (System.Windows.Application.Current.MainWindow is Controls.ControlsHelper.IHasSwitcherHwnd)
            {
                var swhwnd = (System.Windows.Application.Current.MainWindow as Controls.ControlsHelper.IHasSwitcherHwnd).GetSwitcherHandle();
                // Sets the native owner window (GWLP_HWNDPARENT), which keeps this window above
                // the switcher window.
                DLLMethods.SetWindowLongPtr64(helper.Handle, DLLMethods.GWLP_HWNDPARENT, swhwnd);
            }
            else
            {
                this.Owner = System.Windows.Application.Current.MainWindow;
            }
            Framework.UI.UnifiedDisplayManager.DisplayManager.GetPrimaryDisplay.CenterWindowOnDisplayDesired(this);

        }

        public bool HasChildFolderDialogOpen()
        {
            return GrabConfigPanel.HasFolderDialogOpen || RecordConfigPanel.HasFolderDialogOpen;
        }

        private bool m_ListenForAutocolorChanges;

        /// <summary>
        /// Feature flags are read before InitializeComponent so that bindings created by the XAML
        /// see their final values.
        /// </summary>
        public ConfigPanel()
        {
            m_ListenForAutocolorChanges = true;
            m_ImagesLoaded = new HashSet<Image>();
            ListOfDDRHLC = new List<DDR_HLC>();
            _RotationModes = new List<RotationMode>
                                                           {
                                                               new RotationMode(LocalizedString.GetStringResource("ZeroDegrees"),
                                                                                FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.
                                                                                image_transform_type.Types.rotation_type.ROTATION_TYPE_0),
                                                               new RotationMode(LocalizedString.GetStringResource("NinetyDegrees"),
                                                                                FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.
                                                                                image_transform_type.Types.rotation_type.ROTATION_TYPE_90),
                                                               new RotationMode(LocalizedString.GetStringResource("OneHundredandEightyDegrees"),
                                                                                FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.
                                                                                image_transform_type.Types.rotation_type.ROTATION_TYPE_180),
                                                               new RotationMode(LocalizedString.GetStringResource("TwoHundredandSeventyDegrees"),
                                                                                FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.
                                                                                image_transform_type.Types.rotation_type.ROTATION_TYPE_270),
                                                               new RotationMode(LocalizedString.GetStringResource("FlipHorizontal"),
                                                                                FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.
                                                                                image_transform_type.Types.rotation_type.ROTATION_TYPE_HFLIP),
                                                               new RotationMode(LocalizedString.GetStringResource("FlipVertical"),
                                                                                FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.
                                                                                image_transform_type.Types.rotation_type.ROTATION_TYPE_VFLIP)
                                                           };

            //outside the designer, read the feature settings
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                CompWithKeys = FrameWork.Versions.CLR.Access.Setting("/features/compositions_with_keys").Equals("true",
                                                                                                           StringComparison
                                                                                                               .
                                                                                                               OrdinalIgnoreCase);
                // Borders, video delay and multicamera auto colour default to on; they are off
                // only when the setting is exactly "false", ignoring case. The other flags need
                // "true".
                BordersEdgesAndShadows =
                    !FrameWork.Versions.CLR.Access.Setting("/features/borders_edges_and_shadows").Equals(
                        "false",
                        StringComparison.
                            OrdinalIgnoreCase);

                SupportsFeathering = FrameWork.Versions.CLR.Access.Setting("/features/edge_feathering")
                                            .Equals("true", StringComparison.OrdinalIgnoreCase);

                InputTracker_Enabled = Components.UI.Switcher.Entities.Versioning.InputTracker_Enabled;

                HasPremultipliedAlphaOption =
               FrameWork.Versions.CLR.Access.Setting("/features/pre_multiplied_alpha_option")
                        .Equals("true",
                                StringComparison.
                                    OrdinalIgnoreCase);

                UsingMatroxCaptureKeyFill =
                    FrameWork.Versions.CLR.Access.Setting("/features/using_matrox_capture_key_fill")
                        .Equals("true", StringComparison.OrdinalIgnoreCase);

                HasAdvancedAspectConfig =
                    FrameWork.Versions.CLR.Access.Setting("/features/advanced_aspect_configuration")
                        .Equals(
                            "true",
                            StringComparison.
                                OrdinalIgnoreCase);

                HasAdvancedInputConfig = HasPremultipliedAlphaOption || HasAdvancedAspectConfig;

                HasVideoDelay = !string.Equals(FrameWork.Versions.CLR.Access.Setting("/features/video_delay"),
                                               "false",
                                               StringComparison.OrdinalIgnoreCase);

                HasMultiCameraAutocolor = !string.Equals(FrameWork.Versions.CLR.Access.Setting("/features/multicamera_autocolor"),
                                               "false",
                                               StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                CompWithKeys = false;
                BordersEdgesAndShadows = true;
                SupportsFeathering = true;
                InputTracker_Enabled = true;
                HasPremultipliedAlphaOption = true;
                HasVideoDelay = true;
                HasMultiCameraAutocolor = true;
            }
            
            this.InitializeComponent();

            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // This check is case-sensitive; when frame sync is hidden, the delay label and slider
            // move into its grid columns.
            if (FrameWork.Versions.CLR.Access.Setting("/features/frame_sync_combo").Equals("false"))
            {
                Frame_Sync_Combo.Visibility = Visibility.Collapsed;
                FrameSyncInfo.Visibility = Visibility.Collapsed;
                FrameSyncLabel.Visibility = Visibility.Collapsed;
                Grid.SetColumn(VideoDelayLabel, 0);
                Grid.SetColumn(VideoDelaySlider, 1);
            }

            if (Components.UI.Switcher.Entities.Versioning.InputTracker_Enabled)
            {
                SourceHelper.FillHierarchicalComboWithSources(Tracking_Source_Combobox,
                    source =>
                    {
                        var result = new SourceHelper.FillResult();
                        // Tracking sources are limited to real columns other than Black, frame
                        // buffers and DDRs.
                        if (!(source is IColumn) || source.Title.ToLower().Equals("black") || source.SourceCategory.Tag.Equals(ColumnType.FrameBuffer) ||
                            source.SourceCategory.Tag.Equals(ColumnType.DDR))
                        {
                            result.Ignore = true;
                        }
                        return result;
                    },
                    category =>
                    {
                        if (category.Tag is ColumnType)
                        {
                            if (((ColumnType)category.Tag) == ColumnType.External)
                            {
                                //this category associated with an external source type
                                return true;
                            }
                        }

                        return false;
                    },
                    source =>
                    {
                        //overload the header content
                        var bindings = new Dictionary<DependencyProperty, Binding>();
                        // The header binds to the column's long name through ColumnList, so
                        // renaming the column updates the tracking combo entry.
                        Binding headerBinding = new Binding("ColumnList[" + ((Column)source).Id + "].CustomLongName");
                        headerBinding.Source = new ObjectDataProvider { ObjectType = typeof(ColumnListSource) };
                        bindings.Add(HeaderedItemsControl.HeaderProperty, headerBinding);
                        return bindings;
                    });
            }
            
            // Registers this panel with the record service as soon as the service is available.
            ServiceResolver.AddServiceNotifier<IRecordService>((service) => service.InputConfigPanel = this);

            this.KeyDown += ConfigPanel_KeyDown;
        }

        public event EventHandler<KeyEventArgs> KeyboardPressed;

        void OnKeyboardPressed(object sender, KeyEventArgs e)
        {
            if (this.KeyboardPressed != null)
            {
                this.KeyboardPressed(this, e);
            }
        }

        void ConfigPanel_KeyDown(object sender, KeyEventArgs e)
        {
            this.OnKeyboardPressed(null, e);
        }

        /// <summary>
        /// Sets all three flags with change listening suspended, so the configs are not rewritten
        /// while their own state is being shown.
        /// </summary>
        public void LoadAutocolorValues(bool isEnabled, bool isMulticam, bool isListenOnly)
        {
            this.m_ListenForAutocolorChanges = false;
            this.AutoColorIsEnabled = isEnabled;
            this.AutoColorIsMulticam = isMulticam;
            this.AutoColorIsListenOnly = isListenOnly;
            this.m_ListenForAutocolorChanges = true;
        }

        private bool m_EatAMouseUp;

        public void EatAMouseUp()
        {
            this.m_EatAMouseUp = true;
        }

        public void ShowPositioningTab()
        {
            TheTabControl.SelectedItem = DSKTab;
            Position_Expander.IsExpanded = true;
            Positioning_control.InvalidateVisual();
            Positioning_control.UpdateLayout();

            if (this.Column != null)
            {
                // The chosen tab is stored per column, so OnLoaded can reopen it next time.
                SessionHandler.GetSessionHandler().SetAttribute("input_config_tab_selection_" + this.Column.Id, this.DSKTab.Name, false);
            }
        }

        public void HidePositioningTab()
        {
            // Clearing Positioning also detaches from the model's property changes through
            // DP_Changed.
            this.Positioning = null;
            if (this.TheTabControl.SelectedItem == this.DSKTab)
            {
                this.TheTabControl.SelectedItem = this.InputTab;
                if (this.Column != null)
                {
                    SessionHandler.GetSessionHandler().SetAttribute("input_config_tab_selection_" + this.Column.Id, this.InputTab.Name, false);
                }
            }
        }

        public void ShowPTZPresets()
        {
            TheTabControl.SelectedItem = PTZTab;
            Preset_Expander.IsExpanded = true;
        }

        private bool m_PreviousStaysOpenState;
        /// <summary>
        /// The enclosing popup is kept open while a DDR popup is open, and its previous StaysOpen
        /// value is restored on close.
        /// </summary>
        private void OnDdrPopupOpening(Object sender, EventArgs e)
        {
            var popup = FindSpecificParent<PopupNonTopmost>(this);
            if (popup == null)
                return;

            m_PreviousStaysOpenState = popup.StaysOpen;
            popup.StaysOpen = true;
        }
        private void OnDdrPopupClosing(object sender, EventArgs e)
        {
            var popup = FindSpecificParent<PopupNonTopmost>(this);
            if (popup == null)
                return;

            popup.StaysOpen = m_PreviousStaysOpenState;
        }

        protected void OnTheTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changes made while the tab control normalizes its tabs are not stored as user
            // choices.
            if (this.TheTabControl.IsNormalizing)
                return;

            if (e.AddedItems.Count < 1 || (!(e.AddedItems[0] is TabItem)))
                return;

            if (this.Column != null)
            {
                SessionHandler.GetSessionHandler().SetAttribute("input_config_tab_selection_" + this.Column.Id, (e.AddedItems[0] as TabItem).Name, false);
            }
        }

        #region Event Handlers
        private void ConfigContinue(object sender, RoutedEventArgs e)
        {
            //hide the config panel
            Hide();

            //raise the request from the container to close the config panel itself
            if (RequestClose != null)
            {
                RequestClose.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnUnloaded(object sender, EventArgs e)
        {
            //to turn scoping off on the tab initialized
            Grid.SetIsSharedSizeScope(TheTabControl, false);

            ReleaseMouseCapture();
            m_EatAMouseUp = false;
        }

        private readonly HashSet<Image> m_ImagesLoaded;
        private void OnImageSizeChanged(Object sender, EventArgs e)
        {
            if (!m_ImagesLoaded.Contains(sender as Image))
            {
                m_ImagesLoaded.Add(sender as Image);
            }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Detaches itself so that exactly one mouse-up is swallowed.
            MouseUp -= OnMouseUp;
            e.Handled = true;
            ReleaseMouseCapture();
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            MouseUp -= OnMouseUp;
            // OnMouseUp is removed from MouseDown as well; a new press ends the swallow without
            // handling the press.
            MouseDown -= OnMouseUp;
            ReleaseMouseCapture();
            e.Handled = false;
        }

        public void SaveInputMonitorModeState(string IsControlEnabled = null, string SelectedControlMode = null)
        {
            // Only non-empty values are stored; Column must not be null here.
            if (ControlsHelper.NotNullAndEmpty(IsControlEnabled))
            {
                SessionHandler.GetSessionHandler().SetAttribute("input_monitor_enabled_" + Column.Id, IsControlEnabled, false);
            }
            if (ControlsHelper.NotNullAndEmpty(SelectedControlMode))
            {
                SessionHandler.GetSessionHandler().SetAttribute("input_monitor_mode_" + Column.Id, SelectedControlMode, false);
            }
        }

        public void LoadInputMonitorModeState()
        {
            if (InputMonitorModeViewModel == null || Column == null)
            {
                return;
            }

            // A missing or unparsable stored value leaves receiver monitoring enabled.
            bool receiverMonitoringEnabled;
            string IsControlEnabled = Column != null ? Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute("input_monitor_enabled_" + Column.Id) : null;
            if (bool.TryParse(IsControlEnabled, out receiverMonitoringEnabled))
            {
                InputMonitorModeViewModel.IsControlEnabled = receiverMonitoringEnabled;
            }
            else
            {
                InputMonitorModeViewModel.IsControlEnabled = true;
            }

            string controlModeInSessionHandler = Column != null ? Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute("input_monitor_mode_" + Column.Id) : null;
            Object enumValue;
            // A stored mode is applied only if it parses and matches one of the view model's
            // modes; otherwise the current selection stays.
            if (!string.IsNullOrEmpty(controlModeInSessionHandler) && Enum.TryParse(typeof(FrameWork.Data.Network.inputs_ui.Types.source_type.Types.e_mode), controlModeInSessionHandler, out enumValue))
            {
                FrameWork.Data.Network.inputs_ui.Types.source_type.Types.e_mode databuffermode = (FrameWork.Data.Network.inputs_ui.Types.source_type.Types.e_mode)enumValue;
                var mode = InputMonitorModeViewModel.Modes.FirstOrDefault(m => m.Mode == databuffermode);
                if (mode != null)
                {
                    InputMonitorModeViewModel.SelectedControlMode = mode;
                }
            }
        }

        private bool m_loaded;

        private void OnLoaded(object sender, EventArgs e)
        {
            ExternalInputSourceController?.RefreshSourceList();

            // The handler is detached while the tab is restored, so that restoring it does not
            // write the same selection back to the session.
            TheTabControl.SelectionChanged -= OnTheTabControlSelectionChanged;
            FrameworkElement lastTab = null;
            if (Column != null)
            {
                // FindName returns null when the stored name is missing or names no element, and
                // the default tab is then chosen.
                lastTab = FindName(SessionHandler.GetSessionHandler().GetAttribute("input_config_tab_selection_" + Column.Id)) as FrameworkElement;
            }
            // A remembered tab is used only if it still exists and is visible for the current
            // source type; the Black source always falls back to the default tab.
            if (lastTab != null && lastTab.Visibility == Visibility.Visible && ControlsHelper.FastNotEquals(Column.Id, "Black"))
            {
                TheTabControl.SelectedItem = lastTab;
            }
            else
            {
                switch (IsoType)
                {
                    case IsoType.Ddr:
                        TheTabControl.SelectedItem = IsHLC ? PlaylistTab as object : InputTab as object;
                        break;
                    case IsoType.MeRow:
                        TheTabControl.SelectedItem = InputTab as object;
                        break;
                    case IsoType.FrameBuffer:
                        if (Column != null && Column.BufferDataItem != null && Column.BufferDataItem.HasConfigure)
                        {
                            TheTabControl.SelectedItem = EditTitleTab as object;
                        }
                        else
                        {
                            TheTabControl.SelectedItem = InputTab as object;
                        }
                        break;
                    default:
                        TheTabControl.SelectedItem = InputTab as object;
                        break;
                }
            }
            

            TheTabControl.SelectionChanged += OnTheTabControlSelectionChanged;


            // Capturing the mouse here means the mouse-up from the click that opened this window
            // lands on this window and is swallowed by OnMouseUp, instead of acting on whatever
            // lies under the pointer.
            if (m_EatAMouseUp)
            {
                CaptureMouse();
                // Each handler is removed before it is added, so repeated loads never attach it
                // twice.
                MouseUp -= OnMouseUp;
                MouseUp += OnMouseUp;

                MouseDown -= OnMouseDown;
                MouseDown += OnMouseDown;
                // Cleared so that only the first load after EatAMouseUp swallows a mouse-up; later
                // loads leave mouse handling alone unless EatAMouseUp is called again.
                m_EatAMouseUp = false;
            }

            // Everything below this point runs once per window instance; the tab restore and mouse
            // capture above run on every load.
            if (m_loaded)
            {
                return;
            }
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            ProcessIsoType();

            m_loaded = true;

            // Losing activation closes the panel, except while a record or grab folder dialog is
            // open, because that dialog takes activation itself.
            Deactivated += (o, i) =>
            {
                if (HasChildFolderDialogOpen())
                {
                }
                else
                {
                    ConfigContinue(o, new RoutedEventArgs());
                }
            };


        }
        private void OnVideoSourceChangedByUser(object sender, EventArgs e)
        {
            ExtSourcesMenu combo = sender as ExtSourcesMenu;
            if (combo == null || combo.SelectedItem == null) return;
            ExternalSourceModel source = combo.SelectedItem as ExternalSourceModel;
            if (source == null) return;
            
            // Macro names use a 1-based input number, so SwitcherIoIndex 0 gives
            // "input1_video_source".
            string macroName = String.Format("input{0}{1}", SwitcherIoIndex + 1, "_video_source");
            var shortcutArgs = new ShortcutEventArgs();
            shortcutArgs.SetValue("source_name", source.Name);
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(macroName, shortcutArgs);
           
        }

        private void OnExtInputVideoFormatComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Holds the selection from when the drop-down opened, so that the close handler sends a
        /// macro only when the user actually picked a different format.
        /// </summary>
        private object m_lastComboSelection; //bug fix #7554 -- keep track of selection as soon as format combobox gets opened
        private void OnFormatComboBoxDropDownOpened(object sender, EventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            if (combobox == null || combobox.SelectedItem == null)
                return;

            m_lastComboSelection = ExtVideoFormatCombo.SelectedItem;
        }

        private void OnFormatComboBoxDropDownClosed(object sender, EventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            if (combobox == null || combobox.SelectedItem == null)
                return;

            // This compares references; choosing the same item again sends nothing.
            if (m_lastComboSelection != combobox.SelectedItem)
            {
                if (combobox.SelectedItem != null)
                {
                    string macroName = String.Format("input{0}{1}", SwitcherIoIndex + 1, "_video_format");
                    ShortcutEventArgs shortcutArgs = new ShortcutEventArgs();
                    shortcutArgs.SetValue("format_name", combobox.SelectedItem as string);
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(macroName, shortcutArgs);
                } 
            }

            // Reset so that a close without a matching open compares against null, and any
            // selection then counts as a change.
            m_lastComboSelection = null;
        }

        private InputMonitorModeViewModel.ControlMode _lastControlModeComboSelection;
        private void OnSelectedControlModeComboBoxOpened(object sender, EventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            if (combobox == null || combobox.SelectedItem == null)
                return;

            var laseSelectedControlMode = combobox.SelectedItem as InputMonitorModeViewModel.ControlMode;
            if (laseSelectedControlMode != null)
                _lastControlModeComboSelection = laseSelectedControlMode;
        }

        private void OnSelectedControlModeComboBoxClosed(object sender, EventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            if (combobox == null || combobox.SelectedItem == null)
                return;

            InputMonitorModeViewModel.ControlMode selectedControlMode = combobox.SelectedItem as InputMonitorModeViewModel.ControlMode;

            
            // Unlike the format and alpha combos, the last selection is not reset on close, so it
            // carries over to the next open.
            if (selectedControlMode != null && _lastControlModeComboSelection != selectedControlMode)
            {
                string macroName = $"input{SwitcherIoIndex + 1}_receiver_monitoring";
                var shortcutArgs = new ShortcutEventArgs();
                shortcutArgs.SetValue("mode", selectedControlMode.Mode);
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(macroName, shortcutArgs);
            }
        }

        private void OnControlModeCheckboxClick(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                var isChecked = checkbox.IsChecked ?? false;
                string macroName = $"input{SwitcherIoIndex + 1}_receiver_monitoring";
                var shortcutArgs = new ShortcutEventArgs();
                shortcutArgs.SetValue("is_enabled", isChecked);
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(macroName, shortcutArgs);
            }
        }

        /// <summary>
        /// Same pattern as the format combo: the selection at open time is kept to detect a real
        /// change at close.
        /// </summary>
        private object m_lastAlphaComboSelection; //bug fix #7554 -- keep track of selection as soon as alpha combobox gets opened
        private void OnAlphaMatteComboBoxDropDownOpened(object sender, EventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            if (combobox == null || combobox.SelectedItem == null)
                return;

            m_lastAlphaComboSelection = AlphaMatteComboBox.SelectedItem;
        }

        private void OnAlphaMatteComboBoxDropDownClosed(object sender, EventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            if (combobox == null || combobox.SelectedItem == null)
                return;

            if (m_lastAlphaComboSelection != combobox.SelectedItem)
            {
                if (combobox.SelectedItem != null)
                {
                    string macroName = String.Format("input{0}{1}", SwitcherIoIndex + 1, "_alpha_source");
                    ShortcutEventArgs shortcutArgs = new ShortcutEventArgs();
                    shortcutArgs.SetValue("source_name", combobox.SelectedItem as string);
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(macroName, shortcutArgs);
                }
            }

            m_lastAlphaComboSelection = null;
        }

        private void OnSourcesDropDownOpened(object sender, EventArgs e)
        {
            ExternalInputSourceController?.RefreshSourceList();
        }

        private void OnWebRtcConfigureClicked(Object sender, RoutedEventArgs e)
        {
            ConfigContinue(this, e); // close ConfigPanel (close window).
            ExternalInputSourceController.OpenRemoteConnectionManager();
            if (_supportsMacros)
            {
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("open_remote_connection_manager");
            }
        }
        private void OnWebControlClicked(Object sender, RoutedEventArgs e)
        {
            var protocol = sender as FrameworkElement;
            if (protocol?.DataContext is ExternalSourceModel)
            {
                var webControlUrl = (protocol?.DataContext as ExternalSourceModel)?.WebControlUrl;

                // The panel is closed before the browser is launched; the launch is queued on the
                // dispatcher and runs after that.
                ConfigContinue(this, e); // close ConfigPanel (close window).

                Framework.UI.NetUtilities.BeginInvokeIfNecessary(() =>
                {
                    try
                    {
                        // only web addresses are handed to the shell
                        if (!Uri.TryCreate(webControlUrl, UriKind.Absolute, out var webControlUri) ||
                            (webControlUri.Scheme != Uri.UriSchemeHttp && webControlUri.Scheme != Uri.UriSchemeHttps))
                        {
                            NotificationSystem.Instance.AddMessage("Unable to open address: " + webControlUrl
                                , false
                                , false);
                            return;
                        }

                        // use System.Diagnostics.Process.Start to let OS request user to choose browser (bug #8902)
                        Process.Start(new ProcessStartInfo() {FileName = webControlUri.AbsoluteUri, UseShellExecute = true});
                    }
                    catch
                    {
                        NotificationSystem.Instance.AddMessage("Unable to open address: " + webControlUrl
                            , false
                            , false);
                    }
                });
            }
        }

        /// <summary>
        /// Shared callback for the three auto colour flags; each flag is pushed to both the A and B
        /// configs when they exist.
        /// </summary>
        private static void AutoColorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var configPanel = o as ConfigPanel;
            // With a non-ConfigPanel sender and a null value this falls through, and configPanel
            // is then dereferenced.
            if (configPanel == null && e.NewValue != null)
                return;

            // LoadAutocolorValues turns this off, so loading stored values never writes back into
            // the configs.
            if (!configPanel.m_ListenForAutocolorChanges)
                return;

            // For every flag, a non-boolean new value is treated as false.
            var isEnabled = e.NewValue is Boolean && ((Boolean) e.NewValue);
            var property = e.Property.Name;

            switch (property)
            {
                case "AutoColorIsEnabled":
                    if (configPanel?.InputAutoColorConfig != null)
                    {
                        // Enable AutoColor A
                        configPanel.InputAutoColorConfig.IsEnabled = isEnabled;
                        // Turning auto colour off also clears multicam and listen-only on the
                        // configs; turning it on brings back the panel's current choices.
                        configPanel.InputAutoColorConfig.Multicam = isEnabled && configPanel.AutoColorIsMulticam;
                        configPanel.InputAutoColorConfig.IsListenOnly = isEnabled && configPanel.AutoColorIsListenOnly;
                    }

                    if (configPanel?.InputAutoColorConfigB != null)
                    {
                        // Enable AutoColor B
                        configPanel.InputAutoColorConfigB.IsEnabled = isEnabled;
                        configPanel.InputAutoColorConfigB.Multicam = isEnabled && configPanel.AutoColorIsMulticam;
                        configPanel.InputAutoColorConfigB.IsListenOnly = isEnabled && configPanel.AutoColorIsListenOnly;
                    }
                    break;
                case "AutoColorIsMulticam":
                    // Enable Multicam A
                    if (configPanel?.InputAutoColorConfig != null)
                        configPanel.InputAutoColorConfig.Multicam = isEnabled;

                    // Enable Multicam B
                    if (configPanel?.InputAutoColorConfigB != null)
                        configPanel.InputAutoColorConfigB.Multicam = isEnabled;
                    break;
                case "AutoColorIsListenOnly":
                    // Enable Listen Only A
                    if (configPanel?.InputAutoColorConfig != null)
                        configPanel.InputAutoColorConfig.IsListenOnly = isEnabled;

                    // Enable Listen Only B
                    if (configPanel?.InputAutoColorConfigB != null)
                        configPanel.InputAutoColorConfigB.IsListenOnly = isEnabled;
                    break;
            }
        }

        private static void IsoTypeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var configPanel = o as ConfigPanel;
            if (configPanel != null)
            {
                configPanel.ProcessIsoType();
            }
        }

        /// <summary>
        /// SelectedRotation and PremultipliedAlpha are computed from Input, so bindings must be
        /// told to read them again.
        /// </summary>
        private static void InputChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            (o as ConfigPanel).NotifyPropertyChanged("PremultipliedAlpha");
            (o as ConfigPanel).NotifyPropertyChanged("SelectedRotation");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Changing Column re-runs the tab and expander visibility; changing Positioning moves the
        /// property-change subscription to the new model.
        /// </summary>
        private static void DP_Changed(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var configPanel = o as ConfigPanel;
            if (configPanel == null)
                return;

            if (e.Property == ColumnProperty)
            {
                configPanel.ProcessIsoType();
            }
            else if (e.Property == PositioningProperty)
            {
                (o as ConfigPanel).SetupPositioning(e.OldValue as IPositioning, e.NewValue as IPositioning);
            }
        }

        #region Positioning

        /// <summary>
        /// Joins all digits in the name and subtracts one: "ddr1_a" gives 0, "input10" gives 9,
        /// "a1b2" gives 11. A name without digits, or a null or empty name, gives -1.
        /// </summary>
        private int ExtractIdNumber(string name)
        {
            //given a name like "ddr1_a", converts to 1  ( -1 index based, will be 0 )
            //given "input10", we need to convert to 9, etc.
            if (string.IsNullOrEmpty(name))
                return -1;

            StringBuilder sb = new StringBuilder();
            foreach (char c in name)
            {
                if (char.IsDigit(c))
                    sb.Append(c);
            }

            if (sb.Length > 0)
                return Convert.ToInt32(sb.ToString()) - 1;

            return -1;
        }

        /// <summary>
        /// Unsubscribing from the old model keeps a replaced positioning model from still sending
        /// changes to this panel.
        /// </summary>
        private void SetupPositioning(IPositioning oldModel, IPositioning newModel)
        {
            if (oldModel != null)
            {
                oldModel.PropertyChanged -= DskModel_PropertyChanged;
            }
            if (newModel != null)
            {
                newModel.PropertyChanged += DskModel_PropertyChanged;
                // The checkbox is on when either crop or positioning is enabled.
                this.IsCropOrPositionEnabled = this.Positioning.IsCropEnabled | this.Positioning.IsPositioningEnabled;
            }

            SelectTrackingSource();
        }

        /// <summary>
        /// Reentrancy guard: the DSK model and IsCropOrPositionEnabled update each other, and
        /// without the guard each change would set off the other again.
        /// </summary>
        private bool m_PositionEnabledChanging;
        private void DskModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TrackingSource")
            {
                SelectTrackingSource();
            }
            else if (e.PropertyName == "IsPositioningEnabled" || e.PropertyName == "IsCropEnabled")
            {
                if (!m_PositionEnabledChanging)
                {
                    m_PositionEnabledChanging = true;
                    // Writing the combined flag back makes crop and positioning agree, since one
                    // checkbox drives both.
                    bool enabled = this.Positioning.IsPositionAndCropEnabled;
                    this.Positioning.IsPositionAndCropEnabled = enabled;
                    IsCropOrPositionEnabled = enabled;
                    m_PositionEnabledChanging = false;
                }
            }
        }

        private static void OnPositioEnablednChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var configPanel = sender as ConfigPanel;
            if (configPanel == null || configPanel.Positioning == null)
                return;

            var enabled = configPanel.IsCropOrPositionEnabled;

            // The guard is set so that the model's property notifications do not loop back into
            // DskModel_PropertyChanged.
            configPanel.m_PositionEnabledChanging = true;
            configPanel.Positioning.IsPositionAndCropEnabled = enabled;
            configPanel.m_PositionEnabledChanging = false;
        }

        /// <summary>
        /// Checks the combo entry whose column matches the model's TrackingSource and clears the
        /// entries before it; entries after the match keep their checked state.
        /// </summary>
        private void SelectTrackingSource()
        {
            if (!Components.UI.Switcher.Entities.Versioning.InputTracker_Enabled)
                return;

            if (this.Positioning == null)
                return;

            for (int i = 0; i < Tracking_Source_Combobox.Items.Length; i++)
            {
                Column column = Tracking_Source_Combobox.Items[i].Tag as Column;
                if (column != null && column.ColumnIndex == this.Positioning.TrackingSource)
                {
                    Tracking_Source_Combobox.SelectedIndex = i;
                    Tracking_Source_Combobox.Items[i].IsChecked = true;
                    break;
                }
                Tracking_Source_Combobox.Items[i].IsChecked = false;
            }
        }

        #region IInputConfigPanel Members

        public List<Framework.UI.Video.Network.Output.Output> NetoutInputClones { get; set; }
        public List<Framework.UI.Video.Network.Output.Output> NetoutDDRClones { get; set; }

        IList IInputConfigPanel.NetoutInputClones
        {
            get
            {
                return NetoutInputClones;
            }
        }

        IList IInputConfigPanel.NetoutDDRClones
        {
            get
            {
                return NetoutDDRClones;
            }
        }

        #endregion

        /// <summary>
        /// A null selection, or an item without a Column tag, sets the tracking source to -1,
        /// meaning none.
        /// </summary>
        private void TrackingSourceChanged(object sender, EventArgs e)
        {
            if (!Components.UI.Switcher.Entities.Versioning.InputTracker_Enabled || this.Positioning == null)
                return;

            var combo = sender as HierarchicalCombo;
            if (combo?.SelectedItem == null)
            {
                this.Positioning.TrackingSource = -1;
                return;
            }

            var column = combo.SelectedItem.Tag as Column;
            if (column == null)
            {
                this.Positioning.TrackingSource = -1;
                return;
            }

            this.Positioning.TrackingSource = column.ColumnIndex;
        }


        #endregion

        #endregion
        /// <summary>
        /// Sets tab and expander visibility from IsoType and feature settings; runs both when the
        /// type or column changes and on first load.
        /// </summary>
        private void ProcessIsoType()
        {
            //show input source/controls
            if (IsoType == IsoType.Input)
            {
                Source_Expander.Visibility = Visibility.Visible;
            }
            else
            {
                Source_Expander.Visibility = Visibility.Collapsed;
            }

            //show frame buffer source/controls
            if (IsoType == IsoType.FrameBuffer)
            {
                Frame_Buffer_Source_Expander.Visibility = Visibility.Visible;
            }
            else
            {
                Frame_Buffer_Source_Expander.Visibility = Visibility.Collapsed;
            }

            if (IsoType == IsoType.Ddr || IsoType == IsoType.SilentDdr)
            {
                PlaylistTab.Visibility = IsHLC ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                PlaylistTab.Visibility = Visibility.Collapsed;
            }
            if (IsoType == IsoType.Ddr)
            {
                ExtendedSetupExpander.Visibility = Visibility.Visible;
            }
            else
            {
                ExtendedSetupExpander.Visibility = Visibility.Collapsed;
            }

            IsMeRow = IsoType == IsoType.MeRow;

            //Livematte hide/show
            if (string.Equals(FrameWork.Versions.CLR.Access.Setting("/features/livematte"), "false", StringComparison.OrdinalIgnoreCase) ||
                (IsoType == IsoType.MeRow && string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/reentrancy"), "true") != 0))
            {
                LiveMatte_Expander.Visibility = Visibility.Collapsed;
            }
            else
            {
                LiveMatte_Expander.Visibility = Visibility.Visible;
            }


            if (IsoType == IsoType.Input || IsoType == IsoType.Ddr)
            {
                AutoColor_Expander.Visibility = Visibility.Visible;
            }
            else
            {
                AutoColor_Expander.Visibility = Visibility.Collapsed;
            }

            //Tracker/Hot Spots/State Change hide/show or Track tab
            if (IsoType == IsoType.Other)
            {
                TheTrackerTab.Visibility = Visibility.Collapsed;
            }
            else
            {
                TheTrackerTab.Visibility = Visibility.Visible;

                bool hasFeature = false;
                // Tracker and hot spots never appear for frame buffer or M/E row sources.
                if ((IsoType == IsoType.FrameBuffer || IsoType == IsoType.MeRow) || !String.Equals(FrameWork.Versions.CLR.Access.Setting("/features/input_tracker"), "true", StringComparison.OrdinalIgnoreCase))
                {
                    TrackerChange_Expander.Visibility = Visibility.Collapsed;
                }
                else
                {
                    TrackerChange_Expander.Visibility = Visibility.Visible;
                    hasFeature = true;
                }


                if (IsoType == IsoType.FrameBuffer || IsoType == IsoType.MeRow || !String.Equals(FrameWork.Versions.CLR.Access.Setting("/features/livematte_hotspots"), "true", StringComparison.OrdinalIgnoreCase))
                {
                    Hotspots_Expander.Visibility = Visibility.Collapsed;
                }
                else
                {
                    Hotspots_Expander.Visibility = Visibility.Visible;
                    hasFeature = true;
                }


                if (!String.Equals(FrameWork.Versions.CLR.Access.Setting("/features/tally_automation"), "true", StringComparison.OrdinalIgnoreCase))
                {
                    StateChange_Expander.Visibility = Visibility.Collapsed;
                }
                else
                {
                    StateChange_Expander.Visibility = Visibility.Visible;
                    hasFeature = true;
                }

                // The Automation tab is shown only if at least one of its three expanders is
                // visible.
                if (!hasFeature)
                {
                    TheTrackerTab.Visibility = Visibility.Collapsed;
                }
                else
                {
                    TheTrackerTab.Visibility = Visibility.Visible;
                }
            }

            

            //capture hide/show
            if (IsoType == IsoType.Other)
            {
                CaptureExpander.Visibility = Visibility.Collapsed;

                // The Black source keeps the Input tab for its name and comment; other sources of
                // type Other lose it.
                if (Column != null && ControlsHelper.FastEquals(Column.Id, "Black"))
                {
                    IsBlack = true;
                    NameCommentExpander.IsExpanded = true;
                }
                else
                {
                    IsBlack = false;
                    InputTab.Visibility = Visibility.Collapsed;
                }
                ImageTab.Visibility = Visibility.Collapsed;
            }
            else
            {
                IsBlack = false;
                CaptureExpander.Visibility = Visibility.Visible;
                InputTab.Visibility = Visibility.Visible;
                ImageTab.Visibility = Visibility.Visible;
            }
        }

        private void OnActAsAlphaClick(object sender, MouseButtonEventArgs e)
        {
            // Handled in the preview, so the checkbox never toggles itself; the state changes only
            // through the shortcut.
            e.Handled = true;
            if (ExternalInputSourceController == null || ExternalInputSourceController.CombineVideoInput == null) return;

            if (ExternalInputSourceController.HasActAsAlpha)
            {
                // The new state is the inverse of the current one: ActAsAlphaFor of -1 means no
                // alpha role, so the click turns act-as-alpha on.
                bool isActAsAlphaEnabled = ExternalInputSourceController.CombineVideoInput.ActAsAlphaFor == -1;
                string macroName = String.Format("input{0}{1}", SwitcherIoIndex + 1, "_video_act_as_alpha");
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(macroName, isActAsAlphaEnabled);
            }
        }

        private void OnLowBandwidthClick(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            if (checkbox == null)
            {
                return;
            }

            string macroName = String.Format("input{0}{1}", SwitcherIoIndex + 1, "_force_low_bandwidth");
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(macroName, checkbox.IsChecked);
        }

        private void RemoveItem_Click(object sender, RoutedEventArgs e)
        {
            ComboBoxItem parent = WpfUtilities.FindVisualParent<ComboBoxItem>(sender as DependencyObject);
            if (parent != null)
            {
                var v = parent.Content as VideoControls.DisplayNetItem;
                NetServer.g_instance.RemoveIPCamera(v.Item);
            }
        }

        private void OnActionButtonClicked(object sender, ComboActionEventArgs e)
        {
        }

        private void RestoreTrackerDefaults(object sender, RoutedEventArgs e)
        {
            Input.ObjectTracking.RestoreDefaults();
        }

        private void RestoreTrackerLimitDefaults(object sender, RoutedEventArgs e)
        {
            Input.ObjectTracking.Limit.RestoreDefaults();
        }

        private void RestoreCropDefaults(object sender, RoutedEventArgs e)
        {
            Input.Crop.RestoreDefaults();
        }

        private void RestoreLiveMatteDefaults(object sender, RoutedEventArgs e)
        {
            TheLivematteControl.RestoreDefaults(sender, e);
        }

        public List<DDR_HLC> ListOfDDRHLC;

        /// <summary>
        /// On HLC builds only, adds one playlist control for each of the first two user DDRs,
        /// sorted by switcher input number; the second DDR is limited to stills.
        /// </summary>
        private void PlaylistGridInitialized(object sender, EventArgs e)
        {
            if (!IsHLC)
            {
                return;
            }

            var grid = sender as Grid;
            if (grid == null)
            {
                return;
            }

            //get the first two user DDR columns
            var columns = ColumnList.GetColumnList()
                .Where(col => col.IsUserDdr)
                .OrderBy(x => x.SwitcherInputNumber)
                .Take(2)
                .ToArray();

            // ToArray never returns null; when there are no user DDRs the loop simply adds
            // nothing.
            if (columns == null)
            {
                return;
            }

            var converter = new CompareToBooleanOrVisibilityConverter() { CompareType = CompareToBooleanOrVisibilityConverter.CompareTypeEnum.Equality, ResultType = CompareToBooleanOrVisibilityConverter.ResultTypeEnum.Visibility };

            for (int i = 0; i < columns.Length; i++)
            {
                var ddr = new DDR_HLC
                              {
                                  ShortcutsPrefix = columns[i].Id.ToLower(),
                                  Tag = columns[i].SwitcherModuleId,
                                  Name = columns[i].Id.ToLower(),
                                  DDRIndex = i,
                                  ContentTypes = (i == 1) ? "Stills" : "Clips|Stills|Audio"
                              };
                ddr.PopupOpening += OnDdrPopupOpening;
                ddr.PopupClosing += OnDdrPopupClosing;
                ListOfDDRHLC.Add(ddr);

                // Each DDR control is shown only while the panel's current column is that DDR.
                ddr.SetBinding(VisibilityProperty, new Binding("Column.ColumnIndex")
                {
                    ElementName = "TheConfigPanel",
                    Converter = converter,
                    ConverterParameter = columns[i].ColumnIndex
                });
                grid.Children.Add(ddr);
            }
        }

        private void OnResetHotspotsClick(object sender, RoutedEventArgs e)
        {
            TheHotSpotsControl.ResetAllHotspots();
        }

        private void ResetPositioningClicked(object sender, EventArgs e)
        {
            if (this.Positioning != null)
            {
                this.Positioning.ResetPositionAndCropData();
                this.IsCropOrPositionEnabled = false;
            }
        }

        /// <summary>
        /// Clicking a preset picks border 0, 1 or 2 and always turns borders on.
        /// </summary>
        private void borderPreset_MouseLeftButtonDown(object sender, EventArgs e)
        {
            if (this.Positioning == null)
                return;

            if (sender == borderPreset1)
            {
                this.Positioning.BorderIndex = 0;
            }
            else if (sender == borderPreset2)
            {
                this.Positioning.BorderIndex = 1;
            }
            else if (sender == borderPreset3)
            {
                this.Positioning.BorderIndex = 2;
            }
            this.Positioning.IsBorderEnabled = true;
        }

        /// <summary>
        /// Matches the exact type only, so subclasses of T are passed over; the walk uses the
        /// logical parent where one exists and otherwise the visual parent.
        /// </summary>
        private T FindSpecificParent<T>(DependencyObject obj) where T : DependencyObject
        {
            if (obj != null)
            {
                do
                {
                    if (obj.GetType() == typeof(T))
                    {
                        return obj as T;
                    }
                    if (obj is FrameworkElement && (obj as FrameworkElement).Parent != null)
                    {
                        obj = (obj as FrameworkElement).Parent;
                    }
                    else
                    {
                        obj = VisualTreeHelper.GetParent(obj);
                    }
                }
                while (obj != null);
            }
            return null;
        }

        /// <summary>
        /// The popup passed to OnSet may be null when the preset is not hosted in a popup.
        /// </summary>
        private void Add_Clicked(object sender, EventArgs e)
        {
            var contentControl = FindSpecificParent<ContentControl>(sender as DependencyObject);
            if (contentControl == null)
                return;

            var parentPopup = FindSpecificParent<Popup>(contentControl);

            (((sender as FrameworkElement)?.DataContext) as BorderPreset)?.OnSet(parentPopup);
        }

        private void OnResetStateChangeClick(object sender, RoutedEventArgs e)
        {
            if (InputTallyMacrosControl != null)
            {
                InputTallyMacrosControl.RestoreInputTallyMacrosToDefaults();
            }
        }

        private List<RotationMode> _RotationModes;
        public List<RotationMode> RotationModes
        {
            get
            {
                return _RotationModes;
            }
        }

        /// <summary>
        /// Expands Record when it becomes visible; when it is hidden, Grab is expanded instead.
        /// </summary>
        private void RecordExpander_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (RecordExpander.IsVisible)
                RecordExpander.IsExpanded = true;
            else
                GrabExpander.IsExpanded = true;
        }

        private void PTZTab_Initialized(object sender, EventArgs e)
        {
            OnyxTabItem tab = sender as OnyxTabItem;
            if (tab == null)
                return;

            // The template is applied now so its named part can be found; the tab width then
            // follows that part plus 30.
            tab.ApplyTemplate();
            var item = tab.Template.FindName("ContentSiteOff", tab) as FrameworkElement;
            if (item != null)
            {
                tab.SetBinding(FrameworkElement.WidthProperty,
                                   new Binding("ActualWidth") { Source = item, Converter = new AdditionConverter(), ConverterParameter = "30" });
            }
        }

        private void OnEnableTrackerChanged(object sender, RoutedEventArgs e)
        {
            if (TrackerControl != null && TrackerControl.TrackerData != null)
            {
                var checkbox = sender as CheckBox;
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{TrackerControl.TrackerData.ShortcutsPrefix}_tracking_is_enabled", checkbox.IsChecked ?? false);
            }
        }
        private void OnEnableAutoColorChanged(object sender, RoutedEventArgs e)
        {
            if (Column != null)
            {
                var checkbox = sender as CheckBox;
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{Column.Id}_autocolor_is_enabled", checkbox.IsChecked ?? false);
            }
        }

        private void OnEnableAutoColorMulticamChanged(object sender, RoutedEventArgs e)
        {
            if (Column != null)
            {
                var checkbox = sender as CheckBox;
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{Column.Id}_autocolor_multicam_is_enabled", checkbox.IsChecked ?? false);
            }
        }

        private void OnEnableAutoColorListenOnlyChanged(object sender, RoutedEventArgs e)
        {
            if (Column != null)
            {
                var checkbox = sender as CheckBox;
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{Column.Id}_autocolor_listen_only_is_enabled", checkbox.IsChecked ?? false);
            }
        }

        private void OnEnableProcAmpChanged(object sender, RoutedEventArgs e)
        {
            if (ProcampControl != null && ProcampControl.Procamp != null)
            {
                var checkbox = sender as CheckBox;
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{ProcampControl.Procamp.ShortcutsPrefix}_procamp_is_enabled", checkbox.IsChecked ?? false);
            }
        }

        private void OnEnableLiveMatteChanged(object sender, RoutedEventArgs e)
        {
            if (LiveMatteControl != null && LiveMatteControl.LiveMatte != null)
            {
                var checkbox = sender as CheckBox;
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{LiveMatteControl.LiveMatte.ShortcutsPrefix}_matte_is_enabled", checkbox.IsChecked ?? false);
            }
        }

        private void OnEnableCroppingChanged(object sender, RoutedEventArgs e)
        {
            if (CropControl != null && CropControl.Crop != null)
            {
                var checkbox = sender as CheckBox;
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{CropControl.Crop.ShortcutsPrefix}_enabled", checkbox.IsChecked ?? false);
            }
        }

        /// <summary>
        /// Sends a rename or comment macro named from the lowercase column ID plus the textbox Tag,
        /// for example "input1" + "_long_name".
        /// </summary>
        private void SendShortcutToMacro(object sender, string shortcut_prefix)
        {
            if (Column != null)
            {
                string previousText = string.Empty; // used to determine if anything has changed.

                if (shortcut_prefix.Contains("short_name"))
                {
                    previousText = Column.CustomShortName;
                }
                else if (shortcut_prefix.Contains("long_name"))
                {
                    previousText = Column.CustomLongName;
                }
                else if (shortcut_prefix.Contains("comment"))
                {
                    previousText = Column.Comment;
                }

                ClickSelectTextBox box = sender as ClickSelectTextBox;
                if (box != null)
                {
                    // Nothing is sent when the stored value is empty, so the first name given to a
                    // source sends no macro; the binding is still updated by the caller.
                    if (string.IsNullOrEmpty(previousText) || previousText.Equals(box.Text)) // no previous text or nothing has changed, so don't call the macro.
                    {
                        return;
                    }

                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{Column.Id.ToLower()}{shortcut_prefix}", box.Text);
                }
            }
        }

        /// <summary>
        /// The macro is sent before UpdateSource, while the column still holds the old text to
        /// compare against.
        /// </summary>
        private void OnSelectTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            var box = sender as FrameworkElement;
            if (box == null)
                return;

            var shortcut_prefix = box.Tag != null ? box.Tag.ToString() : String.Empty;
            var bindingExpression = BindingOperations.GetBindingExpression(box, TextBox.TextProperty);
            if (bindingExpression == null)
                return;

            if (!string.IsNullOrEmpty(shortcut_prefix))
            {
                SendShortcutToMacro(sender, shortcut_prefix);
            }
            bindingExpression.UpdateSource();

            Keyboard.ClearFocus();
        }
        
        private void OnSelectTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var box = sender as TextBox;
            if (box == null)
                return;

            var shortcut_prefix = box.Tag != null ? box.Tag.ToString() : String.Empty;
            var bindingExpression = BindingOperations.GetBindingExpression(box, TextBox.TextProperty);
            if (bindingExpression == null)
                return;

            // Return with empty text restores the bound value instead of clearing the name; Escape
            // always discards the edit.
            if (e.Key == Key.Return)
            {
                if (!String.IsNullOrEmpty(box.Text))
                {
                    if (!string.IsNullOrEmpty(shortcut_prefix))
                    {
                        SendShortcutToMacro(sender, shortcut_prefix);
                    }
                    bindingExpression.UpdateSource();
                }
                else
                {
                    bindingExpression.UpdateTarget();
                }
            }
            if (e.Key == Key.Escape)
            {
                bindingExpression.UpdateTarget();
            }
        }
        
        /// <summary>
        /// The copied data lives in a static list, so it can be pasted into the panel of any other
        /// source.
        /// </summary>
        private void CopyPositionAndCropDataClicked(object sender, RoutedEventArgs e)
        {
            
            var button = sender as Button;
            
            if (button != null)
            {
                if (button.Name.ToString() == "CopyButton")
                {
                    CopyPositionAndCropDataList = this.Positioning.CopyPositionAndCropData(null);
                    IsPastenabled = true;
                    PasteButton.IsEnabled = IsPastenabled;
                }
                else if (button.Name.ToString() == "PasteButton")
                {
                    // An empty clipboard disables Paste instead of pasting nothing.
                    if (CopyPositionAndCropDataList != null && CopyPositionAndCropDataList.Count > 0)
                    {
                        this.Positioning.CopyPositionAndCropData(CopyPositionAndCropDataList);
                    }
                    else
                    {
                        IsPastenabled = false;
                        PasteButton.IsEnabled = IsPastenabled;
                    }
                }
            }
        }

        private static class DLLMethods
        {
            /// <summary>
            /// GWLP_HWNDPARENT is the Win32 index of the owner window.
            /// </summary>
            public const int GWLP_HWNDPARENT = -8;

            [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
            public static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);
        }

    }
}
