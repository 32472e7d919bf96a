/*
 * Models one switcher input column: its names, its type-derived flags, and the live router or IP
 * source currently feeding it. Names, the comment, the external-name flag, the router source name
 * and the tally macro settings are saved through the session handler under keys ending in
 * ColumnIndex, and LoadSerializedData restores them during construction. Name and comment changes
 * are mirrored to shortcut state keyed by the lowercased Id, and shortcut values coming in are
 * routed back to the matching property or field. The displayed long and short names are computed:
 * while the external-name flag is on, a router or IP source name can replace the stored custom
 * name. Changes are announced through PropertyChanged and several dedicated events.
 */
using Components.UI.Config;
using Components.UI.Shortcuts;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Constants;
using Framework.UI.Localization;
using Components.UI.Switcher.Interfaces.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Framework.UI.Video;
using Components.UI.Services.Interfaces.Entities;
using System.Windows.Input;
using System.Linq;
using Framework.UI.Video.AutoColor;

namespace Components.UI.Switcher
{
    using Shortcuts = Components.UI.Shortcuts.Shortcuts;

    public sealed class Column : IColumn, ISource, INotifyPropertyChanged
    {
        /// <summary>
        /// Both feature flags are read once, when the type is first used, and compared ordinally
        /// and case-sensitively. Only the exact setting "true" turns a flag on; "True" or "TRUE"
        /// leaves it off. A later change to the setting has no effect for the life of the process.
        /// </summary>
        static public bool IpSourceNameUsesCategory = string.Equals(FrameWork.Versions.CLR.Access.Setting("/features/iso_category_labels"), "true");
        static public bool UseZalviriaCrossPointNames = string.Equals(FrameWork.Versions.CLR.Access.Setting("/features/use_zalviria_crosspoint_names"), "true");

        #region Private Members
        private readonly string m_default_long_name;
        private readonly string m_default_short_name;
        /// <summary>
        /// Consulted by AnswersToName. The Aliases setter replaces the list reference, so a list a
        /// caller passes in is shared, not copied.
        /// </summary>
        private List<string> _Aliases = new List<string>();
        private string m_response_name;
        private string m_command_name;
        /// <summary>
        /// Its setter compares on the caller's thread but queues the store and the notification
        /// through BeginInvokeIfNecessary.
        /// </summary>
        private bool _isExternalSourceBlack;
        private ColumnType _type;
        private IInput m_input = null;
        private string _Id;
        private string _CurrentRouterSourceName = "";
        private string _CurrentIpSourceName = "";
        private string _CurrentIpSourceAddress = "";
        private string _CurrentIpSourceFullName = "";
        private bool _IsConnectedToRouter;
        private bool _IsExternalSourceCaptureApp;
        private bool _IsIpCameraSource;
        private List<int> _AudioNums = new List<int>();
        private bool _UseExternalNameForLongName;
        private string m_comment = "";
        private string _CustomLongName;
        private string _CustomShortName;
        private Components.UI.VideoControls.FBBinDataItem _BufferDataItem;
        /// <summary>
        /// Only code in the same assembly can assign the DDR physical source numbers, because the
        /// public DdrSourceA and DdrSourceB properties are read-only. CurrentPhysicalSource picks
        /// one of the two.
        /// </summary>
        internal int? _DdrSourceA;
        internal int? _DdrSourceB;
        /// <summary>
        /// Starts as None. The constructor moves DDR columns to SourceA.
        /// </summary>
        private ActiveSource _DdrActiveSource = ActiveSource.None;
        #endregion

        #region Public Events
        public event EventHandler<StringChangedEventArgs> PreviewShortNameChanged;
        public event EventHandler<StringChangedEventArgs> PreviewLongNameChanged;
        public event EventHandler<StringChangedEventArgs> UseExternalNameForLongNameChanged;
        public event EventHandler LongNameChanged;
        public event EventHandler ShortNameChanged;
        public event EventHandler CurrentIpSourceNameChanged;
        public event EventHandler CurrentIpSourceAddressChanged;
        public event EventHandler CurrentIpSourceFullNameChanged;
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler OnExtInputSourceChanged;
        public event EventHandler DdrActiveSourceChanged;
        #endregion

        #region Public Properties
        public string DefLongName
        {
            get { return m_default_long_name; }
        }

        public string DefShrtName
        {
            get { return m_default_short_name; }
        }

        public bool IsExternalSourceBlack
        {
            get { return _isExternalSourceBlack; }
            set
            {
                // The store may not have happened yet when this setter returns, so the getter can
                // still return the old value. Two quick sets of the same new value can both pass
                // this check and queue two updates.
                if (_isExternalSourceBlack != value)
                {
                    Framework.UI.NetUtilities.BeginInvokeIfNecessary(() =>
                    {
                        _isExternalSourceBlack = value;
                        NotifyPropertyChanged("IsExternalSourceBlack");
                    });
                }
            }
        }

        public string Id
        {
            get { return _Id; }
        }

