/*
 * Models one row of the output configuration panel: a video output whose source, audio source,
 * signal type, connection type, rotation and enable state are bound to the UI through
 * PropertyChanged and reported to listeners through Changed. The constructor builds the selectable
 * signal formats from the session's resolution, frame rate and hardware flags, then fills the
 * audio names and source menu items, and restores per-row keyer state from the session when
 * programmable inputs are supported. Index properties set by the UI look up SourcesList,
 * AudioNames, SignalTypeStrings and the rotation table, and then assign the matching value
 * properties, which update shortcut state or send macros. LoadState and SaveState round-trip these
 * settings through an output_config_row XML element, and Changed stays silent while IsLoading is
 * true. Keyer choices for programmable simulated inputs live in one inputs object keyed by a base
 * name, which is serialized into the session on exit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Serialization;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.IsoMonitors;
using Components.UI.Services.Interfaces;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces;
using FrameWork.Versions.Base.CLR;
using FrameWork.Versions.CLR;
using Framework.UI;
using Framework.UI.Video.Network.Output;
using MenuItem = System.Windows.Controls.MenuItem;

namespace Modules.UI.OutputConfig
{
	public class OutputConfigRow : DependencyObject, IOutputConfigRow, INotifyPropertyChanged
	{
		/// <summary>
		/// Returns the live inputs object, so callers that modify it change this row's keyer state
		/// directly; RetrieveSessionXml may replace the object, after which earlier references no
		/// longer reach this row.
		/// </summary>
		public ProgrammableSimInput.inputs PrgSimInpInput => _programmableSimInp;
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string prop)
		{
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(prop));
			}
		}

		#region Public Events

		public event EventHandler Loaded;
		public event EventHandler<ChangeEventArgs> Changed;
		public event EventHandler Changing;
		/// <summary>
		/// Static, so a single event is shared by every row; each row built with programmable
		/// inputs subscribes to it, and a keyer checkbox change on any row raises it with that row
		/// as the sender.
		/// </summary>
		public static event EventHandler<EventArgs<Source>> SourceChanged;
		#endregion

		#region Public Static Properties

		public static OutputConfigRow Empty { get; private set; }

		#endregion

		#region Construction

		/// <summary>
		/// Empty is created here through the private parameterless constructor, so it holds only
		/// the field initializers and defaults, with no source lists, signal types or audio names.
		/// </summary>
		static OutputConfigRow()
		{
			Empty = new OutputConfigRow();
		}

		private OutputConfigRow() { }

		/// <summary>
		/// Starts true so that OnChanged suppresses Changed for every assignment made during
		/// construction; the IsLoading = true assignment in the constructor therefore changes
		/// nothing and raises no event.
		/// </summary>
		private bool _loading = true;
		/// <summary>
		/// Linear amplitude factor: 10^(-12/20) is about 0.2512.
		/// </summary>
		private double _gain = 0.25118864315095796; // -12 dB
		private ProgrammableSimInput.inputs _programmableSimInp = new ProgrammableSimInput.inputs();
		private bool _isKeepAspectEnabled = true;
		private bool _isMixMinusEnabled = true;

		public OutputConfigRow(int index,
			IEnumerable<Source> sourcesList,
			int[] followSourceIndecies,
			IEnumerable<ConnectionFormat> formats,
			IEnumerable<string> signalTypes,
			IConfiguresAudioOutputs audioOutputMgr,
			Framework.UI.Video.Network.Output.Output netOutput,
			bool isMain,
			int? physicalIndex,
			int? netIndex,
			int? outputIndex,
			int? hdmiIndex,
			bool isReturnOptions = false,
			bool isFollower = false)
		{
			// Decides whether a row may offer 2160p. If AllowAll4KOutputs is set, every row may.
			// If Sequential4KMixCount is 2, only indexes 0 and 1 may. Otherwise only every fourth
			// index may (0, 4, 8). A null index is never UHD unless AllowAll4KOutputs is set.
			bool RowCanBeUHD(int? rowIndex)
			{
				if (OutputConfigPanel.AllowAll4KOutputs) {
					return true;
				}
				if (OutputConfigPanel.Sequential4KMixCount > 0) {
					return rowIndex.HasValue && rowIndex < OutputConfigPanel.Sequential4KMixCount;
				}
				return rowIndex.HasValue && rowIndex % 4 == 0;
			}

			IsLoading = true;

			RowIndex = index;
			SourcesList = sourcesList.ToArray();
			FollowSourceIndecies = followSourceIndecies;
			Formats = formats;
			SignalTypes = signalTypes;
			AudioOutputMgr = audioOutputMgr;
			NetworkOutput = netOutput;
			IsMainOutput = isMain;
			PhysicalOutputIndex = physicalIndex;
			NetworkOutputIndex = netIndex;
			OutputIndex = outputIndex;
			HDMIIndex = hdmiIndex;
			IsReturnOptions = isReturnOptions;
			IsFollower = isFollower;

			List<string> signalTypeStrings = new List<string>();

			bool isFlexible = true;

			// The rate is rounded up so that fractional rates fall into whole buckets: 29.97
			// becomes 30, 59.94 becomes 60 and 23.976 becomes 24.
			int framerate = (int)Math.Ceiling(SwitcherProperties.Framerate);
			var signalTypes2 = new List<string>();

			// When AspectRatioDouble is below 1.0 the XRes value stands in for the vertical
			// resolution, so every resolution threshold below uses that dimension instead of YRes.
			int yres = SwitcherProperties.AspectRatioDouble < 1.0 ? SwitcherProperties.XRes : SwitcherProperties.YRes;

			// Without a configurable SDI card, a candidate list (signalTypes2) is built from
			// resolution, rate and panel flags, and is then intersected with the supplied
			// signalTypes.
			if (!OutputConfigPanel.HasConfigurableSdiCard.GetValueOrDefault()) {
				bool deckLinkSDIFourK=(ProductType.DeckLinkSDIFourK == Access.ProductType() ||
				                ProductType.DeckLinkSDIFourKABox == Access.ProductType() ||
				                ProductType.DeckLinkSDIFourKEBox == Access.ProductType()||
				                ProductType.IODGLongRunning == Access.ProductType()||
								ProductType.UDXDongleIODG == Access.ProductType()
				                );

				// Formats are only added up to the session resolution: a 1080 session offers 720p
				// and a 1080 variant, but never 2160p.
				if(yres >= 720) signalTypes2.Add("720p");
				if(yres >= 1080) {
					signalTypes2.Add(SwitcherProperties.Interlaced || (yres == 720 && (framerate == 50 || framerate == 60)) ? "1080i" : "1080p");
					if(!SwitcherProperties.Interlaced && (framerate == 60 || framerate == 50) && OutputConfigPanel.SupportsInterlaced || OutputConfigPanel.SupportsInterlacedOutputInProgressiveSessions) {
						signalTypes2.Add("1080i");
					}
				}
				// 2160p needs a session of at least 2160 lines, a product type not in the list
				// above, and a row that passes RowCanBeUHD.
				if(!deckLinkSDIFourK && yres >= 2160) {
					if(RowCanBeUHD(OutputIndex)) {
						signalTypes2.Add("2160p");
					}
				}
				// SD formats are skipped entirely when the rounded rate is 24. Progressive SD is
				// offered to rows without a physical index, HDMI rows, HDMI-only panels, and
				// physical outputs of a progressive 30 fps session. 576 is used for PAL sessions
				// and 480 otherwise.
				if(framerate != 24) {
					if(isFlexible || OutputConfigPanel.SupportsInterlacedOutputInProgressiveSessions) {
						if(!physicalIndex.HasValue || 
						    hdmiIndex.HasValue ||
						    OutputConfigPanel.HDMIOnly ||
						    !SwitcherProperties.Interlaced && (physicalIndex.HasValue && framerate == 30)) {  //are we playing int->prog content?
							signalTypes2.Add(SwitcherProperties.PAL ? "576p" : "480p");
						}
						if(!OutputConfigPanel.HDMIOnly) {
							if(OutputConfigPanel.SupportsInterlacedSD || OutputConfigPanel.SupportsInterlacedOutputInProgressiveSessions) {
								signalTypes2.Add(SwitcherProperties.PAL ? "576i" : "480i");
							}
						}
					}
				}

				// Walks signalTypes rather than the candidates, so the result keeps the supplied
				// order and holds only names present in both lists. In an HD session (yres of at
				// least 720) the interlaced SD entry is split in two, so "480i" becomes "480i
				// (4:3)" and "480i (16:9)".
				foreach (string signalType in signalTypes) {
					string type = signalType;
					if (signalTypes2.Any(x => x == type)) {
						if (yres >= 720 && ((SwitcherProperties.PAL && type == "576i") || (!SwitcherProperties.PAL && type == "480i"))) {
							if (isFlexible || OutputConfigPanel.SupportsInterlacedOutputInProgressiveSessions) {
								signalTypeStrings.Add(string.Format("{0} (4:3)", type));
								signalTypeStrings.Add(string.Format("{0} (16:9)", type));
							}
						} else {
							signalTypeStrings.Add(type);
						}
					}

				}

			} else {
				
				// configurable SDI card sessions can also allow 4K over SDI, combined UHD.
				if (RowCanBeUHD(OutputIndex)) {
					// With a configurable SDI card, the supplied signal types are used as they
					// are, and UHD rows keep the full list.
					signalTypeStrings = signalTypes.ToList();
				} else {
					// Other rows keep only names of the form height/rest whose height parses below
					// 2160. "1080/50p" is kept, while "2160/50p", and any name without exactly one
					// slash such as "720p", is dropped.
					signalTypeStrings = signalTypes.Where(x => {
						var split = x.Split("/");
						if (split.Length == 2 && int.TryParse(split[0], out int height) && height < 2160) {
							return true;
						}
						return false;
					}).ToList();
				}
			}

			// "Session" is put first unless the session is 4K and this row cannot carry UHD; in
			// that case the first entry is an explicit lower format, which becomes the default.
			if (yres < 2160 || RowCanBeUHD(OutputIndex)) {
				SignalTypeStrings = new[] {"Session"}.Concat(signalTypeStrings).ToArray();
			} else {
				SignalTypeStrings = signalTypeStrings.ToArray();
			}

			// When "Session" is absent, the default is picked from the configurable SDI list by
			// matching the session field rate.
			if (OutputConfigPanel.HasConfigurableSdiCard.GetValueOrDefault() && !SignalTypeStrings.Contains("Session")) {
				// using configurable SDI cards, we now select signal type not psfModes/connection type so select according to framerate
				float secondLevelFieldRate = (SwitcherProperties.FramerateNumerator / (float)SwitcherProperties.FramerateDenominator) * (SwitcherProperties.Interlaced ? 2 : 1);
				var psfSession = SessionHandler.GetSessionHandler().GetSessionTag().Contains("PsF");
				// Example: 60000/1001 progressive gives "59.94p"; 30000/1001 interlaced is doubled
				// to "59.94i"; a session tag containing PsF gives "59.94PsF". The ## format drops
				// trailing zeros, so 50/1 gives "50p".
				var rateString = $"{secondLevelFieldRate:0.##}{(psfSession?"PsF":(SwitcherProperties.Interlaced ? "i" : "p"))}";
				var analogOptions = SignalTypeStrings.Where(x => x.EndsWith(rateString)).ToList();
				if (analogOptions.Count > 0) {
					// The last entry ending with the rate string wins.
					SignalTypeIndex = SignalTypeStrings.ToList().IndexOf(analogOptions.Last());
					// _signalTypeIndex already holds 0, so assigning index 0 returns early without
					// setting SignalType; this line sets it explicitly.
					if(SignalTypeIndex == 0) { SignalType = SignalTypeStrings[0]; }
				} else {
					SignalType = SignalTypeStrings[0];
				}
			} else {
				SignalType = SignalTypeStrings[0];
			}

			// setup connection types
			ConnectionTypeStrings = new[] {"component", "y/c"};

			// setup video sources
			var combo = new HierarchicalCombo();
			// SourceItems is taken from a combo filled for this row; VideoSourceIndex and
			// SetVideoSource rely on each item's Tag holding an int index into SourcesList.
			OutputConfigRowControl.InitSourceCombo(this, null, combo);
			SourceItems = combo.Items;

			// setup audio sources
			var audioSources = new List<string>();
			var isOutputConfigProcessOutputBasedAudioMixIn = StreamingIndex != null;
			// With two aux mixes and three IP inputs the list is master, aux1, aux2, input1,
			// input2, input3. The input entries are skipped when StreamingIndex is set or no audio
			// output manager was given.
			audioSources.Add("master");
			for (var j = 0; j < Components.UI.VideoControls.Interfaces.Constants.NumberOfAuxAudios; j++) {
				audioSources.Add("aux" + (j + 1));
			}
			if(!isOutputConfigProcessOutputBasedAudioMixIn && AudioOutputMgr != null) {
				for (var j = 0; j < AudioOutputMgr.NumIpInputs; j++) {
					audioSources.Add("input" + (j + 1));
				}
			}
			AudioNames = audioSources.ToArray();

			// set source in shortcut
			if(NetworkOutputIndex != null) {
				// The shortcut state name is one-based: network output index 0 publishes
				// "mix1_output_source", starting as "Program".
				Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState(string.Format("mix{0}_output_source", NetworkOutputIndex + 1), "Program");
			}

			// TcHD PV section
			if (OutputConfigPanel.SupportsProgrammableInputs) {
				// Session state is restored before subscribing, so the SaveForExit handler writes
				// back whatever this row holds at exit.
				RetrieveSessionXml();
				SourceChanged += OutputConfigRow_SourceChanged;
				SessionHandler.GetSessionHandler().SaveForExit += OnTCHDExit;
			}
		}

		#endregion

		#region Public Properties

		public string[] SignalTypeStrings { get; private set; }
		public string[] ConnectionTypeStrings { get; private set;}

		public ObservableCollection<string> AudioInputNames {
			get { return _AudioInputNames; }
			set { _AudioInputNames=value; }
		}
		internal HierarchicalCombo VideoSourceCombo { get; set; }

		public Source[] SourcesList { get; private set; }
		internal MenuItem[] SourceItems { get; set; }
		internal MenuItem AlphaMenuItem { get; set; }
		internal MenuItem KeepAspectMenuItem { get; set; }
		internal MenuItem MixMinusMenuItem { get; set; }

		public int[] FollowSourceIndecies { get; private set; }
		public IEnumerable<ConnectionFormat> Formats { get; private set; }
		public IEnumerable<string> SignalTypes { get; private set; }
		public ExternalOutputTeeController ExtOutVideoTeeController { get; internal set; }
		public string[] AudioNames { get; private set; }

		public int RowIndex { get; private set; }

		/// <summary>
		/// Setting a non-empty title also renames the network output's Label and Id. OutputList is
		/// grown first so that the RowIndex entry exists before its DisplayName is written.
		/// </summary>
		public string RowTitle
		{
			get { return _rowTitle; }
			set
			{
				if (_rowTitle == value) {
					return;
				}
				_rowTitle = value;
				if((!string.IsNullOrEmpty(_rowTitle)) && (NetworkOutput != null)){
					NetworkOutput.Label = _rowTitle;
					NetworkOutput.Id = _rowTitle;
				}

				var outputs = OutputList.Instance;
				outputs.GrowToIndex(RowIndex);
				outputs[RowIndex].DisplayName = _rowTitle;
				OnPropertyChanged("RowTitle");
			}
		}

		public bool IsMainOutput { get; set; }
		public bool IsFollower { get; set; }

		public int? OutputIndex { get; set; }
		public int? NetworkOutputIndex { get; set; }
		public int? PhysicalOutputIndex { get; private set; }
		public XElement OutputXelement { get; internal set; }
		/// <summary>
		/// Works out the programmable-input base for the current source: "output" when there is no
		/// source or it sits on the first bus row, otherwise the SwitcherModuleId of a PlaceHolder
		/// column or the PREVIZ multichromakey layer. It stores that base in PVBase and returns the
		/// matching serialized element, or null when no base applies.
		/// </summary>
		public XElement InputXelement
		{
			get
			{
				var pvbase = string.Empty;
				if (VideoSource == null) {
					pvbase = "output";
				} else {
					if (VideoSource?.Bus?.Row == Rows.First) {
						pvbase = "output";
					} else {
						var column = VideoSource?.Column;
						if (column != null) {
							if (column.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.PlaceHolder ||
							    (column.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.MultichromakeyLayer && ControlsHelper.FastEquals(column.Id, "PREVIZ"))) {
								pvbase = column.SwitcherModuleId;
							}
						}
					}
				}

				PVBase = pvbase;

				if (!string.IsNullOrEmpty(pvbase)) {
					return GetProgrammableSimInpXElementByBase(pvbase);
				} else {
					return null;
				}
			}
		}
		public Column PVColumn { get; set; }
		/// <summary>
		/// True only when programmable inputs are supported and the source is on the first bus row,
		/// in a PlaceHolder column, or in the PREVIZ multichromakey layer; these are the same cases
		/// in which InputXelement finds a base.
		/// </summary>
		public bool IsSourcePVReady
		{
			get {
				if (OutputConfigPanel.SupportsProgrammableInputs) {
					return VideoSource?.Bus?.Row == Rows.First ||
					       VideoSource?.Column?.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.PlaceHolder ||
					       (VideoSource?.Column?.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.MultichromakeyLayer && ControlsHelper.FastEquals(VideoSource?.Column?.Id, "PREVIZ"));
				} else {
					return false;
				}
			}
		}
		/// <summary>
		/// Reads the keyers for the last computed PVBase. A missing entry gives false, while an
		/// empty key_enabled array gives true, because All over no elements is true.
		/// </summary>
		public bool IsPVKeyersAllDefaults
		{
			get {
				if (!IsSourcePVReady || string.IsNullOrEmpty(PVBase)) {
					return false;
				} else {
					var keyenabled = GetProgrammableSimInpByBase(PVBase)?.key_enabled;
					return keyenabled?.All(v => v == true) ?? false;
				}
			}
		}
		public bool IsPVKeyersAllOff
		{
			get {
				if (!IsSourcePVReady || string.IsNullOrEmpty(PVBase)) {
					return false;
				} else {
					var keyenabled = GetProgrammableSimInpByBase(PVBase)?.key_enabled;
					return keyenabled?.All(v => v == false) ?? false;
				}
			}
		}
		public string PVBase { get; set; }

		public string PreviousOutputSourceName { get; set; }
		public bool ShouldBatchKeyers { get; set; }
		public int? HDMIIndex { get; set; }
		public int? CaseDisplayIndex { get; set; }
		public int? StreamingIndex { get; set; }
		public bool IsReturnOptions { get; set; }
		public bool HasVideo { get; set; }
		public bool HasAudio { get; set; }
		public bool HasSignalType { get; set; }
		public bool HasConnectionType { get; set; }
		public bool HasSdiConnections { get; set; }
		public bool IsDisabled
		{
			get { return _isDisabled; }
			set
			{
				_isDisabled = value;
				OnPropertyChanged("IsDisabled");
			}
		}
		public bool IsSourceDisabled
		{
			get { return _isSourceDisabled; }
			set
			{
				_isSourceDisabled = value;
				OnPropertyChanged("IsSourceDisabled");
			}
		}

		public bool IncludeAlpha
		{
			get { return _isAlphaEnabled; }
			set
			{
				_isAlphaEnabled = value;
				OnPropertyChanged("IncludeAlpha");
				OnChanged(OutputConfigChangeType.SignalType);
			}
		}

		public bool KeepAspect
		{
			get{ return _isKeepAspectEnabled; }
			set
			{
				_isKeepAspectEnabled = value;
				OnPropertyChanged("KeepAspect");
				OnChanged(OutputConfigChangeType.SignalType);
			}
		}

		public bool MixMinusEnabled
		{
			get { return _isMixMinusEnabled; }
			set
			{
				_isMixMinusEnabled = value;
				OnPropertyChanged("MixMinusEnabled");
				OnChanged(OutputConfigChangeType.AudioSource);
			}
		}

		public IsoMonitorLayout CaseDisplayIso
		{
			get { return _caseDisplayIso; }
			set
			{
				_caseDisplayIso = value;
				OnPropertyChanged("CaseDisplayIso");
			}
		}
		bool _isDisabled;
		bool _isSourceDisabled;
		bool _isAlphaEnabled;
		ObservableCollection<string> _AudioInputNames;
		public bool AuxAudio { get; set; }

		/// <summary>
		/// Besides the local change, the new value is sent as a string to the
		/// set_output_config_settings macro with the row index, so "True" or "False" reaches the
		/// macro.
		/// </summary>
		public bool IsEnabled
		{
			get { return _enabled; }
			set
			{
				if (value == _enabled) {
					return;
				}
				_enabled = value;
				OnPropertyChanged("IsEnabled");
				OnChanged(OutputConfigChangeType.Enbaled);

				var args = new ShortcutEventArgs();
				args.ShortcutName = "set_output_config_settings";
				args.SetValue("output_index", RowIndex);
				args.SetValue("settings_name", "enabled");
				args.SetValue("settings_value", value.ToString());
				Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
			}
		}

		public bool SupportsAudio { get { return Components.UI.VideoControls.Interfaces.Constants.SupportsAudio; } }
		/// <summary>
		/// Raises a VideoSource change and sends the flag to the set_output_config_video_source
		/// macro; an unchanged value sends nothing.
		/// </summary>
		public bool MEClean
		{
			get { return meclean; }
			set
			{
				if (value == meclean) {
					return;
				}
				meclean = value;
				OnPropertyChanged("MEClean");
				OnChanged(OutputConfigChangeType.VideoSource);

				var args = new ShortcutEventArgs();
				args.ShortcutName = "set_output_config_video_source";
				args.SetValue("output_index", RowIndex);
				args.SetValue("me_clean", meclean);
				Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
			}
		}

		public bool AGC
		{
			get { return _agc; }
			set
			{
				if (value == _agc) {
					return;
				}
				_agc = value;
				OnPropertyChanged("AGC");
			}
		}

		/// <summary>
		/// A non-null colour is recorded in _sourceName as "color:N" with the colour's Index, the
		/// form that UpdateVideoSource parses back. Setting null leaves _sourceName as it was.
		/// </summary>
		public IColorInputSource VideoColorSource
		{
			get { return _videoColorSource; }
			internal set
			{
				if (value == _videoColorSource) {
					return;
				}
				_videoColorSource = value;
				if (value != null) {
					_sourceName = string.Format("color:{0}", value.Index);
				}

				OnPropertyChanged("VideoColorSource");
				OnChanged(OutputConfigChangeType.VideoSource);

				if (!string.IsNullOrEmpty(_sourceName)) {
					if(NetworkOutputIndex != null) {
						Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState(string.Format("mix{0}_output_source", NetworkOutputIndex+1), _sourceName);
					}
				}
			}
		}

		/// <summary>
		/// _sourceName follows the source only while no colour is selected, so an active colour
		/// keeps its "color:N" name. With no colour selected, a null source is recorded as
		/// "Program", a column-less source by its InternalName, and otherwise by its column Id.
		/// Keyers are refreshed before Changed fires, with ShouldBatchKeyers raised around the
		/// refresh.
		/// </summary>
		public Source VideoSource
		{
			get { return _source; }
			internal set
            {
				if (value == _source) {
					return;
				}
				_source = value;

				if (_videoColorSource == null) {
					_sourceName = value == null ? "Program" : value.Column == null ? value.InternalName : value.Column.Id;

				}

				ShouldBatchKeyers = true;
				UpdateKeyers(); 
				ShouldBatchKeyers = false;
				
				OnPropertyChanged("VideoSource");
				OnChanged(OutputConfigChangeType.VideoSource);

				if (!string.IsNullOrEmpty(_sourceName)) {
					if(NetworkOutputIndex != null) {
						Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState(string.Format("mix{0}_output_source", NetworkOutputIndex+1), _sourceName.ToLower());
					}
				}
			}
		}

		/// <summary>
		/// The value is a menu position, not a SourcesList position: the item's int Tag supplies
		/// the SourcesList index. The index is stored and notified even when it is out of range,
		/// when its item lacks an int Tag, or while a colour source is active, but in those cases
		/// VideoSource is left as it was.
		/// </summary>
		public int VideoSourceIndex
		{
			get { return _sourceIndex; }
			set
			{
				if (value == _sourceIndex) {
					return;
				}

				_sourceIndex = value;
				OnPropertyChanged("VideoSourceIndex");
				if (_videoColorSource != null || SourceItems == null || value < 0 || value >= SourceItems.Length ||
				    !(SourceItems[value].Tag is int)) {
					return;
				}

				VideoSource = SourcesList[(int)SourceItems[value].Tag];
			}
		}

		public string AudioSource
		{
			get { return _audio ?? "master"; }
			internal set
			{
				if (value == _audio) {
					return;
				}
				_audio = value;				
				OnPropertyChanged("AudioSource");
				OnChanged(OutputConfigChangeType.AudioSource);
			}
		}

		/// <summary>
		/// Out-of-range indexes fall back to "master". With two aux mixes, index 3 selects
		/// "input1".
		/// </summary>
		public int AudioSourceIndex
		{
			get { return _audioIndex; }
			set
			{
				if (value == _audioIndex) {
					return;
				}
				_audioIndex = value;
				OnPropertyChanged("AudioSourceIndex");
				AudioSource = value >= 0 && value < AudioNames.Length ? AudioNames[value] : "master";
			}
		}

		/// <summary>
		/// CanSelectConnectionType is derived from this flag, so its binding is notified as well.
		/// </summary>
		public bool SignalTypeIsSD
		{
			get { return _isSD; }
			set
			{
				if (value == _isSD) {
					return;
				}
				_isSD = value;
				OnPropertyChanged("SignalTypeIsSD");
				OnPropertyChanged("CanSelectConnectionType");
			}
		}

		public string SignalType
		{
			get { return _signalType; }
			internal set
			{
				if (value == _signalType) {
					return;
				}
				_signalType = value;
				OnPropertyChanged("SignalType");
				OnChanged(OutputConfigChangeType.SignalType);
			}
		}

		/// <summary>
		/// Out-of-range indexes are stored but leave SignalType unchanged.
		/// </summary>
		public int SignalTypeIndex
		{
			get { return _signalTypeIndex; }
			set
			{
				if (value == _signalTypeIndex) {
					return;
				}
				_signalTypeIndex = value;
				OnPropertyChanged("SignalTypeIndex");
				if (value >= 0 && value < SignalTypeStrings.Length) {
					SignalType = SignalTypeStrings[value];
				}
			}
		}

		public bool Overlap
		{
			get { return _overlap; }
			set
			{
				if (value == _overlap) {
					return;
				}
				_overlap = value;
				OnPropertyChanged("Overlap");
				OnChanged(OutputConfigChangeType.Rotation);
			}
		}

		public OutputConfigPanel.RotationType Rotation
		{
			get { return _rotation; }
			set
			{
				if (value == _rotation) {
					return;
				}
				_rotation = value;
				OnPropertyChanged("Rotation");
				OnChanged(OutputConfigChangeType.Rotation);
			}
		}

		/// <summary>
		/// Indexes into OutputConfigPanel.Rotations; an out-of-range index is stored without
		/// changing Rotation.
		/// </summary>
		public int RotationIndex
		{
			get { return _rotationIndex; }
			set
			{
				if (value == _rotationIndex) {
					return;
				}
				_rotationIndex = value;
				OnPropertyChanged("RotationIndex");
				if (value >= 0 && value < OutputConfigPanel.Rotations.Length) {
					Rotation = OutputConfigPanel.Rotations[_rotationIndex];
				}
			}
		}

		/// <summary>
		/// True for SD signals on outputs that are not the main output, or on any output when the
		/// session has fewer than 720 lines.
		/// </summary>
		public bool CanSelectConnectionType
		{
			get { return SignalTypeIsSD && (!IsMainOutput || SwitcherProperties.YRes < 720); }
		}

		public bool ConnectionTypeIsComponent
		{
			get { return _connectionTypeComponent; }
			internal set
			{
				if (value == _connectionTypeComponent) {
					return;
				}
				_connectionTypeComponent = value;
				OnPropertyChanged("ConnectionTypeComponent");
				OnChanged(OutputConfigChangeType.ConnectionType);
			}
		}

		/// <summary>
		/// Index 0 means component and any other index means y/c, matching the order of
		/// ConnectionTypeStrings.
		/// </summary>
		public int ConnectionTypeIndex
		{
			get { return _connectionTypeIndex; }
			set
			{
				if (value == _connectionTypeIndex) {
					return;
				}
				_connectionTypeIndex = value;
				OnPropertyChanged("ConnectionTypeIndex");
				ConnectionTypeIsComponent = value == 0;
			}
		}

		/// <summary>
		/// True when the session height is at least 2160 and OutputIndex is 0, 4, 8 and so on; the
		/// panel flags used by RowCanBeUHD do not enter this test.
		/// </summary>
		public bool Is4KCapable
		{
			get { return SwitcherProperties.YRes>=2160 && OutputIndex.HasValue && (OutputIndex%4==0); }
		}

		public IConfiguresAudioOutputs AudioOutputMgr { get; private set; }

		public bool DeserializedVideoSource { get; private set; }

		#endregion

		#region TcHD PV Properties
		public bool SupportsKeyerOne
		{
			get => _supportsKeyerOne;
			set
			{
				if (_supportsKeyerOne != value) {
					_supportsKeyerOne = value;
					OnPropertyChanged(nameof(SupportsKeyerOne));
				}
			}
		}
		public bool SupportsKeyerTwo
		{
			get => _supportsKeyerTwo;
			set
			{
				if (_supportsKeyerTwo != value) {
					_supportsKeyerTwo = value;
					OnPropertyChanged(nameof(SupportsKeyerTwo));
				}
			}
		}
		public bool SupportsKeyerThree
		{
			get => _supportsKeyerThree;
			set
			{
				if (_supportsKeyerThree != value) {
					_supportsKeyerThree = value;
					OnPropertyChanged(nameof(SupportsKeyerThree));
				}
			}
		}
		public bool SupportsKeyerFour
		{
			get => _supportsKeyerFour;
			set
			{
				if (_supportsKeyerFour != value) {
					_supportsKeyerFour = value;
					OnPropertyChanged(nameof(SupportsKeyerFour));
				}
			}
		}

		/// <summary>
		/// Each checked-keyer setter raises the shared static SourceChanged with the current
		/// source, so every subscribed row hears about a toggle on this row.
		/// </summary>
		public bool CheckedKeyerOne
		{
			get => _checkedKeyerOne;
			set
			{
				if (_checkedKeyerOne != value) {
					_checkedKeyerOne = value;
					OnPropertyChanged(nameof(CheckedKeyerOne));
					OnSourceChanged(this, new EventArgs<Source>(_source));
				}
			}
		}
		public bool CheckedKeyerTwo
		{
			get => _checkedKeyerTwo;
			set
			{
				if (_checkedKeyerTwo != value) {
					_checkedKeyerTwo = value;
					OnPropertyChanged(nameof(CheckedKeyerTwo));
					OnSourceChanged(this, new EventArgs<Source>(_source));
				}
			}
		}
		public bool CheckedKeyerThree
		{
			get => _checkedKeyerThree;
			set
			{
				if (_checkedKeyerThree != value) {
					_checkedKeyerThree = value;
					OnPropertyChanged(nameof(CheckedKeyerThree));
					OnSourceChanged(this, new EventArgs<Source>(_source));
				}
			}
		}
		public bool CheckedKeyerFour
		{
			get => _checkedKeyerFour;
			set
			{
				if (_checkedKeyerFour != value) {
					_checkedKeyerFour = value;
					OnPropertyChanged(nameof(CheckedKeyerFour));
					OnSourceChanged(this, new EventArgs<Source>(_source));
				}
			}
		}

		private bool _supportsKeyerOne;
		private bool _supportsKeyerTwo;
		private bool _supportsKeyerThree;
		private bool _supportsKeyerFour;
		private bool _checkedKeyerOne;
		private bool _checkedKeyerTwo;
		private bool _checkedKeyerThree;
		private bool _checkedKeyerFour;
		#endregion

		#region Public Methods

		/// <summary>
		/// Attributes are applied only when present, so an element from an older save leaves the
		/// remaining settings untouched. While IsLoading is true none of these setters raise
		/// Changed.
		/// </summary>
		public void LoadState(XElement element)
		{
			if (element == null) {
				return;
			}

            if (element.Attribute("video_source_index") != null) {
				VideoSourceIndex = (int)element.Attribute("video_source_index");
				DeserializedVideoSource = true;
			}

			// Read after the index so that the saved name, which UpdateVideoSource later resolves
			// against the live source list, is kept even if the index setter changed _sourceName.
			if (element.Attribute("video_source_name") != null) {
				_sourceName = (string)element.Attribute("video_source_name");
			}

			if (element.Attribute("audio_source_index") != null) {
				AudioSourceIndex = (int)element.Attribute("audio_source_index");
			}

			// Applied after the index, so the saved name wins over whatever name the index
			// selected.
			if (element.Attribute("audio_source_name") != null) {
				AudioSource = (string)element.Attribute("audio_source_name");
			}

			if (element.Attribute("signal_type_index") != null) {
				SignalTypeIndex = (int)element.Attribute("signal_type_index");
			}

			if (element.Attribute("connection_type_index") != null) {
				ConnectionTypeIndex = (int)element.Attribute("connection_type_index");
			}

			if (element.Attribute("rotation_index") != null) {
				RotationIndex = (int)element.Attribute("rotation_index");
			}

			if (element.Attribute("overlap") != null) {
				Overlap = (bool)element.Attribute("overlap");
			}

			if (element.Attribute("enabled") != null) {
				IsEnabled = (bool)element.Attribute("enabled");
			}

			if (element.Attribute("me_clean") != null) {
				MEClean = (bool)element.Attribute("me_clean");
			}

			if (StreamingIndex != null || IsReturnOptions) {
				if (element.Attribute("gain") != null) {
					Gain = FixedConvert.ToDouble((string)element.Attribute("gain"));
				}
			}

			// STREAMING IO ONLY
			if (StreamingIndex != null) {
				if (element.Attribute("agc") != null) {
					AGC = (bool)element.Attribute("agc");
				}
			}

			// Reapplied because the SignalTypeIndex setter returns early when the saved index
			// equals the current one, which would leave SignalType out of step.
			if (SignalTypeIndex >= 0 && SignalTypeIndex < SignalTypeStrings.Length) {
				SignalType = SignalTypeStrings[SignalTypeIndex];
			}

			if (OutputConfigPanel.SupportsOutputAlpha && element.Attribute("include_alpha") != null) {
				IncludeAlpha = (bool)element.Attribute("include_alpha");
			}

			if (OutputConfigPanel.SupportsRotation && element.Attribute("keep_aspect") != null) {
				KeepAspect = (bool)element.Attribute("keep_aspect");
			}

			// Select last used SDI (if still available - might be removed from switcher config)
			if (element.Attribute("sdi_connection_name") != null && ExtOutVideoTeeController != null) {
				if((string)element.Attribute("sdi_connection_name") != null) {
					// The saved SDI connection is restored only if a source with exactly that name
					// is still listed; otherwise the controller's current choice stays.
					var sdiExternal =
						ExtOutVideoTeeController.ExternalOutSources.SingleOrDefault(x => x.Name == (string)element.Attribute("sdi_connection_name"));
					if (sdiExternal != null) {
						ExtOutVideoTeeController.CurrentExternalSource = sdiExternal;
					}
				}
			}
		}

		/// <summary>
		/// Writes the core attributes read back by LoadState. The name attributes are always
		/// present, with an empty source name and "master" as fallbacks, so a later load can
		/// resolve by name rather than by index.
		/// </summary>
		public XElement SaveState()
		{
			var element =
				new XElement(
					"output_config_row",
					new XAttribute("video_source_index", VideoSourceIndex),
					new XAttribute("video_source_name", _sourceName ?? string.Empty),
					new XAttribute("me_clean", MEClean),
					new XAttribute("audio_source_index", AudioSourceIndex),
					new XAttribute("audio_source_name", AudioSource ?? "master"),
					new XAttribute("signal_type_index", SignalTypeIndex),
					new XAttribute("connection_type_index", ConnectionTypeIndex),
					new XAttribute("rotation_index", RotationIndex),
					new XAttribute("overlap", Overlap),
					new XAttribute("enabled", IsEnabled));

			if (StreamingIndex != null) {
				element.Add(
					new XAttribute("gain", Gain),
					new XAttribute("agc", AGC));
			}

			// Return rows store only gain here; other rows add alpha and aspect flags when the
			// panel supports them, and the SDI connection name when one is selected.
			if (IsReturnOptions) {
				element.Add(new XAttribute("gain", Gain));
			} else {
				if (OutputConfigPanel.SupportsOutputAlpha) {
					element.Add(new XAttribute("include_alpha", IncludeAlpha));
				}
				if (OutputConfigPanel.SupportsRotation) {
					element.Add(new XAttribute("keep_aspect", KeepAspect));
				}

				// Only save SDI if supported, enabled and selected
				if (ExtOutVideoTeeController?.CurrentExternalSource != null) {
					element.Add(new XAttribute("sdi_connection_name", (ExtOutVideoTeeController.CurrentExternalSource as ExternalSourceModel)?.Name));
				}
			}

			return element;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Dropping the flag to false raises Loaded, after which OnChanged starts reporting
		/// changes.
		/// </summary>
		public bool IsLoading
		{
			get { return _loading; }
			internal set
			{
				if (value == _loading) {
					return;
				}
				_loading = value;
				OnPropertyChanged("IsLoading");
				if (!value && Loaded != null) {
					Loaded(this, new EventArgs());
				}
			}
		}

		public double VULevel
		{
			get { return _vulevel; }
			set
			{
				if (value == _vulevel) {
					return;
				}
				_vulevel = value;
				OnPropertyChanged("VULevel");
			}
		}

		public double Gain
		{
			get { return _gain; }
			set
			{
				if (value == _gain) {
					return;
				}
				_gain = value;
				OnPropertyChanged("Gain");
			}
		}
		public bool IsProgram { get; set; }
		public bool IsPreview { get; set; }
		public Framework.UI.Video.Network.Output.Output NetworkOutput { get; set; }

		/// <summary>
		/// Keeps ValidateFormatAndOutput from posting the same warning again until the selection
		/// becomes valid or is cleared.
		/// </summary>
		private bool m_notifiedInvalidConnection = false;

		#endregion

		#region Private/Internal Methods

		/// <summary>
		/// Every value setter funnels through here, so while IsLoading is true no Changed events
		/// leave this row at all.
		/// </summary>
		protected void OnChanged(OutputConfigChangeType changeType)
		{
			if (IsLoading) {
				return;
			}

			if (Changed != null) {
				Changed(this, new ChangeEventArgs(changeType));
			}
		}

		protected void OnChanging()
		{
			if (Changing != null) {
				Changing(this, new EventArgs());
			}
		}

		/// <summary>
		/// Resolves the stored _sourceName against a fresh source list. An empty name or null list
		/// changes nothing; a "color:N" name restores the colour and the source of its named input;
		/// any other name is matched case-insensitively.
		/// </summary>
		internal void UpdateVideoSource(ObservableCollection<Source> sourceList)
		{
			if (string.IsNullOrEmpty(_sourceName) || sourceList == null) {
				return;
			}

			// are we programmed with a color?
			if (_sourceName.StartsWith("color:")) {
				int index;
				// "color:2" parses to index 2 and needs at least three colour sources; an
				// unparsable index or a short list leaves the current selection unchanged.
				if (!int.TryParse(_sourceName.Substring("color:".Length), out index) ||
				    ColorGroupInputs.Instance.ColorSources.Length <= index) {
					return;
				}

				// The colour is set first so that the VideoSource setter below keeps "color:N" as
				// the stored name instead of overwriting it.
				VideoColorSource = ColorGroupInputs.Instance.ColorSources[index];
				VideoSource = sourceList.FirstOrDefault(x => x.Column != null && string.Compare(x.Column.Id, VideoColorSource.AvailableNamedInput, true) == 0);

			}
			// We are looking for either the column ID or the bus internal name (column ID returns a valid source when mapped to a column bus)
			else {
				// Clearing the colour first lets the VideoSource setter refresh _sourceName from
				// the matched source. A source matches on column Id, on bus internal name, or, for
				// return rows only, on its own InternalName.
				VideoColorSource = null;
				VideoSource =
				    sourceList.FirstOrDefault(
					    x => ((x.Column != null && string.Compare(x.Column.Id, _sourceName, true) == 0)||
					           (x.Bus != null && string.Compare(x.Bus.InternalName, _sourceName, true) == 0)) ||
						     (IsReturnOptions 
						      && string.Compare(x.InternalName, _sourceName, true) == 0));
			}
		}

		/// <summary>
		/// Maps a Source to its SourcesList index, then finds the menu item tagged with that index
		/// and selects it through VideoSourceIndex. A source that is not in the list, or has no
		/// tagged item, changes nothing.
		/// </summary>
		internal void SetVideoSource(Source source)
		{
			var sourceIndex = SourcesList.ToList().IndexOf(source);
			if (sourceIndex < 0) {
				return;
			}

			for (var index = 0; index < SourceItems.Length; index++) {
				var tag = SourceItems[index].Tag;
			    int itemSourceIndex;
			    if (!(tag is int) || (itemSourceIndex = (int)tag) != sourceIndex) {
					continue;
				}
				VideoSourceIndex = index;
				break;
			}
		}
		#endregion
		#region TcHD PV Methods
		/// <summary>
		/// Ensures an entry exists for the base and makes it current in PVBase. A new entry gets
		/// MainNumDSKs keyers, all enabled, and an empty variance list.
		/// </summary>
		internal void FillProgrammableSimInputs(string @base, int idsk)
		{

			PVBase = @base;

			if (PrgSimInpInput.programmable_simulated_input == null) {
				PrgSimInpInput.programmable_simulated_input = new List<ProgrammableSimInput.ProgrammableSimulatedInput>();
			}

			// An existing entry is resized to MainNumDSKs and rebuilt from its variance list: each
			// overlay z_order_position marks that keyer as disabled. With 4 keyers and overlays at
			// positions 1 and 3, key_enabled becomes true, false, true, false.
			if (PrgSimInpInput.programmable_simulated_input.Any(psi => psi.@base == @base)) {
				var found = GetProgrammableSimInpByBase(@base);
				if (found != null) {
					// if preview is defered, it does not have yet the right number of keyers, adjusting
					Array.Resize<bool>(ref found.key_enabled, Versioning.MainNumDSKs);

					// setting all keyers to true
					Array.Fill(found.key_enabled, true);
					// Only the first MainNumDSKs variance entries are examined.
					foreach (var overlay in Enumerable.Range(0, Versioning.MainNumDSKs)) {
						if (found.variance?.Count > overlay) {
							var position = found.variance?.ElementAt(overlay)?.overlay?.z_order_position;
							if (position != null) {
								var value = position ?? 0;
								found.key_enabled[value] = false;
							}
						}
					}
				}
			} else {
				// insert
				PrgSimInpInput.programmable_simulated_input.Add(new ProgrammableSimInput.ProgrammableSimulatedInput());
				// Array.Resize on the new entry's null array allocates a fresh array of the
				// requested length, which Array.Fill then sets to true.
				PrgSimInpInput.programmable_simulated_input.Last().@base = @base;
				Array.Resize<bool>(ref PrgSimInpInput.programmable_simulated_input.Last().key_enabled, Versioning.MainNumDSKs);
				Array.Fill(PrgSimInpInput.programmable_simulated_input.Last().key_enabled, true);
				PrgSimInpInput.programmable_simulated_input.Last().variance = new List<ProgrammableSimInput.Variance>(); // renew for each new output
			}

		}
		/// <summary>
		/// Returns the first entry whose base matches through ControlsHelper.FastEquals, or null
		/// when the list is missing or has no match.
		/// </summary>
		internal ProgrammableSimInput.ProgrammableSimulatedInput? GetProgrammableSimInpByBase(string @base)
		{            
			return PrgSimInpInput.programmable_simulated_input?.FirstOrDefault(attr => attr.@base != null && ControlsHelper.FastEquals(attr.@base, @base));
		}
		/// <summary>
		/// For each entry with the given base and an in-range keyer index, sets that keyer,
		/// publishes its toggle state, and rebuilds variance with one overlay per disabled keyer;
		/// this is the reverse of the mapping FillProgrammableSimInputs reads.
		/// </summary>
		internal bool SetProgrammableSimInputByColSwitInpNum(string @base, int idsk, bool isChecked)
		{
			var isChanged = false;

			if (PrgSimInpInput.programmable_simulated_input != null) {
				foreach (var ps_inp in PrgSimInpInput.programmable_simulated_input) {
					if (ps_inp.@base == @base && idsk >= 0 && idsk < ps_inp.key_enabled.Length) {
						ps_inp.variance.Clear();
						// Returns true only if some matching entry actually flipped. Example: all
						// four keyers enabled and keyer 2 switched off gives true, and variance
						// ends up with one overlay at z_order_position 2 with tbar at 0.
						isChanged |= !(isChecked == ps_inp.key_enabled[idsk]);
						ps_inp.key_enabled[idsk] = isChecked;

						// Shortcut names are one-based: row 0 and keyer 2 publish
						// "mix1_sim_key3_toggle".
						var args = new ShortcutEventArgs($"mix{RowIndex+1}_sim_key{idsk+1}_toggle", isChecked);
						Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState(args.ShortcutName, args.Value);

						for (int i = 0; i < ps_inp.key_enabled.Length; i++) {
							if (!ps_inp.key_enabled[i]) {
								ps_inp.variance.Add(new ProgrammableSimInput.Variance());
								ps_inp.variance.Last().overlay = new ProgrammableSimInput.Overlay() {
									z_order_position = i,
									tbar = new ProgrammableSimInput.Tbar() { position = 0 }
								};
							}
						}
					}
				}
			}

			return isChanged;
		}

		/// <summary>
		/// Reads the keyer from the first entry with a matching base; a missing entry or
		/// out-of-range index reads as unchecked.
		/// </summary>
		private bool GetOverlayKeyChecked(string @base, int idsk)
		{
			if (PrgSimInpInput.programmable_simulated_input != null) {
				foreach (var ps_inp in PrgSimInpInput.programmable_simulated_input) {
					if (ps_inp.@base == @base && idsk >= 0 && idsk < ps_inp.key_enabled.Length) {
						return ps_inp.key_enabled[idsk];
					}
				}
			}

			return false;
		}
		/// <summary>
		/// Raised with this row as the sender.
		/// </summary>
		public void OnSourceChanged(OutputConfigRow ocr, EventArgs<Source> src)
		{
			if (SourceChanged != null) {
				SourceChanged(this, src);
			}
		}
		private void OutputConfigRow_SourceChanged(object sender, EventArgs<Source> e)
		{
		}
		/// <summary>
		/// Runs only when programmable inputs are supported. It first makes sure an entry exists
		/// for the source's base, then sets each of the four keyer checkboxes as supported or not
		/// and reads its checked state from the stored keyer array.
		/// </summary>
		private void UpdateKeyers()
		{
			if (OutputConfigPanel.SupportsProgrammableInputs) {
				if (_source?.Bus?.Row == Rows.First) {
					FillProgrammableSimInputs("output", Versioning.MainNumDSKs);
				} else {
					var column = _source?.Column;
					if (column?.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.PlaceHolder) {
						FillProgrammableSimInputs(column.SwitcherModuleId, Versioning.MENumDSKs);
					}
				}

				// supports
				bool outputsupports = _source?.Bus?.Row == Rows.First || _source?.Bus?.Row == Rows.Second;
				bool mesupports = _source?.Column?.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.PlaceHolder || _source?.Column?.Id == "PREVIZ";

				// Keyer k is supported when the source is PV-ready and either sits on the first or
				// second bus row with more than k main keyers, or is a PlaceHolder or PREVIZ
				// column with more than k ME keyers. Example: with two main keyers, keyers three
				// and four are unsupported and unchecked for a first-row source.
				SupportsKeyerOne = IsSourcePVReady && (outputsupports && Versioning.MainNumDSKs > 0 || mesupports && Versioning.MENumDSKs > 0);
				if (SupportsKeyerOne) {
					if (_source?.Bus?.Row == Rows.First) {
						CheckedKeyerOne = GetOverlayKeyChecked("output", 0);
					} else {
						// For a supported keyer whose source is neither first-row nor in a
						// PlaceHolder column, such as the PREVIZ layer, the checked state is left
						// as it was.
						var column = _source?.Column;
						if (column?.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.PlaceHolder) {
							CheckedKeyerOne = GetOverlayKeyChecked(column.SwitcherModuleId, 0);
						}
					}
				} else {
					CheckedKeyerOne = false;
				}


				SupportsKeyerTwo = IsSourcePVReady && (outputsupports && Versioning.MainNumDSKs > 1 || mesupports && Versioning.MENumDSKs > 1);
				if (SupportsKeyerTwo) {
					if (_source?.Bus?.Row == Rows.First) {
						CheckedKeyerTwo = GetOverlayKeyChecked("output", 1);
					} else {
						var column = _source?.Column;
						if (column?.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.PlaceHolder) {
							CheckedKeyerTwo = GetOverlayKeyChecked(column.SwitcherModuleId, 1);
						}
					}
				} else {
					CheckedKeyerTwo = false;
				}

				SupportsKeyerThree = IsSourcePVReady && (outputsupports && Versioning.MainNumDSKs > 2 || mesupports && Versioning.MENumDSKs > 2);
				if (SupportsKeyerThree) {
					if (_source?.Bus?.Row == Rows.First) {
						CheckedKeyerThree = GetOverlayKeyChecked("output", 2);
					} else {
						var column = _source?.Column;
						if (column?.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.PlaceHolder) {
							CheckedKeyerThree = GetOverlayKeyChecked(column.SwitcherModuleId, 2);
						}
					}
				} else {
					CheckedKeyerThree = false;
				}


				SupportsKeyerFour = IsSourcePVReady && (outputsupports && Versioning.MainNumDSKs > 3 || mesupports && Versioning.MENumDSKs > 3);
				if (SupportsKeyerFour) {
					if (_source?.Bus?.Row == Rows.First) {
						CheckedKeyerFour = GetOverlayKeyChecked("output", 3);
					} else {
						var column = _source?.Column;
						if (column?.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.PlaceHolder) {
							CheckedKeyerFour = GetOverlayKeyChecked(column.SwitcherModuleId, 3);
						}
					}
				} else {
					CheckedKeyerFour = false;
				}
			}

		}
		#endregion
		private void OnTCHDExit(object sender, EventArgs args)
		{
			SaveToSession();
		}
		/// <summary>
		/// Stores this row's keyer state in the session under an element named "OutputConfigRow"
		/// plus the row index, wrapping the serialized inputs object; RetrieveSessionXml reads back
		/// the same name.
		/// </summary>
		public void SaveToSession()
		{
			var xelement = GetProgrammableSimInpXElement();

			SessionHandler.GetSessionHandler().SetXmlElement(new XElement("OutputConfigRow" + RowIndex.ToString(), xelement), true);
		}
		/// <summary>
		/// Serializes the whole inputs object through XmlSerializer and parses it back into an
		/// element tree, so the result is a snapshot, not a live view.
		/// </summary>
		private XElement GetProgrammableSimInpXElement()
		{
			return XElement.Parse(SerializeToXML(_programmableSimInp));
		}
		/// <summary>
		/// Searches the children of that snapshot for an element whose base attribute equals the
		/// given base, and returns null when none match.
		/// </summary>
		private XElement? GetProgrammableSimInpXElementByBase(string @base)
		{
			return GetProgrammableSimInpXElement().Elements().Where(attr => attr.Attribute("base").Value == @base).FirstOrDefault(); ;
		}
		/// <summary>
		/// If this row has no stored state, a default "output" entry is created instead.
		/// </summary>
		private void RetrieveSessionXml()
		{
			var xml_element = SessionHandler.GetSessionHandler().GetXmlElement("OutputConfigRow" + RowIndex.ToString());
			if (xml_element != null) {
				// Deserializes the inputs child of the stored element and replaces the current
				// inputs object.
				_programmableSimInp = DeserializeToClassObject<ProgrammableSimInput.inputs>(xml_element.Element("inputs").ToString());
			} else {
				FillProgrammableSimInputs("output", Versioning.MainNumDSKs);
			}
		}
		/// <summary>
		/// Uses XmlSerializer to write the object to an in-memory string; errors from serialization
		/// propagate to the caller.
		/// </summary>
		public static string SerializeToXML<T>(T dataToSerialize)
		{
			try {
				System.IO.StringWriter stringWriter = new System.IO.StringWriter();
				var xmlSerializer = new XmlSerializer(typeof(T));
				xmlSerializer.Serialize(stringWriter, dataToSerialize);
				return stringWriter.ToString();
			} catch { throw; }
		}
		/// <summary>
		/// Deserializes text produced by SerializeToXML back into an object of the given type;
		/// errors propagate to the caller.
		/// </summary>
		public static T DeserializeToClassObject<T>(string xmlText)
		{
			try {
				var stringReader = new System.IO.StringReader(xmlText);
				var serializer = new XmlSerializer(typeof(T));
				return (T)serializer.Deserialize(stringReader);
			} catch { throw; }
		}
		/// <summary>
		/// Checks an SDI-backed row's selected external output against the signal type, identifying
		/// the hardware by a case-insensitive manufacturer substring. An invalid combination posts
		/// one low-priority notification, and the warning flag resets once the row becomes valid or
		/// the selection is cleared.
		/// </summary>
		public void ValidateFormatAndOutput()
		{
			if(HasSdiConnections && ExtOutVideoTeeController != null) {
				var output = (ExtOutVideoTeeController.CurrentExternalSource as Components.UI.Ext.ExternalInputModel)?.CurrentVideoInput as Framework.UI.Video.External.VideoOutput;
				var manufacturer = output?.Manufacturer ?? "";
				bool isAjaOutput = manufacturer?.Contains("aja", System.StringComparison.OrdinalIgnoreCase) ?? false;
				bool isBmdOutput = manufacturer?.Contains("blackmagic design", System.StringComparison.OrdinalIgnoreCase)??false;
				bool isMatroxOutput = manufacturer?.Contains("matrox", System.StringComparison.OrdinalIgnoreCase)??false;

				// Need to warn if that Aja output cannot support current format or if BMD output cannot support current format
				var selection = ExtOutVideoTeeController.SelectedSourceDisplayName;
				// No selection, blank text or "None" counts as nothing to validate, so the warning
				// may fire again after a new selection.
				if (ControlsHelper.IsNullEmptyEmptySpace(selection) || selection.Equals("None", StringComparison.OrdinalIgnoreCase)) {
					m_notifiedInvalidConnection = false;
					return;
				}
				// Handle Matrox outputs
				bool matroxValid = true;
				if (isMatroxOutput) {
					int selectionNum = 0;
					// The output number is the last character of the display name, so "Output 3"
					// gives 3; if that character does not parse, validation stops without changing
					// the warning flag.
					if (!int.TryParse(ExtOutVideoTeeController?.SelectedSourceDisplayName.Substring(selection.Length - 1), out selectionNum)) {
						return; // This is rare condition indicating that we're failing to parse 'Output 1' into a valid '1'
					}
					// Even-numbered Matrox outputs are always rejected. Odd ones pass only for 4K:
					// a Session type whose session height is at least 2160, or an explicit type
					// starting with "2160".
					if (selectionNum % 2 == 0) {
						matroxValid = false;
					}
					else {
						if (SignalType.Equals("Session")) {
							int y_res = SwitcherProperties.YRes;
							if (SwitcherProperties.AspectRatioDouble < 1.0) {
								y_res = SwitcherProperties.XRes;
							}
							matroxValid = y_res >= 2160;
						}
						else {
							matroxValid = SignalType.StartsWith("2160");
						}
					}
				}
				else if (isAjaOutput || isBmdOutput) {
					// handle other hardware
					if (SignalType.Equals("Session")) {
						int y_res = SwitcherProperties.YRes;
						if (SwitcherProperties.AspectRatioDouble < 1.0) {
							y_res = SwitcherProperties.XRes;
						}
						matroxValid = !(output as Framework.UI.Video.External.Input).FormatNamesList.Any(f => f.Contains(y_res.ToString()));
					} else {
						matroxValid = false;
					}
				}

				// Outputs from other manufacturers leave the flag true and are always treated as
				// valid.
				if (!matroxValid) {
					if (!m_notifiedInvalidConnection) {
						NotificationSystem.Instance.AddMessage($"Selected output for {RowTitle} does not support selected format.", PriorityLevel.Low);
						m_notifiedInvalidConnection = true;
					}
				} else {
					m_notifiedInvalidConnection = false;
				}
			}
		}

        #region Private Fields

		private string _rowTitle;
		private int _sourceIndex;
		private int _audioIndex;
		private int _signalTypeIndex;
		private int _rotationIndex;
		private bool _overlap;

		private OutputConfigPanel.RotationType _rotation;

		private int _connectionTypeIndex;
		private Source _source;
		private IColorInputSource _videoColorSource;
		/// <summary>
		/// Holds the persisted source name: "Program", a column Id, a bus or source internal name,
		/// or "color:N" for colour sources.
		/// </summary>
		internal string _sourceName;
		private string _audio;
		private bool _connectionTypeComponent;
		private string _signalType;
		private bool _enabled;
		private bool _isSD;
		private bool meclean;
		private double _vulevel;
		private bool _agc;
		private IsoMonitorLayout _caseDisplayIso;

        #endregion

        #region Change Event Classes/Enums

        /// <summary>
        /// Carries the category of change raised through Changed.
        /// </summary>
        public class ChangeEventArgs : EventArgs
        {
            public ChangeEventArgs(OutputConfigChangeType changeType)
            {
                ChangeType = changeType;
            }

            public OutputConfigChangeType ChangeType { get; set; }
        }

        /// <summary>
        /// Each member is a separate bit, so categories can be combined and tested with bitwise
        /// operators; None is zero.
        /// </summary>
        [Flags]
        public enum OutputConfigChangeType
        {
            None = 0,
            VideoSource = 1 << 0,
            AudioSource = 1 << 1,
            SignalType = 1 << 2,
            ConnectionType = 1 << 3,
            Enbaled = 1 << 4,
            Rotation = 1 << 5,
            SDIConnection = 1 << 6,
        }

        /// <summary>
        /// Carries a single value, such as the Source delivered by SourceChanged.
        /// </summary>
        public class EventArgs<T> : EventArgs
        {
            public T ItemChanged { get; private set; }
            public EventArgs(T val)
            {
                ItemChanged = val;
            }
        }

		#endregion
	}
}
