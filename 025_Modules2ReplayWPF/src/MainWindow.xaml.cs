using Components.UI.Controls;
using Components.UI.Config;
using static Components.UI.Controls.ControlsHelper;
using Components.UI.DDR.Models;
using Components.UI.FileBrowsers;
using Components.UI.Macros;
using Components.UI.Publishing;
using Components.UI.Ext.Controls;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Models;
using System.Runtime.Serialization.Json;
using Components.UI.PTZ.Models;
using Components.UI.Services;
using Components.UI.WindowedControls;
using FrameWork;
using FrameWork.Data;
using FrameWork.Display;
using FrameWork.Win32Utilities;
using Framework.UI;
using Framework.UI.Video.WebServer;
using Microsoft.Win32;
using Modules2.Replay.WPF.Controls;
using Modules2.Replay.WPF.PTZ;
using Modules2.Replay.WPF.UndoRedo;
using Newtonsoft.Json;
using ZennoNia;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.IO.Packaging;
using System.Management;
using System.Net.Http;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Xml.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Window = System.Windows.Window;
using System.Xml.XPath;
using System.Windows.Documents;
using System.Security.Policy;
using Path = System.Windows.Shapes.Path;
using Components.UI.RemoteCapture;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged, IHasSwitcherHwnd, IMacroVarsDatalink, IDisposable
    {
        private Components.UI.Config.Config2.Show m_the_show;

        private MainModel m_main_model;

        private MainController m_controller_main;
        /// <summary>
        /// The hook delegate is kept in a field because HwndSource.RemoveHook only detaches the
        /// same delegate instance that was added. A new lambda would not match.
        /// </summary>
        private HwndSourceHook m_hwndSourceHook;

        /// <summary>
        /// These names are public constants, so their values are compiled into every assembly that
        /// reads them. Changing one needs those callers rebuilt as well, or they keep the old text.
        /// </summary>
        public const string SESSIONS_SHARE_NAME = "Sessions";
        public const string CLIPS_SHARE_NAME = "Clips";
        public const string STILLS_SHARE_NAME = "Stills";
        public const string AUDIO_SHARE_NAME = "Audio";
        public const string FRAME_BUFFER_SHARE_NAME = "Frame Buffer";

        PreviewWindowHandler m_PreviewHandler;
        MenuItem m_InputWorkspacesMenu;
        int m_maxNumMultiviews;
        int m_MediaBrowserScreenOffsetLeft;
        int m_MediaBrowserScreenOffsetTop;
        MenuItem m_VgaResolutionMenu;
        MenuItem m_DisplayColorSettingMenu;
        ComboBox m_VgaResolutionCombo;
        VGAScreen m_CaseScreen;

        /// <summary>
        /// These three counts are readonly, so they can only be assigned in a constructor or
        /// initializer. The arrays sized from them cannot be regrown afterwards.
        /// </summary>
        readonly int m_no_inputs;
        readonly int m_num_camera_columns;
        readonly int m_clip_column_offset_media;
        /// <summary>
        /// This is a compile-time constant, unlike the readonly counts above it. Each bank always
        /// has exactly four pages, whatever the input count.
        /// </summary>
        const int m_num_pages_per_bank = 4;

        /// <summary>
        /// Parallel arrays of grids and their selection state. An index into one is expected to
        /// address the matching entry in the other, so they must be sized and ordered together.
        /// </summary>
        ReplayDataGrid[] m_clip_spreadsheets;
        ReplayDataGrid[] m_playlist_spreadsheets;
        ClipGridSelection[] m_clip_grid_selections;
        PlaylistGridSelection[] m_playlist_grid_selections;

        bool m_IsFiltering;
        bool m_recue_on_selected_angle_change;
        int m_LastActiveClipsTab;
        MediaBrowser m_MediaBrowser;
        List<ClipSelectionInfo> _selectionInfoList;
        /// <summary>
        /// This is a separate System.Collections.Generic list of toggle buttons. It is distinct
        /// from the eight CamVisibility fields declared earlier.
        /// </summary>
        System.Collections.Generic.List<ToggleButton> m_camera_angle_toggle_buttons;

        PreviewWindowModel[] m_DSKPreviewModels;
        /// <summary>
        /// This is a two-dimensional array, so both bounds are fixed when it is created. Use
        /// GetLength(0) and GetLength(1) rather than Length, which gives the total element count.
        /// </summary>
        PreviewWindowModel[,] m_PlaybackPreviewModels;
        /// <summary>
        /// This model is held for the window's lifetime alongside the DSK preview models.
        /// </summary>
        ProductionClockModel m_ProductionClockModel;



        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher thread it belongs to, so its handler can
        /// touch window controls without marshalling.
        /// </summary>
        DispatcherTimer m_SerializingTimer;

        /// <summary>
        /// These flags are set to false explicitly, which is also the default for bool fields. The
        /// initializers only make the starting state visible.
        /// </summary>
        bool m_IsEditingTags = false;
        /// <summary>
        /// This counter starts at zero, which means no tag rows are pending deletion.
        /// </summary>
        int m_TagsRowsSelectedForDeletion = 0;
        bool m_TaggingBeforeEditingTags = false;
        bool m_CancelTag = false;
        bool m_IsDualModeOn = false;
        bool m_IsTagsExpanded = false;
        private DataGrid m_BoundDataGrid;
        private DataGridCell m_BoundDataGridCell;
        private object m_BoundObject;
        /// <summary>
        /// GridLength is a struct. An unassigned field here holds default(GridLength), which is
        /// neither Auto nor Star.
        /// </summary>
        GridLength m_TagRowHeight;
        GridLength m_TagsPaneRestorePos;
        Tags m_current_tag;

        /// <summary>
        /// Cached trigger instances for hiding and showing the dashboard. Keeping the references
        /// lets the same trigger objects be reused rather than rebuilt.
        /// </summary>
        private TriggerBase m_cached_trigger_hide_dashboard;
        private TriggerBase m_cached_trigger_show_dashboard;

        bool m_lockMonitorResolutionChanged;

        MacrosSupport m_MacrosSupport;
        Action m_MacroStateChangedAction;
        System.Windows.Media.Animation.Storyboard m_MacroAnimatedStoryboard;
        System.Windows.Controls.Border m_Animation_Rectangle;
        System.Windows.Controls.Border m_MacroPlayingBorder;
        System.Windows.Controls.Border m_MacroRecordingBorder;
        bool m_IsMacrosCurrentlyPlaying;
        bool m_IsMacrosCurrentlyRecording;

        ShortcutStateConfiguration _shortcutStateConfiguration;
        /// <summary>
        /// These raw XElement trees are held as fields, so they stay in memory for the window's
        /// lifetime.
        /// </summary>
        XElement m_shortcut_states_xml;
        XElement m_tally_states_xml;

        double _HeadPhoneVolume;
        /// <summary>
        /// This is a public constant of 0 dB. As a constant, its value is copied into any external
        /// caller at build time.
        /// </summary>
        public const double DB_DEFAULT = 0d;

        MenuItem m_inputClipPlaylistMenu;
        MenuItem m_inputTagsMenu;
        bool m_EnableClipsAndPlaylistWorkspace;
        bool m_EnableTagsWorkspace;
        int _phonesDestIdx;
        bool m_TagsHighlightColumns;

        int m_recorded_inputs_count;

        Popup m_InputConfigPopup;
        Popup m_NetInputConfigPopup;

        /// <summary>
        /// Jog step per angle move. The literal is 1/24, about 0.0416667. A double keeps only about
        /// 17 significant digits, so the extra digits in the literal add nothing.
        /// </summary>
        double m_AngleJogDelta = .04166666666666666666666;

        PlaylistTransition m_PlaylistTransition;

        /// <summary>
        /// This holds a pending item together with the DeferredAction fields below it.
        /// </summary>
        object m_DeferredPlaybackItemForRefresh;
        DeferredAction m_DeferredPlaybackRefresh;
        DeferredAction m_WaitForLoadedDeferredAction;

        /// <summary>
        /// This field holds the window's SerializedSettings instance.
        /// </summary>
        SerializedSettings m_Cereal;
        bool m_bringingDatagridToFront;

        /// <summary>
        /// This is typed as object, so any comparison against it uses reference equality unless the
        /// stored type overrides Equals.
        /// </summary>
        object m_lastComboSelection;

        PageDictionary m_webpage_dictionary;

        // per-output source preview data
        PreviewWindowModel[,] m_VgaPlaybackPreviewModels;

        /// <summary>
        /// This is a guard flag, initialised to false.
        /// </summary>
        bool m_IgnoreMusicTrackChanges = false;

        /// <summary>
        /// These are native TOUCHINPUT structs; m_lastInputs is an array of them. Being value
        /// types, m_initInput holds its own copy rather than a reference.
        /// </summary>
        NativeMethods.TOUCHINPUT m_initInput;
        NativeMethods.TOUCHINPUT[] m_lastInputs;
        /// <summary>
        /// These are fixed width and height constants. Being const, they cannot change at run time;
        /// any other size needs a rebuild.
        /// </summary>
        const int DEVMODE_WIDTH = 1600;
        const int DEVMODE_HEIGHT = 1050;

        /// <summary>
        /// This is a guard flag, initialised to false.
        /// </summary>
        bool m_IgnoreSpoofedItemPropertyChanged = false;

        GlobalVariablesConfiguration m_globalVariablesConfiguration;

        /// <summary>
        /// This field backs the IDisposable implementation declared on the class and starts false.
        /// </summary>
        bool m_DisposedValue;
    }
}