        public List<string> Aliases
        {
            get { return _Aliases; }
            set { _Aliases = value; }
        }

        public bool IsIPSource { get; private set; }

        public bool IsConnectedToRouter
        {
            get { return _IsConnectedToRouter; }
            set
            {
                // The three custom-name notifications are needed because CustomLongName and
                // CustomShortName prefer the router name only while connected. A connection change
                // alone can therefore change what they return.
                if (_IsConnectedToRouter != value)
                {
                    _IsConnectedToRouter = value;
                    NotifyPropertyChanged("IsConnectedToRouter");
                    //if UseExternalNameForLongName is set to true we need to refresh custom names
                    NotifyPropertyChanged("CustomLongName");
                    NotifyPropertyChanged("CustomLongNameWithLeadingSpace");
                    NotifyPropertyChanged("CustomShortName");
                }
            }
        }

        public bool IsExternalSourceCaptureApp
        {
            get { return _IsExternalSourceCaptureApp; }
            set
            {
                if (_IsExternalSourceCaptureApp != value)
                {
                    _IsExternalSourceCaptureApp = value;
                    NotifyPropertyChanged("IsExternalSourceCaptureApp");

                    if (OnExtInputSourceChanged != null)
                        OnExtInputSourceChanged(this, new EventArgs());
                }
            }
        }

        public bool IsIpCameraSource
        {
            get { return _IsIpCameraSource; }
            set
            {
                if (_IsIpCameraSource != value)
                {
                    _IsIpCameraSource = value;
                    NotifyPropertyChanged("IsIpCameraSource");
                }
            }
        }

        public string CurrentRouterSourceName
        {
            get { return _CurrentRouterSourceName; }
            set
            {
                // A null value is ignored only while no name is stored. Otherwise any ordinal
                // change is stored, persisted under CurrentRouterSourceName_ plus ColumnIndex, and
                // refreshes the computed names.
                if (value != null || !string.IsNullOrEmpty(this._CurrentRouterSourceName))
                {
                    if (!string.Equals(_CurrentRouterSourceName, value, StringComparison.Ordinal))
                    {
                        _CurrentRouterSourceName = value;
                        // Writing the backing field directly marks the column connected without
                        // raising an IsConnectedToRouter notification.
                        _IsConnectedToRouter = true;
                        NotifyPropertyChanged("CurrentRouterSourceName");
                        //if UseExternalNameForLongName is set to true we need to update longname and shortname
                        NotifyPropertyChanged("CustomLongName");
                        NotifyPropertyChanged("CustomLongNameWithLeadingSpace");
                        NotifyPropertyChanged("CustomShortName");
                        SessionHandler.GetSessionHandler().SetAttribute("CurrentRouterSourceName_" + ColumnIndex, _CurrentRouterSourceName);
                    }
                }
            }
        }

        public bool UseExternalNameForLongName
        {
            get { return _UseExternalNameForLongName; }
            set
            {
                if (_UseExternalNameForLongName != value)
                {
                    // The previous computed long name must be captured before the flag flips,
                    // because the CustomLongName getter reads the flag.
                    string previousValue = this.CustomLongName;
                    _UseExternalNameForLongName = value;
                    // bool.ToString gives "True" or "False". LoadSerializedData compares the
                    // stored text against bool.TrueString to read the flag back.
                    SessionHandler.GetSessionHandler().SetAttribute("UseExternalNameForLongName_" + ColumnIndex, _UseExternalNameForLongName.ToString());
                    NotifyPropertyChanged("UseExternalNameForLongName");
                    NotifyPropertyChanged("CustomLongName");
                    NotifyPropertyChanged("CustomLongNameWithLeadingSpace");
                    NotifyPropertyChanged("CustomShortName");
                    if (UseExternalNameForLongNameChanged != null)
                    {
                        StringChangedEventArgs args = new StringChangedEventArgs(previousValue, _CustomLongName);
                        UseExternalNameForLongNameChanged(this, args);
                    }

                    // Shortcut support
                    Shortcuts.GetShortcuts().SendShortcutToMacro(Id + "_use_external_name", value);
                }
            }
        }

        public string CurrentIpSourceName
        {
            get { return _CurrentIpSourceName; }
            set
            {
                // The IP source name is the second choice in both computed names, so a change here
                // also refreshes them.
                if (!string.Equals(_CurrentIpSourceName, value, StringComparison.Ordinal))
                {
                    _CurrentIpSourceName = value;
                    NotifyPropertyChanged("CurrentIpSourceName");
                    NotifyPropertyChanged("CustomLongName");
                    NotifyPropertyChanged("CustomLongNameWithLeadingSpace");
                    NotifyPropertyChanged("CustomShortName");
                    if (CurrentIpSourceNameChanged != null)
                        CurrentIpSourceNameChanged(this, new EventArgs());
                }
            }
        }

