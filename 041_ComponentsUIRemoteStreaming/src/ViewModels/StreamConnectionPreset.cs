/*
 * Holds one streaming or recording connection preset as a bindable view model. It carries the
 * preset's name, credentials, URLs, stream ID, record path and file name, and which of three
 * encoder slots (main, aux, aux2) it feeds. Stored properties live in the base class's value
 * dictionary through GetPropertyValue and SetPropertyValue. Authentication, URL and
 * connection-string building, and post-start and post-stop calls are handed to the attached
 * Plugin, and callbacks report results into IsAuthenticated, HasError and ErrorMessage. The static
 * CreatePreset factories call the private constructor and then plugin.InitializeConnection, and
 * the XML overload also calls LoadState; SaveState writes the same XML shape back. Slot changes
 * read the shared StreamingConfiguration controller collection and push each accepted change back
 * through ApplyStreamConnectionChanges.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.RemoteStreaming.Controls;
using Components.UI.RemoteStreaming.Items;
using Components.UI.VideoControls;
using FrameWork.Win32Utilities;
using Microsoft.Win32;

using Components.UI.Controls;
using Components.UI.OAuthBrowser;
using Components.UI.RemoteStreaming.Plugins;
using FrameWork.Versions.Base.CLR;

using Forms = System.Windows.Forms;

using System.Collections.ObjectModel;
using Framework.UI.Localization;
using FrameWork.Versions.CLR;
using Framework.UI;
using Framework.UI.Commands;

namespace Components.UI.RemoteStreaming.ViewModels
{
    /// <summary>
    /// The base class's m_DictonaryValues dictionary backs every property read with
    /// GetPropertyValue, which is what both Clone overloads copy.
    /// </summary>
    public sealed class StreamConnectionPreset : DynamicBindableObject
    {
        /// <summary>
        /// Fallback folder for recordings, chosen in the constructor by product type;
        /// IsValidFilePath uses it when RecordPath is empty.
        /// </summary>
        private string _default_path = string.Empty;
        /// <summary>
        /// Created in the constructor only when the plugin is a recorder; the FileName setter uses
        /// it to expand names that hold paired '%' keys.
        /// </summary>
        private DataLinkDataProvider _dtp;

        /// <summary>
        /// Raised from NotifyPropertyChanged each time "IsSelected" is notified, right after
        /// CanSelect is re-notified.
        /// </summary>
        public event EventHandler IsSelectedChanged;
        /// <summary>
        /// Raised from NotifyPropertyChanged with the value read through the IsBrowserOpen getter,
        /// which also counts IsAuthenticated as open.
        /// </summary>
        public event EventHandler<BoolSelectionChangedEventArgs> IsBrowserOpenChanged;
        /// <summary>
        /// Each of the three slot events is raised by its setter only when the value actually
        /// changes and DisableSelectionChangedEvent is false.
        /// </summary>
        public event EventHandler<BoolSelectionChangedEventArgs> IsSelectedForMainChanged;
        public event EventHandler<BoolSelectionChangedEventArgs> IsSelectedForAuxChanged;
        public event EventHandler<BoolSelectionChangedEventArgs> IsSelectedForAux2Changed;
        /// <summary>
        /// Raised on every SelectedChannel assignment, including when the same channel is assigned
        /// again.
        /// </summary>
        public event EventHandler<ChannelSelectionChangedEventArgs> IsChannelChanged;
        /// <summary>
        /// Raised before the new item is stored, so handlers that read SelectableItem still see the
        /// previous item.
        /// </summary>
        public event EventHandler<SelectableItemChangedEventArgs> IsSelectableItemChanged;

        /// <summary>
        /// An empty Name makes CanAcceptChanges false and makes SaveState and SaveSelectionState
        /// return null; ApplyChangesOnClose generates a name when it is empty.
        /// </summary>
        public string Name
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }
        /// <summary>
        /// Set to true by CreatePreset when the plugin or the caller asks for it; nothing in this
        /// class sets it back to false.
        /// </summary>
        public bool MDSOnly
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }
        public string Username
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }
        /// <summary>
        /// Saved by SaveState as the credentials "password" attribute when non-empty, filled by
        /// ImportSettings, and cleared by Deauthorize.
        /// </summary>
        public string Password
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }
        public string Pin
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }
        /// <summary>
        /// The slot setters call Contains on it directly, so it must not be null when a slot
        /// changes; the constructor starts it as an empty string.
        /// </summary>
        public string StreamID
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }
        public string Title
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }
        public string Description
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }
        public bool Option
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }
        public bool IsCtrlVisible
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }
        /// <summary>
        /// GenerateBroadcastUrl uses it only when BroadcastURL is empty; the XML CreatePreset
        /// clears it after loading for plugins whose IsFacebook flag is set.
        /// </summary>
        public string AlternateBroadcastURL
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }
        /// <summary>
        /// Takes priority over AlternateBroadcastURL in GenerateBroadcastUrl; ImportSettings fills
        /// it from an rtmp "url" element.
        /// </summary>
        public string BroadcastURL
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }
        public string StartStreamURL
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }
        public string StopStreamURL
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }
        public string ErrorMessage
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }
        /// <summary>
        /// Loaded from and saved to the credentials "token" attribute; SaveState leaves the
        /// attribute out when the token is empty.
        /// </summary>
        public string AuthToken
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }
        /// <summary>
        /// The setter checks the name but stores the assigned value whatever the result of the
        /// check; an invalid name only posts a notification. Names that hold paired '%' keys are
        /// checked after expansion, not as typed.
        /// </summary>
        public string FileName
        {
            get { return GetPropertyValue<string>(); }
            set
            {
                // An unchanged value skips both the check and the notification.
                if (value != GetPropertyValue<string>())
                {
                    string newValue = value;
                    // For example "Show%x%" has two '%' and counts as holding a key, so it is
                    // expanded first, while "50%" has one '%' and is checked as typed.
                    if (ContainsDataLinkKey(newValue))
                    {
                        // Expands the keys through the provider that the constructor creates for
                        // recorder plugins.
                        string finalString = _dtp.GetFinalString(newValue);
                        if (!IsValidFilePath(finalString))
                        {
                            // Replaces each character in RecordFile.InvalidChars with '-'; the
                            // result is used only for the second check below.
                            foreach (char character in Plugins.RecordFile.InvalidChars)
                            {
                                finalString = finalString.Replace(character, '-');
                            }
                        }

                        // If the replaced copy still fails, the user is told, and the assignment
                        // still goes ahead.
                        if (!IsValidFilePath(finalString))
                        {
                            NotificationSystem.Instance.AddMessage(
                                "Filename has invalid characters",
                                PriorityLevel.Normal, false, false);
                        }
                    }
                    else if (!IsValidFilePath(newValue))
                    {
                        NotificationSystem.Instance.AddMessage(
                                "Filename has invalid characters",
                                PriorityLevel.Normal, false, false);
                    }

                    // Stores the value as assigned, with any '%' keys left in place, not the
                    // expanded string.
                    SetPropertyValue(newValue);
                }
            }
        }

        /// <summary>
        /// Starts as _default_path in the constructor; OpenDirectoryPicker and LoadState overwrite
        /// it, and IsValidFilePath falls back to _default_path when it is empty.
        /// </summary>
        public string RecordPath
        {
            get { return GetPropertyValue<string>(); }
            set
            {
                SetPropertyValue(value);
            }
        }

        /// <summary>
        /// A plain field outside the property dictionary, so setting it raises no change
        /// notification and neither Clone overload copies it.
        /// </summary>
        private string resolvedPath;
        public string ResolvedRecordPath
        {
            get { return resolvedPath; }
            set { resolvedPath = value; }
        }

        /// <summary>
        /// Starts true in the constructor; because it is a plain field, a preset made by Clone()
        /// keeps the constructor's true whatever the source holds.
        /// </summary>
        private bool isNewInstance;
        public bool IsNewInstance
        {
            get { return isNewInstance; }
            set { isNewInstance = value; }
        }

        /// <summary>
        /// Read from Plugin on every access and never stored, so it is false whenever Plugin is
        /// null.
        /// </summary>
        public bool MultiChannelEnabled
        {
            get
            {
                if (Plugin != null)
                {
                    return Plugin.AllowMultiChannelSelections;
                }

                return false;
            }
        }

        /// <summary>
        /// Falls back to 2 when there is no plugin; UpdateCodecSettingWarnings compares it with
        /// each controller profile's KeyInterval.
        /// </summary>
        public int KeyframeRate
        {
            get
            {
                if (Plugin != null)
                {
                    return Plugin.KeyframeRate;
                }

                return 2;
            }
        }

        /// <summary>
        /// Falls back to VBR when there is no plugin; UpdateCodecSettingWarnings compares it with
        /// each controller profile's CodecMode.
        /// </summary>
        public EncoderMode EncodingMode
        {
            get
            {
                if (Plugin != null)
                {
                    return Plugin.EncodingMode;
                }

                return EncoderMode.VBR;
            }
        }

        /// <summary>
        /// When true, the three slot setters still store the value, cascade and apply the change,
        /// but do not raise their Changed events.
        /// </summary>
        public bool DisableSelectionChangedEvent { get; set; }

        /// <summary>
        /// The six mismatch flags are set only by UpdateCodecSettingWarnings and are reset to false
        /// when their slot is not selected or has no profile.
        /// </summary>
        public bool MainKeyframeMismatch
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        public bool MainRateControlMismatch
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        public bool AuxKeyframeMismatch
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        public bool AuxRateControlMismatch
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        public bool Aux2KeyframeMismatch
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        public bool Aux2RateControlMismatch
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// The three tooltip texts are set only while their slot is selected and has a profile; on
        /// deselection they keep their last text while the mismatch flags drop to false.
        /// </summary>
        public string MainToolTipText
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        public string AuxToolTipText
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        public string Aux2ToolTipText
        {
            get { return GetPropertyValue<string>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Selects this preset for the first encoder slot, subject to the streaming guard and to
        /// the cascade rules shared with the two aux setters.
        /// </summary>
        public bool IsSelectedForMain
        {
            get { return GetPropertyValue<bool>(); }
            set
            {
                // isStreaming is true when at least one controller in the shared collection
                // reports IsStreaming.
                bool isStreaming = false;
                foreach (var sc in StreamingConfiguration.StreamControllerCollection)
                {
                    isStreaming |= sc.IsStreaming;
                }

                // The override needs both multi-channel support and a StreamID holding "%i" or
                // ';'; for example, StreamID "a;b" with multi-channel on makes all three slots
                // move together.
                bool override_restrictions = MultiChannelEnabled && (StreamID.Contains("%i") || StreamID.Contains(';'));

                // The change is accepted when nothing streams, when aux is not selected here, or
                // under the override. For example, while streaming with IsSelectedForAux true,
                // setting main to true is ignored.
                if (value != IsSelectedForMain &&
                    ((!isStreaming || !IsSelectedForAux) || override_restrictions))
                {
                    // Stored before the warnings are recomputed, so UpdateCodecSettingWarnings
                    // sees the new slot state.
                    SetPropertyValue(value);
                    UpdateCodecSettingWarnings();

                    if (!DisableSelectionChangedEvent)
                    {
                        IsSelectedForMainChanged?.Invoke(
                            this,
                            new BoolSelectionChangedEventArgs(value));
                    }

                    // Editing is locked only when this slot is being selected while some
                    // controller streams.
                    CanEdit = !value || !isStreaming;

                    // Without the override, selecting main clears both aux slots through their own
                    // setters, which run their own guard, event and apply step; since those calls
                    // pass false, they clear nothing further.
                    if (value && !override_restrictions)
                    {
                        IsSelectedForAux = false;
                        IsSelectedForAux2 = false;
                    }

                    // Under the override the other slots take the same value; the nested setters
                    // find this slot already holding the value, so the mirroring stops after one
                    // pass.
                    if (override_restrictions)
                    {
                        IsSelectedForAux = value;
                        IsSelectedForAux2 = value;
                    }

                    // Runs after any cascaded setters, each of which has already called it for its
                    // own change.
                    StreamingConfiguration.ApplyStreamConnectionChanges(this);
                }
            }
        }

        /// <summary>
        /// Follows the same steps as IsSelectedForMain; its streaming guard checks main, and it
        /// clears or mirrors main and aux2.
        /// </summary>
        public bool IsSelectedForAux
        {
            get { return GetPropertyValue<bool>(); }
            set
            {
                bool isStreaming = false;
                foreach (var sc in StreamingConfiguration.StreamControllerCollection)
                {
                    isStreaming |= sc.IsStreaming;
                }

                bool override_restrictions = MultiChannelEnabled && (StreamID.Contains("%i") || StreamID.Contains(';'));

                if (value != IsSelectedForAux &&
                    ((!isStreaming || !IsSelectedForMain) || override_restrictions))
                {
                    SetPropertyValue(value);
                    UpdateCodecSettingWarnings();

                    if (!DisableSelectionChangedEvent)
                    {
                        IsSelectedForAuxChanged?.Invoke(
                            this,
                            new BoolSelectionChangedEventArgs(value));
                    }

                    CanEdit = !value || !isStreaming;

                    if (value && !override_restrictions)
                    {
                        IsSelectedForMain = false;
                        IsSelectedForAux2 = false;
                    }

                    if (override_restrictions)
                    {
                        IsSelectedForMain = value;
                        IsSelectedForAux2 = value;
                    }

                    StreamingConfiguration.ApplyStreamConnectionChanges(this);
                }
            }
        }

        /// <summary>
        /// Follows the same steps as IsSelectedForMain, clearing or mirroring main and aux.
        /// </summary>
        public bool IsSelectedForAux2
        {
            get { return GetPropertyValue<bool>(); }
            set
            {
                bool isStreaming = false;
                foreach (var sc in StreamingConfiguration.StreamControllerCollection)
                {
                    isStreaming |= sc.IsStreaming;
                }

                bool override_restrictions = MultiChannelEnabled && (StreamID.Contains("%i") || StreamID.Contains(';'));

                if (value != IsSelectedForAux2 &&
                    ((!isStreaming || !IsSelectedForMain) || override_restrictions))
                {
                    SetPropertyValue(value);
                    UpdateCodecSettingWarnings();

                    if (!DisableSelectionChangedEvent)
                    {
                        IsSelectedForAux2Changed?.Invoke(
                            this,
                            new BoolSelectionChangedEventArgs(value));
                    }

                    CanEdit = !value || !isStreaming;

                    if (value && !override_restrictions)
                    {
                        IsSelectedForMain = false;
                        IsSelectedForAux = false;
                    }

                    if (override_restrictions)
                    {
                        IsSelectedForMain = value;
                        IsSelectedForAux = value;
                    }

                    StreamingConfiguration.ApplyStreamConnectionChanges(this);
                }
            }
        }

        /// <summary>
        /// True when the settings describe more than one encoder. For example,
        /// num_configurable_encoders "1" with add_an_extra_configurable_encoder "TRUE" gives 1 + 1
        /// = 2, which is above 1.
        /// </summary>
        public bool SupportsAux
        {
            get
            {
                int add_explicit =
                    string.Equals(
                        Access.Setting(@"/streaming/add_an_extra_configurable_encoder"),
                        "true",
                        StringComparison.OrdinalIgnoreCase) ? 1 : 0;
                int non_configurable_encoders = 0;
                int configurable_encoders = 0;

                // A missing or non-numeric setting leaves the count at 0, because TryParse writes
                // 0 when it fails.
                _ = int.TryParse(Access.Setting(@"/streaming/num_non_configurable_encoders"), out non_configurable_encoders);
                _ = int.TryParse(Access.Setting(@"/streaming/num_configurable_encoders"), out configurable_encoders);

                // Caps the configurable count at MAX_STREAMING_CHANNELS before the extra encoder
                // is added, so the extra one can still push the total past the cap.
                configurable_encoders = Math.Min(configurable_encoders, StreamingConfiguration.MAX_STREAMING_CHANNELS);

                return non_configurable_encoders > 1 || (configurable_encoders + add_explicit) > 1;
            }
        }

        /// <summary>
        /// Same counting as SupportsAux with a threshold of two. For example, configurable "2" plus
        /// the extra encoder gives 3, which is above 2; configurable "2" alone gives false.
        /// </summary>
        public bool SupportsAux2
        {
            get
            {
                int add_explicit =
                    string.Equals(
                        Access.Setting(@"/streaming/add_an_extra_configurable_encoder"),
                        "true",
                        StringComparison.OrdinalIgnoreCase) ? 1 : 0;
                int non_configurable_encoders = 0;
                int configurable_encoders = 0;
                _ = int.TryParse(Access.Setting(@"/streaming/num_non_configurable_encoders"), out non_configurable_encoders);
                _ = int.TryParse(Access.Setting(@"/streaming/num_configurable_encoders"), out configurable_encoders);

                configurable_encoders = Math.Min(configurable_encoders, StreamingConfiguration.MAX_STREAMING_CHANNELS);

                return non_configurable_encoders > 2 || (configurable_encoders + add_explicit) > 2;
            }
        }

        /// <summary>
        /// When authentication is lost, the browser flag is cycled so that listeners are told
        /// again.
        /// </summary>
        public bool IsAuthenticated
        {
            get { return GetPropertyValue<bool>(); }
            set
            {
                SetPropertyValue(value);
                if (!value)
                {
                    // previous is read after IsAuthenticated has been cleared, so it is the stored
                    // browser flag alone; writing false and then restoring it re-raises
                    // IsBrowserOpenChanged with that value.
                    bool previous = IsBrowserOpen;
                    IsBrowserOpen = false;
                    IsBrowserOpen = previous;
                }
            }
        }

        public bool IsAuthenticating
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// The getter reports open whenever the preset is authenticated, whatever flag is stored.
        /// </summary>
        public bool IsBrowserOpen
        {
            get { return GetPropertyValue<bool>() || IsAuthenticated; }
            set { SetPropertyValue(value); }
        }

        public bool IsConfigured
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// A preset can be selected while it is unselected, or at any time when the plugin allows
        /// multi-channel selection; it is re-notified whenever IsSelected changes.
        /// </summary>
        public bool CanSelect { get { return !IsSelected || MultiChannelEnabled; } }
        public bool CanAcceptChanges { get { return !string.IsNullOrEmpty(Name); } }

        /// <summary>
        /// Written by the three slot setters and by OnStreamingStateChanged, each with its own
        /// formula.
        /// </summary>
        public bool CanEdit { get { return GetPropertyValue<bool>(); } set { SetPropertyValue(value); } }

        public bool IsSelected
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        public bool HasError
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }
        public Guid Identifier
        {
            get { return GetPropertyValue<Guid>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// GenerateBroadcastUrl, PostStartAPIExec, PostStopAPIExec, LoadState and the constructor
        /// use it without a null check, so they need a plugin; the other methods test for null
        /// first.
        /// </summary>
        public Plugin Plugin
        {
            get { return GetPropertyValue<Plugin>(); }
            set { SetPropertyValue(value); }
        }

        public PluginChannel SelectedChannel
        {
            get { return GetPropertyValue<PluginChannel>(); }
            set
            {
                SetPropertyValue(value);

                IsChannelChanged?.Invoke(
                    this,
                    new ChannelSelectionChangedEventArgs(value));
            }
        }

        public SelectableItem SelectableItem
        {
            get { return GetPropertyValue<SelectableItem>(); }
            set
            {
                // Fired before SetPropertyValue, so handlers can still read the previous item
                // through the getter.
                IsSelectableItemChanged?.Invoke(
                    this,
                    new SelectableItemChangedEventArgs(value));


                SetPropertyValue(value);
            }
        }

        /// <summary>
        /// Filled by LoadState; Clone() gives the copy a new collection that holds the same channel
        /// objects.
        /// </summary>
        public ObservableCollection<PluginChannel> PluginChannelCollection { get; private set; }

        /// <summary>
        /// Each getter builds a new DelegateCommand every time it is read.
        /// </summary>
        public ICommand AuthenticateCommand { get { return new DelegateCommand(Authenticate); } }
        public ICommand RefreshCommand { get { return new DelegateCommand(Refresh); } }
        public ICommand DeauthorizeCommand { get { return new DelegateCommand(Deauthorize); } }
        public ICommand AutoConfigureCommand { get { return new DelegateCommand(Autoconfigure); } }
        public ICommand ConfigureCommand { get { return new DelegateCommand(Configure); } }
        public ICommand SignUpCommand { get { return new DelegateCommand(SignUp); } }
        public ICommand WebPageCommand { get { return new DelegateCommand(WebPage); } }
        /// <summary>
        /// Cancel keeps a configured preset by applying it, and otherwise goes to DeleteState.
        /// </summary>
        public ICommand CancelCommand { get { return new DelegateCommand(ApplyChangesOnClose); } }
        public ICommand DeleteCommand { get { return new DelegateCommand(DeleteState); } }
        public ICommand ToggleSelectionCommand { get { return new DelegateCommand(ToggleSelection); } }
        public ICommand OpenDirectoryPickerCommand { get { return new DelegateCommand(OpenDirectoryPicker); } }
        public ICommand ImportCommand { get { return new DelegateCommand(ImportSettings); } }

        /// <summary>
        /// Private, so new presets come only from CreatePreset and Clone(). Every stored property
        /// is set through its setter, so change notifications fire during construction.
        /// </summary>
        private StreamConnectionPreset(Plugin plugin, Guid identifier)
        {
            // Independent workcenter PCs record into a fixed subfolder of the user's Videos
            // folder; other product types use the saved-streams directory.
            if (Access.ProductType() == ProductType.INDEPENDENT_WORKCENTER_PC)
            {
                _default_path =
                    Path.GetFullPath(
                        Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.MyVideos),
                            @"ZennoNia"));
            }
            else
            {
                _default_path = DirectoryProperties.GetSavedStreamsDirectory();
            }

            AlternateBroadcastURL = string.Empty;
            BroadcastURL = string.Empty;
            StartStreamURL = string.Empty;
            StopStreamURL = string.Empty;
            ErrorMessage = string.Empty;
            HasError = false;
            Identifier = identifier;
            IsAuthenticated = false;
            IsAuthenticating = false;
            IsSelected = false;
            Name = string.Empty;
            Password = string.Empty;
            Pin = string.Empty;
            Plugin = plugin;
            Option = false;
            StreamID = string.Empty;
            Username = string.Empty;
            IsNewInstance = true;
            IsConfigured = true;
            CanEdit = true;
            // Runs the FileName check while _dtp is still null; "VideoFile" has no '%', so the
            // expansion branch is not taken.
            FileName = "VideoFile";
            RecordPath = _default_path;
            SelectedChannel = null;
            PluginChannelCollection = new ObservableCollection<PluginChannel>();
            DisableSelectionChangedEvent = false;

            // Only recorder presets get the provider that FileName uses for '%' keys.
            if (Plugin.IsRecorder == true)
            {
                _dtp = new DataLinkDataProvider();
            }

            // Chooses the item marked IsDefault, else the first item; with an empty collection it
            // assigns null, which still raises IsSelectableItemChanged.
            if (SelectableItem == null)
            {
                // Plugin.SelectableItemCollection must not be null here.
                SelectableItem defaultItem = Plugin.SelectableItemCollection.Where(item => item.GetPropertyValue<bool>("IsDefault")).FirstOrDefault();
                if (defaultItem != null)
                {
                    SelectableItem = defaultItem;
                }
                else
                {
                    SelectableItem = Plugin.SelectableItemCollection.FirstOrDefault();
                }
            }

            // Removing before adding keeps at most one subscription from this instance on each
            // controller, even if the handler was attached earlier.
            foreach (var sc in StreamingConfiguration.StreamControllerCollection)
            {
                sc.IsStreamingStateChanged -= OnStreamingStateChanged;
                sc.IsStreamingStateChanged += OnStreamingStateChanged;
            }
        }

        /// <summary>
        /// Recomputes CanEdit after any controller changes its streaming state: editing is blocked
        /// only while something streams and this preset holds at least one slot.
        /// </summary>
        private void OnStreamingStateChanged(object sender, EventArgs e)
        {
            // Ignores senders that are not StreamController instances.
            if (!(sender is StreamController)) return;

            bool isStreaming = false;
            foreach (var sc in StreamingConfiguration.StreamControllerCollection)
            {
                isStreaming |= sc.IsStreaming;
            }

            CanEdit = !isStreaming || (!IsSelectedForMain && !IsSelectedForAux && !IsSelectedForAux2);
        }

        /// <summary>
        /// Lets the plugin apply the preset's current values; LoadState calls it at the end even
        /// after a parse failure.
        /// </summary>
        public void AcceptChanges()
        {
            if (Plugin != null)
            {
                Plugin.PostInitializeChanges(this);
            }
        }

        /// <summary>
        /// Clears the earlier result, marks the preset as authenticating, and lets the plugin
        /// report back; IsAuthenticating stays true until the callback runs.
        /// </summary>
        public void Autoconfigure()
        {
            if (Plugin != null)
            {
                ResetAuthenticationState();
                IsAuthenticating = true;

                Plugin.Autoconfigure(
                    this,
                    new AuthenticationResultEvent(
                        (sender, args) =>
                        {
                            // The callback maps the plugin's result onto the four status
                            // properties in one place.
                            IsAuthenticated = args.IsSuccessful;
                            IsAuthenticating = false;
                            HasError = !args.IsSuccessful;
                            ErrorMessage = args.Message;
                        }));
            }
        }

        /// <summary>
        /// Same flow as Autoconfigure, but asks the plugin to authenticate the existing preset.
        /// </summary>
        public void Authenticate()
        {
            if (Plugin != null)
            {
                ResetAuthenticationState();
                IsAuthenticating = true;

                Plugin.AuthenticatePreset(
                    this,
                    new AuthenticationResultEvent(
                        (sender, args) =>
                        {
                            IsAuthenticated = args.IsSuccessful;
                            IsAuthenticating = false;
                            HasError = !args.IsSuccessful;
                            ErrorMessage = args.Message;
                        }));
            }
        }

        /// <summary>
        /// Clears any earlier error before handing the preset to the configuration for editing.
        /// </summary>
        public void Configure()
        {
            if (Plugin != null)
            {
                HasError = false;
                ErrorMessage = string.Empty;
                StreamingConfiguration.ConfigureConnectionPreset(this);
            }
        }

        /// <summary>
        /// Does nothing when there is no plugin or no sign-up URL.
        /// </summary>
        public void SignUp()
        {
            if (Plugin != null && !string.IsNullOrEmpty(Plugin.SignUpUrl))
            {
                Plugin.Signup(Plugin.SignUpUrl);
            }
        }

        public void WebPage()
        {
            if (Plugin != null && !string.IsNullOrEmpty(Plugin.ManageUrl))
            {
                Plugin.WebPage(Plugin.ManageUrl);
            }
        }

        /// <summary>
        /// Unlike Authenticate it does not clear IsAuthenticated first, so the earlier status stays
        /// until the callback arrives.
        /// </summary>
        public void Refresh()
        {
            if (Plugin != null)
            {
                HasError = false;
                ErrorMessage = string.Empty;
                IsAuthenticating = true;

                Plugin.Refresh(
                    this,
                    new AuthenticationResultEvent(
                        (sender, args) =>
                        {
                            IsAuthenticated = args.IsSuccessful;
                            IsAuthenticating = false;
                            HasError = !args.IsSuccessful;
                            ErrorMessage = args.Message;
                        }));
            }
        }

        /// <summary>
        /// A configured preset with a plugin is kept. For example, Plugin.Name "Demo" with an empty
        /// Name gives "Custom Demo Connection". Any other case goes to DeleteState, which does
        /// nothing when Plugin is null.
        /// </summary>
        public void ApplyChangesOnClose()
        {
            if (IsConfigured && Plugin != null)
            {
                if (string.IsNullOrEmpty(Name))
                {
                    Name = $"Custom {Plugin.Name} Connection";
                }

                Plugin.PostInitializeChanges(this);
                StreamingConfiguration.ApplyStreamConnectionChanges(this);
            }
            else
            {
                DeleteState();
            }
        }

        /// <summary>
        /// Clears the status and the username and password even when there is no plugin; the
        /// plugin's stored authentication is removed only when a plugin exists.
        /// </summary>
        public void Deauthorize()
        {
            ResetAuthenticationState();

            bool preserveCookies = false;
            if (Plugin != null)
            {
                // Asks the user only when the plugin's BrowserPompt flag is set; cookies are kept
                // only if the dialog returns true.
                if (Plugin.BrowserPompt)
                {
                    preserveCookies = DialogModel.OpenDialog(new BrowserPrompt(), Application.Current.MainWindow).DialogResult == true;
                }

                Plugin.DeleteAuthentication(this, preserveCookies);
            }

            Username = string.Empty;
            Password = string.Empty;
        }

        /// <summary>
        /// Removes the preset only after the user confirms; cancelling leaves the credentials and
        /// the connection untouched.
        /// </summary>
        public void DeleteState()
        {
            if (Plugin != null)
            {
                var dialog = new DeletePrompt { PresetName = Plugin.Name };
                bool? dialogResult = DialogModel.OpenDialog(dialog, Application.Current.MainWindow).DialogResult;
                if (dialogResult == true)
                {
                    Deauthorize();
                    StreamingConfiguration.RemoveConnection(this);
                }
            }
        }

        /// <summary>
        /// Lets the user pick one XML encoder profile and copies its rtmp url, stream, username and
        /// password into this preset.
        /// </summary>
        public void ImportSettings()
        {
            string initialDir = string.Empty;

            try
            {
                // Starts the file dialog in the download folder from the current user's Internet
                // Explorer registry key; any failure here leaves initialDir empty.
                var ieKey = Registry.CurrentUser?.OpenSubKey(@"Software\Microsoft\Internet Explorer", false);
                initialDir = (string)ieKey?.GetValue("Download Directory");
            }
            catch { }

            string filters = @"Flash XML documents|*.xml";

            Window callingWindow = Application.Current.MainWindow;

            Action<List<string>> callback =
                uriList =>
                {
                    // Only the first selected file is read.
                    if (uriList.Count > 0)
                    {
                        string filePath = uriList.First();

                        try
                        {
                            // Any load or parse error is swallowed by the catch below; values
                            // already copied before the error stay.
                            XElement rootElement = XElement.Load(filePath);

                            bool isFlashLive = false;
                            // Root names are compared ignoring case. An "encoder_profile" root is
                            // accepted only when its "source" is "brivavan_v1".
                            if (string.Compare(rootElement.Name.LocalName, "flashmedialiveencoder_profile", true) == 0)
                            {
                                isFlashLive = true;
                            }
                            else if (
                                string.Compare(rootElement.Name.LocalName, "encoder_profile", true) == 0 &&
                                rootElement.Attribute("source") != null)
                            {
                                var attribute = rootElement.Attribute("source");
                                if (string.Compare(attribute?.Value, "brivavan_v1", true) == 0)
                                {
                                    isFlashLive = true;
                                }
                            }

                            // Expected shape is root, then output, then rtmp with optional url,
                            // stream, username and password children; only the children that are
                            // present overwrite values.
                            if (isFlashLive && rootElement.Element("output") != null)
                            {
                                XElement output = rootElement.Element("output");

                                if (output != null && output.Element("rtmp") != null)
                                {
                                    XElement rtmp = output.Element("rtmp");

                                    if (rtmp != null)
                                    {
                                        if (rtmp.Element("url") != null)
                                        {
                                            BroadcastURL = rtmp.Element("url")?.Value;

                                            // Raises the notification again after the setter, and
                                            // each imported field below does the same.
                                            NotifyPropertyChanged("BroadcastURL");

                                        }

                                        if (rtmp.Element("stream") != null)
                                        {
                                            StreamID = rtmp.Element("stream")?.Value;

                                            NotifyPropertyChanged("StreamID");
                                        }

                                        if (rtmp.Element("username") != null)
                                        {
                                            Username = rtmp.Element("username")?.Value;

                                            NotifyPropertyChanged("Username");
                                        }

                                        if (rtmp.Element("password") != null)
                                        {
                                            Password = rtmp.Element("password")?.Value;

                                            NotifyPropertyChanged("Password");
                                        }
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                };

            // The callback above runs with the list of files the user chose.
            Win32OpenFileDialogUtil.ShowOpenFileDialog(LocalizedString.GetStringResource("ImportFile"), initialDir, filters, false, callback, null, callingWindow);
        }

        /// <summary>
        /// Only recorder presets can change their folder; cancelling the dialog keeps RecordPath.
        /// </summary>
        public void OpenDirectoryPicker()
        {
            if (Plugin != null && Plugin.IsRecorder)
            {
                using (Forms.FolderBrowserDialog dialog = new Forms.FolderBrowserDialog())
                {
                    // IsSubWindowOpen stays true while the dialog is shown and is cleared about
                    // 100 ms later on a thread-pool task.
                    StreamingConfiguration.IsSubWindowOpen = true;

                    if (dialog.ShowDialog() == Forms.DialogResult.OK)
                    {
                        RecordPath = dialog.SelectedPath;
                    }

                    _ = Task.Run(() =>
                    {
                        Task.Delay(100).Wait();

                        StreamingConfiguration.IsSubWindowOpen = false;
                    });
                }
            }
        }

        /// <summary>
        /// The configuration decides how this preset's selection flips.
        /// </summary>
        public void ToggleSelection()
        {
            StreamingConfiguration.ToggleSelectionState(this);
        }
        /// <summary>
        /// Returns an empty string when there is no plugin.
        /// </summary>
        public string GetConnectionString()
        {
            string outputString = string.Empty;

            if (Plugin != null)
            {
                outputString = Plugin.GenerateConnectionString(this);
            }

            return outputString;
        }

        /// <summary>
        /// Uses the plugin only when both stored URLs are empty, then BroadcastURL, then
        /// AlternateBroadcastURL; for example, an empty BroadcastURL with a set alternate returns
        /// the alternate.
        /// </summary>
        public string GenerateBroadcastUrl()
        {
            if (string.IsNullOrEmpty(BroadcastURL) &&
                string.IsNullOrEmpty(AlternateBroadcastURL))
            {
                string urlFromPlugin = Plugin.GenerateBroadcastUrl(this);
                // ErrorMessage is overwritten only when the plugin reports an error, so an earlier
                // message stays otherwise.
                if (!string.IsNullOrEmpty(Plugin.Error))
                {
                    ErrorMessage = Plugin.Error;
                }

                return urlFromPlugin;
            }
            else if (!string.IsNullOrEmpty(BroadcastURL))
            {
                return BroadcastURL;
            }
            else
            {
                return AlternateBroadcastURL;
            }
        }

        /// <summary>
        /// Returns an empty string when there is no plugin.
        /// </summary>
        public string GenerateStreamIDArgs(StreamingProfile encoderProfile)
        {
            string outputString = string.Empty;

            if (Plugin != null)
            {
                outputString = Plugin.GenerateStreamIDArgs(this, encoderProfile);
            }

            return outputString;
        }

        /// <summary>
        /// Both post-exec methods pass straight to the plugin and need Plugin to be set.
        /// </summary>
        public bool PostStartAPIExec()
        {
            return Plugin.PostStartAPIExec(this);
        }

        public bool PostStopAPIExec(bool StopResult)
        {
            return Plugin.PostStopAPIExec(this, StopResult);
        }

        /// <summary>
        /// Reads a "connection" element (name compared ignoring case) into local values first, and
        /// assigns them only once a valid id and a non-empty name are found, so a bad id leaves the
        /// properties untouched.
        /// </summary>
        public void LoadState(XElement element)
        {
            if (element == null || string.Compare(element.Name.LocalName, "connection", true) != 0)
                return;

            try
            {
                // name starts as "File Capture", so an element with a valid id but no name element
                // loads under that name.
                string name = "File Capture", username = string.Empty, password = string.Empty, pin = string.Empty, authenticated = string.Empty, 
                    token = string.Empty, stream = string.Empty, title = string.Empty, description = string.Empty, alternate = string.Empty, selectedItemName = string.Empty,
                    broadcast = string.Empty, start = string.Empty, stop = string.Empty, main = string.Empty, aux1 = string.Empty, aux2 = string.Empty,
                    filename = "VideoFile";
                Guid identifier = Guid.Empty;
                bool option = false;

                // Same default folder choice as the constructor.
                string recordpath = DirectoryProperties.GetSavedStreamsDirectory();
                if (Access.ProductType() == ProductType.INDEPENDENT_WORKCENTER_PC)
                {
                    recordpath =
                        Path.GetFullPath(
                            Path.Combine(
                                Environment.GetFolderPath(Environment.SpecialFolder.MyVideos),
                                @"ZennoNia"));
                }

                PluginChannel selectedChannel = null;
                List<PluginChannel> loadedChannels = new List<PluginChannel>();

                // Every field is read only inside a parsable id; otherwise identifier stays
                // Guid.Empty and nothing is applied.
                if (element.Attribute("id") != null)
                {
                    if (Guid.TryParse(element.Attribute("id")?.Value, out identifier))
                    {
                        if (element.Element("name") != null)
                        {
                            name = element.Element("name")?.Value;

                            // A stored name of "Record File", in any case, is loaded as "File
                            // Capture".
                            if (string.Compare(name, "Record File", true) == 0)
                            {
                                name = "File Capture";
                            }
                        }
                        if (element.Element("title") != null)
                        {
                            title = element.Element("title")?.Value;
                        }
                        if (element.Element("description") != null)
                        {
                            description = element.Element("description")?.Value;
                        }
                        if (element.Element("recordpath") != null)
                        {
                            recordpath = element.Element("recordpath")?.Value;
                        }
                        if (element.Element("filename") != null)
                        {
                            filename = element.Element("filename")?.Value;
                        }
                        if (element.Element("option") != null)
                        {
                            // Only "true", compared ignoring case, turns the option on.
                            option = string.Compare(element.Element("option")?.Value, "true", true) == 0;
                        }

                        XElement credentials = element.Element("credentials");
                        if (credentials != null)
                        {
                            if (credentials.Attribute("username") != null)
                            {
                                username = credentials.Attribute("username")?.Value;
                            }
                            if (credentials.Attribute("password") != null)
                            {
                                password = credentials.Attribute("password")?.Value;
                            }
                            if (credentials.Attribute("pin") != null)
                            {
                                pin = credentials.Attribute("pin")?.Value;
                            }
                            if (credentials.Attribute("authenticated") != null)
                            {
                                authenticated = credentials.Attribute("authenticated")?.Value;
                            }
                            if (credentials.Attribute("token") != null)
                            {
                                token = credentials.Attribute("token")?.Value;
                            }
                        }

                        XElement configuration = element.Element("configuration");
                        if (configuration != null)
                        {
                            if (configuration.Attribute("streamid") != null)
                            {
                                stream = configuration.Attribute("streamid")?.Value;
                            }
                            if (configuration.Attribute("alternate") != null)
                            {
                                alternate = configuration.Attribute("alternate")?.Value;
                            }
                            if (configuration.Attribute("broadcast") != null)
                            {
                                broadcast = configuration.Attribute("broadcast")?.Value;
                            }
                            if (configuration.Attribute("start_url") != null)
                            {
                                start = configuration.Attribute("start_url")?.Value;
                            }
                            if (configuration.Attribute("stop_url") != null)
                            {
                                stop = configuration.Attribute("stop_url")?.Value;
                            }
                            if (configuration.Attribute("is_selected_for_main") != null)
                            {
                                main = configuration.Attribute("is_selected_for_main")?.Value;
                            }
                            if (configuration.Attribute("is_selected_for_aux") != null)
                            {
                                aux1 = configuration.Attribute("is_selected_for_aux")?.Value;
                            }
                            if (configuration.Attribute("is_selected_for_aux2") != null)
                            {
                                aux2 = configuration.Attribute("is_selected_for_aux2")?.Value;
                            }
                            if (configuration.Attribute("selecteditem") != null)
                            {
                                selectedItemName = configuration.Attribute("selecteditem")?.Value;
                            }

                            // Elements returns an empty sequence rather than null when no channel
                            // exists.
                            IEnumerable<XElement> channels = configuration.Elements("channel");
                            if (channels != null)
                            {
                                foreach (var channel in channels)
                                {
                                    var pluginChannel = new PluginChannel();
                                    if (channel.Attribute("name") != null)
                                    {
                                        pluginChannel.Name = channel.Attribute("name")?.Value;
                                    }
                                    if (channel.Attribute("protocol") != null)
                                    {
                                        pluginChannel.Protocol = channel.Attribute("protocol")?.Value;
                                    }
                                    if (channel.Attribute("streamid") != null)
                                    {
                                        pluginChannel.StreamId = channel.Attribute("streamid")?.Value;
                                    }
                                    if (channel.Attribute("primary") != null)
                                    {
                                        pluginChannel.PrimaryUrl = channel.Attribute("primary")?.Value;
                                    }
                                    if (channel.Attribute("backup") != null)
                                    {
                                        pluginChannel.BackupUrl = channel.Attribute("backup")?.Value;
                                    }
                                    if (channel.Attribute("id") != null)
                                    {
                                        pluginChannel.ID = channel.Attribute("id")?.Value;
                                    }
                                    if (channel.Attribute("token") != null)
                                    {
                                        pluginChannel.AccessToken = channel.Attribute("token")?.Value;
                                    }
                                    if (channel.Attribute("refresh") != null)
                                    {
                                        pluginChannel.RefreshToken = channel.Attribute("refresh")?.Value;
                                    }
                                    // Only the presence of the attribute matters; if several
                                    // channels carry it, the last one wins.
                                    if (channel.Attribute("selected") != null)
                                    {
                                        selectedChannel = pluginChannel;
                                    }

                                    loadedChannels.Add(pluginChannel);
                                }
                            }
                        }
                    }
                }

                if (!string.IsNullOrEmpty(name) && identifier != Guid.Empty)
                {
                    Name = name;
                    Identifier = identifier;
                    Title = title;
                    Description = description;
                    Username = username;
                    Password = password;
                    // Compared with "True" in exact case, which is what bool.ToString writes in
                    // SaveState.
                    IsAuthenticated = !string.IsNullOrEmpty(authenticated) && authenticated == "True";
                    AuthToken = token;
                    Pin = pin;
                    Option = option;
                    StreamID = stream;
                    AlternateBroadcastURL = alternate;
                    BroadcastURL = broadcast;
                    StartStreamURL = start;
                    StopStreamURL = stop;
                    RecordPath = recordpath;
                    // Runs the FileName setter's check again, which may post a notification.
                    FileName = filename;

                    // A missing or non-boolean value leaves that slot alone. The setters run their
                    // guards and cascades, so order matters: stored main "True" and aux "True" end
                    // with aux set and main cleared when there is no override and nothing streams.
                    if (bool.TryParse(main, out bool isSelectedForMain))
                    {
                        IsSelectedForMain = isSelectedForMain;
                    }

                    if (bool.TryParse(aux1, out bool isSelectedForAux))
                    {
                        IsSelectedForAux = isSelectedForAux;
                    }

                    if (bool.TryParse(aux2, out bool isSelectedForAux2))
                    {
                        IsSelectedForAux2 = isSelectedForAux2;
                    }

                    // Raises IsChannelChanged even when no channel was marked selected.
                    SelectedChannel = selectedChannel;
                    PluginChannelCollection.Clear();
                    foreach (var c in loadedChannels)
                    {
                        PluginChannelCollection.Add(c);
                    }

                    // Picks the item whose Name matches the stored one ignoring case, else the
                    // IsDefault item, else the first item.
                    if (Plugin.SelectableItemCollection.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(selectedItemName))
                        {
                            // Gives null when no item matches, which sends the choice to the
                            // fallback below.
                            SelectableItem = Plugin.SelectableItemCollection.Where(item => string.Compare(item.Name, selectedItemName, true) == 0).FirstOrDefault();
                        }

                        if (SelectableItem == null)
                        {
                            SelectableItem defaultItem = Plugin.SelectableItemCollection.Where(item => item.GetPropertyValue<bool>("IsDefault")).FirstOrDefault();

                            if (defaultItem != null)
                            {
                                SelectableItem = defaultItem;
                            }
                            else
                            {
                                SelectableItem = Plugin.SelectableItemCollection.FirstOrDefault();
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any exception stops the parse; properties already assigned stay, and
                // AcceptChanges still runs below.
                Utilities.FrameworkDebugOutput(@"Preset.LoadState() got an error. possible parsing error.", @"STREAMING");
            }

            AcceptChanges();
        }

        /// <summary>
        /// Returns null when Name is empty or there is no plugin; otherwise writes the shape that
        /// LoadState reads.
        /// </summary>
        public XElement SaveState()
        {
            XElement element = null;

            if (!string.IsNullOrEmpty(Name) && Plugin != null)
            {
                element = new XElement("connection",
                    new XAttribute("id", Identifier),
                    new XAttribute("plugin", Plugin.Identifier));

                element.Add(new XElement("name", Name ?? string.Empty));
                if (!string.IsNullOrEmpty(Title))
                {
                    element.Add(new XElement("title", Title));
                }
                if (!string.IsNullOrEmpty(Description))
                {
                    element.Add(new XElement("description", Description));
                }

                // A bool content value is written as "true" or "false", which LoadState reads
                // ignoring case.
                element.Add(new XElement("option", Option));

                if (Plugin.IsRecorder && !string.IsNullOrEmpty(RecordPath))
                {
                    element.Add(new XElement("recordpath", RecordPath));
                }
                if (Plugin.IsRecorder && !string.IsNullOrEmpty(FileName))
                {
                    element.Add(new XElement("filename", FileName));
                }

                XElement credentials = new XElement("credentials");
                if (!string.IsNullOrEmpty(Username))
                {
                    credentials.Add(new XAttribute("username", Username));
                }
                if (!string.IsNullOrEmpty(Password))
                {
                    credentials.Add(new XAttribute("password", Password));
                }
                if (!string.IsNullOrEmpty(Pin))
                {
                    credentials.Add(new XAttribute("pin", Pin));
                }
                if (!string.IsNullOrEmpty(AuthToken))
                {
                    credentials.Add(new XAttribute("token", AuthToken));
                }
                // Always added, so credentials always has an attribute and is always written; the
                // text is "True" or "False" from bool.ToString.
                credentials.Add(new XAttribute("authenticated", IsAuthenticated.ToString()));

                if (credentials.HasAttributes)
                {
                    element.Add(credentials);
                }

                XElement configuration = new XElement("configuration");
                if (!string.IsNullOrEmpty(StreamID))
                {
                    configuration.Add(new XAttribute("streamid", StreamID));
                }
                if (!string.IsNullOrEmpty(AlternateBroadcastURL))
                {
                    configuration.Add(new XAttribute("alternate", AlternateBroadcastURL));
                }
                if (!string.IsNullOrEmpty(BroadcastURL))
                {
                    configuration.Add(new XAttribute("broadcast", BroadcastURL));
                }
                if (!string.IsNullOrEmpty(StartStreamURL))
                {
                    configuration.Add(new XAttribute("start_url", StartStreamURL));
                }
                if (!string.IsNullOrEmpty(StopStreamURL))
                {
                    configuration.Add(new XAttribute("stop_url", StopStreamURL));
                }
                if (SelectableItem != null && !string.IsNullOrEmpty(SelectableItem.Name))
                {
                    configuration.Add(new XAttribute("selecteditem", SelectableItem.Name));
                }

                // Written from a bool as "true" or "false", which bool.TryParse in LoadState
                // accepts.
                configuration.Add(new XAttribute("is_selected_for_main", IsSelectedForMain));

                // The aux attributes are left out when the settings do not support those slots, so
                // a later LoadState leaves those slots unchanged.
                if (SupportsAux)
                {
                    configuration.Add(new XAttribute("is_selected_for_aux", IsSelectedForAux));
                }

                if (SupportsAux2)
                {
                    configuration.Add(new XAttribute("is_selected_for_aux2", IsSelectedForAux2));
                }

                if (PluginChannelCollection.Count > 0)
                {
                    foreach (var pluginChannel in PluginChannelCollection)
                    {
                        // The selected channel is found by reference, not by value.
                        bool isSelected = pluginChannel == SelectedChannel;

                        XElement channel = new XElement("channel");
                        if (!string.IsNullOrEmpty(pluginChannel.Name))
                        {
                            channel.Add(new XAttribute("name", pluginChannel.Name));
                        }
                        if (!string.IsNullOrEmpty(pluginChannel.Protocol))
                        {
                            channel.Add(new XAttribute("protocol", pluginChannel.Protocol));
                        }
                        if (!string.IsNullOrEmpty(pluginChannel.StreamId))
                        {
                            channel.Add(new XAttribute("streamid", pluginChannel.StreamId));
                        }
                        if (!string.IsNullOrEmpty(pluginChannel.PrimaryUrl))
                        {
                            channel.Add(new XAttribute("primary", pluginChannel.PrimaryUrl));
                        }
                        if (!string.IsNullOrEmpty(pluginChannel.BackupUrl))
                        {
                            channel.Add(new XAttribute("backup", pluginChannel.BackupUrl));
                        }
                        if (!string.IsNullOrEmpty(pluginChannel.ID))
                        {
                            channel.Add(new XAttribute("id", pluginChannel.ID));
                        }
                        if (!string.IsNullOrEmpty(pluginChannel.AccessToken))
                        {
                            channel.Add(new XAttribute("token", pluginChannel.AccessToken));
                        }
                        if (!string.IsNullOrEmpty(pluginChannel.RefreshToken))
                        {
                            channel.Add(new XAttribute("refresh", pluginChannel.RefreshToken));
                        }
                        if (isSelected)
                        {
                            channel.Add(new XAttribute("selected", "true"));
                        }

                        // A channel with no non-empty fields is dropped.
                        if (channel.HasAttributes)
                        {
                            configuration.Add(channel);
                        }
                    }
                }

                // is_selected_for_main is always present, so the configuration element is always
                // written.
                if (configuration.HasAttributes || configuration.HasElements)
                {
                    element.Add(configuration);
                }
            }

            return element;
        }

        /// <summary>
        /// Writes only the identity, name and slot flags, in the same layout as SaveState, for
        /// callers that store selection alone.
        /// </summary>
        public XElement SaveSelectionState()
        {
            XElement element = null;

            if (!string.IsNullOrEmpty(Name) && Plugin != null)
            {
                element = new XElement("connection",
                    new XAttribute("id", Identifier),
                    new XAttribute("plugin", Plugin.Identifier));

                element.Add(new XElement("name", Name ?? string.Empty));

                XElement configuration = new XElement("configuration");

                configuration.Add(new XAttribute("is_selected_for_main", IsSelectedForMain));

                if (SupportsAux)
                {
                    configuration.Add(new XAttribute("is_selected_for_aux", IsSelectedForAux));
                }

                if (SupportsAux2)
                {
                    configuration.Add(new XAttribute("is_selected_for_aux2", IsSelectedForAux2));
                }

                if (configuration.HasAttributes || configuration.HasElements)
                {
                    element.Add(configuration);
                }
            }

            return element;
        }

        /// <summary>
        /// Compares this preset's KeyframeRate and EncodingMode with the profile of controller 0, 1
        /// and 2 for main, aux and aux2; the collection needs an entry at each index whose slot is
        /// selected.
        /// </summary>
        public void UpdateCodecSettingWarnings()
        {
            if (IsSelectedForMain && StreamingConfiguration.StreamControllerCollection[0].SelectedProfile != null)
            {
                // For example, KeyframeRate 2 against a KeyInterval of 4 with equal modes sets the
                // keyframe mismatch only, so the tooltip carries Name and the keyframe text alone.
                MainKeyframeMismatch = StreamingConfiguration.StreamControllerCollection[0].SelectedProfile.KeyInterval != KeyframeRate;
                MainRateControlMismatch = StreamingConfiguration.StreamControllerCollection[0].SelectedProfile.CodecMode != EncodingMode;

                if (MainKeyframeMismatch || MainRateControlMismatch)
                {
                    string rateMode = string.Format(LocalizedString.GetStringResource(@"Mode_format"), EncodingMode == EncoderMode.VBR ? "VBR" : "CBR");
                    string keyframe = string.Format(LocalizedString.GetStringResource(@"Keyframes_format"), KeyframeRate);

                    // A line break separates the two parts only when both mismatches hold.
                    string divider = (MainKeyframeMismatch && MainRateControlMismatch) ? "\n" : "";

                    // The format fills Name, the rate-mode text or "", the divider, and the
                    // keyframe text or "".
                    MainToolTipText = string.Format(LocalizedString.GetStringResource("EncoderSettingsErrorMsg"), 
                        Name, MainRateControlMismatch ? rateMode : "", divider, MainKeyframeMismatch ? keyframe : "");
                }
                else
                {
                    MainToolTipText = "";
                }
            }
            else
            {
                MainKeyframeMismatch = false;
                MainRateControlMismatch = false;
            }

            // Same check for the first aux slot against controller 1.
            if (IsSelectedForAux && StreamingConfiguration.StreamControllerCollection[1].SelectedProfile != null)
            {
                AuxKeyframeMismatch = StreamingConfiguration.StreamControllerCollection[1].SelectedProfile.KeyInterval != KeyframeRate;
                AuxRateControlMismatch = StreamingConfiguration.StreamControllerCollection[1].SelectedProfile.CodecMode != EncodingMode;

                if (AuxKeyframeMismatch || AuxRateControlMismatch)
                {
                    string rateMode = string.Format(LocalizedString.GetStringResource(@"Mode_format"), EncodingMode == EncoderMode.VBR ? "VBR" : "CBR");
                    string keyframe = string.Format(LocalizedString.GetStringResource(@"Keyframes_format"), KeyframeRate);

                    string divider = (AuxKeyframeMismatch && AuxRateControlMismatch) ? "\n" : "";

                    AuxToolTipText = string.Format(LocalizedString.GetStringResource("EncoderSettingsErrorMsg"), 
                        Name, AuxRateControlMismatch ? rateMode : "", divider, AuxKeyframeMismatch ? keyframe : "");
                }
                else
                {
                    AuxToolTipText = "";
                }
            }
            else
            {
                AuxKeyframeMismatch = false;
                AuxRateControlMismatch = false;
            }

            // Same check for the second aux slot against controller 2.
            if (IsSelectedForAux2 && StreamingConfiguration.StreamControllerCollection[2].SelectedProfile != null)
            {
                Aux2KeyframeMismatch = StreamingConfiguration.StreamControllerCollection[2].SelectedProfile.KeyInterval != KeyframeRate;
                Aux2RateControlMismatch = StreamingConfiguration.StreamControllerCollection[2].SelectedProfile.CodecMode != EncodingMode;

                if (Aux2KeyframeMismatch || Aux2RateControlMismatch)
                {
                    string rateMode = string.Format(LocalizedString.GetStringResource(@"Mode_format"), EncodingMode == EncoderMode.VBR ? "VBR" : "CBR");
                    string keyframe = string.Format(LocalizedString.GetStringResource(@"Keyframes_format"), KeyframeRate);

                    string divider = (Aux2KeyframeMismatch && Aux2RateControlMismatch) ? "\n" : "";

                    Aux2ToolTipText = string.Format(LocalizedString.GetStringResource("EncoderSettingsErrorMsg"),
                        Name, Aux2RateControlMismatch ? rateMode : "", divider, Aux2KeyframeMismatch ? keyframe : "");
                }
                else
                {
                    Aux2ToolTipText = "";
                }
            }
            else
            {
                Aux2KeyframeMismatch = false;
                Aux2RateControlMismatch = false;
            }
        }

        /// <summary>
        /// The constructor subscribes the copy to the controllers and sets defaults, then every
        /// dictionary entry is copied over them with the same Identifier; the copied values are the
        /// same object references.
        /// </summary>
        public StreamConnectionPreset Clone()
        {
            StreamConnectionPreset preset = new StreamConnectionPreset(Plugin, Identifier);

            foreach (KeyValuePair<string, object> kvp in m_DictonaryValues)
            {
                preset.m_DictonaryValues.AddOrUpdate(kvp.Key, kvp.Value);
            }

            preset.PluginChannelCollection = new ObservableCollection<PluginChannel>(PluginChannelCollection);

            return preset;
        }

        /// <summary>
        /// Copies the other preset's dictionary into this one and raises a change notification for
        /// each key, so IsSelected and IsBrowserOpen also fire their events.
        /// </summary>
        public void Clone(ref StreamConnectionPreset preset)
        {
            foreach (KeyValuePair<string, object> kvp in preset.m_DictonaryValues)
            {
                m_DictonaryValues.AddOrUpdate(kvp.Key, kvp.Value);
                NotifyPropertyChanged(kvp.Key);
            }
        }

        /// <summary>
        /// Shared by Autoconfigure, Authenticate and Deauthorize to clear the earlier result.
        /// </summary>
        private void ResetAuthenticationState()
        {
            IsAuthenticated = false;
            IsAuthenticating = false;
            HasError = false;
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// Calls the base notification first, then raises the extra events; the nested "CanSelect"
        /// notification matches no branch, so the recursion stops there.
        /// </summary>
        protected override void NotifyPropertyChanged(string propertyName)
        {
            base.NotifyPropertyChanged(propertyName);

            if (string.Compare(propertyName, "IsSelected") == 0)
            {
                NotifyPropertyChanged(nameof(CanSelect));

                IsSelectedChanged?.Invoke(
                    this,
                    EventArgs.Empty);
            }
            else if (string.Compare(propertyName, "IsBrowserOpen") == 0)
            {
                IsBrowserOpenChanged?.Invoke(
                    this,
                    new BoolSelectionChangedEventArgs(IsBrowserOpen));
            }
            else if (string.Compare(propertyName, "MultiChannelEnabled") == 0)
            {
                NotifyPropertyChanged("CanSelect");
            }
        }

        /// <summary>
        /// Builds a preset for a plugin, or returns null without one. An empty identifier is
        /// replaced by a new Guid whose first eight hex characters are the plugin's: for example, a
        /// random "1a2b3c4d-…" with plugin "aaaaaaaa-…" becomes "aaaaaaaa-…".
        /// </summary>
        public static StreamConnectionPreset CreatePreset(Plugin plugin, Guid identifier = default(Guid), bool mdsOnly = false, bool isSelected = false)
        {
            Guid guid = identifier;

            StreamConnectionPreset preset = null;
            if (plugin != null)
            {
                if (guid == Guid.Empty)
                {
                    string tempGuidStr = Guid.NewGuid().ToString();
                    string pluginIdStr = plugin.Identifier.ToString();

                    string newGuidStr = tempGuidStr.Replace(tempGuidStr.Substring(0, 8), pluginIdStr.Substring(0, 8));
                    guid = new Guid(newGuidStr);
                }

                preset = new StreamConnectionPreset(plugin, guid);

                // The plugin initializes the preset before MDSOnly and the slot are set, so it
                // sees the constructor defaults.
                plugin.InitializeConnection(preset);

                if (plugin.MDSOnly || mdsOnly)
                {
                    preset.MDSOnly = true;
                }

                // Goes through the IsSelectedForMain setter, so its guard, cascade and apply step
                // run; false on a new preset changes nothing.
                preset.IsSelectedForMain = isSelected;
            }

            return preset;
        }

        /// <summary>
        /// Starts with a new plugin-prefixed Guid; LoadState replaces it when the element carries a
        /// valid id.
        /// </summary>
        public static StreamConnectionPreset CreatePreset(Plugin plugin, XElement element)
        {
            StreamConnectionPreset preset = null;
            if (plugin != null)
            {
                string tempGuidStr = Guid.NewGuid().ToString();
                string pluginIdStr = plugin.Identifier.ToString();

                string newGuidStr = tempGuidStr.Replace(tempGuidStr.Substring(0, 8), pluginIdStr.Substring(0, 8));
                Guid guid = new Guid(newGuidStr);

                preset = new StreamConnectionPreset(plugin, guid);

                plugin.InitializeConnection(preset);

                preset.LoadState(element);

                if (plugin.IsFacebook)
                {
                    preset.AlternateBroadcastURL = string.Empty;
                }

                if (plugin.MDSOnly)
                {
                    preset.MDSOnly = true;
                }
            }

            return preset;
        }

        /// <summary>
        /// Mirrors the browser's open state into IsBrowserOpen, which raises IsBrowserOpenChanged.
        /// </summary>
        public void OnBrowserOpenChanged(object sender, OAuthBrowser.OAuthBrowser.BoolSelectionChangedEventArgs e)
        {
            IsBrowserOpen = e.NewValue;
        }

        /// <summary>
        /// Builds "{folder}/{name}.mp4", moves to " (1)", " (2)" and so on while such a file
        /// exists, and then checks that the path parses as an absolute Uri. For example, with
        /// RecordPath "C:\Rec" and an existing clip.mp4 it tries "clip (1).mp4". Any exception from
        /// the path calls gives false.
        /// </summary>
        private bool IsValidFilePath(string filename)
        {
            // Null, empty or whitespace-only names fail at once.
            if (string.IsNullOrEmpty(filename) || string.IsNullOrWhiteSpace(filename))
            {
                return false;
            }

            const string format = "mp4";
            string name = !string.IsNullOrEmpty(filename) ? filename : $"VideoFile_{DateTime.Now.ToFileTime()}";
            string folderPath = string.IsNullOrEmpty(RecordPath) ? _default_path : RecordPath;

            int fileCount = 1;

            try
            {
                string path = Path.GetFullPath($"{folderPath}/{name}.{format}");

                while (File.Exists(path))
                {
                    path = Path.GetFullPath($"{folderPath}/{name} ({fileCount++}).{format}");
                }

                return Uri.TryCreate(path, UriKind.Absolute, out _);
            }
            catch { }

            return false;
        }

        private bool ContainsDataLinkKey(string name)
        {
            // True only for a positive even count of '%': "a%b%c%d%" has 4 and passes, while "%x"
            // has 1 and fails. A null name throws here.
            var count = name.Where(chr => chr == '%').Count();
            return (count != 0 && (count % 2) == 0);
        }
    }
}
