/*
 * Acts as the view model for one streaming channel, identified by a zero-based Index, and turns
 * its settings into encoder input. It keeps per-channel clones of the global connection presets
 * and streaming profiles held by StreamingConfiguration, and rebuilds those clones whenever the
 * global collections or the broadcast format change. From the selected profile and connections it
 * builds either an XML stream description or encoder argument strings. The constructor builds the
 * clones first, then derives the selection text and CanStream, then picks a profile and makes sure
 * the static switcher record has an output slot for this Index. Start and stop go through
 * StreamingConfiguration, and the new state is passed on to every controller that shares a nonzero
 * LinkID. Save and TryLoad store the channel's settings in a "channel" element and read them back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;
using Framework.UI.Commands;
using Framework.UI.Localization;
using Framework.UI.Video;
using Framework.UI.Video.HardwareCodecs.StreamOut;
using Framework.UI.Video.HardwareCodecs.Switcher;
using Components.UI.RemoteStreaming.Plugins;
using Components.UI.RemoteStreaming.ViewModels;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.StreamUpdate;
using FrameWork.Versions.CLR;
using FrameWork.Versions.Base.CLR;

namespace Components.UI.RemoteStreaming
{
    public sealed class StreamController : DynamicBindableObject
    {
        /// <summary>
        /// Static, so every controller shares one record. The first constructor to run creates it,
        /// and each constructor adds outputs until the list covers that controller's Index.
        /// </summary>
        static Record _switcherRecord = null;
        /// <summary>
        /// Holds the last InputSourceName that raised InputSourceChanged. NotifyPropertyChanged
        /// compares against it so the event fires only on a real, case-insensitive change of value.
        /// </summary>
        string _LastInputSourceName;

        /// <summary>
        /// Raised from NotifyPropertyChanged, and only when the new InputSourceName differs from
        /// _LastInputSourceName.
        /// </summary>
        public event EventHandler InputSourceChanged;
        /// <summary>
        /// Raised from NotifyPropertyChanged each time a change to IsStreaming is reported.
        /// </summary>
        public event EventHandler IsStreamingStateChanged;

        public bool IsStreaming
        {
            get { return GetPropertyValue<bool>("IsStreaming"); }
            set { SetPropertyValue("IsStreaming", value); }
        }

        public bool IsLinked
        {
            get { return GetPropertyValue<bool>("IsLinked"); }
            set { SetPropertyValue("IsLinked", value); }
        }

        public bool IsInScopesView
        {
            get { return GetPropertyValue<bool>("IsInScopesView"); }
            set { SetPropertyValue("IsInScopesView", value); }
        }

        /// <summary>
        /// Used together with IsLinked by ToggleStreaming. A value of 0 keeps this channel out of
        /// any link group, even when IsLinked is true.
        /// </summary>
        public int LinkID
        {
            get { return GetPropertyValue<int>("LinkID"); }
            set { SetPropertyValue("LinkID", value); }
        }

        /// <summary>
        /// Recomputed by SetSelectedConnectionName, and ToggleStreaming refuses to start while it
        /// is false. It can only be set from inside this assembly.
        /// </summary>
        public bool CanStream
        {
            get { return GetPropertyValue<bool>("CanStream"); }
            internal set { SetPropertyValue("CanStream", value); }
        }

        public bool IsArchiveStreamEnabled
        {
            get { return GetPropertyValue<bool>("IsArchiveStreamEnabled"); }
            set { SetPropertyValue("IsArchiveStreamEnabled", value); }
        }

        public bool IsAGCEnabled
        {
            get { return GetPropertyValue<bool>("IsAGCEnabled"); }
            set { SetPropertyValue("IsAGCEnabled", value); }
        }

        /// <summary>
        /// Zero-based channel number. Default stream names use Index + 1, while "%i" in a stream ID
        /// and the pick from a ";" list use Index itself. It also limits which profiles apply
        /// through MaxChannelInstances, and it selects the switcher output.
        /// </summary>
        public int Index
        {
            get { return GetPropertyValue<int>("Index"); }
            private set { SetPropertyValue("Index", value); }
        }

        public string ArchiveDirectory
        {
            get { return GetPropertyValue<string>("ArchiveDirectory"); }
            set { SetPropertyValue("ArchiveDirectory", value); }
        }

        public string WatermarkLocation
        {
            get { return GetPropertyValue<string>("WatermarkLocation"); }
            private set { SetPropertyValue("WatermarkLocation", value); }
        }

        public string SelectedConnectionName
        {
            get { return GetPropertyValue<string>("SelectedConnectionName"); }
            set { SetPropertyValue("SelectedConnectionName", value); }
        }

        public StreamingProfile SelectedProfile
        {
            get { return GetPropertyValue<StreamingProfile>("SelectedProfile"); }
            set { SetPropertyValue("SelectedProfile", value); }
        }

        public StreamingTimecode Timecode
        {
            get { return GetPropertyValue<StreamingTimecode>("Timecode"); }
            set { SetPropertyValue("Timecode", value); }
        }

        public string InputSourceName
        {
            get { return GetPropertyValue<string>("InputSourceName"); }
            set { SetPropertyValue("InputSourceName", value); }
        }

        /// <summary>
        /// Passes the global plugin collection straight through; this controller keeps no copy of
        /// it.
        /// </summary>
        public ObservableCollection<Plugin> PluginCollection
        {
            get { return StreamingConfiguration.PluginCollection; }
        }

        /// <summary>
        /// Holds clones of the global profiles, filtered for this channel by
        /// UpdateStreamingProfileCollection.
        /// </summary>
        public ObservableCollection<StreamingProfile> StreamingProfileCollection { get; private set; }
        /// <summary>
        /// Rebuilt from the selected local clones each time a preset raises IsSelectedChanged.
        /// </summary>
        public ObservableCollection<StreamConnectionPreset> SelectedConnectionPresetCollection { get; private set; }
        /// <summary>
        /// Holds per-channel clones of the global presets, so each channel keeps its own selection
        /// flags. GetSelectedItems maps these clones back to the global objects by Identifier.
        /// </summary>
        public ObservableCollection<StreamConnectionPreset> ConnectionPresetCollection { get; private set; }

        /// <summary>
        /// Set by StreamArgumentsValid from a preset's ErrorMessage or a localized
        /// unsupported-protocol text. Nothing in this class clears it.
        /// </summary>
        public string Error { get; set; }

        public int NumStreams { get; set; }

        /// <summary>
        /// Each read of the property returns a new DelegateCommand bound to ToggleStreamingClick.
        /// </summary>
        public ICommand StreamCommand { get { return new DelegateCommand(ToggleStreamingClick); } }
        public ICommand CreateProfileCommand { get { return new DelegateCommand(CreateProfile); } }
        public GPUStreamer GpuStreamer { get; set; }
        public SimulationStreamer SimStreamer { get; set; }

        public H264 CodecSettings { get; set; }

        /// <summary>
        /// Returns the shared static record. After any constructor has run it is not null.
        /// </summary>
        public Record SwitcherRecord
        {
            get { return _switcherRecord; }
        }

        /// <summary>
        /// Index defaults to 0. The collections must exist before ResetConnectionPresetCollection
        /// and UpdateStreamingProfileCollection run, because both read and fill them.
        /// </summary>
        public StreamController(int index = 0)
        {
            Index = index;
            IsStreaming = false;
            IsArchiveStreamEnabled = false;
            IsAGCEnabled = true;
            Timecode = new StreamingTimecode();
            WatermarkLocation = string.Empty;

            //Get archive default directory from current user's Videos directory.
            if (Access.ProductType() == ProductType.PTZTRACK_234)
            {
                ArchiveDirectory = Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), "ZennoNia"));
            }
            else
            {
                // Used on every product type except the one tested above.
                ArchiveDirectory = DirectoryProperties.GetSavedStreamsDirectory();
            }

            StreamingProfileCollection = new ObservableCollection<StreamingProfile>();
            ConnectionPresetCollection = new ObservableCollection<StreamConnectionPreset>();
            SelectedConnectionPresetCollection = new ObservableCollection<StreamConnectionPreset>();

            GpuStreamer = null;
            SimStreamer = null;

            // Order matters here. The preset clones must exist before SetSelectedConnectionName
            // counts the selected ones, and UpdateStreamingProfileCollection chooses
            // SelectedProfile, which the checks further down rely on.
            ResetConnectionPresetCollection();
            SetSelectedConnectionName();
            UpdateStreamingProfileCollection();

            if (_switcherRecord == null)
            {
                _switcherRecord = new Record();
            }

            // The body runs again until Owner.ChangedAndSync accepts the change block. Inside it,
            // default outputs are appended until Count > index; for example, index 2 with no
            // outputs adds three entries, each with video and audio output index 0.
            using (var _change = new RootViewModel.ChangeBlock(_switcherRecord))
            {
                do
                {
                    while (_switcherRecord.Outputs.Count <= index)
                    {
                        RecordOutput _output = _switcherRecord.AddDefaultItemToList("Outputs") as RecordOutput;
                        if (_output != null)
                        {
                            _output.VideoOutputIndex = 0;
                            _output.AudioOutputIndex = 0;
                        }
                    }
                }
                while (!_switcherRecord.Owner.ChangedAndSync(_change));
            }

            // Takes this channel's codec settings from its switcher output, and only when that
            // output slot exists.
            if (_switcherRecord != null && (index < _switcherRecord.Outputs.Count))
            {
                CodecSettings = _switcherRecord.Outputs[index].VideoCodecSettings;
            }

            // This matters when UpdateStreamingProfileCollection returned early because both
            // profile collections were empty; otherwise it has already fallen back to the first
            // profile.
            if (SelectedProfile == null)
                SelectedProfile = StreamingProfileCollection.FirstOrDefault();

            if (SelectedProfile != null)
                SelectedProfile.IsSelected = true;

            // Changes to the global format, profiles or presets rebuild this channel's clones
            // through the handlers near the end of the class.
            StreamingConfiguration.BroadcastFormatChanged += OnBroadcastFormatChanged;
            StreamingConfiguration.StreamingProfileCollection.CollectionChanged += OnProfileCollectionChanged;
            StreamingConfiguration.ConnectionPresetCollection.CollectionChanged += OnConnectionPresetCollectionChanged;
        }

        /// <summary>
        /// Needs a non-null SelectedProfile, whose element becomes the root. Adds an outputs/output
        /// element that holds an optional archive file path and one rtmp element per selected
        /// connection. If Uri cannot parse a non-empty broadcast URL, the exception leaves this
        /// method.
        /// </summary>
        public XElement GenerateStreamXML()
        {
            XElement _root = SelectedProfile.GenerateStreamElement();
            // Called even when archiving is off; the call also creates the archive directory if it
            // is missing.
            string _archiveFilename = GetArchiveFilename();

            XElement _outputs = new XElement("output");

            // The archive file entry is written only when archiving is enabled.
            if (!string.IsNullOrEmpty(_archiveFilename) && IsArchiveStreamEnabled)
            {
                _outputs.Add(new XElement("file", new XElement("path", _archiveFilename)));
            }

            foreach (StreamConnectionPreset _connection in GetSelectedItems())
            {
                string _brodcastURL = _connection.GenerateBroadcastUrl();
                string _connectionString = _connection.GetConnectionString();

                // The stream element is always added further down, so every selected connection
                // yields an rtmp element.
                XElement _output = new XElement("rtmp");

                if (!string.IsNullOrEmpty(_brodcastURL))
                {
                    if (!string.IsNullOrEmpty(_connectionString))
                    {
                        // A space separates any existing connection arguments from the app=
                        // argument added below.
                        _connectionString += " ";
                    }
                    _output.Add(new XElement("url", FormatURL(_brodcastURL)));
                    Uri uri = new Uri(_brodcastURL);
                    var path = uri.PathAndQuery.ToString();
                    if (path.StartsWith("/"))
                    {
                        path = path.Remove(0, 1);
                    }

                    if (path.EndsWith("/"))
                    {
                        path = path.Remove(path.Length - 1);
                    }
                    _connectionString += "app=" + path;
                }

                if (!string.IsNullOrEmpty(_connection.StreamID))
                {
                    _output.Add(new XElement("stream", _connection.StreamID));
                }
                else
                {
                    // Without a stream ID the name is built from Index + 1, and the format pads it
                    // to two digits: Index 0 gives "Channel01" and Index 11 gives "Channel12".
                    _output.Add(new XElement("stream", XMLValidator.EncodeXML(string.Format("Channel{0:0#}", Index + 1))));
                }

                if (!string.IsNullOrEmpty(_connection.Username))
                {
                    _output.Add(new XElement("username", _connection.Username));
                }

                if (!string.IsNullOrEmpty(_connection.Password))
                {
                    _output.Add(new XElement("password", _connection.Password));
                }

                if (!string.IsNullOrEmpty(_connectionString))
                {
                    _output.Add(new XElement("connect", _connectionString));
                }

                if (_output.HasElements)
                {
                    _outputs.Add(_output);
                }
            }

            _root.Add(new XElement("outputs", _outputs));
            return _root;
        }

        /// <summary>
        /// Returns false at the first selected connection that fails the URL test below, and
        /// returns true when nothing is selected. Error is set along the way but does not decide
        /// the result by itself.
        /// </summary>
        public bool StreamArgumentsValid()
        {
            bool valid = true;

            foreach (var item in GetSelectedItems())
            {
                var broadcastUrl = item.GenerateBroadcastUrl();

                // A preset's own ErrorMessage takes precedence over the protocol message.
                if (!string.IsNullOrEmpty(item.ErrorMessage))
                {
                    Error = item.ErrorMessage;
                }
                else if (!string.IsNullOrEmpty(broadcastUrl))
                {
                    if(broadcastUrl.StartsWith("http") || broadcastUrl.StartsWith("rtsp"))
                    {
                        Error = LocalizedString.GetStringResource("ProtocolsNotSupported");
                    }
                }

                if (string.IsNullOrEmpty(broadcastUrl) || !broadcastUrl.StartsWith("file://"))
                {
                    if (string.IsNullOrEmpty(broadcastUrl) || broadcastUrl.StartsWith("http") || (!(broadcastUrl.Contains("rtmp://") || broadcastUrl.Contains("rtmps://") || broadcastUrl.Contains("srt://")) || (!broadcastUrl.Contains("localhost") && !broadcastUrl.Contains("srt://") && string.IsNullOrEmpty(item.StreamID))))
                    {
                        valid = false;
                        break;
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Runs the post-start hook on every selected stream item, meaning each one whose plugin is
        /// not a RecordFile. The call sits on the right of &amp;=, so every item runs even after an
        /// earlier one fails, and the result is true only if all return true.
        /// </summary>
        public bool PostStartAPIExec()
        {
            bool apiResult = true;

            foreach (var item in GetSelectedItems(eItemType.StreamItems))
            {
                apiResult &= item.PostStartAPIExec();
            }

            return apiResult;
        }

        /// <summary>
        /// Works like PostStartAPIExec: StopResult is passed to each selected stream item, every
        /// item runs, and the results are combined with AND.
        /// </summary>
        public bool PostStopAPIExec(bool StopResult)
        {
            bool apiResult = true;

            foreach (var item in GetSelectedItems(eItemType.StreamItems))
            {
                apiResult &= item.PostStopAPIExec(StopResult);
            }

            return apiResult;
        }

        public string GenerateStreamCommandLine(StreamConnectionPreset preset)
        {
            string commandLine = "";

            string _brodcastURL = preset.GenerateBroadcastUrl();
            string _connectionString = preset.GetConnectionString();

            if (!string.IsNullOrEmpty(_brodcastURL))
            {
                if(_brodcastURL.StartsWith("file://"))
                {
                    commandLine += _brodcastURL.Replace("file://", "");
                }
                else if (_brodcastURL.StartsWith("srt://"))
                {
                    commandLine += _brodcastURL;
                }
                else
                {
                    if (!string.IsNullOrEmpty(_connectionString))
                    {
                        _connectionString += " ";
                    }

                    _brodcastURL = _brodcastURL.TrimEnd('/');
                    if (_brodcastURL.Contains("/?"))
                    {
                        int index = _brodcastURL.IndexOf("/?");
                        if (index > 0)
                        {
                            _brodcastURL = _brodcastURL.Substring(0, index) + _brodcastURL.Substring(index + 1);
                        }
                    }
                    commandLine += _brodcastURL + " tcurl=" + _brodcastURL;

                    var pathAndquery = string.Empty;
                    // If the URL cannot be parsed, pathAndquery stays empty and the result ends up
                    // with "app=".
                    try
                    {
                        Uri uri = new Uri(_brodcastURL);
                        pathAndquery = uri.PathAndQuery.ToString();
                    } catch { }
                    if (pathAndquery.StartsWith("/"))
                    {
                        pathAndquery = pathAndquery.Remove(0, 1);
                    }
                    if (pathAndquery.EndsWith("/"))
                    {
                        pathAndquery = pathAndquery.Remove(pathAndquery.Length - 1);
                    }

                    if (!string.IsNullOrEmpty(preset.StreamID))
                    {
                        var streamIDResult = preset.StreamID;
                        if (streamIDResult.Contains("%i"))
                        {
                            // "%i" is replaced with the zero-based Index, unlike the one-based
                            // default name. For example, "cam%i" with Index 2 becomes "cam2".
                            streamIDResult = streamIDResult.Replace("%i", Index.ToString());
                        }

                        // Parse multichannel Stream ID, checking if it contains a ";"
                        if (streamIDResult.Contains(';'))
                        {
                            string[] _streamIDs = streamIDResult.Split(';');
                            // A ";" list supplies one ID per channel. "a;b;c" with Index 1 gives
                            // "b". When Index is past the end or that entry is empty, the whole
                            // string is kept, so "a;b" with Index 3 stays "a;b".
                            if (Index < _streamIDs.Length && !string.IsNullOrEmpty(_streamIDs[Index]))
                            {
                                streamIDResult = _streamIDs[Index];
                            }
                        }

                        // The preset adds its own profile-dependent arguments to the chosen ID.
                        streamIDResult += preset.GenerateStreamIDArgs(SelectedProfile);

                        commandLine += " playpath=" + streamIDResult;
                    }
                    else
                    {
                        commandLine += " playpath=" + string.Format("Channel{0:0#}", Index + 1);
                    }
                    if (!string.IsNullOrEmpty(preset.Username))
                    {
                        commandLine += " pubUser=" + preset.Username;
                    }
                    if (!string.IsNullOrEmpty(preset.Password))
                    {
                        commandLine += " pubPasswd=" + preset.Password;
                    }
                    if (!string.IsNullOrEmpty(_connectionString))
                    {
                        commandLine += " " + XMLValidator.EncodeXML(_connectionString);
                    }
                    commandLine += " app=" + pathAndquery;

                    // 1024 * 1024 * 10 = 10,485,760, which is written as sndBuffer=10485760.
                    int _sndBuffer = 1024 * 1024 * 10;
                    commandLine += " sndBuffer=" + _sndBuffer + " tcpNodelay=1 bufferChunks=0";

                    // Only add a hard-coded FlashVer when there is no other connections string arg AND the connectionsString 'flashver=' argument is missing
                    if ((!string.IsNullOrEmpty(_connectionString) && !_connectionString.Contains("flashver")) || string.IsNullOrEmpty(_connectionString))
                    {
                        commandLine += " flashver=FMLE/3.0\\20(compatible;\\20FMSc/1.0)";
                    }
                }
            }
            
            return commandLine;
        }

        /// <summary>
        /// Returns one argument string for each selected stream item, in the order of the local
        /// presets. Items with an empty URL produce "" and are left out.
        /// </summary>
        public List<string> GenerateStreamCommandLineList()
        {
            List<string> commandLines = new List<string>();

            string archiveFilename = GetArchiveFilename();
            foreach (StreamConnectionPreset preset in GetSelectedItems(eItemType.StreamItems))
            {
                string commandLine = GenerateStreamCommandLine(preset);
                if (!string.IsNullOrEmpty(commandLine))
                {
                    commandLines.Add(commandLine);
                }
            }

            return commandLines;
        }

        /// <summary>
        /// Builds a single encoder argument string. With a pipe name it reads the pipe, copies both
        /// streams without re-encoding, and writes either one flv output or, when multiplexing, a
        /// tee output whose targets are joined by "|". Without a pipe name only the target part is
        /// built, and multiplexing depends on the number of stream items alone.
        /// </summary>
        public string GenerateStreamCommandLine(string PipeName)
        {
            string commandLine = "";
            bool enableMultiplex = false;
            List<StreamConnectionPreset> multiplexConnections = null;

            string archiveFilename = GetArchiveFilename();

            if (!string.IsNullOrEmpty(PipeName))
            {
                commandLine = "-y -loglevel repeat+verbose -probesize 256k -i \"" + PipeName + "\" -c:v copy -c:a copy";

                multiplexConnections = GetSelectedItems(eItemType.StreamItems);
                // Multiplexing is used when there are two or more stream targets, or when
                // archiving is enabled with a non-empty archive name.
                enableMultiplex = (multiplexConnections.Count > 1) || (!string.IsNullOrEmpty(archiveFilename) && IsArchiveStreamEnabled);

                if (enableMultiplex)
                {
                    commandLine += " -flags +global_header -f tee -map 0:0 -map 0:1 ";
                }
                else
                {
                    commandLine += " -f flv ";
                }
                // Opens the quoted output list; the quote added at the end of the method closes
                // it.
                commandLine += "\"";
            }
            else
            {
                multiplexConnections = GetSelectedItems(eItemType.StreamItems);
                enableMultiplex = (multiplexConnections.Count > 1);
            }
            foreach (var item in multiplexConnections)
            {
                var _brodcastURL = item.GenerateBroadcastUrl();
                var _connectionString = item.GetConnectionString();

                if (!string.IsNullOrEmpty(_brodcastURL))
                {
                    // Every target after the first one in the list is preceded by "|", as the tee
                    // output expects.
                    if (enableMultiplex && item != multiplexConnections.First())
                    {
                        commandLine += "|";
                    }

                    if (_brodcastURL.StartsWith("file://"))
                    {
                        if (enableMultiplex)
                        {
                            // Inside a tee list, a file path is wrapped in single quotes so it
                            // stays one target.
                            commandLine += "'" + _brodcastURL.Replace("file://", "") + "'";
                        }
                        else
                        {
                            commandLine += _brodcastURL.Replace("file://", "");
                        }
                    }
                    else
                    {
                        if (enableMultiplex)
                        {
                            // Each network target in a tee list is tagged with the flv format.
                            commandLine += "[f=flv]";
                        }


                        if (!string.IsNullOrEmpty(_connectionString))
                        {
                            _connectionString += " ";
                        }

                        // This target is built with the same rules as
                        // GenerateStreamCommandLine(preset): slash trimming, app from the path,
                        // "%i" and ";" stream IDs, the Channel default name, buffering and
                        // flashver.
                        _brodcastURL = _brodcastURL.TrimEnd('/');
                        if (_brodcastURL.Contains("/?"))
                        {
                            int index = _brodcastURL.IndexOf("/?");
                            if (index > 0)
                            {
                                _brodcastURL = _brodcastURL.Substring(0, index) + _brodcastURL.Substring(index + 1);
                            }
                        }
                        commandLine += _brodcastURL + " tcurl=" + _brodcastURL;

                        var pathAndquery = string.Empty;
                        try
                        {
                            Uri uri = new Uri(_brodcastURL);
                            pathAndquery = uri.PathAndQuery.ToString();
                        }
                        catch { }
                        if (pathAndquery.StartsWith("/"))
                        {
                            pathAndquery = pathAndquery.Remove(0, 1);
                        }
                        if (pathAndquery.EndsWith("/"))
                        {
                            pathAndquery = pathAndquery.Remove(pathAndquery.Length - 1);
                        }

                        if (!string.IsNullOrEmpty(item.StreamID))
                        {
                            var streamIDResult = item.StreamID;
                            if(streamIDResult.Contains("%i"))
                            {
                                streamIDResult = streamIDResult.Replace("%i", Index.ToString());
                            }

                            // Parse multichannel Stream ID, checking if it contains a ";"
                            if (streamIDResult.Contains(';'))
                            {
                                string[] _streamIDs = streamIDResult.Split(';');
                                if (Index < _streamIDs.Length && !string.IsNullOrEmpty(_streamIDs[Index]))
                                {
                                    streamIDResult = _streamIDs[Index];
                                }
                            }

                            streamIDResult += item.GenerateStreamIDArgs(SelectedProfile);

                            commandLine += " playpath=" + streamIDResult;
                        }
                        else
                        {
                            commandLine += " playpath=" + string.Format("Channel{0:0#}", Index + 1);
                        }
                        if (!string.IsNullOrEmpty(item.Username))
                        {
                            commandLine += " pubUser=" + item.Username;
                        }
                        if (!string.IsNullOrEmpty(item.Password))
                        {
                            commandLine += " pubPasswd=" + item.Password;
                        }
                        if (!string.IsNullOrEmpty(_connectionString))
                        {
                            commandLine += " " + XMLValidator.EncodeXML(_connectionString);
                        }
                        commandLine += " app=" + pathAndquery;

                        int _sndBuffer = 1024 * 1024 * 10;
                        commandLine += " sndBuffer=" + _sndBuffer + " tcpNodelay=1 bufferChunks=0";

                        // Only add a hard-coded FlashVer when there is no other connections string arg AND the connectionsString 'flashver=' argument is missing
                        if ((!string.IsNullOrEmpty(_connectionString) && !_connectionString.Contains("flashver")) || string.IsNullOrEmpty(_connectionString))
                        {
                            commandLine += " flashver=FMLE/3.0\\20(compatible;\\20FMSc/1.0)";
                        }
                    }
                }
            }

            commandLine += "\"";

            return commandLine;
        }

        /// <summary>
        /// IsStreaming is flipped before ToggleStreaming runs, so ToggleStreaming works from the
        /// already flipped value.
        /// </summary>
        public void ToggleStreamingClick()
        {
            IsStreaming = !IsStreaming;

            ToggleStreaming();
        }

        /// <summary>
        /// If CanStream is true and the global toggle returns true, IsStreaming is inverted. In
        /// every other case it is forced to false. The final state is then passed on for quality
        /// adjustment and to the linked channels.
        /// </summary>
        public void ToggleStreaming()
        {
            // StreamingConfiguration is a global class that is shared between all Streaming channels
            if (CanStream && StreamingConfiguration.ToggleStreaming(this, !IsStreaming, EncoderType.ePipe))
            {
                IsStreaming = !IsStreaming;
            }
            else
            {
                IsStreaming = false;
            }

            StreamingConfiguration.AdjustQualityForRecordingState(Index, IsStreaming);

            // If this view model is linked to another, 
            // enabling or disabling streaming 
            // should enable or disable all other linked streaming assignments
            if (LinkID != 0 && IsLinked)
            {
                // Looks at every controller in the same nonzero link group. One whose state
                // already matches this one is left alone. Each one that is toggled runs this same
                // propagation for its group in turn.
                ControlsHelper.ForEach(StreamingConfiguration.StreamControllerCollection.Where(item =>
                    item.IsLinked && item.LinkID == LinkID), item =>
                {
                    if (item != this && IsStreaming == !item.IsStreaming)
                        item.ToggleStreaming();
                });
            }
        }

        /// <summary>
        /// Public entry point for rebuilding the filtered profile clones, through the same path the
        /// global events use.
        /// </summary>
        public void TriggerProfileCollectionChange()
        {
            UpdateStreamingProfileCollection();
        }

        public string GetArchiveFilename()
        {
            var archiveFilename = Path.GetFullPath(Path.Combine(ArchiveDirectory, string.Format("./MDS1{0}_{1}.flv", Index + 1, DateTime.Now.ToFileTime())));
            try
            {
                string _directory = Path.GetDirectoryName(archiveFilename);
                if (!Directory.Exists(_directory))
                {
                    Directory.CreateDirectory(_directory);
                }
            }
            catch { }
            return archiveFilename;
        }

        /// <summary>
        /// Selection is read from this channel's clones, but the objects returned are the global
        /// presets with the same Identifier, in the local order. Clones with no global match are
        /// dropped. AllItems also keeps presets whose Plugin is null, while RecordItems and
        /// StreamItems require a Plugin.
        /// </summary>
        public List<StreamConnectionPreset> GetSelectedItems(eItemType ItemType = eItemType.AllItems)
        {
            List<StreamConnectionPreset> staticConnections = new List<StreamConnectionPreset>(StreamingConfiguration.ConnectionPresetCollection);
            List<StreamConnectionPreset> selectedItems = new List<StreamConnectionPreset>();

            ConnectionPresetCollection.ForEach(item =>
            {
                if (item.IsSelected)
                {
                    StreamConnectionPreset staticConnection = staticConnections.Where(connection => item.Identifier == connection.Identifier).FirstOrDefault();
                    if (staticConnection != null)
                    {
                        switch (ItemType)
                        {
                            case eItemType.AllItems:
                                selectedItems.Add(staticConnection);
                                break;
                            case eItemType.RecordItems:
                                if (staticConnection.Plugin != null && staticConnection.Plugin is RecordFile)
                                {
                                    selectedItems.Add(staticConnection);
                                }
                                break;
                            case eItemType.StreamItems:
                                if (staticConnection.Plugin != null && !(staticConnection.Plugin is RecordFile))
                                {
                                    selectedItems.Add(staticConnection);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            });

            return selectedItems;
        }

        /// <summary>
        /// Same mapping and filtering as GetSelectedItems, but it reads IsSelectedForMain.
        /// </summary>
        public List<StreamConnectionPreset> GetSelectedMainItems(eItemType ItemType = eItemType.AllItems)
        {
            List<StreamConnectionPreset> staticConnections = new List<StreamConnectionPreset>(StreamingConfiguration.ConnectionPresetCollection);
            List<StreamConnectionPreset> selectedItems = new List<StreamConnectionPreset>();


            ConnectionPresetCollection.ForEach(item =>
            {
                if (item.IsSelectedForMain)
                {
                    StreamConnectionPreset staticConnection = staticConnections.Where(connection => item.Identifier == connection.Identifier).FirstOrDefault();
                    if (staticConnection != null)
                    {
                        switch (ItemType)
                        {
                            case eItemType.AllItems:
                                selectedItems.Add(staticConnection);
                                break;
                            case eItemType.RecordItems:
                                if (staticConnection.Plugin != null && staticConnection.Plugin is RecordFile)
                                {
                                    selectedItems.Add(staticConnection);
                                }
                                break;
                            case eItemType.StreamItems:
                                if (staticConnection.Plugin != null && !(staticConnection.Plugin is RecordFile))
                                {
                                    selectedItems.Add(staticConnection);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            });

            return selectedItems;
        }

        /// <summary>
        /// Same mapping and filtering as GetSelectedItems, but it reads IsSelectedForAux.
        /// </summary>
        public List<StreamConnectionPreset> GetSelectedAuxItems(eItemType ItemType = eItemType.AllItems)
        {
            List<StreamConnectionPreset> staticConnections = new List<StreamConnectionPreset>(StreamingConfiguration.ConnectionPresetCollection);
            List<StreamConnectionPreset> selectedItems = new List<StreamConnectionPreset>();

            ConnectionPresetCollection.ForEach(item =>
            {
                if (item.IsSelectedForAux)
                {
                    StreamConnectionPreset staticConnection = staticConnections.Where(connection => item.Identifier == connection.Identifier).FirstOrDefault();
                    if (staticConnection != null)
                    {
                        switch (ItemType)
                        {
                            case eItemType.AllItems:
                                selectedItems.Add(staticConnection);
                                break;
                            case eItemType.RecordItems:
                                if (staticConnection.Plugin != null && staticConnection.Plugin is RecordFile)
                                {
                                    selectedItems.Add(staticConnection);
                                }
                                break;
                            case eItemType.StreamItems:
                                if (staticConnection.Plugin != null && !(staticConnection.Plugin is RecordFile))
                                {
                                    selectedItems.Add(staticConnection);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            });

            return selectedItems;
        }

        /// <summary>
        /// Same mapping and filtering as GetSelectedItems, but it reads IsSelectedForAux2.
        /// </summary>
        public List<StreamConnectionPreset> GetSelectedAux2Items(eItemType ItemType = eItemType.AllItems)
        {
            List<StreamConnectionPreset> staticConnections = new List<StreamConnectionPreset>(StreamingConfiguration.ConnectionPresetCollection);
            List<StreamConnectionPreset> selectedItems = new List<StreamConnectionPreset>();

            ConnectionPresetCollection.ForEach(item =>
            {
                if (item.IsSelectedForAux2)
                {
                    StreamConnectionPreset staticConnection = staticConnections.Where(connection => item.Identifier == connection.Identifier).FirstOrDefault();
                    if (staticConnection != null)
                    {
                        switch (ItemType)
                        {
                            case eItemType.AllItems:
                                selectedItems.Add(staticConnection);
                                break;
                            case eItemType.RecordItems:
                                if (staticConnection.Plugin != null && staticConnection.Plugin is RecordFile)
                                {
                                    selectedItems.Add(staticConnection);
                                }
                                break;
                            case eItemType.StreamItems:
                                if (staticConnection.Plugin != null && !(staticConnection.Plugin is RecordFile))
                                {
                                    selectedItems.Add(staticConnection);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            });

            return selectedItems;
        }

        /// <summary>
        /// When no shared record exists yet, it returns a new Record that is not stored, so later
        /// calls do not get the same instance.
        /// </summary>
        public Record GetSwitcherRecordInstance()
        {
            if (_switcherRecord != null)
            {
                return _switcherRecord;
            }

            return new Record();
        }

        static string FormatURL(string url)
        {
            string _result = url;

            try
            {
                UriBuilder uriBuilder = new UriBuilder(_result);

                if (!uriBuilder.Path.EndsWith("/"))
                {
                    uriBuilder.Path += "/";
                    _result = uriBuilder.ToString();
                }
            }
            catch { }

            return _result;
        }

        void CreateProfile()
        {
            StreamingConfiguration.ConfigureStreamingProfile();
        }

        /// <summary>
        /// Brings the local clones in line with the global presets. If both lists are empty,
        /// nothing happens. If the local list is empty, every global preset is cloned. When the
        /// counts differ, local items whose Identifier is missing globally are removed and missing
        /// global ones are cloned in.
        /// </summary>
        void ResetConnectionPresetCollection()
        {
            List<StreamConnectionPreset> removedItems;
            List<StreamConnectionPreset> addedItems;

            if (ConnectionPresetCollection.Count == 0 && StreamingConfiguration.ConnectionPresetCollection.Count == 0)
                return;

            if (ConnectionPresetCollection.Count == 0)
            {
                foreach (StreamConnectionPreset connection in StreamingConfiguration.ConnectionPresetCollection)
                {
                    StreamConnectionPreset clone = connection.Clone();
                    ConnectionPresetCollection.Add(clone);
                }
            }

            // Every handler is detached first and reattached at the end, so each item ends up with
            // exactly one subscription, including new clones.
            foreach (StreamConnectionPreset item in ConnectionPresetCollection)
            {
                item.IsSelectedChanged -= OnConnectionPresetItemSelectionChanged;
            }

            if (ConnectionPresetCollection.Count != StreamingConfiguration.ConnectionPresetCollection.Count)
            {
                addedItems = new List<StreamConnectionPreset>();
                removedItems = new List<StreamConnectionPreset>();

                ConnectionPresetCollection.ForEach(item =>
                {
                    if (StreamingConfiguration.ConnectionPresetCollection.Where(connection => connection.Identifier == item.Identifier).FirstOrDefault() == null)
                    {
                        removedItems.Add(item);
                    }
                });

                StreamingConfiguration.ConnectionPresetCollection.ForEach(item =>
                {
                    if (ConnectionPresetCollection.Where(connection => connection.Identifier == item.Identifier).FirstOrDefault() == null)
                    {
                        addedItems.Add(item);
                    }
                });

                foreach (var item in removedItems)
                {
                    ConnectionPresetCollection.Remove(item);
                }

                foreach (var item in addedItems)
                {
                    StreamConnectionPreset clone = item.Clone();
                    ConnectionPresetCollection.Add(clone);
                }
            }

            foreach (StreamConnectionPreset item in ConnectionPresetCollection)
            {
                item.IsSelectedChanged += OnConnectionPresetItemSelectionChanged;
            }
        }

        /// <summary>
        /// Sets the placeholder text, "Multiple Selections", or the name of the single selected
        /// preset. CanStream is derived from that text: it is false only when the text matches the
        /// no-selection placeholder, ignoring case.
        /// </summary>
        void SetSelectedConnectionName()
        {
            string _selectedName = "No Connections Selected";
            if (ConnectionPresetCollection.Count > 0)
            {
                var selectedConnections = ConnectionPresetCollection.Where(item => item.IsSelected).ToList();
                if (selectedConnections.Count > 1)
                {
                    _selectedName = "Multiple Selections";
                }
                else if (selectedConnections.Count > 0)
                {
                    _selectedName = selectedConnections.First().Name;
                }
            }
            SelectedConnectionName = _selectedName;
            CanStream = string.Compare(SelectedConnectionName, "No Connections Selected", true) != 0;
        }

        /// <summary>
        /// Rebuilds the profile clones for this channel and keeps the current choice where
        /// possible. If neither list has any profiles, it returns early and leaves SelectedProfile
        /// untouched.
        /// </summary>
        void UpdateStreamingProfileCollection()
        {
            if (StreamingProfileCollection.Count == 0 && StreamingConfiguration.StreamingProfileCollection.Count == 0)
                return;

            foreach (StreamingProfile item in StreamingProfileCollection)
            {
                item.RequestSelectionChange -= OnProfileItemSelectionChanged;
            }

            List<StreamingProfile> newList = new List<StreamingProfile>();
            // Remembers the current profile's Identifier. When no profile is selected, the empty
            // Guid is stored.
            Guid selectedID = (SelectedProfile != null) ? SelectedProfile.Identifier : new Guid();

            StreamingProfileCollection.Clear();

            StreamingConfiguration.StreamingProfileCollection.ForEach(item =>
            {
                // A profile is kept if it is Custom, or if it matches the current global format
                // and this channel is within its instance limit, where -1 means unlimited. For
                // example, MaxChannelInstances 2 admits Index 0 and 1 but not Index 2.
                if (item.BroadcastFormat == BroadcastFormat.Custom ||
                    ((item.BroadcastFormat == StreamingConfiguration.BroadcastFormat) &&
                     ((Index < item.MaxChannelInstances) || (item.MaxChannelInstances == -1))))
                {
                    newList.Add(item.Clone());
                }
            });

            foreach (StreamingProfile item in newList)
            {
                StreamingProfileCollection.Add(item);
                item.RequestSelectionChange += OnProfileItemSelectionChanged;
            }

            // The new choice falls back in order: the same Identifier as before, then the profile
            // marked IsDefault, then the first profile, and finally null.
            SelectedProfile = StreamingProfileCollection.Where(item => item.Identifier == selectedID).FirstOrDefault();
            SelectedProfile = SelectedProfile ?? StreamingProfileCollection.Where(item => item.IsDefault).FirstOrDefault();
            SelectedProfile = SelectedProfile ?? StreamingProfileCollection.FirstOrDefault();

            if (SelectedProfile != null)
                SelectedProfile.IsSelected = true;
        }

        /// <summary>
        /// Writes &lt;channel profile_id="..."&gt;&lt;archive enabled="true|false"
        /// agc="true|false"&gt;directory&lt;/archive&gt;&lt;connection
        /// id="..."/&gt;…&lt;/channel&gt;. The lower-cased bool text reads back through
        /// bool.TryParse in TryLoad. Connections are saved from the local clones' IsSelected flags.
        /// </summary>
        public XElement Save()
        {
            XElement _root = new XElement("channel");

            var selectedConnections = ConnectionPresetCollection.Where(item => item.IsSelected).ToList();
            var _archive = new XElement("archive",
                new XAttribute("enabled", IsArchiveStreamEnabled.ToString().ToLower()),
                new XAttribute("agc", IsAGCEnabled.ToString().ToLower()));
            if (!string.IsNullOrEmpty(ArchiveDirectory))
                _archive.Add(ArchiveDirectory);
            _root.Add((_archive));

            if (SelectedProfile != null)
                _root.Add(new XAttribute("profile_id", SelectedProfile.Identifier));

            if (selectedConnections.Count > 0)
            {
                foreach (var item in selectedConnections)
                {
                    _root.Add(new XElement("connection", new XAttribute("id", item.Identifier)));
                }
            }

            return _root;
        }

        /// <summary>
        /// Returns false for a null element or one not named "channel" (case-insensitive), and also
        /// when any exception occurs. Values applied before the exception stay applied. Only
        /// properties present and parseable are changed.
        /// </summary>
        public bool TryLoad(XElement element)
        {
            bool _success = false;

            if (element == null || string.Compare(element.Name.LocalName, "channel", true) != 0)
                return _success;

            try
            {
                var _archive = element.Element("archive");
                if (_archive != null)
                {
                    bool _value = false;
                    if (_archive.Attribute("enabled") != null)
                    {
                        if (bool.TryParse(_archive.Attribute("enabled")?.Value, out _value))
                        {
                            IsArchiveStreamEnabled = _value;
                        }
                    }

                    if (_archive.Attribute("agc") != null)
                    {
                        if (bool.TryParse(_archive.Attribute("agc")?.Value, out _value))
                        {
                            IsAGCEnabled = _value;
                        }
                    }

                    if (!string.IsNullOrEmpty(_archive.Value))
                    {
                        ArchiveDirectory = _archive.Value;
                    }
                }

                Guid selectedProfileID = new Guid();
                if (element.Attribute("profile_id") != null)
                {
                    if (Guid.TryParse(element.Attribute("profile_id")?.Value, out selectedProfileID))
                    {
                        // The profile is restored only if it is in the filtered collection for
                        // this channel, so profiles must already be built, as they are after
                        // construction.
                        var profileItem = StreamingProfileCollection.Where(item => item.Identifier == selectedProfileID).FirstOrDefault();
                        if (profileItem != null)
                        {
                            // Calls the selection handler directly so the other profiles'
                            // IsSelected flags are cleared as well.
                            OnProfileItemSelectionChanged(profileItem, EventArgs.Empty);
                        }
                    }
                }

                var connections = element.Elements("connection");
                if (connections != null && connections.Count() > 0)
                {
                    foreach (var item in connections)
                    {
                        Guid connectionID = new Guid();
                        if (Guid.TryParse(item.Attribute("id")?.Value, out connectionID))
                        {
                            // Listed connections are marked selected. Connections that are not
                            // listed keep their current selection.
                            var connectionItem = ConnectionPresetCollection.Where(item => item.Identifier == connectionID).FirstOrDefault();
                            if (connectionItem != null)
                            {
                                connectionItem.IsSelected = true;
                                SetSelectedConnectionName();
                            }
                        }
                    }
                }

                _success = true;
            }
            catch { }
            return _success;
        }

        void OnConnectionPresetCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ResetConnectionPresetCollection();
        }

        void OnBroadcastFormatChanged()
        {
            UpdateStreamingProfileCollection();
        }

        void OnProfileCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateStreamingProfileCollection();
        }

        /// <summary>
        /// Rebuilt from the local clones; GetSelectedItems, by contrast, returns the global
        /// objects.
        /// </summary>
        void OnConnectionPresetItemSelectionChanged(object sender, EventArgs e)
        {
            SelectedConnectionPresetCollection.Clear();
            ConnectionPresetCollection.Where(item => item.IsSelected).ToList().ForEach(item =>
            {
                SelectedConnectionPresetCollection.Add(item);
            });

            SetSelectedConnectionName();
        }

        /// <summary>
        /// Ignores senders that are not StreamingProfile and reselection of the current profile.
        /// Otherwise the sender becomes SelectedProfile, every clone is cleared, and only the
        /// sender is marked selected.
        /// </summary>
        void OnProfileItemSelectionChanged(object sender, EventArgs e)
        {
            StreamingProfile _profile = sender as StreamingProfile;
            if (_profile != null && SelectedProfile != _profile)
            {
                SelectedProfile = _profile;

                StreamingProfileCollection.ForEach(profile =>
                {
                    profile.IsSelected = false;
                });
                _profile.IsSelected = true;
            }
        }

        /// <summary>
        /// The base notification runs first. InputSourceName changes raise InputSourceChanged only
        /// when the value differs from the last one reported, ignoring case, so "Cam1" followed by
        /// "CAM1" raises nothing. Each IsStreaming notification raises IsStreamingStateChanged.
        /// </summary>
        protected override void NotifyPropertyChanged(string propertyName)
        {
            base.NotifyPropertyChanged(propertyName);

            if (string.Compare(propertyName, "InputSourceName", true) == 0)
            {
                if (string.Compare(InputSourceName, _LastInputSourceName, true) != 0)
                {
                    _LastInputSourceName = InputSourceName;
                    InputSourceChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            else if (string.Compare(propertyName, "IsStreaming", true) == 0)
            {
                IsStreamingStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