        public string CurrentIpSourceAddress
        {
            get { return _CurrentIpSourceAddress; }
            set
            {
                if (!string.Equals(_CurrentIpSourceAddress, value, StringComparison.Ordinal))
                {
                    // NotifyPropertyChanged filters out this property name. Listeners learn of
                    // address changes only through CurrentIpSourceAddressChanged.
                    _CurrentIpSourceAddress = value;
                    NotifyPropertyChanged("CurrentIpSourceAddress");
                    if (CurrentIpSourceAddressChanged != null)
                        CurrentIpSourceAddressChanged(this, new EventArgs());
                }
            }
        }

        public string CurrentIpSourceFullName
        {
            get { return _CurrentIpSourceFullName; }
            set
            {
                if (!string.Equals(_CurrentIpSourceFullName, value, StringComparison.Ordinal))
                {
                    _CurrentIpSourceFullName = value;
                    NotifyPropertyChanged("CurrentIpSourceFullName");
                    if (CurrentIpSourceFullNameChanged != null)
                        CurrentIpSourceFullNameChanged(this, new EventArgs());
                }
            }
        }

        public string CustomLongName
        {
            get
            {
                // With the flag on, the result is picked in order: the router name if connected
                // and non-empty, then the IP source name if non-empty, then the stored custom
                // name. Example: while connected with router name "VTR 2" and IP name "Cam A", it
                // returns "VTR 2"; after the connection drops it returns "Cam A"; if both are
                // empty it returns the custom name.
                if (_UseExternalNameForLongName)
                {
                    if (_IsConnectedToRouter && !string.IsNullOrEmpty(_CurrentRouterSourceName))
                    {
	                    return _CurrentRouterSourceName; //Router
	                }

                    if (!string.IsNullOrEmpty(_CurrentIpSourceName))
                    {
	                    return _CurrentIpSourceName; //Ip source
	                }

                    return _CustomLongName;
                }

                return _CustomLongName;
            }
            set
            {
                // A preview handler can veto the change by setting Cancel, before anything is
                // stored. The old value it sees is the stored custom name, not the computed one.
                if (PreviewLongNameChanged != null)
                {
                    StringChangedEventArgs args = new StringChangedEventArgs(_CustomLongName, value);
                    PreviewLongNameChanged(this, args);
                    if (args.Cancel)
                        return;
                }
                // Only an ordinal change is persisted, pushed to shortcut state, and refreshes the
                // datalink and the page. LongNameChanged fires last, after the new value is
                // already visible.
                if (!string.Equals(_CustomLongName, value, StringComparison.Ordinal))
                {
                    _CustomLongName = value;
                    SessionHandler.GetSessionHandler().SetAttribute("CustomLongName_" + ColumnIndex, _CustomLongName);

                    Shortcuts.GetShortcuts().SetState(_Id.ToLower() + "_long_name", _CustomLongName);

                    NotifyPropertyChanged("CustomLongName");
                    NotifyPropertyChanged("CustomLongNameWithLeadingSpace");

                    Switcher.UpdateSwitcherDatalink();
                    Switcher.UpdatePage();

                    if (LongNameChanged != null)
                    {
                        LongNameChanged(this, new EventArgs());
                    }
                }
            }
        }

        // Database clients like to presume that values will begin with a space.
        public string CustomLongNameWithLeadingSpace
        {
            // A null long name yields a single space.
            get { return " " + CustomLongName; }
        }

        public string CustomShortName
        {
            get
            {
                // An external name is used only if it splits on whitespace into at least two
                // tokens, each at most four characters long; otherwise the stored custom short
                // name is returned. Example: "CAM 1" qualifies. "CAM1" has only one token and
                // "Studio Cam" has a six-character token, so both fall back.
                if (_UseExternalNameForLongName)
                {
                    bool isValidShortName = true;
                    String name = null;
                    if (_IsConnectedToRouter && !string.IsNullOrEmpty(_CurrentRouterSourceName))
                        name = _CurrentRouterSourceName; //Router
                    else if (!string.IsNullOrEmpty(_CurrentIpSourceName))
                        name = _CurrentIpSourceName; //Ip source

                    if (!string.IsNullOrEmpty(name))
                    {
                        // String.Split with no arguments splits on any whitespace. Consecutive
                        // spaces yield empty tokens, which pass the length test and count toward
                        // the two-token minimum: "A  B" gives three tokens.
                        string[] tokenList = name.Split();
                        if (tokenList.Length < 2)
                            isValidShortName = false;
                        foreach (string token in tokenList)
                        {
                            if (token.Length > 4)
                                isValidShortName = false;
                        }
                    }
                    else
                        isValidShortName = false;

                    if (!isValidShortName)
                        return _CustomShortName;
                    else
                        return name;
                }

                else
                {
                    return _CustomShortName;
                }
            }
            set
            {
                // As with the long name, a preview handler can veto the change, and it sees the
                // raw value before any trimming.
                if (PreviewShortNameChanged != null)
                {
                    StringChangedEventArgs args = new StringChangedEventArgs(_CustomShortName, value);
                    PreviewShortNameChanged(this, args);
                    if (args.Cancel)
                        return;
                }
                // The comparison uses the raw value, but the stored name may have been cut or had
                // a space inserted. Sending the same long input again compares unequal and
                // persists and re-notifies the identical result.
                if (!string.Equals(_CustomShortName, value, StringComparison.Ordinal))
                {
                    // The value must be non-null, since Contains is called on it.
                    // OnChangeShortName drops null values before calling this setter.
                    string shortName = value;
                    // Names containing a space are cut to 11 characters. Names without one are cut
                    // to 10 characters and split after the fifth. Example: "LongCameraName"
                    // becomes "LongCamera" and then "LongC amera", while "Cam1" is kept as is.
                    if (shortName.Contains(" "))
                    {
                        if (shortName.Length > 11)
                            shortName = shortName.Substring(0, 11);
                    }
                    else
                    {
                        if (shortName.Length > 10)
                            shortName = shortName.Substring(0, 10);
                        if (shortName.Length > 5)
                            shortName = shortName.Insert(5, " ");
                    }
                    _CustomShortName = shortName;
                    SessionHandler.GetSessionHandler().SetAttribute("CustomShortName_" + ColumnIndex, _CustomShortName);
                    Shortcuts.GetShortcuts().SetState(_Id.ToLower() + "_short_name", _CustomShortName);
                    NotifyPropertyChanged("CustomShortName");
                    if (ShortNameChanged != null)
                    {
                        ShortNameChanged(this, new EventArgs());
                    }
                    // Unlike the long name, a short-name change refreshes the page but not the
                    // switcher datalink.
                    Switcher.UpdatePage();
                }
            }
        }

