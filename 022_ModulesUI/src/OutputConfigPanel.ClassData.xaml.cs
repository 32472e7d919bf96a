/*
 * Holds the static configuration and WPF dependency property registrations shared by every
 * OutputConfigPanel window. When the type is first used, hardware and feature settings are read
 * through Access.Setting and Access.ProductType into static fields, in declaration order. Many
 * dependency properties then take those fields as their default values. Several fields read
 * earlier ones (SDIOnly reads HDMIOnly; NumberOfStreamings reads MaxNumberOfStreamings and
 * ExtraConfigurableEncoders). Moving a declaration above a field it reads would make it see that
 * field's default (0, false or null). The rotation table, menu header strings and lock objects are
 * shared by all instances.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using FrameWork.Versions.Base.CLR;
using FrameWork.CheckNVENC.CLR;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video;
using FrameWork.Versions.CLR;
using System.ComponentModel;
using Components.UI.Config;
using Components.UI.Services;
using Framework.UI.Video.External;
using Components.UI.Services.Interfaces;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.VideoControls;
using Framework.UI.Video.WebServer;
using Components.UI.Services.Interfaces.Constants;
using Components.UI.VideoControls.Interfaces;
using System.Linq;
using FrameWork.Data.CLR;
using Components.UI.Controls;

namespace Modules.UI
{
    public partial class OutputConfigPanel : Window, IOutputConfigPanel, INotifyPropertyChanged
    {
        #region Class Data

        /// <summary>
        /// A missing or empty setting gives 0; otherwise the text is parsed, so a value such as "3"
        /// gives 3. Non-numeric text throws during type initialization, which makes the whole type
        /// unusable.
        /// </summary>
        public static int NumberOfCaseDisplays = string.IsNullOrEmpty (Access.Setting ("/output_panel/connections/num_case_displays"))
                ? 0
                : int.Parse (Access.Setting ("/output_panel/connections/num_case_displays"));

        /// <summary>
        /// These counts are copied once, at type initialization, into mutable statics; later
        /// changes to these fields do not flow back to Constants.
        /// </summary>
        public static int NumStandardOutputs = Components.UI.VideoControls.Interfaces.Constants.NumStandardOutputs;
        public static int NumberOfHdmiOutputs = Components.UI.VideoControls.Interfaces.Constants.NumStandardHdmiOutputs;
        /// <summary>
        /// The static string.Equals accepts a null setting and then yields 0; only "true" in any
        /// letter case yields 1.
        /// </summary>
        public static int ExtraConfigurableEncoders = string.Equals (Access.Setting ("/streaming/add_an_extra_configurable_encoder"), "true", StringComparison.OrdinalIgnoreCase) ? 1 : 0;
        /// <summary>
        /// The value returned here is an upper limit on the encoder count computed below.
        /// </summary>
        public static int MaxNumberOfStreamings = NVenc.CheckNVencSupport ();

        /// <summary>
        /// Configured encoders plus the optional extra one, capped by the supported maximum.
        /// Example: setting "2", extra 1, maximum 2 gives Math.Min(2, 3) = 2. An empty setting
        /// counts as 0 configured encoders.
        /// </summary>
        public static int NumberOfStreamings = Math.Min (MaxNumberOfStreamings, ExtraConfigurableEncoders +
                (string.IsNullOrEmpty (Access.Setting ("/streaming/num_configurable_encoders")) ? 0 : int.Parse (Access.Setting ("/streaming/num_configurable_encoders"))));
        public static bool HDMIOnly = Access.Setting("/hardware/hdmi_only").Equals("true", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// A missing setting (null) counts as supported; when present it must equal "true",
        /// ignoring case, so "false" or "no" disables it.
        /// </summary>
        public static bool SupportsInterlacedSD = Access.Setting("/hardware/supports_interlaced_sd") == null || Access.Setting("/hardware/supports_interlaced_sd").Equals("true", StringComparison.OrdinalIgnoreCase);
        public static bool SupportsInterlaced = Access.Setting("/hardware/supports_interlaced") == null || Access.Setting("/hardware/supports_interlaced").Equals("true", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Comparison here is case-sensitive, so "True" does not count as support. HDMIOnly forces
        /// SDIOnly on regardless, which needs HDMIOnly to be initialized first.
        /// </summary>
        public static bool SDIOnly = !Access.Setting ("/hardware/supports_component_yc").Equals ("true") || HDMIOnly;
        /// <summary>
        /// Product checks run once per field at type initialization; a product type change after
        /// that is not reflected.
        /// </summary>
        public static readonly bool IsHLC = Access.ProductType () == ProductType.HLC;
        public static int NumberOfNetworkOutputs = Components.UI.VideoControls.Interfaces.Constants.NumberOfNetworkOutputs;
        /// <summary>
        /// Exact, case-sensitive match on "true".
        /// </summary>
        public static readonly bool EnabledAppDesktop = Access.Setting ("/features/desktop_app_as_workspace").Equals ("true");
        public static bool IsVMC1 = Access.ProductType () == ProductType.VMC1;
        public static bool IsTC410Plus = Access.ProductType () == ProductType.TC410Plus;
        /// <summary>
        /// Genlock and failsafe each need both the setting and OutputHardwareExists to be true.
        /// </summary>
        public static bool SupportsGenlock = Access.Setting ("/output_hw/genlock").Equals ("true") && OutputHardwareExists;
        public static bool SupportsFailsafe = Access.Setting ("/output_hw/fail_safe").Equals ("true") && OutputHardwareExists;
        public static bool SupportsRotation = Access.Setting ("/features/advanced_aspect_configuration").Equals ("true", StringComparison.OrdinalIgnoreCase);
        public static bool AllowAll4KOutputs = Access.Setting ("/features/allow_all_4k_outputs").Equals ("true", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Same parse pattern as NumberOfCaseDisplays: empty gives 0, non-numeric text throws at
        /// type initialization.
        /// </summary>
        public static int Sequential4KMixCount = string.IsNullOrEmpty (Access.Setting ("/output_hw/sequential_4k_mixes")) ? 0 : int.Parse (Access.Setting ("/output_hw/sequential_4k_mixes"));
        public static bool SupportsOutputAlpha = Access.Setting ("/features/supports_output_alpha").Equals ("true", StringComparison.OrdinalIgnoreCase);
        public static bool SupportsOutputConnectorSelection = Access.Setting ("/features/enable_output_connector_selection").Equals ("true", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Still null when SupportsOutputConnectorSelectionDPProperty is registered below.
        /// GetValueOrDefault therefore yields false, and that property's default is false whatever
        /// the feature setting says. Assigning this field later does not change the registered
        /// default.
        /// </summary>
        public static bool? HasConfigurableSdiCard = null;
        public static bool SupportsProgrammableInputs = Access.Setting ("/features/enable_programmable_inputs").Equals ("true", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Exact, case-sensitive match, unlike most neighbouring flags.
        /// </summary>
        public static bool SupportsSetupPanelInput = Access.Setting ("/features/show_setup_panel_input_tab").Equals ("true");
        /// <summary>
        /// Checks for null before comparing, so a missing setting means false here, the opposite of
        /// the interlaced flags above.
        /// </summary>
        public static bool SupportsInterlacedOutputInProgressiveSessions = Access.Setting ("/features/interlaced_output_in_progressive_sessions") != null && Access.Setting ("/features/interlaced_output_in_progressive_sessions").Equals ("true", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Strict comparison: a YRes of exactly 576 gives false, 577 or more gives true.
        /// </summary>
        public static bool IsSwitcherHD = SwitcherProperties.YRes > 576;

        public static string NewtworkAddress = "http://" + NetworkUtilities.GetComputerName () + ":49480/TCXD.mpg";

        /// <summary>
        /// These registrations copy the current static flag values into their metadata as defaults.
        /// Changing the static fields afterwards does not change these defaults, though each
        /// instance can still set its own value.
        /// </summary>
        public static readonly DependencyProperty ShowInputTabProperty = DependencyProperty.Register (nameof (ShowInputTab), typeof (bool), typeof (OutputConfigPanel), new PropertyMetadata (SupportsSetupPanelInput));
        public static readonly DependencyProperty ShowInputFormatColumnDPProperty = DependencyProperty.Register (nameof (ShowInputFormatColumnDP), typeof (bool), typeof (OutputConfigPanel), new PropertyMetadata (SupportsGenlock));
        public static DependencyProperty SupportsOutputConnectorSelectionDPProperty = DependencyProperty.Register (nameof (SupportsOutputConnectorSelectionDP), typeof (bool), typeof (OutputConfigPanel), new PropertyMetadata (SupportsOutputConnectorSelection && HasConfigurableSdiCard.GetValueOrDefault ()));
        public static DependencyProperty SupportsProgrammableInputsDPProperty = DependencyProperty.Register (nameof (SupportsProgrammableInputsDP), typeof (bool), typeof (OutputConfigPanel), new PropertyMetadata (SupportsProgrammableInputs));
        public static DependencyProperty SDIOnlyDPProperty = DependencyProperty.Register (nameof (SDIOnlyDP), typeof (bool), typeof (OutputConfigPanel), new PropertyMetadata (SDIOnly));
        public static readonly DependencyProperty SupportsRotationDPProperty = DependencyProperty.Register (nameof (SupportsRotationDP), typeof (bool), typeof (OutputConfigPanel), new PropertyMetadata (SupportsRotation));
        public static DependencyProperty OutputHardwareExistsDPProperty = DependencyProperty.Register (nameof (OutputHardwareExistsDP), typeof (bool), typeof (OutputConfigPanel), new PropertyMetadata (OutputHardwareExists));
        public static DependencyProperty SupportsFailsafeDPProperty = DependencyProperty.Register (nameof (SupportsFailsafeDP), typeof (bool), typeof (OutputConfigPanel), new PropertyMetadata (SupportsFailsafe));
        public static DependencyProperty SupportsGenlockDPProperty = DependencyProperty.Register (nameof (SupportsGenlockDP), typeof (bool), typeof (OutputConfigPanel), new PropertyMetadata (SupportsGenlock));
        /// <summary>
        /// No default collection is created. Each of these stays null until a value is assigned on
        /// an instance, so bindings and code must handle null.
        /// </summary>
        public static readonly DependencyProperty ShowAILibraryWarningProperty = DependencyProperty.Register (nameof(ShowAILibraryWarning), typeof(bool), typeof(OutputConfigPanel), new PropertyMetadata(false));
        public static readonly DependencyProperty AIDataCollectionProperty = DependencyProperty.Register(nameof(AIDataCollection), typeof(ObservableCollection<AIData>), typeof(OutputConfigPanel), new PropertyMetadata (null));
        public static readonly DependencyProperty TargetInputListProperty = DependencyProperty.Register(nameof(TargetInputList), typeof(ObservableCollection<string>), typeof(OutputConfigPanel), new PropertyMetadata (null));
        public static readonly DependencyProperty AIFeaturesListProperty = DependencyProperty.Register(nameof(AIFeaturesList), typeof(ObservableCollection<string>), typeof(OutputConfigPanel), new PropertyMetadata (null));
        #endregion

        #region Dependency Properties

        #region Video Connector Tab Properties

        /// <summary>
        /// Static, so one count per card is shared by all panel instances. Both start at -1, a
        /// value outside the range of any real output count.
        /// </summary>
        private static int m_SDIConnectorCardAOutputCount = -1;
        private static int m_SDIConnectorCardBOutputCount = -1;

        /// <summary>
        /// WPF invokes UpdateShowGenlockDesyncWarning only when the effective value actually
        /// changes, so setting false while already false does not call it.
        /// </summary>
        public static readonly DependencyProperty IsGenlockFrameLockedProperty = DependencyProperty.Register
            (nameof(IsGenlockFrameLocked), typeof(bool), typeof(OutputConfigPanel), new PropertyMetadata (false, UpdateShowGenlockDesyncWarning));
        
        public static readonly DependencyProperty ShowGenlockDesyncWarningProperty = DependencyProperty.Register
            (nameof(ShowGenlockDesyncWarning), typeof(bool), typeof(OutputConfigPanel), new PropertyMetadata (false));

        #endregion Video Connector Tab Properties

        /// <summary>
        /// UIPropertyMetadata with default "Program", used until an instance sets its own name.
        /// </summary>
        public static readonly DependencyProperty PanelDisplayNameProperty =
            DependencyProperty.Register (nameof (PanelDisplayName), typeof (string), typeof (OutputConfigPanel), new UIPropertyMetadata ("Program"));

        /// <summary>
        /// The boxed int 0 is accepted as a default for int?, so the program index starts at 0. The
        /// preview index below has no metadata, so it starts as null.
        /// </summary>
        public static readonly DependencyProperty ProgramOutputIndexProperty =
            DependencyProperty.Register (nameof (ProgramOutputIndex), typeof (int?), typeof (OutputConfigPanel), new PropertyMetadata (0));

        public static readonly DependencyProperty PreviewOutputIndexProperty =
            DependencyProperty.Register (nameof (PreviewOutputIndex), typeof (int?), typeof (OutputConfigPanel));

        /// <summary>
        /// No metadata, so the rows array is null until assigned.
        /// </summary>
        public static readonly DependencyProperty UIRowsProperty = DependencyProperty.Register (nameof (UIRows), typeof (OutputConfig.OutputConfigRow[]), typeof (OutputConfigPanel));

        /// <summary>
        /// Vertical and horizontal positions for a card share one callback, so a change to either
        /// one invokes UpdateCardAPosition. The default must be the double literal 0d; a plain int
        /// 0 would fail registration because WPF requires the default to match the property type.
        /// </summary>
        public static readonly DependencyProperty VerticalPositionCardAProperty =
            DependencyProperty.Register (nameof (VerticalPositionCardA), typeof (double), typeof (OutputConfigPanel), new PropertyMetadata (0d, UpdateCardAPosition));

        public static readonly DependencyProperty HorizontalPositionCardAProperty =
            DependencyProperty.Register (nameof (HorizontalPositionCardA), typeof (double), typeof (OutputConfigPanel), new PropertyMetadata (0d, UpdateCardAPosition));

        /// <summary>
        /// Mirrors card A, with both position properties routed to UpdateCardBPosition.
        /// </summary>
        public static readonly DependencyProperty VerticalPositionCardBProperty =
            DependencyProperty.Register (nameof (VerticalPositionCardB), typeof (double), typeof (OutputConfigPanel), new PropertyMetadata (0d, UpdateCardBPosition));

        public static readonly DependencyProperty HorizontalPositionCardBProperty =
            DependencyProperty.Register (nameof (HorizontalPositionCardB), typeof (double), typeof (OutputConfigPanel), new PropertyMetadata (0d, UpdateCardBPosition));

        public partial class RotationType
        {
            /// <summary>
            /// Public mutable fields, one set per entry of the Rotations table. The table below
            /// sets MenuBreak, StartCat, EndCat, AppendOverlapMenu and KeepSessionAspect through
            /// object initializers.
            /// </summary>
            public string Name;
            public float Value;
            public string SwitcherValue;
            public bool SupportsOverlap;
            public bool MenuBreak;
            public string StartCat;
            public bool EndCat;
            public string IconResource;
            public bool AppendOverlapMenu;
            public bool KeepSessionAspect;
        }

        /// <summary>
        /// Localized text is read once at type initialization, so a UI culture change afterwards
        /// does not update these headers.
        /// </summary>
        public static readonly string INPUT_MENU_HEADER = Strings.Inputs;
        public static readonly string MEDIA_MENU_HEADER = Strings.OutputConfigPanel_MediaPlayers;
        public static readonly string FRAME_BUFFER_MENU_HEADER = Strings.OutputConfigPanel_FrameBuffers;
        public static readonly string VIRTUAL_INPUT_MENU_HEADER = Strings.OutputConfigPanel_MixEffects;
        public static readonly string CUSTOM_IMAGE_MENU_HEADER = Strings.CustomImage;
        /// <summary>
        /// Plain string keys and tags kept as static readonly fields, so they cannot be reassigned
        /// at run time.
        /// </summary>
        public static readonly string AUXOUT_SELECT_SHORTCUT = "auxout_select";
        public static readonly string AUXOUT_SELECT_INPUT_NAME_SHORTCUT = "auxout_select_named_input";
        public static readonly string SOURCE_INDEX_ATTRIBUTE = "source_index";
        public static readonly string SESSION_TAG = "aux_output_config";
        public static readonly string PROGRAM_OUTPUT_STRING = "output";
        public static readonly string OUTPUT_COMMAND_SERVER = "hd_output:command";
        /// <summary>
        /// A fixed set of three names, indexable 0 to 2; an index of 3 or more throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static readonly string[] StreamingAudioNames = new[] { "stream_main", "stream_aux", "stream_aux2" };

        #region Rotation Support
        /// <summary>
        /// Entry order carries meaning through the flags. MenuBreak sits on the last entry of each
        /// group (270 degrees, flip vertical, bottom half). StartCat is on the first crop entry,
        /// and EndCat with AppendOverlapMenu on the last, so reordering entries moves these
        /// markers. Rotations use 0 to 270, flips use negative values, and the crops use
        /// consecutive values from 1000000 to 1000007, which cannot collide with the angles. The
        /// array is public and mutable, so any caller can replace or edit entries.
        /// </summary>
        public static RotationType[] Rotations = new RotationType[] {  
            new RotationType(Framework.UI.Localization.Strings.None, 0f, "rotation_0", false, null),  
            new RotationType(Framework.UI.Localization.Strings.NinetyDegrees, 90f, "rotation_90", false, null),   
            new RotationType(Framework.UI.Localization.Strings.OneHundredandEightyDegrees, 180f, "rotation_180", false, null),  
            new RotationType(Framework.UI.Localization.Strings.TwoHundredandSeventyDegrees, 270f, "rotation_270", false, null) { MenuBreak = true },

            new RotationType(Framework.UI.Localization.Strings.FlipHorizontal, -180f, "flip_horizontal", false, null), 
            new RotationType(Framework.UI.Localization.Strings.FlipVertical, -90f, "flip_vertical", false, null) { MenuBreak = true },  

            new RotationType(Framework.UI.Localization.Strings.LeftHalf, 1000000, "crop_left_half", true, "Left Half")
                { StartCat = Strings.Section, KeepSessionAspect = true },
            new RotationType(Framework.UI.Localization.Strings.RightHalf, 1000001, "crop_right_half", true, "Right Half") { KeepSessionAspect = true },  
            new RotationType(Framework.UI.Localization.Strings.TopHalf, 1000002, "crop_top_half", true, "Top Half") { KeepSessionAspect = true }, 
            new RotationType(Framework.UI.Localization.Strings.BottomHalf, 1000003, "crop_bottom_half", true, "Bottom Half") { MenuBreak = true, KeepSessionAspect = true },  
            
            new RotationType(Framework.UI.Localization.Strings.TopLeft, 1000004, "crop_top_left_quadrant", true, "Top Left") { KeepSessionAspect = true },  
            new RotationType(Framework.UI.Localization.Strings.TopRight, 1000005, "crop_top_right_quadrant", true, "Top Right") { KeepSessionAspect = true },  
            new RotationType(Framework.UI.Localization.Strings.BottomLeft, 1000006, "crop_bottom_left_quadrant", true, "Bottom Left") { KeepSessionAspect = true },  
            new RotationType(Framework.UI.Localization.Strings.BottomRight, 1000007, "crop_bottom_right_quadrant", true, "Bottom Right") { EndCat = true, AppendOverlapMenu = true, KeepSessionAspect = true } 
        };
        #endregion Rotation Support

        /// <summary>
        /// Private and static, so a single monitor object is shared by every panel instance.
        /// </summary>
        private static object _switcherRecordLock = new object ();
        /// <summary>
        /// One dictionary shared by all instances for the life of the process.
        /// </summary>
        public static PageDictionary PageDict = new PageDictionary ();

        /// <summary>
        /// Created once with the key "ext.output" and shared by all instances.
        /// </summary>
        private static Framework.UI.Video.External.OutputSettings m_ExtOutputSettings = new Framework.UI.Video.External.OutputSettings ("ext.output");

        /// <summary>
        /// The integer is boxed once when the field is initialized, so every lock on this field
        /// uses that same object.
        /// </summary>
        private static object _batchConfigLock = 1;
        #endregion Dependency Properties
    }
}
