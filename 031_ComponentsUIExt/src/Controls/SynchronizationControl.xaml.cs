/*
 * Lets the user pick the switcher's synchronization clock and, for NDI genlock, the NDI source to
 * lock to. Construction creates an NDI find instance and builds a grouped, sorted view over
 * NDIGenlockSources. It then reads the registry for third-party hardware, fills the clock list,
 * and restores the saved clock and NDI source from the session. Setting ClockTypeStr maps the
 * localized name back to a ClockOption index, writes the clock into the shared switcher input
 * settings and the output genlock flag, and saves the choice to the session. The NDI list is
 * refreshed at construction and each time the combo opens, and the find instance is destroyed on
 * the session's save-for-exit event.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.VideoControls;
using static FrameWork.Data.Switcher.input_settings.Types;
using FrameWork.Versions.CLR;
using FrameWork.Win32Utilities;
using Microsoft.Win32;
using static ZennoNia.NDIlib;
using Framework.UI;
using Framework.UI.Video;
using Framework.UI.Video.External;
using Framework.UI.Video.Network.Output;
using System.Windows.Markup;
using Framework.UI.Localization;

namespace Components.UI.Ext.Controls
{
    /// <summary>
    /// Interaction logic for SynchronizationControl.xaml
    /// </summary>
    public partial class SynchronizationControl : UserControl, INotifyPropertyChanged
    {
        // MemberVariables
        public static readonly DependencyProperty ExternalSourcesProperty;
        /// <summary>
        /// Backs SelectedItem; changes go through SelectedItemChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty;
        /// <summary>
        /// Set to true only in LoadNDIGenlockSettings, once a saved source has been found and
        /// selected. After that, an empty saved name no longer resets the selection to the first
        /// entry.
        /// </summary>
        public bool IsSetComboSelectedItemSet = false;
        /// <summary>
        /// Static, so every instance of the control shares one switcher input settings object and
        /// one output settings object, both created in the static constructor.
        /// </summary>
        private static CombInputSettings _SwitcherInputSettings;
        private static OutputSettings _ExtOutputSettings;

        /// <summary>
        /// The order of steps matters. The find instance and the sources view must exist before
        /// Init installs the view filter and loads settings. The NDIGenlockSources collection
        /// already exists here because field initializers run before this body.
        /// </summary>
        public SynchronizationControl()
        {
            // Initalize the find
            InitFind();

            // Init sources view
            InitSourcesView();

            // Must be assigned before Init, because PopulateSyncClockOptions and LoadSyncSettings
            // read _UsingThirdPartyHardware to decide which clocks to offer and which to default
            // to.
            UsingThirdPartyHardware = HasThirdPartyHardware();

            InitializeComponent();
            Init();

            // Subscribe to save event
            SessionHandler.GetSessionHandler().SaveForExit += OnSaveForExit;

            // Init also calls this when not in design mode; this call runs in design mode as well,
            // where Init returns early.
            LoadNDIGenlockSettings();
        }

        /// <summary>
        /// Runs once for the type: registers both dependency properties and creates the two shared
        /// settings objects used by UpdateSyncSettings and UpdateNDIGenlockSetting.
        /// </summary>
        static SynchronizationControl()
        {
            // Register the dependency properties
            ExternalSourcesProperty = DependencyProperty.Register("ExternalSources", typeof(ListCollectionView), typeof(SynchronizationControl), new PropertyMetadata(null, new PropertyChangedCallback(ExternalSourcesChanged)));
            SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(SynchronizationControl), new PropertyMetadata(null, new PropertyChangedCallback(SelectedItemChanged)));

            _SwitcherInputSettings = null;
            _ExtOutputSettings = null;

            if (_SwitcherInputSettings == null)
            {
                _SwitcherInputSettings = new CombInputSettings("Switcher.input_settings", "Switcher.input_settings.UI");
            }

            if (_ExtOutputSettings == null)
            {
                _ExtOutputSettings = new OutputSettings("ext.output");
            }
        }

        // Called when the source list changes.
        public static void ExternalSourcesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Acts only when the changed object is an ExtSourcesMenu; for any other object the
            // change is ignored.
            if (d is ExtSourcesMenu menu)
            {
                menu.UpdateSourceList();
            }
        }

        public static void SelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ExtSourcesMenu menu)
            {
                menu.UpdateSourceList();
            }
        }

        /// <summary>
        /// Property name that ExternalSources groups by; nameof keeps it in step with the model
        /// property.
        /// </summary>
        public string SourceViewCategoryName => nameof(ExternalSourceModel.DisplayCategory);

        string _InfoWidgetText = string.Empty;
        /// <summary>
        /// The setter also raises HideInfoWidget, because that property is computed from this text
        /// and bindings would otherwise miss its change.
        /// </summary>
        public string InfoWidgetText
        {
            get => _InfoWidgetText;
            set
            {
                _InfoWidgetText = value;
                NotifyPropertyChanged(nameof(this.InfoWidgetText));
                NotifyPropertyChanged(nameof(this.HideInfoWidget));

            }
        }

        public bool HideInfoWidget
        {
            // True for both null and empty text.
            get => string.IsNullOrEmpty(InfoWidgetText);
        }

        /// <summary>
        /// Static and created lazily in IsMyAddress on first use, then shared by every instance.
        /// </summary>
        public static Configuration NetworkOutputConfiguration { get; set; } = null;
        /// <summary>
        /// Backing list of the ExternalSources view and the lock object of UpdateSourceList. It
        /// starts empty, and the first refresh puts a None entry at index 0.
        /// </summary>
        public ThreadSafeObservableCollection<ExternalSourceModel> NDIGenlockSources { get; set; } = new ThreadSafeObservableCollection<ExternalSourceModel>();

        /// <summary>
        /// Native NDI find handle. Zero means it was never created or has been destroyed, and
        /// UpdateSourceList then skips discovery.
        /// </summary>
        private nint _NDIFind = IntPtr.Zero;

        private string _ClockTypeStr;
        private List<string> _ClockTypes = new List<string>();
        private ExternalSourceModel _NDIGenlockSource;
        private bool _ShowCenterClockFrequency;
        private bool _ShowExternalGenlockSettings;
        private bool _UsingThirdPartyHardware;
        /// <summary>
        /// Indexed by ClockOption: position i holds the localized name of option i, so its length
        /// is ClockOption.count (5). UpdateSyncSettings turns a chosen name back into its option by
        /// finding its index here, so this order must match the enum.
        /// </summary>
        public readonly string[] CLOCK_NAMES = new string[(int)ClockOption.count] {LocalizedString.GetStringResource("InternalVideoClock"),
            LocalizedString.GetStringResource("InternalSystemClock"),
            LocalizedString.GetStringResource("InternalGPUClock"),
            LocalizedString.GetStringResource("GenlockToExternalVideoClockSDI"),
            LocalizedString.GetStringResource("GenlockToExternalNDISource")};

        /// <summary>
        /// Opened under HKLM with ReadSubTree; when that open throws, the catch in
        /// HasThirdPartyHardware reports no third-party hardware.
        /// </summary>
        private const string VERSION_REGISTRY_PATH = "Software\\ZennoNia\\Version\\";

        // Set up the grouped and sorted sources view
        protected void InitSourcesView()
        {
            // Wraps the thread-safe collection; grouping by DisplayCategory and the custom sorter
            // decide how the combo lists entries.
            ExternalSources = (new ListCollectionView(NDIGenlockSources));

            var categoryName = SourceViewCategoryName;
            ExternalSources.GroupDescriptions.Add(new PropertyGroupDescription(categoryName));
            ExternalSources.CustomSort = new ExternalSourcesSorter();
        }

        public ListCollectionView ExternalSources
        {
            // Only InitSourcesView assigns the view; each assignment raises ExternalSourcesChanged
            // through the property metadata.
            get => (ListCollectionView)GetValue(ExternalSourcesProperty);
            private set => SetValue(ExternalSourcesProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public string ClockTypeStr
        {
            get => _ClockTypeStr;
            set
            {
                // Setting the same string again returns early, so UpdateSyncSettings and its
                // session write run only on a real change.
                if (_ClockTypeStr == value)
                {
                    return;
                }

                // The field is assigned before UpdateSyncSettings, which reads ClockTypeStr and
                // saves _ClockTypeStr.
                this._ClockTypeStr = value;
                NotifyPropertyChanged(nameof(ClockTypeStr));
                UpdateSyncSettings();
            }
        }

        public ExternalSourceModel NDIGenlockSource
        {
            get => _NDIGenlockSource;
            set
            {
                if (_NDIGenlockSource == value)
                {
                    return;
                }

                this._NDIGenlockSource = value;
                NotifyPropertyChanged(nameof(NDIGenlockSource));
            }
        }

        public bool ShowCenterClockFrequency
        {
            get => _ShowCenterClockFrequency;
            set
            {
                if (_ShowCenterClockFrequency == value)
                {
                    return;
                }

                this._ShowCenterClockFrequency = value;
                NotifyPropertyChanged(nameof(ShowCenterClockFrequency));
            }
        }

        public bool ShowExternalGenlockSettings
        {
            get => _ShowExternalGenlockSettings;
            set
            {
                if (_ShowExternalGenlockSettings == value)
                {
                    return;
                }

                this._ShowExternalGenlockSettings = value;
                NotifyPropertyChanged(nameof(ShowExternalGenlockSettings));
            }
        }

        public bool UsingThirdPartyHardware
        {
            get => _UsingThirdPartyHardware;
            set
            {
                if(_UsingThirdPartyHardware == value)
                {
                    return;
                }

                this._UsingThirdPartyHardware = value;
                NotifyPropertyChanged(nameof(UsingThirdPartyHardware));
            }
        }

        public List<string> ClockTypes
        {
            get => _ClockTypes;
        }

        public OutputSettings ExtOutputSettings
        {
            get => _ExtOutputSettings;
        }

        public bool IsGenlockHidden
        {
            // True only when the setting compares equal to the lower-case string true; a missing
            // or different value hides nothing.
            get => (string.Compare(Access.Setting("/features/genlock_hidden"), "true") == 0);
        }

        public bool DisableGenlockToExternalVideoClockSDI
        {
            get => String.Compare(Access.Setting("/features/disable_genlock_to_external_video_clock_sdi"), "true") == 0;
        }

        // Common init code called by the constructor.
        protected void Init()
        {
            // If were in designer - skip out early
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // Order matters. The clock list must be filled before LoadSyncSettings, which only
            // accepts a saved clock found in _ClockTypes. The view filter is installed before
            // UpdateSourceList adds entries.
            PopulateSyncClockOptions();

            FilterExternalInputSources();

            LoadSyncSettings();
            UpdateSourceList();
            LoadNDIGenlockSettings();
        }

        private void LoadSyncSettings()
        {
            string clockType = SessionHandler.GetSessionHandler().GetAttribute("SyncClockType", "SyncSettings");

            // A saved value is accepted only when it matches an offered option, ignoring case;
            // otherwise a hardware-based default is chosen.
            if (!String.IsNullOrEmpty(clockType) && _ClockTypes.Any(x => x.Equals(clockType, StringComparison.OrdinalIgnoreCase)))
            {
                ClockTypeStr = clockType;
                // This return skips the product-name override below, so that override only applies
                // when no valid saved clock exists.
                return;
            }
            else
            {
                // Default choice: the internal video clock with first-party hardware, otherwise
                // the GPU clock with third-party hardware, otherwise the system clock. Each
                // assignment goes through the setter, so the switcher settings and the session are
                // updated at once.
                if(FrameWork.Win32Utilities.Utilities.HasZennoNiaHardware())
                {
                    ClockTypeStr = LocalizedString.GetStringResource("InternalVideoClock");
                }
                else if(_UsingThirdPartyHardware)
                {
                    ClockTypeStr = LocalizedString.GetStringResource("InternalGPUClock");
                }
                else
                {
                    ClockTypeStr = LocalizedString.GetStringResource("InternalSystemClock");
                }
            }

            // For a few product names read from /product/name and lower-cased, the default becomes
            // the GPU clock whatever the hardware. When it differs from the hardware default, the
            // setter runs UpdateSyncSettings a second time.
            if (Access.Setting("/product/name").ToLower().Equals("tcmini4k") || 
                Access.Setting("/product/name").ToLower().StartsWith("tcminis_") ||
                Access.Setting("/product/name").ToLower().Equals("tc3") ||
                Access.Setting("/product/name").ToLower().Equals("tcminix") || 
                Access.Setting("/product/name").ToLower().Equals("tcminigo"))
            {
                ClockTypeStr = LocalizedString.GetStringResource("InternalGPUClock");
            }
        }

        private void LoadNDIGenlockSettings()
        {
            string ndiGenlockSourceName = SessionHandler.GetSessionHandler().GetAttribute("NDIGenlockSource", "NDIGenlockSettings");

            if(NDIGenlockSources != null)
            {
                // Linear search by Name; the break keeps the first match when several entries
                // share a name.
                for (int i = 0; i < NDIGenlockSources.Count; i++)
                {
                    ExternalSourceModel sm = NDIGenlockSources.ElementAt(i);
                    // Matched by Name, which UpdateNDIGenlockSources saves.
                    if (!string.IsNullOrEmpty(ndiGenlockSourceName) && sm.Name == ndiGenlockSourceName)
                    {
                        SetComboSelectedItem(sm);
                        IsSetComboSelectedItemSet = true;
                        break;
                    }
                }
            }

            // Falls back to the first entry when the list is null, or when nothing was saved and
            // no earlier pass restored a source. A saved name that matches no entry yet leaves the
            // selection as it was.
            if (NDIGenlockSources == null ||
                (string.IsNullOrEmpty(ndiGenlockSourceName) &&
                !IsSetComboSelectedItemSet))
            {
                SetComboSelectedItemToNone();
            }

            // Pushes the view and the current selection to the combo, whatever branch ran above.
            UpdateNDIGenlockComboSources();
        }

        protected void SetComboSelectedItem(object selectedNDISource)
        {
            // Arguments that are not an ExternalSourceModel, including null, are ignored.
            if (!(selectedNDISource is ExternalSourceModel source))
            {
                return;
            }

            // Writes the field directly, so no PropertyChanged is raised for NDIGenlockSource. The
            // combo's SelectedItem is set later by UpdateNDIGenlockComboSources instead.
            _NDIGenlockSource = source;
            
            UpdateNDIGenlockSources();
        }

        protected void SetComboSelectedItemToNone()
        {
            if (NDIGenlockSources != null && NDIGenlockSources.Count > 0)
            {
                // Index 0 holds the None entry when UpdateSourceList added it to an empty list,
                // because discovered sources are inserted after the existing NDI and None entries.
                _NDIGenlockSource = NDIGenlockSources.ElementAt(0);
                SetComboSelectedItem(_NDIGenlockSource);
            }
        }

        private void UpdateNDIGenlockSources()
        {
            // The engine gets the composed label, while the session keeps the source's Name;
            // LoadNDIGenlockSettings finds the source again by that Name.
            UpdateNDIGenlockSetting();
            // The engine gets the label composed by UpdateNDIGenlockSetting; the session keeps the
            // source's Name, by which LoadNDIGenlockSettings finds it again.
            SerializeSelectedNdiSource(_NDIGenlockSource?.Name);
            UpdateNDIGenlockComboSources();
        }

        protected void SerializeSelectedNdiSource(string selectedName)
        {
            // Stores the source Name, or null when no source is selected, under the
            // NDIGenlockSettings group.
            SessionHandler.GetSessionHandler().SetAttribute("NDIGenlockSource", selectedName, "NDIGenlockSettings", true);
        }

        private void PopulateSyncClockOptions()
        {
            // Used to drop the SDI genlock entry when the feature flag disables it.
            string externalVideoClockString = LocalizedString.GetStringResource("GenlockToExternalVideoClockSDI");

            if (_ClockTypes == null)
            {
                _ClockTypes = new List<string>();
            }

            // Walks the options in ClockOption order, so _ClockTypes keeps that order. Example:
            // without first-party or third-party hardware, genlock hidden and the SDI option
            // disabled, only the system and GPU clocks remain.
            for (int i = 0; i < (int)ClockOption.count; i++)
            {
                string itemString = CLOCK_NAMES[i];

                if (DisableGenlockToExternalVideoClockSDI && itemString.Equals(externalVideoClockString))
                {
                    continue;
                }

                // Without first-party hardware, third-party hardware drops only the internal video
                // clock, and no hardware at all also drops the external SDI clock. With
                // first-party hardware the system clock is dropped instead. NDI genlock is dropped
                // in both cases when genlock is hidden.
                if (!FrameWork.Win32Utilities.Utilities.HasZennoNiaHardware())
                {
                    if(_UsingThirdPartyHardware)
                    {
                        if (i == (int)ClockOption.clock_type_internal_video_clock)
                        {
                            continue;
                        }
                    }
                    else if (i == (int)ClockOption.clock_type_internal_video_clock || i == (int)ClockOption.clock_type_external_video_clock)
                    {
                        continue;
                    }

                    if (IsGenlockHidden && i == (int)ClockOption.clock_type_external_NDI_genlock)
                    {
                        continue;
                    }
                }
                else
                {
                    if (i == (int)ClockOption.clock_type_internal_system_clock ||
                        (IsGenlockHidden && i == (int)ClockOption.clock_type_external_NDI_genlock))
                    {
                        continue;
                    }
                }

                // Example: the product name tc1 with no hardware and genlock shown drops indices 0
                // through 3, leaving only NDI genlock.
                if (Access.Setting("/product/name").ToLower().Equals("tc1"))
                {
                    if (i == (int)ClockOption.clock_type_internal_system_clock ||
                        i == (int)ClockOption.clock_type_internal_GPU_clock)
                    {
                        continue;
                    }
                }

                _ClockTypes.Add(itemString);
            }

            // Reached when every option was filtered out. Example: third-party hardware, product
            // tc1, genlock hidden and SDI disabled drops all five options, so three fixed options
            // are offered instead.
            if (_ClockTypes.Count == 0)
            {
                _ClockTypes.Add(LocalizedString.GetStringResource("InternalSystemClock"));
                _ClockTypes.Add(LocalizedString.GetStringResource("InternalGPUClock"));
                _ClockTypes.Add(LocalizedString.GetStringResource("GenlockToExternalNDISource"));
            }
        }

        private void UpdateSyncSettings()
        {
            // The body repeats until Owner.ChangedAndSync(change) returns true. A continue inside
            // a do/while jumps to that condition, so a failed precondition writes nothing but
            // still ends in the sync call.
            using (CombInputSettings.ChangeBlock change = new CombInputSettings.ChangeBlock(_SwitcherInputSettings))
            do
            {
                if (_SwitcherInputSettings == null ||
                    String.IsNullOrEmpty(ClockTypeStr) ||
                    _ExtOutputSettings == null)
                {
                    continue;
                }

                // Stays -1 when the name is not in CLOCK_NAMES; no case then matches, nothing is
                // written, and the session is still saved below.
                int clockTypeVal = -1;

                for(int i = 0; i < CLOCK_NAMES.Length; i++)
                {
                    // Exact, case-sensitive string equality. Example: the localized GPU clock name
                    // sits at index 2, which is clock_type_internal_GPU_clock.
                    if(ClockTypeStr == CLOCK_NAMES[i])
                    {
                        clockTypeVal = i;
                        break;
                    }
                }

                switch (clockTypeVal)
                {
                    // The three internal clocks show the center frequency unless SDI genlock is
                    // disabled, hide the external genlock settings, and turn the output genlock
                    // off.
                    case (int)ClockOption.clock_type_internal_video_clock:
                        _SwitcherInputSettings.SyncSetting.Clock = sync_settings_type.Types.clock_type.Internal;
                        ShowCenterClockFrequency = !DisableGenlockToExternalVideoClockSDI;
                        ShowExternalGenlockSettings = false;
                        _ExtOutputSettings.GenlockType.GenlockEnabled = false;
                        break;
                    case (int)ClockOption.clock_type_internal_system_clock:
                        _SwitcherInputSettings.SyncSetting.Clock = sync_settings_type.Types.clock_type.Internal_System;
                        ShowCenterClockFrequency = !DisableGenlockToExternalVideoClockSDI;
                        ShowExternalGenlockSettings = false;
                        _ExtOutputSettings.GenlockType.GenlockEnabled = false;
                        break;
                    case (int)ClockOption.clock_type_internal_GPU_clock:
                        _SwitcherInputSettings.SyncSetting.Clock = sync_settings_type.Types.clock_type.Internal_GPU;
                        ShowCenterClockFrequency = !DisableGenlockToExternalVideoClockSDI;
                        ShowExternalGenlockSettings = false;
                        _ExtOutputSettings.GenlockType.GenlockEnabled = false;
                        break;
                    // External SDI shows the external genlock settings. The center frequency is
                    // shown only without third-party hardware, and output genlock is enabled only
                    // with it.
                    case (int)ClockOption.clock_type_external_video_clock:
                        _SwitcherInputSettings.SyncSetting.Clock = sync_settings_type.Types.clock_type.Ext;
                        ShowCenterClockFrequency = !UsingThirdPartyHardware;
                        ShowExternalGenlockSettings = true;
                        _ExtOutputSettings.GenlockType.GenlockEnabled = UsingThirdPartyHardware ? true : false;
                        break;
                    case (int)ClockOption.clock_type_external_NDI_genlock:
                        _SwitcherInputSettings.SyncSetting.Clock = sync_settings_type.Types.clock_type.NDI_Genlock;
                        // Writes the NDI source label through its own change block, run inside the
                        // current loop iteration.
                        UpdateNDIGenlockSetting();
                        ShowCenterClockFrequency = false;
                        ShowExternalGenlockSettings = false;
                        _ExtOutputSettings.GenlockType.GenlockEnabled = false;
                        break;
                }
            } while (_SwitcherInputSettings.Owner.ChangedAndSync(change) == false);

            // Saved after the loop whatever branch ran, including when no option matched.
            SessionHandler.GetSessionHandler().SetAttribute("SyncClockType", this._ClockTypeStr, "SyncSettings", true);
        }

        private void UpdateNDIGenlockSetting()
        {
            // With no source or an empty label, nothing is written and the previously stored name
            // stays in the switcher settings.
            if (_NDIGenlockSource == null || String.IsNullOrEmpty(_NDIGenlockSource.DisplayItemLabel))
            {
                return;
            }

            // Wraps the label in its sub-category and then its category. Example: category Studio,
            // sub-category Cam and label Main give "Cam (Main)" and then "Studio (Cam (Main))".
            string itemLabel = _NDIGenlockSource.DisplayItemLabel;
            if(_NDIGenlockSource.SubDisplayCategory != null)
            {
                itemLabel = string.Format("{0} ({1})", _NDIGenlockSource.SubDisplayCategory, itemLabel);
            }

            if (_NDIGenlockSource.DisplayCategory != null)
            {
                itemLabel = string.Format("{0} ({1})", _NDIGenlockSource.DisplayCategory, itemLabel);
            }

            // The None entry has no sub-category, and both its category and its label are the
            // localized None, so its label is "None (None)"; it is stored as an empty name.
            string noneItemLabel = string.Format("{0} ({0})", LocalizedString.GetStringResource("None"));
            if (string.Equals(itemLabel, noneItemLabel))
            {
                itemLabel = string.Empty;
            }

            using (CombInputSettings.ChangeBlock change = new CombInputSettings.ChangeBlock(_SwitcherInputSettings))
            do
            {
                if (_SwitcherInputSettings == null)
                {
                    continue;
                }

                _SwitcherInputSettings.SyncSetting.NdiGenlockSourceName = itemLabel;

            } while (_SwitcherInputSettings.Owner.ChangedAndSync(change) == false);
        }

        private void InitFind()
        {
            // Specify how we want to watch - this creation parameters 
            var cfg = new find_create_t
            {
                p_groups = IntPtr.Zero,
                show_local_sources = false
            };

            //Create find instance
            _NDIFind = find_create_v2(ref cfg);

            // Init the sources
            UpdateSourceList();
        }

        // compare endpoint (ip:port) to see if this address once assigned to any of our outputs.
        private bool IsMyAddress(IPEndPoint endPoint, string sourceName)
        {
            // A null endpoint counts as not belonging to this machine.
            if(endPoint == null)
            {
                return false;
            }

            if (NetworkOutputConfiguration == null)
            {
                NetworkOutputConfiguration = new Configuration("Network.Output.configuration");
            }

            Configuration outputs = NetworkOutputConfiguration;

            // Compares the endpoint with each IPv4 address of this host. A match, together with an
            // enabled output on the same port, hides the source, unless its name contains the
            // literal MIX. The host lookup runs once for every discovered source on every refresh.
            foreach (var addr in System.Net.Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (addr.AddressFamily == AddressFamily.InterNetwork && object.Equals(endPoint.Address, addr))
                {
                    if (outputs.Outputs.Any(x => x != null && x.IsEnabled && x.PortNum == endPoint.Port) &&
                        !sourceName.Contains("MIX"))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        protected void FilterExternalInputSources()
        {
            // The view keeps NDI sources that are not follow entries, plus the None entry; every
            // other item in the collection is hidden.
            ExternalSources.Filter = delegate (object item)
            {
                return item != null &&
                item is ExternalSourceModel &&
                ((item as ExternalSourceModel).InputSourceType == InputSourceType.NDISource && !(item as ExternalSourceModel).IsFollow ||
                (item as ExternalSourceModel).InputSourceType == InputSourceType.None);
            };
        }

        // Update the source list.
        // Note - IsMyAddress() that checks to cause GUI to hide any NDI sources the we're using.
        public void UpdateSourceList()
        {
            // Serializes callers that refresh the list, since the constructor and the combo's open
            // handler both insert into it.
            lock (NDIGenlockSources)
            {
                // The None entry is added only to an empty list, so it lands at index 0 ahead of
                // every discovery.
                if (NDIGenlockSources != null && NDIGenlockSources.Count == 0)
                {
                    var sm = CreateNoneSource() as ExternalSourceModel;
                    NDIGenlockSources.Add(sm);
                }

                // Only fill the list if the find has been created
                if (_NDIFind == IntPtr.Zero)
                    return;

                uint N = 0;
                int sizeOfNdiSource = Marshal.SizeOf(typeof(source_t));

                // Get the size of the current source list
                IntPtr pSources = find_get_current_sources(_NDIFind, ref N);

                int nextStart = 0;

                // Find the insertion point after the existing NDI and None sources
                nextStart += NDIGenlockSources.Where(x => x != null && x.InputSourceType == InputSourceType.NDISource && !x.IsFollow).ToList().Count;
                nextStart += NDIGenlockSources.Where(x => x != null && x.InputSourceType == InputSourceType.None && !x.IsFollow).ToList().Count;

                // Run through each source that has been discovered on the network
                for (int idx = 0; idx < N; idx++)
                {
                    // Entry idx lies at base + idx × structure size; for example, with a 16-byte
                    // structure, entry 2 starts 32 bytes in.
                    source_t source = (source_t)Marshal.PtrToStructure(IntPtr.Add(pSources, idx * sizeOfNdiSource), typeof(source_t));
                    var sourceName = Utf8.Utf8ToString(source.p_ndi_name);
                    var sourceAddress = Utf8.Utf8ToString(source.p_url_address);

                    if (IsMyAddress(NetUtilities.CreateIPEndPoint(sourceAddress), sourceName))
                    {
                        continue;
                    }

                    NDISourceModel ndi = null;

                    // Attempt to find a datamodel from the source name and address in our sources list
                    var dm = NDIGenlockSources.Where(src => src is NDISourceModel &&
                    String.Equals((src as NDISourceModel).URL, sourceAddress, StringComparison.OrdinalIgnoreCase) &&
                    String.Equals((src as NDISourceModel).Label, sourceName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                    if (dm is null)
                    {
                        // Create our NDI source and add it to the list, preserving sort order
                        ndi = new NDISourceModel(sourceName, sourceAddress);

                        string displayItemLabel = string.Empty;
                        string subDisplayCategory = string.Empty;

                        // Example: "HOST (Cam (Main))" gives "HOST" and "Cam (Main)", and the
                        // second parse gives "Cam" and "Main". "HOST (Cam)" gives "HOST" and
                        // "Cam"; parsing "Cam" again finds no parentheses, so "Cam" becomes the
                        // item label.
                        ParseNDISourceName(ndi.Label, out displayItemLabel, out subDisplayCategory);

                        if (!string.IsNullOrEmpty(displayItemLabel) && !string.IsNullOrEmpty(subDisplayCategory))
                        {
                            ndi.DisplayCategory = displayItemLabel;

                            string tempName = subDisplayCategory;
                            ParseNDISourceName(tempName, out displayItemLabel, out subDisplayCategory);

                            if (!string.IsNullOrEmpty(displayItemLabel) && !string.IsNullOrEmpty(subDisplayCategory))
                            {
                                ndi.SubDisplayCategory = displayItemLabel;
                                ndi.DisplayItemLabel = subDisplayCategory;
                            }
                            else
                            {
                                ndi.DisplayItemLabel = !string.IsNullOrEmpty(displayItemLabel) ? displayItemLabel : string.Empty;
                            }
                        }
                        else
                        {
                            // Used when the name has no usable parenthesized part. Example:
                            // "Studio [Main]" gives category Studio and label Main. With no match,
                            // the label is empty, and UpdateNDIGenlockSetting then ignores this
                            // source. Quotes are not stripped.
                            const string pattern = @"(\[.*\])|("".*"")|('.*')|(\(.*\))";

                            ndi.DisplayCategory = Regex.Replace(ndi.Label, pattern, "").Trim();
                            ndi.DisplayItemLabel = Regex.Match(ndi.Label, pattern).Value.Replace("[", "").Replace("]", "").Replace("(", "").Replace(")", "");
                        }

                        // Inserting at nextStart keeps new sources grouped after the known ones.
                        // When nextStart is past the end, the source is appended and nextStart
                        // points to the new end.
                        if (nextStart < NDIGenlockSources.Count)
                        {
                            NDIGenlockSources.Insert(nextStart, ndi);
                            nextStart++;
                        }
                        else
                        {
                            NDIGenlockSources.Add(ndi);
                            nextStart = NDIGenlockSources.Count();
                        }
                    }
                    else
                    {
                        // The next new source goes right after this known one, so new sources
                        // follow discovery order.
                        nextStart = NDIGenlockSources.IndexOf(dm) + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the entry whose category and label are both the localized None, with no
        /// sub-category, which UpdateNDIGenlockSetting recognizes and stores as an empty name.
        /// </summary>
        private static NoneSourceModel CreateNoneSource()
        {
            NoneSourceModel noneSourceModel = new NoneSourceModel(LocalizedString.GetStringResource("None"));

            noneSourceModel.DisplayCategory = noneSourceModel.Name;
            noneSourceModel.SubDisplayCategory = null;
            noneSourceModel.DisplayItemLabel = noneSourceModel.Name;

            return noneSourceModel;
        }

        /// <summary>
        /// Splits at the first "(" and a closing ")" that ends the string. Example: "A (B (C))"
        /// gives "A" and "B (C)". Without a final ")", the whole string goes to name. Only name is
        /// trimmed. A null input throws inside the try, and both outputs stay empty.
        /// </summary>
        protected void ParseNDISourceName(string ndiName, out string name, out string subName)
        {
            name = subName = string.Empty;

            try
            {
                int openBrace = ndiName.IndexOf("(");
                int closeBrace = ndiName.EndsWith(")") ? ndiName.Length - 1 : -1;

                if (openBrace < 0 || closeBrace < 0 || closeBrace < openBrace)
                {
                    name = ndiName;
                }
                else
                {
                    name = ndiName.Substring(0, openBrace).Trim();
                    subName = ndiName.Substring(openBrace + 1, closeBrace - openBrace - 1);
                }
            }
            catch
            {
                name = subName = string.Empty;
            }
        }

        private void DestroyNDIFind()
        {
            // Destroy the find instance
            if (_NDIFind != IntPtr.Zero)
            {
                // Zeroing the handle makes later calls and UpdateSourceList skip the destroyed
                // instance.
                find_destroy(_NDIFind);
                _NDIFind = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Returns true only when the HKLM version key holds a string hardware_type that contains
        /// either of two vendor substrings after lower-casing. A missing key, a missing or
        /// non-string value, or any exception gives false.
        /// </summary>
        private static bool HasThirdPartyHardware()
        {
            bool hasThirdPartyHardware = false;

            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(VERSION_REGISTRY_PATH, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    if (regKey != null)
                    {
                        string hardwareType = regKey.GetValue("hardware_type") as string;

                        if (!string.IsNullOrEmpty(hardwareType))
                        {
                            hasThirdPartyHardware = hardwareType.ToLower().Contains("deltacast") || hardwareType.ToLower().Contains("matrox");
                        }
                    }
                }
            }
            catch
            {
                hasThirdPartyHardware = false;
            }

            return hasThirdPartyHardware;
        }

        #region Event Handlers

        /// <summary>
        /// After this runs, UpdateSourceList no longer discovers sources and only keeps the entries
        /// already in the list.
        /// </summary>
        private void OnSaveForExit(object sender, EventArgs e)
        {
            // Destroy the find instance
            if (_NDIFind != IntPtr.Zero)
            {
                DestroyNDIFind();
            }
        }

        private void OnNDIGenlockComboDownOpened(object sender, EventArgs e)
        {
            // Refreshes when the dropdown opens so newly discovered sources appear, then rebinds
            // the view and the selection.
            UpdateSourceList();
            UpdateNDIGenlockComboSources();
        }

        private void OnNDIGenlockComboSelectionChanged(object sender, EventArgs e)
        {
            if (!(sender is ExtSourcesMenu cb) || cb.SelectedItem == null)
            {
                return;
            }

            if (!(cb.SelectedItem is ExternalSourceModel source) || string.IsNullOrEmpty(source.Name))
            {
                return;
            }

            // Matched by the localized Name. Choosing None goes through
            // SetComboSelectedItemToNone, which selects index 0.
            if(source.Name == LocalizedString.GetStringResource("None"))
            {
                SetComboSelectedItemToNone();
            }
            else
            {
                SetComboSelectedItem(source);
            }

            UpdateNDIGenlockComboSources();
        }

        private void OnExtGenlockCtrlGenlockEnabledChanged(object sender, EventArgs e)
        {
            // Forwards the child genlock control's change to subscribers of
            // ExtGenlockEnabledChanged; nothing happens with none.
            if(ExtGenlockEnabledChanged != null)
            {
                ExtGenlockEnabledChanged.Invoke(sender, e);
            }
        }

        private void UpdateNDIGenlockComboSources()
        {
            // Reassigns the view and the selection on every call, so the combo reflects the field
            // even when no property notification was raised.
            NDIGenlockCombo.InputSources = ExternalSources;
            NDIGenlockCombo.SelectedItem = NDIGenlockSource;
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler ExtGenlockEnabledChanged;

        protected void NotifyPropertyChanged(String info)
        {
            // Does nothing when there are no subscribers.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        /// <summary>
        /// Each value indexes CLOCK_NAMES and drives the filtering in PopulateSyncClockOptions.
        /// count must stay last, because it sizes CLOCK_NAMES and bounds that loop.
        /// </summary>
        public enum ClockOption
        {
            clock_type_internal_video_clock,
            clock_type_internal_system_clock,
            clock_type_internal_GPU_clock,
            clock_type_external_video_clock,
            clock_type_external_NDI_genlock,
            count
        }
    }
}