        public List<int> AudioNums
        {
            get { return _AudioNums; }
            set { _AudioNums = value; }
        }

        public int AudioNum
        {
            // Example: for the list [5, 6] this gives 5; for an empty list it gives -1.
            get { return _AudioNums.Count <= 0 ? -1 : _AudioNums[0]; }
        }

        public string Comment
        {
            get { return m_comment; }

            set
            {
                // Same path as the long name: persist, push to shortcut state, notify, then
                // refresh the datalink. An equal value does nothing.
                if (!string.Equals(m_comment, value, StringComparison.Ordinal))
                {
                    m_comment = value;
                    SessionHandler.GetSessionHandler().SetAttribute("Comment_" + ColumnIndex, m_comment);
                    Shortcuts.GetShortcuts().SetState(_Id.ToLower() + "_comment", m_comment);
                    NotifyPropertyChanged("Comment");
                    Switcher.UpdateSwitcherDatalink();
                }
            }
        }
        
        public string ResponseName
        {
            get { return m_response_name; }
        }

        public string CommandName
        {
            get { return m_command_name; }
        }

        public string DefaultName
        {
            get { return m_default_short_name; }
        }

        public IInput Input
        {
            get
            {
                return m_input;
            }
            set
            {
                // The value must not be null, because the next line reads from it.
                m_input = value;

                // Each macro's settings are restored from session keys built from its trigger and
                // ColumnIndex. The handler then saves any later edit under the same keys.
                if (m_input.InputTallyMacrosS != null)
                {
                    foreach(KeyValuePair<InputTallyMacros.InputTallyMacrosTriggers, InputTallyMacros> kvp in m_input.InputTallyMacrosS)
                    {
                        // Only an exact "True" string reads as true, so missing values restore as
                        // false.
                        kvp.Value.IsEnabledGlobally = 
                            (bool.TrueString == SessionHandler.GetSessionHandler().GetAttribute("IsEnabledGlobally." + kvp.Key + "." + ColumnIndex));
                        kvp.Value.IsEnabled =
                            (bool.TrueString == SessionHandler.GetSessionHandler().GetAttribute("IsEnabled" + kvp.Key + "." + ColumnIndex));
                        kvp.Value.SelectedOnEvent =
                            (string)SessionHandler.GetSessionHandler().GetAttribute("SelectedOnEvent" + kvp.Key + "." + ColumnIndex);
                        kvp.Value.SelectedOffEvent = 
                            (string)SessionHandler.GetSessionHandler().GetAttribute("SelectedOffEvent" + kvp.Key + "." + ColumnIndex);

                        kvp.Value.InputTallyMacroChanged += InputTallyMacroChanged;
                    }

                    // True when any macro is enabled both locally and globally, or when hotspots
                    // are enabled.
                    m_input.AreAnyTallyEventsEnabled =
                        m_input.InputTallyMacrosS.Values.Any( ITM => { return ITM.IsEnabled && ITM.IsEnabledGlobally; })
                        || m_input.HotspotsEnabled;
                }
            }
        }

        string ISource.Title
        {
            // Consumers of ISource see the computed short name, so an external source name can
            // appear here.
            get { return CustomShortName; }
        }

        public ISourceCategory SourceCategory { get; set; }

        public SourceUsage SourceUsage { get; private set; }

        public Components.UI.VideoControls.FBBinDataItem BufferDataItem
        {
            get { return _BufferDataItem; }
            set
            {
                // Uses reference comparison, so assigning a different but equal item still raises
                // a notification.
                if (!ReferenceEquals(_BufferDataItem, value))
                {
                    _BufferDataItem = value;
                    NotifyPropertyChanged("BufferDataItem");
                }
            }
        }

        string IColumn.ShortName
        {
            get { return CustomShortName; }
        }

        string IColumn.LongName
        {
            get { return CustomLongName; }
        }
        #endregion

        #region Constructors
        public Column(string internal_name, string long_name, string short_name, ColumnType type, int switcherNum, string switcherModuleId, string responseName = null, string commandName = null, string[] aliases = null, bool isIPSource = false)
        {
            Params = new Dictionary<string, object>();

            // ColumnIndex must be set before LoadSerializedData, since every session key it reads
            // ends with ColumnIndex.
            this.ColumnIndex = switcherNum;
            _Id = internal_name;
            _CustomLongName = long_name;
            m_default_long_name = long_name;
            _CustomShortName = short_name;
            m_default_short_name = short_name;

            // Example: a switcherModuleId of "3" becomes "v3" for DDR, VirtualInput,
            // ProgrammableVirtualInput or Previews, and stays "3" for other types. A null or empty
            // id gives "-1".
            SwitcherModuleId = string.IsNullOrEmpty(switcherModuleId)
                                   ? "-1"
                                   : (   type == ColumnType.DDR
                                         || type == ColumnType.VirtualInput
                                         || type == ColumnType.ProgrammableVirtualInput
                                         || type == ColumnType.Previews
                                        )
                                         ? "v" + switcherModuleId
                                         : switcherModuleId;
            // Converts the raw argument, not the prefixed id. A null argument gives 0, an empty
            // string gives -1, and a non-numeric id throws.
            SwitcherInputNumber = switcherModuleId == string.Empty ? -1 : Convert.ToInt32(switcherModuleId);

            // The Type setter already computes SourceUsage, and the explicit call below computes
            // it again.
            Type = type;

            // The name fields already hold the defaults, so the LoadDefault calls inside this
            // method reach the setters' equality checks and store nothing. No preview handlers are
            // attached yet to intervene.
            LoadSerializedData();

            m_response_name = responseName;
            m_command_name = commandName;

            UpdateSourceUsage();

            _simInpData = null;
            _progSimInpData = null;
            if (type == ColumnType.DDR)
            {
                // The change from None to SourceA raises DdrActiveSourceChanged, but nothing can
                // be subscribed yet.
                DdrActiveSource = ActiveSource.SourceA;
            }
            
            if( aliases != null )
	            foreach(string a_alias in aliases)
		            _Aliases.Add(a_alias);
            
            IsIPSource = isIPSource;
            if (isIPSource)
            {
                // The callback runs when ISourceService becomes available. It fills the IP fields
                // from the source currently on this column's switcher index, then subscribes
                // IpSourceChanged for later updates.
                ServiceResolver.AddServiceNotifier<ISourceService>((service) =>
                {
                    var notifier = ServiceResolver.ResolveService<ISourceService>()
                                                  .GetNotifierForExternalInputViewModel("Video");


                    var source = notifier.GetSourceOnSwitcher(ColumnIndex);

                    if( source != null )
                    {
                        CurrentIpSourceAddress = source.URL;
                        CurrentIpSourceFullName = source.Name;

                        // Example: "HOST (Camera 1)" splits into "HOST ", "Camera 1" and "", three
                        // parts, so "Camera 1" is used. A label with no brackets, or with two
                        // bracket pairs, is used whole. When IpSourceNameUsesCategory is on, the
                        // category is used instead.
                        var openBracketSplits = source.DisplayItemLabel.Split('(', ')');

                        if (IpSourceNameUsesCategory)
                        {
                            CurrentIpSourceName = source.DisplayCategory;
                        }
                        else if (openBracketSplits.Length == 3)
                        {
                            CurrentIpSourceName = openBracketSplits[1];
                        }
                        else
                        {
                            CurrentIpSourceName = source.DisplayItemLabel;
                        }
                    }
                    notifier.SourceChanged += IpSourceChanged;
                });
            }
            // The handlers are attached and the restored names and comment are published, so other
            // software sees the current values from the start. No initial state is published for
            // the external-name key.
            if(ListensToShortcuts)
            {
                Shortcuts.GetShortcuts().AttachToShortcut(_Id.ToLower() + "_long_name", OnChangeLongName);
                Shortcuts.GetShortcuts().AttachToShortcut(_Id.ToLower() + "_short_name", OnChangeShortName);
                Shortcuts.GetShortcuts().SetState(_Id.ToLower() + "_long_name", _CustomLongName);
                Shortcuts.GetShortcuts().SetState(_Id.ToLower() + "_short_name", _CustomShortName);

                Shortcuts.GetShortcuts().AttachToShortcut(_Id.ToLower() + "_comment", OnChangeComment);
                Shortcuts.GetShortcuts().SetState(_Id.ToLower() + "_comment", m_comment);

                Shortcuts.GetShortcuts().AttachToShortcut(_Id.ToLower() + "_use_external_name", OnUseExternalName);
            }
        }
        #endregion

        #region Public Methods

        public bool AnswersToName(string nameParam)
        {
          // Matching is case-insensitive through ToLower, aliases are checked before Id, and null
          // aliases are skipped. nameParam must be non-null.
          foreach (string currentAlias in _Aliases)
          {
            if (currentAlias != null && currentAlias.ToLower().Equals(nameParam.ToLower()))
            {
              return true;
            }
          }

          return this.Id.ToLower().Equals(nameParam.ToLower());
        }

        public void ResetAllNames()
        {
            // The defaults go through the setters, so they are persisted and broadcast. The
            // comment is stored as empty, and LoadSerializedData treats an empty stored comment as
            // missing, so the next construction shows the localized placeholder again.
            LoadDefaultLongName();
            LoadDefaultShortName();
            Comment = "";
        }

        public System.Windows.Input.ICommand ResetCommand
        {
            // Returns a new command object on every read.
            get { return new Framework.UI.Commands.DelegateCommand(ResetAllNames); }
        }

        public bool ListensToShortcuts
        {
            get
            {
                // Raw DDR, Previews and Audio columns, and the column whose Id is "Black" in any
                // case, attach no shortcut handlers. The setters still push state for them.
                return Type != ColumnType.RawDdr
                       && Type != ColumnType.Previews
                       && Type != ColumnType.Audio
                       && !string.Equals(Id, "Black", StringComparison.OrdinalIgnoreCase);
            }
        }
        #endregion

        #region Protected Methods
        void NotifyPropertyChanged(string property)
        {
            // This filter is why address changes never reach PropertyChanged.
            if (!string.Equals("CurrentIpSourceAddress", property, StringComparison.OrdinalIgnoreCase)
                    && PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion

        #region Private Methods
        public void LoadDefaultLongName()
        {
            // Goes through the setter, so the default is persisted, pushed to shortcuts and
            // announced like any other change.
            CustomLongName = m_default_long_name;
        }

        public void LoadDefaultShortName()
        {
            CustomShortName = m_default_short_name;
        }

        public Int32 ColumnIndex { get; set; }

        public ColumnType Type
        {
            get { return this._type; }
            set
            {
                this._type = value;
                this.UpdateSourceUsage();
            }
        }

        public SwitcherType SwitcherType
        {
            get
            {
              ColumnType type = this.Type;
              // Uses the same four types as IsSimulated and as the "v" prefix in the constructor,
              // so these three places must change together.
              return type == ColumnType.DDR || 
                     type == ColumnType.VirtualInput || 
                     type == ColumnType.ProgrammableVirtualInput || 
                     type == ColumnType.Previews ? 
                     SwitcherType.Simulated : 
                     SwitcherType.Physical;
            }
        }

        public bool IsSimulated
        {
            get { return Type == ColumnType.VirtualInput || Type == ColumnType.ProgrammableVirtualInput || Type == ColumnType.DDR || Type == ColumnType.Previews; }
        }

        public bool IsUserDdr
        {
            get { return Type == ColumnType.DDR || Type == ColumnType.PhysicalDdr; }
        }

        public ActiveSource DdrActiveSource
        {
            get { return _DdrActiveSource; }
            set
            {
                // CurrentPhysicalSource is derived from this value, so it is announced with it.
                if (value != _DdrActiveSource)
                {
                    _DdrActiveSource = value;
                    NotifyPropertyChanged("DdrActiveSource");
                    NotifyPropertyChanged("CurrentPhysicalSource");
                    if (DdrActiveSourceChanged != null)
                        DdrActiveSourceChanged(this, EventArgs.Empty);
                }
            }
        }

        public int? DdrSourceA
        {
            get { return _DdrSourceA; }
        }

        public int? DdrSourceB
        {
            get { return _DdrSourceB; }
        }

        public int? CurrentPhysicalSource
        {
            // SourceB selects B. SourceA and None both select A.
            get { return DdrActiveSource == ActiveSource.SourceB ? _DdrSourceB : _DdrSourceA; }
        }

        SimulatedInputData _simInpData;

        public SimulatedInputData SimInpData
        {
            get { return _simInpData; }
            set { _simInpData = value; }
        }

        ProgSimulatedInputData _progSimInpData;

        public ProgSimulatedInputData ProgSimInpData
        {
            get { return _progSimInpData; }
            set { _progSimInpData = value; }
        }

        public string SwitcherModuleId { get; private set; }

        public int? SwitcherInputNumber { get; private set; }

        /// <summary>
        /// The constructor creates an empty dictionary, and nothing in this class adds entries.
        /// </summary>
        public IDictionary<string, Object> Params { get; private set; }

        bool _hasNDIOutput;
        public bool HasNDIOutput { get { return _hasNDIOutput; } }
        /// <summary>
        /// A one-way switch: nothing here turns the flag off again.
        /// </summary>
        public void EnableNDIOutput()
        { _hasNDIOutput = true; }

        void LoadSerializedData()
        {
            // For each name the stored session value wins. Next, if the crosspoint flag is on, the
            // channel name from VerdiCrosspointConfig is used. Otherwise the default stays.
            if (!string.IsNullOrEmpty(SessionHandler.GetSessionHandler().GetAttribute("CustomLongName_" + ColumnIndex)))
                _CustomLongName = SessionHandler.GetSessionHandler().GetAttribute("CustomLongName_" + ColumnIndex);
            else if (UseZalviriaCrossPointNames)
            {
                string vcn = VerdiCrosspointConfig.GetVideoChannelName(ColumnIndex);
                if (!string.IsNullOrEmpty(vcn))
                    _CustomLongName = vcn;
                else
                    LoadDefaultLongName();
            }
            else
                LoadDefaultLongName();
            if (!string.IsNullOrEmpty(SessionHandler.GetSessionHandler().GetAttribute("CustomShortName_" + ColumnIndex)))
                _CustomShortName = SessionHandler.GetSessionHandler().GetAttribute("CustomShortName_" + ColumnIndex);
            else if (UseZalviriaCrossPointNames)
            {
                // The same channel name fills both the long and the short name.
                string vcn = VerdiCrosspointConfig.GetVideoChannelName(ColumnIndex);
                if (!string.IsNullOrEmpty(vcn))
                    _CustomShortName = vcn;
                else
                    LoadDefaultShortName();
            }
            else
                LoadDefaultShortName();
            if (!string.IsNullOrEmpty(SessionHandler.GetSessionHandler().GetAttribute("CurrentRouterSourceName_" + ColumnIndex)))
            {
                _CurrentRouterSourceName = SessionHandler.GetSessionHandler().GetAttribute("CurrentRouterSourceName_" + ColumnIndex);
                // The connection flag is restored only from a non-empty stored router name.
                // IsConnectedToRouter otherwise starts false.
                if (!string.IsNullOrEmpty(_CurrentRouterSourceName))
                    _IsConnectedToRouter = true;
            }
            else
            {
                _CurrentRouterSourceName = string.Empty;
            }
            if (!string.IsNullOrEmpty(SessionHandler.GetSessionHandler().GetAttribute("Comment_" + ColumnIndex)))
                m_comment = SessionHandler.GetSessionHandler().GetAttribute("Comment_" + ColumnIndex);
            else
                m_comment = LocalizedString.GetStringResource("EnterACommentFor") + " " + m_default_long_name;

            // Only an exact stored "True" turns the flag on.
            _UseExternalNameForLongName = (bool.TrueString == SessionHandler.GetSessionHandler().GetAttribute("UseExternalNameForLongName_" + ColumnIndex));
        }

        /// <summary>
        /// changes the long name of the source from other software.
        /// </summary>
        void OnChangeLongName(object sender, ShortcutEventArgs e)
        {
            // A value that is not a string reaches the setter as null.
            CustomLongName = e.Value as string;
        }

        /// <summary>
        /// changes the short name of the source from other software.
        /// </summary>
        void OnChangeShortName(object sender, ShortcutEventArgs e)
        {
            string shortName = e.Value as string;
            // Drops null values, since the CustomShortName setter calls Contains on its value.
            if (shortName != null)
                CustomShortName = shortName;
        }

        void OnChangeComment(object sender, ShortcutEventArgs e)
        {
            // Writes the field directly, so there is no equality check and no datalink refresh. A
            // value that is not a string is stored as null.
            m_comment = e.Value as string;
            SessionHandler.GetSessionHandler().SetAttribute("Comment_" + ColumnIndex, m_comment);
            Shortcuts.GetShortcuts().SetState(_Id.ToLower() + "_comment", m_comment);
            NotifyPropertyChanged("Comment");
        }

        void InputTallyMacroChanged(object sender, EventArgs e)
        {
            // Any change to one macro saves the settings of all macros on the input.
            if (m_input.InputTallyMacrosS != null)
            {
                foreach (KeyValuePair<InputTallyMacros.InputTallyMacrosTriggers, InputTallyMacros> kvp in m_input.InputTallyMacrosS)
                {
                    SessionHandler.GetSessionHandler().SetAttribute("IsEnabledGlobally." + kvp.Key + "." + ColumnIndex,
                                                                    kvp.Value.IsEnabledGlobally.ToString());
                    SessionHandler.GetSessionHandler().SetAttribute("IsEnabled" + kvp.Key + "." + ColumnIndex,
                                                                    kvp.Value.IsEnabled.ToString());
                    SessionHandler.GetSessionHandler().SetAttribute("SelectedOnEvent" + kvp.Key + "." + ColumnIndex,
                                                                    kvp.Value.SelectedOnEvent);
                    SessionHandler.GetSessionHandler().SetAttribute("SelectedOffEvent" + kvp.Key + "." + ColumnIndex,
                                                                    kvp.Value.SelectedOffEvent);
                }
            }
        }

        void OnUseExternalName(object sender, ShortcutEventArgs e)
        {
            object value = e.Value;
            // Only bool values act; any other value is ignored.
            if (value is bool)
            {
                bool useExtTitle = (bool)value;
                UseExternalNameForLongName = useExtTitle;
            }
        }

        void IpSourceChanged(object sender, SourceChangedEventArgs e)
        {
            // Runs the update on the UI thread. Events for other switcher indexes and events with
            // a null source are ignored.
            Framework.UI.NetUtilities.InvokeIfNecessary(() =>
            {
                if (e.SwitcherIndex != ColumnIndex || e.Source == null)
                    return;

                // True only when a previous full name existed and differs from the new one, so the
                // first source assigned never counts as a change.
                bool sourceChanged = !string.IsNullOrEmpty(CurrentIpSourceFullName)
                                     && CurrentIpSourceFullName.CompareTo(e.Source.Name) != 0;

                CurrentIpSourceAddress = e.Source.URL;
                CurrentIpSourceFullName = e.Source.Name;

                var openBracketSplits = e.Source.DisplayItemLabel.Split('(', ')');

                if (IpSourceNameUsesCategory)
                {
                    CurrentIpSourceName = e.Source.DisplayCategory;
                }
                else if (openBracketSplits.Length == 3)
                {
                    CurrentIpSourceName = openBracketSplits[1];
                }
                else
                {
                    CurrentIpSourceName = e.Source.DisplayItemLabel;
                }

                // When the new source lacks auto colour, this turns off hotspots and the
                // object-tracking UI. It disables this column's auto-colour config only on a real
                // source change, and only if ColumnIndex falls inside InputConfigs.
                Action<ISourceBase> action = isb =>
                {
                    if (!isb.SupportsAutoColor)
                    {
                        if (Input.HotspotsEnabled)
                            Input.HotspotsEnabled = false;
                        if (Input.ObjectTracking.IsUiEnabled)
                            Input.ObjectTracking.IsUiEnabled = false;
                    }

                    InputAutoColorConfig autoColorConfig = ColumnIndex >= 0 && ColumnIndex < ColumnList.AutoColorConfig.InputConfigs.Count
                                                               ? ColumnList.AutoColorConfig.InputConfigs[ColumnIndex]
                                                               : null;
                    if (autoColorConfig != null && sourceChanged)
                        autoColorConfig.IsEnabled = false;
                };

                // With no Input, only the names above are updated.
                if (Input != null)
                {
                    // A remote source with no URL keeps the name updates but skips the action.
                    if (e.Source.Type == TypeEnum.Remote && string.IsNullOrEmpty(e.Source.URL))
                        return;

                    if (!string.IsNullOrEmpty(e.Source.URL))
                    {
                        IRemoteSource remoteSource = e.Source as IRemoteSource;
                        // While a remote source is still requesting capabilities, the action waits
                        // for the capabilities event and then runs on the UI thread.
                        // SupportsAutoColor is therefore read only after the capabilities have
                        // arrived.
                        if (remoteSource != null && remoteSource.IsRequestingCapabilities)
                        {
                            EventHandler capabilitiesChanged = (o, ea) =>
                                Framework.UI.NetUtilities.InvokeIfNecessary(() => action(e.Source));
                            remoteSource.NdiCapabilitiesIncNdiVideo4CCChanged -= capabilitiesChanged;
                            remoteSource.NdiCapabilitiesIncNdiVideo4CCChanged += capabilitiesChanged;
                            return;
                        }
                    }

                    action(e.Source);
                }
            });
        }
        #endregion

        private void UpdateSourceUsage()
        {
          // Other columns get no usage flags.
          if (this.Type == ColumnType.Other)
          {
            this.SourceUsage = 0U;
          }
          else
          {
            // All other types get the base value, plus extra bits: 2 unless the type is
            // FrameBuffer, 4 unless it is VirtualInput or ProgrammableVirtualInput, and 8 when the
            // type's underlying value is zero.
            this.SourceUsage = (SourceUsage)65537 | ((uint)this.Type != (uint)ColumnType.FrameBuffer ? (SourceUsage)2 : (SourceUsage)0) | (this.Type != ColumnType.VirtualInput && this.Type != ColumnType.ProgrammableVirtualInput ? (SourceUsage)4 : (SourceUsage)0) | ((uint)this.Type == 0U ? (SourceUsage)8 : (SourceUsage)0);
          }
        }

        /// <summary>
        /// Several names share each underlying value, so parsing any listed name yields one of
        /// three values. ToString on a shared value may return any of its names.
        /// </summary>
        public enum ActiveSource
        {
            SourceA = 0,
            SourceB = 1,
            None = 2,
            // The names 022's tee configuration and switcher events server and 027's DDR use.
            A = SourceA,
            B = SourceB,
            Source2 = SourceB,
            DDR = SourceA,
            Player_B = SourceB,
            IDLE = None,
        }
    }
}
