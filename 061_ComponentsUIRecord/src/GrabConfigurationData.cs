/*
 * Keeps the settings for still grabs and takes the grabs when the "grab_still" shortcut fires. The
 * constructor builds a fixed array of grab sources and makes each source save the settings
 * whenever one of its fields changes. It waits for the session handler before loading the saved
 * XML through Deserialize, and saving stays switched off until that load or the default setup has
 * run. When a grab is triggered, the handler works out which sources to use, picks a folder and a
 * free file name, and asks TeeManager for a snapshot. The snapshot callback then sends the image
 * to the selected playlist, frame buffer and share targets and may post a file notification. Input
 * and preview grabs hold a per-input display reference count while they run, and ResponseServer
 * resolves pending captures, keyed by file name, from "snapshot:response" messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Entities;

using FrameWork.Communication3.CLR;
using Framework.UI;
using Framework.UI.Video.Network;
using Framework.UI.Video.Network.Output;
using Output = Framework.UI.Video.Network.Output.Output;
using Framework.UI.Video.Switcher.Thumbnail;
using FrameWork.Versions.Base.CLR;

using FrameWork.Data;

namespace Components.UI.Record
{
    public sealed class GrabConfigurationData : INotifyPropertyChanged, IGrabService
    {
        /// <summary>
        /// Reference counter for one switcher input. Interlocked.Add returns the new total, so
        /// callers can spot the 0→1 and 1→0 changes that must reach the shared switcher state.
        /// </summary>
        private class PreviewGrabQualityRefCount
        {
            private int _useCount;
            public int   Update(int value)
            {
                return System.Threading.Interlocked.Add(ref this._useCount, value);
            }
        }

        #region Methods

        #region Internal Fields

        /// <summary>
        /// Holds the ResponseServer and its "snapshot:response" endpoint for as long as this
        /// instance exists.
        /// </summary>
        private GrabConfigurationData.ResponseServer _responseServer;

        #endregion

        private static char[] InvalidChars;

        #endregion
        #region Constructors

        static GrabConfigurationData()
        {
            // Union of the invalid file-name and path characters, worked out once per process.
            GrabConfigurationData.InvalidChars = Path.GetInvalidFileNameChars().Union(Path.GetInvalidPathChars()).ToArray();

            // The default folder is based on the drive of the session's media directory. Example:
            // for a media root of "D:\Media" the drive is "D:\", and the first desktop record
            // directory starting with "D:\" (case-insensitive) is chosen.
            string mediaRoot = SessionHandler.GetSessionHandler().GetDirectory();
            string drive = null;
            // DriveInfo throws for roots it cannot parse. The exception is swallowed, drive stays
            // null, no record directory is matched, and the Stills\Capture fallback under the
            // media root is used.
            try
            {
                var drv = new DriveInfo(mediaRoot);
                drive = drv.Name;
            }
            catch
            {
            }


            var folders = DirectoryProperties.GetAllRecordDirectories(DirectoryProperties.ShortcutType.Desktop, true, true);
            var folder = string.IsNullOrEmpty(drive) ? null : folders.FirstOrDefault(x => x.StartsWith(drive, StringComparison.OrdinalIgnoreCase));

            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(mediaRoot, "Stills\\Capture");
            }
            DefaultDir = folder;
        }

        public GrabConfigurationData()
        {
            // In the designer, construction stops here, so no sessions, servers or services are
            // touched.
            if (DesignerProperties.GetIsInDesignMode(System.Windows.Application.Current.MainWindow))
                return;

            this._responseServer = new ResponseServer(this);


            var meCols = ColumnList.GetColumnList().GetColumnByType(ColumnType.ME);
            var fbCols = ColumnList.GetColumnList().GetColumnByType(ColumnType.ME_FrameBuffer);
            var ddrCols = ColumnList.GetColumnList().Where(col => col.IsUserDdr);
            var fb2Cols = ColumnList.GetColumnList().GetColumnByType(ColumnType.FrameBuffer);

            // The order is output sources, then ME, ME frame buffer, user DDR and frame buffer
            // columns, then program and preview. Index 0 is the first network output and starts
            // selected. Deserialize restores saved sources by position, so changing this order or
            // the column counts moves saved settings onto other sources.
            GrabSources = Enumerable
                .Range(0, Components.UI.VideoControls.Interfaces.Constants.NumberOfNetworkOutputs)
                .Select(i => new GrabSourceItem(GrabSourceTypeEnum.OutputSource) { IsSelected = i == 0, OutputIndex = i })
                .Concat(meCols.Select((col, i) => new GrabSourceItem(GrabSourceTypeEnum.InputSource) { Column = col }))
                .Concat(fbCols.Select((col, i) => new GrabSourceItem(GrabSourceTypeEnum.InputSource) { Column = col }))
                .Concat(ddrCols.Select((col, i) => new GrabSourceItem(GrabSourceTypeEnum.InputSource) { Column = col }))
                .Concat(fb2Cols.Select((col, i) => new GrabSourceItem(GrabSourceTypeEnum.InputSource) { Column = col }))
                .Concat(new[] {
                        new GrabSourceItem(GrabSourceTypeEnum.ProgramSource),
                        new GrabSourceItem(GrabSourceTypeEnum.PreviewSource),
                }).ToArray();

            foreach (var mw in GrabSources)
            {
                // Only these four properties are saved. Serialize returns at once until loading
                // has finished, so changes made by Deserialize itself are not written back.
                mw.PropertyChanged += (s, args) =>
                {
                    if (args.PropertyName == nameof(GrabSourceItem.Comment)
                    || args.PropertyName == nameof(GrabSourceItem.Folder)
                    || args.PropertyName == nameof(GrabSourceItem.BaseName)
                    || args.PropertyName == nameof(GrabSourceItem.IsSelected))
                    {
                        Serialize();
                    }
                };
            }


            // Shared switcher input-priority state. AdjustQualityForInputSource edits its
            // per-input display reference counts.
            _switcher_input_qualities = new FrameWork.Communication4.CLR.StateDataNonblocking<FrameWork.Data.Switcher.input_priority.Builder>("Switcher.input_priority", FrameWork.Data.Switcher.input_priority.CreateBuilder());

            InitializeCollections();

            // Must exist before OnSessionInitialized, which may run right away below and call
            // UpdateCurrentSelected.
            _CurrentSelected = new List<Column>();
            var sessioHandler = SessionHandler.GetSessionHandler();
            // Loads at once if the session is ready. Otherwise it subscribes, and
            // OnSessionInitialized removes that subscription when it runs.
            if (sessioHandler.IsInitialized())
            {
                this.OnSessionInitialized(sessioHandler, EventArgs.Empty);
            }
            else
            {
                sessioHandler.Initialized += this.OnSessionInitialized;
            }

            // Publishes this instance as the IGrabService so other components can resolve it.
            ServiceResolver.Register<IGrabService>(this);
        }
        #endregion
        #region Properties

        /// <summary>
        /// Expands the base-name and comment templates into final strings before they are used as
        /// file names or comments.
        /// </summary>
        public DataLinkDataProvider AutoCompleteDataProvider
        {
            get { return _DataProvider; }
        }

        /// <summary>
        /// Set once by the static constructor. It is the last fallback folder, used when neither
        /// the shortcut's "path" value nor the source's own Folder is given.
        /// </summary>
        public static string DefaultDir
        {
            get;
            private set;
        }

        public bool AddGrabTo
        {
            get
            {
                return true;
            }
            set
            {
                if (_AddGrabTo != value)
                {
                    _AddGrabTo = value;
                    NotifyPropertyChanged(nameof(AddGrabTo));
                }
            }
        }

        /// <summary>
        /// When true, AddToCallback also triggers "share_add" for each finished grab. The setter
        /// does not save on its own; the value is written the next time Serialize runs.
        /// </summary>
        public bool AddToShare
        {
            get
            {
                return _AddToShare;
            }
            set
            {
                if (AddToShare != value)
                {
                    _AddToShare = value;
                    NotifyPropertyChanged(nameof(AddToShare));
                }
            }
        }

        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                if (value == _comment)
                    return;

                _comment = value;
                NotifyPropertyChanged("Comment");
            }
        }

        /// <summary>
        /// Global file-name template, expanded by the data provider. A source with its own BaseName
        /// uses that one instead.
        /// </summary>
        public string BaseName
        {
            get
            {
                return _baseName;
            }
            set
            {
                if (value == _baseName)
                    return;

                _baseName = value;
                _increment = 0;

                NotifyPropertyChanged("BaseName");
            }
        }

        /// <summary>
        /// Static and shared by all instances: the user DDR columns, filled once by
        /// InitializeCollections. AddToCallback sends grabs to those that are in CurrentSelected.
        /// </summary>
        public ObservableCollection<Column> ColumnCollection
        {
            get
            {
                return _ColumnCollection;
            }
        }

        /// <summary>
        /// Static frame-buffer columns. A column's position plus one is the "index" value sent with
        /// "framebuffer_add".
        /// </summary>
        public ObservableCollection<Column> FBColumnCollection
        {
            get
            {
                return _FBColumnCollection;
            }
        }

        /// <summary>
        /// The destination columns that receive grabs. They are saved as the "destinations" items,
        /// keyed by column Id.
        /// </summary>
        public List<Column> CurrentSelected
        {
            get
            {
                return _CurrentSelected;
            }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Raised synchronously at the start of every "grab_still" trigger, before any source is
        /// resolved.
        /// </summary>
        public event EventHandler GrabHappening;

        /// <summary>
        /// Returns null when no output source has that index.
        /// </summary>
        public object GetOutputGrabSource(int index)
        {
            return this.GrabSources.FirstOrDefault(x => x.Type == GrabSourceTypeEnum.OutputSource && x.OutputIndex == index);
        }

        /// <summary>
        /// column has type object, so == is a reference comparison: only the same Column instance
        /// matches.
        /// </summary>
        public object GetInputGrabSource(object column)
        {
            return this.GrabSources.FirstOrDefault(x => x.Type == GrabSourceTypeEnum.InputSource && x.Column == column);
        }

        /// <summary>
        /// Builds a new array on every call, so callers cannot change the stored order.
        /// </summary>
        public System.Collections.IList GetOutputGrabSources()
        {
            return this.GrabSources.Where(x => x.Type == GrabSourceTypeEnum.OutputSource).ToArray();
        }

        /// <summary>
        /// Rebuilds and stores the whole settings element each time. Per-source attributes are
        /// written in GrabSources order, and null strings become empty strings.
        /// OnSessionInitialized reads the element back under the same namespace-based name.
        /// </summary>
        public void Serialize()
        {
            // Set only once loading or the default setup has run. Before that, saving would
            // overwrite the stored settings with constructor defaults.
            if (!_can_serialize)
            {
                return;
            }

            XElement _settings = new XElement(typeof(RecordConfiguration).Namespace + ".GrabConfiguration",
                new XElement("sources",
                    this.GrabSources.Select(x => new XElement("source", new XAttribute("selected", x.IsSelected), new XAttribute("comment", x.Comment ?? string.Empty), new XAttribute("folder", x.Folder ?? string.Empty), new XAttribute("basename", x.BaseName ?? string.Empty)))
                ),
                new XAttribute("addgrabto", AddGrabTo),
                new XAttribute("addtoshare", AddToShare),
                new XAttribute("base_name", String.IsNullOrEmpty(BaseName) ? string.Empty : BaseName),
                new XAttribute("comment", String.IsNullOrEmpty(Comment) ? string.Empty : Comment),
                new XElement("destinations",
                    _CurrentSelected.Select(item => new XElement("item", new XAttribute("columnName", item.Id)))
                )
            );

            SessionHandler.GetSessionHandler().SetXmlElement(_settings, false);
        }

        /// <summary>
        /// Idempotent: adding a column already present or removing one that is absent does nothing,
        /// so the list never holds duplicates. It does not save by itself.
        /// </summary>
        public void UpdateCurrentSelected(Column column, bool setValue)
        {
            if (setValue == false)
            {
                if (_CurrentSelected.Contains(column))
                {
                    _CurrentSelected.Remove(column);
                }
            }
            else
            {
                if (!_CurrentSelected.Contains(column))
                {
                    _CurrentSelected.Add(column);
                }

            }
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// The collections are static, so only the first instance that sees a non-empty column list
        /// fills them. If the list is empty, both stay null and a later instance tries again.
        /// </summary>
        private void InitializeCollections()
        {
            if (_ColumnCollection == null || _FBColumnCollection == null)
            {
                ColumnList _Columns = ColumnList.GetColumnList();

                if (_Columns != null && _Columns.Count > 0)
                {
                    if (_ColumnCollection == null)
                    {
                        _ColumnCollection = new ObservableCollection<Column>();
                    }

                    if (_FBColumnCollection == null)
                    {
                        _FBColumnCollection = new ObservableCollection<Column>();
                    }

                    // The user DDR test comes first, so a column that is a user DDR goes to
                    // ColumnCollection whatever its Type.
                    foreach (Column _Column in _Columns)
                    {
                        if (_Column.IsUserDdr)
                        {
                            _ColumnCollection.Add(_Column);
                        }
                        else if (_Column.Type == ColumnType.FrameBuffer)
                        {
                            _FBColumnCollection.Add(_Column);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saved source elements are matched by position. Extra elements are ignored, and sources
        /// without an element keep their constructor defaults. A failure on one element, such as a
        /// "selected" value that is not an XML boolean, is swallowed and the next element is still
        /// read.
        /// </summary>
        private void Deserialize(XElement element)
        {
            var sources = element.Element("sources");
            if (sources != null)
            {
                var sourcesElements = sources.Elements("source").ToArray();
                for (int i = 0; i < GrabSources.Length; i++)
                {
                    if (sourcesElements.Length > i)
                    {
                        try
                        {
                            var el = sourcesElements[i];
                            var gs = GrabSources[i];
                            // These assignments raise PropertyChanged and so call Serialize. That
                            // call returns early because _can_serialize is still false.
                            gs.Comment = el.Attribute("comment")?.Value;
                            gs.Folder = el.Attribute("folder")?.Value;
                            gs.BaseName = el.Attribute("basename")?.Value;
                            if (el.Attribute("selected") != null)
                            {
                                gs.IsSelected = (bool)el.Attribute("selected");
                            }
                        }
                        catch { }
                    }
                }
            }

            // The explicit bool conversion uses XML boolean parsing, so "true", "false", "1" and
            // "0" are accepted. Both flags are only ever switched on here; a saved false leaves
            // the current value.
            if (element.Attribute("addgrabto") != null)
            {
                if ((bool)element.Attribute("addgrabto"))
                {
                    AddGrabTo = true;
                }
            }

            if (element.Attribute("addtoshare") != null)
            {
                if ((bool)element.Attribute("addtoshare"))
                {
                    AddToShare = true;
                }
            }

            // A missing attribute becomes an empty string rather than null.
            BaseName = (element.Attribute("base_name") == null ? "" : element.Attribute("base_name").Value);
            Comment = (element.Attribute("comment") == null ? "" : element.Attribute("comment").Value);

            if (element.HasElements)
            {
                var destinations = element.Element("destinations");
                if (destinations != null && destinations.HasElements)
                {
                    foreach (var destination in destinations.Elements())
                    {
                        if (destination.HasAttributes)
                        {
                            // A missing columnName makes the lookup use an empty name. Names that
                            // resolve to no column are dropped.
                            var selectedColumnName = destination.Attribute("columnName") == null ? string.Empty : destination.Attribute("columnName").Value;
                            var col = ColumnList.GetColumnList().GetColumnByName(selectedColumnName);
                            if (col != null)
                            {
                                UpdateCurrentSelected(col, true);
                            }
                        }
                    }
                }
            }

            // Saving is allowed only once all saved values have been applied.
            _can_serialize = true;
        }

        /// <summary>
        /// Runs once, either directly or from the Initialized event, and detaches itself either
        /// way. With no saved settings, one DDR destination is chosen: index 1 on the APM product
        /// type and index 0 otherwise, capped at the last index. Example: on APM with a single DDR
        /// column, Min(0, 1) gives index 0.
        /// </summary>
        private void OnSessionInitialized(object session, EventArgs e)
        {
            if (session is SessionHandler && session != null)
            {
                SessionHandler sessioHandler = (SessionHandler)session;
                sessioHandler.Initialized -= this.OnSessionInitialized;

                XElement settings = sessioHandler.GetXmlElement(typeof(RecordConfiguration).Namespace + ".GrabConfiguration");

                if (settings != null && settings.HasAttributes)
                {
                    #region Initialize From Existing XML
                    Deserialize(settings);
                    #endregion
                }
                else
                {
                    #region Default Settings
                    if (ColumnCollection.Count > 0)
                    {
                        int index = Math.Min(ColumnCollection.Count - 1, FrameWork.Versions.CLR.Access.ProductType() == ProductType.APM ? 1 : 0);

                        UpdateCurrentSelected(ColumnCollection[index], true);
                    }
                    #endregion
                }

                // Also allows saving after the default branch. The defaults are written the next
                // time any saved property changes.
                _can_serialize = true;

                // The grab shortcut is attached only after the settings are loaded, so a grab
                // never runs with defaults about to be replaced.
                Shortcuts.Shortcuts shortcuts = Shortcuts.Shortcuts.GetShortcuts();
                if (shortcuts.IsInitialized == true)
                {
                    this.OnShortcutsSet(shortcuts, EventArgs.Empty);
                }
                else
                {
                    shortcuts.ShortcutsInitialized += this.OnShortcutsSet;
                }
            }
        }

        /// <summary>
        /// Detaches itself from ShortcutsInitialized so "grab_still" is attached only once.
        /// </summary>
        private void OnShortcutsSet(object sender, EventArgs e)
        {
            if (sender is Shortcuts.Shortcuts)
            {
                Shortcuts.Shortcuts shortcuts = (Shortcuts.Shortcuts)sender;
                shortcuts.ShortcutsInitialized -= this.OnShortcutsSet;

                shortcuts.AttachToShortcut("grab_still", OnGrabStillShortcutTriggered);
            }
        }

        /// <summary>
        /// Receives XML messages on "snapshot:response" that carry a "filename" attribute. The
        /// matching CaptureState is taken out of _captures under the lock, so each callback runs at
        /// most once. Messages with no file name, or a name that is not pending, are ignored.
        /// </summary>
        class ResponseServer : CommunicationsServerInterface
        {
            private Server _server;
            private GrabConfigurationData _grab;

            public ResponseServer(GrabConfigurationData grab)
            {
                _grab = grab;

                _server = new Server("snapshot:response", this, true);
            }
            public override void ProcessXml(Xml p_msg)
            {
                var state = XElement.Parse(p_msg.GetDataString());

                var filename = state.Attribute("filename") == null ? null : state.Attribute("filename").Value;
                if (String.IsNullOrEmpty(filename)) return;

                CaptureState cp;
                // The entry is removed inside the lock, and the callback runs after the lock is
                // released.
                lock (_grab._captures)
                {
                    if (!_grab._captures.ContainsKey(filename))
                        return;

                    cp = _grab._captures[filename];
                    _grab._captures.Remove(filename);
                }

                var filenameWritten = state.Attribute("filename_write") == null ? null : state.Attribute("filename_write").Value;
                var error = state.Attribute("error") == null ? null : state.Attribute("error").Value;
                // A missing "success" attribute counts as failure.
                var success = state.Attribute("success") == null ? false : (bool)state.Attribute("success");

                cp.Callback(cp, filenameWritten, success, error);
            }

        }

        private Framework.UI.Video.Network.SnapshotSettings _snapshotSettings = new SnapshotSettings();
        private FrameWork.Communication4.CLR.StateDataNonblocking<FrameWork.Data.Switcher.input_priority.Builder> _switcher_input_qualities;
        private int _increment = 1;

        /// <summary>
        /// A pending capture, keyed by file name in _captures until its response arrives.
        /// </summary>
        private class CaptureState
        {
            public         string                                                      Name { get; set; }
            public         string                                                      Path { get; set; }
            public         int                                                        Index { get; set; }
            public         System.Action<CaptureState, string, bool, string> Callback { get; set; }
        }
        private System.Collections.Generic.SortedDictionary<string, CaptureState> _captures =
            new System.Collections.Generic.SortedDictionary<string, CaptureState>();

        /// <summary>
        /// Indexed by switcher input number and grown as needed. 100 is only the starting capacity.
        /// </summary>
        System.Collections.Generic.List<PreviewGrabQualityRefCount>
            _previewGrabQualitiesUseCount     = new System.Collections.Generic.List<PreviewGrabQualityRefCount>(capacity: 100);

        /// <summary>
        /// Serializes the file-existence probing in FindNextFilename.
        /// </summary>
        private object SyncObject = new object();

        /// <summary>
        /// Strips slashes and backslashes from the name, then tries root\name.ext, root\name
        /// (1).ext, root\name (2).ext and so on, returning the first path that does not exist.
        /// Example: if "Program.png" and "Program (1).png" exist, the result is "Program (2).png".
        /// It does not create the file.
        /// </summary>
        private string FindNextFilename(string rootpath, string filename, string extension = ".png")
        {
            if (filename != null)
            {
                filename = filename.Replace("/", "").Replace("\\", "");
            }

            int increment;
            string newFilename, tempname;

            lock (SyncObject)
            {
                increment = 0;
                newFilename = Path.Combine(rootpath, filename) + extension;
                tempname = string.Empty;

                while (File.Exists(newFilename))
                {
                    tempname = string.Format("{0} ({1})", filename, ++increment);
                    newFilename = Path.Combine(rootpath, tempname) + extension;
                }
            }

            return newFilename;
        }

        private sealed class FC3Server : CommunicationsServerInterface
        {
            private Server _Server;


            public event Action<string> MessageReceived;

            public string DefaultEndPoint
            {
                get { return this._DefaultEndPoint; }
                set
                {
                    if (this.DefaultEndPoint != value)
                        this.SetDefaultResponsePoint(value);
                }
            }
            private string _DefaultEndPoint = "UI|shortcuts:response";
            public FC3Server(String recievePoint)
            {
                this._Server = new Server(recievePoint, this);
            }

            public void Send(String xmlData)
            {
                this.Send(xmlData, this.DefaultEndPoint);
            }

            public void Send(String xmlData, String endPoint)
            {
                using (Xml outgoing = new Xml(xmlData))
                {
                    outgoing.Send(endPoint);
                }
            }

            public void SetDefaultResponsePoint(String endPoint)
            {
                this._DefaultEndPoint = endPoint;
            }

            public override void ProcessXml(Xml message)
            {
                string str = message.GetDataString();
                if (this.MessageReceived != null)
                    this.MessageReceived.Invoke(str);
            }

            protected override void  Dispose(bool disposing)
            {
                this._Server.Dispose();
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Resolves the sources, then for each one picks a folder and file name and starts a
        /// snapshot. Sources whose folder cannot be created, or that resolve to no usable video
        /// source, are skipped and the loop moves on.
        /// </summary>
        private void OnGrabStillShortcutTriggered(object sender, ShortcutEventArgs e)
        {
            if (GrabHappening != null)
                GrabHappening(this, new EventArgs());

            // The user attribute is read as a boolean. When it is true, file notifications are
            // suppressed. If it is missing or cannot be parsed, notifications stay on.
            var picturePath    = Components.UI.Config.UserHandler.GetUserHandler().GetAttribute("ShareMediaBuffersFolder");
            var notifyGrab     = true;
            bool shareMediaBuffersFolder;

            if (!string.IsNullOrEmpty(picturePath) && bool.TryParse(picturePath, out shareMediaBuffersFolder))
            {
                notifyGrab = !shareMediaBuffersFolder;
            }

            // The shortcut's "addto" value overrides AddGrabTo for this trigger only.
            bool addTo = e.HasValue("addto") ? (bool)e.GetValue("addto") : AddGrabTo;
            // Columns are sorted by switcher input number, so a 1-based token such as "input2"
            // picks the second input in switcher order.
            var inputColumns = ColumnList.GetColumnList().GetColumnByType(ColumnType.ME)
                .OrderBy(x => x.SwitcherInputNumber).ToArray();
            var ddrColumns = ColumnList.GetColumnList().Where(col => col.IsUserDdr).OrderBy(x => x.SwitcherInputNumber).ToArray();
            var fbColumns = ColumnList.GetColumnList().GetColumnByType(ColumnType.FrameBuffer)
                .OrderBy(x => x.SwitcherInputNumber).ToArray();
            var meColumns = ColumnList.GetColumnList().GetColumnByType(ColumnType.ME_FrameBuffer)
                .OrderBy(x => x.SwitcherInputNumber).ToArray();

            // Parses a comma-separated "sources" value, for example "output2,input1,program".
            // "output2" becomes a new item with OutputIndex 1, and "input1" returns the existing
            // GrabSources entry for the first ME column. Unknown or out-of-range tokens give null
            // and are dropped. Duplicates are merged on Type, OutputIndex and Column.
            var sources = e.HasValue("sources") && !string.IsNullOrEmpty((string)e.GetValue("sources")) ? ((string)e.GetValue("sources")).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x =>
                {
                    int index = -1;
                    if (x.StartsWith("output"))
                    {
                        //out
                        if (int.TryParse(x.RemoveStrFromBeginning("output"), out index) && index > 0)
                        {
                            return new GrabSourceItem(GrabSourceTypeEnum.OutputSource) { IsSelected = true, OutputIndex = index - 1 };
                        }
                    }
                    else if (x.StartsWith("input"))
                    {
                        //input
                        if (int.TryParse(x.RemoveStrFromBeginning("input"), out index) && index > 0 && index <= inputColumns.Length)
                        {
                            return GrabSources.FirstOrDefault(s => s.Column == inputColumns[index - 1]);
                        }
                    }
                    else if (x.StartsWith("me"))
                    {
                        // The "me" tokens index the ME frame-buffer columns, not the ME input
                        // columns.
                        if (int.TryParse(x.RemoveStrFromBeginning("me"), out index) && index > 0 && index <= meColumns.Length)
                        {
                            return GrabSources.FirstOrDefault(s => s.Column == meColumns[index - 1]);
                        }
                    }
                    else if (x.StartsWith("ddr"))
                    {
                        if (int.TryParse(x.RemoveStrFromBeginning("ddr"), out index) && index > 0 && index <= ddrColumns.Length)
                        {
                            return GrabSources.FirstOrDefault(s => s.Column == ddrColumns[index - 1]);
                        }
                    }
                    else if (x.StartsWith("framebuffer"))
                    {
                        if (int.TryParse(x.RemoveStrFromBeginning("framebuffer"), out index) && index > 0 && index <= fbColumns.Length)
                        {
                            return GrabSources.FirstOrDefault(s => s.Column == fbColumns[index - 1]);
                        }
                    }

                    else if (x.StartsWith("program"))
                    {
                        return new GrabSourceItem(GrabSourceTypeEnum.ProgramSource) { IsSelected = true };
                    }
                    else if (x.StartsWith("preview"))
                    {
                        return new GrabSourceItem(GrabSourceTypeEnum.PreviewSource) { IsSelected = true };
                    }
                    else if (x.StartsWith("mix"))
                    {
                        // Matches a source Title lowercased with whitespace removed; for example,
                        // the title "Mix 1" matches the token "mix1". Setting IsSelected on the
                        // stored source also saves the settings through its PropertyChanged
                        // handler.
                        var mix = GrabSources.FirstOrDefault(s => s.Title != null && s.Title.ToLower().RemoveWhitespaceFast().FastEquals(x));
                        if (mix != null)
                        {
                            mix.IsSelected = true;
                            return mix;
                        }
                    }

                    return null;
                })
                .Where(x => x != null)
                .GroupBy(x => new { x.Type, x.OutputIndex, x.Column })
                .Select(x => x.First())
                .ToArray() : null;

            // With no "sources" value, the saved selection is used. If nothing is selected, the
            // first source (the first output) is selected, and that choice is saved.
            if (sources == null)
            {
                if (!GrabSources.Any(s => s.IsSelected))
                {
                    GrabSources[0].IsSelected = true;
                }
                sources = GrabSources.Where(source => source.IsSelected).ToArray();
            }


            for (var i = 0; i < sources.Length; i++)
            {
                var tsource = sources[i];
                string name = null;
                Framework.UI.Video.Switcher.Thumbnail.Thumbnail.VideoSourceType videoType;
                int videoSourceIndex;
                // Folder precedence: the shortcut's "path" value, then the source's Folder, then
                // DefaultDir.
                var dir = DefaultDir;
                if (e.HasValue("path") && !string.IsNullOrEmpty((string)e.GetValue("path")))
                {
                    dir = (string)e.GetValue("path");
                }
                else if (!string.IsNullOrEmpty(tsource.Folder))
                {
                    dir = tsource.Folder;
                }

                try
                {
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                }
                catch
                {
                    continue;
                }
                // The source's BaseName is used if set, otherwise the global one, expanded through
                // the data provider. Invalid characters become '-', and an empty result becomes
                // "Capture". Only the program, preview and clean branches below use this name;
                // input grabs and all APM grabs are named from the column or "Program".
                var filename = _DataProvider.GetFinalString(string.IsNullOrEmpty(tsource.BaseName)? this.BaseName : tsource.BaseName);
                if (!string.IsNullOrEmpty(filename))
                {
                    foreach (char c in RecordConfiguration.InvalidChars)
                    {
                        filename = filename.Replace(c, '-');
                    }
                }

                if (string.IsNullOrEmpty(filename))
                {
                    filename = "Capture";
                }

                string path;
                videoSourceIndex = -1;
                var source = tsource;
                // APM branch: outputs are grabbed as program. DDR inputs use the Preview tee and
                // other inputs use Clean. The index is the column's position among columns of its
                // type ordered by ColumnIndex, or -1 if it is not found.
                if (FrameWork.Versions.CLR.Access.ProductType() == ProductType.APM)
                {
                    if (source.Type == GrabSourceTypeEnum.OutputSource)
                    {
                        source = new GrabSourceItem(GrabSourceTypeEnum.ProgramSource);
                    }

                    TeeSourceType type = TeeSourceType.Program;
                    int index = 0;
                    if (source.Type == GrabSourceTypeEnum.InputSource)
                    {
                        if (source.Column.Type == ColumnType.DDR)
                        {
                            type = TeeSourceType.Preview;
                        }
                        else
                        {
                            type = TeeSourceType.Clean;
                        }
                        path = FindNextFilename(dir, source.Column.CustomLongName, ".png");
                        name = source.Column.CustomLongName;

                        index = ColumnList.GetColumnList(source.Column.Type).OrderBy(x => x.ColumnIndex).ToList().IndexOf(source.Column);
                    }
                    else
                    {
                        path = FindNextFilename(dir, "Program", ".png");
                        name = "Program";
                    }

                    // The callback sends the file to the destinations when addTo is set, using the
                    // source's comment or else the global one, expanded. It posts a notification
                    // unless notifications are suppressed.
                    TeeManager.SingletonInstance.TakeSnapshot(new TeeSource(type, index), path, null, null, false, true,
                        (_path, warning, error, data) =>
                        {
                            if (addTo)
                            {
                                string comment = string.IsNullOrEmpty(tsource.Comment) ? this.Comment : tsource.Comment;
                                this.AddToCallback(_path, name, !string.IsNullOrEmpty(comment) ? this._DataProvider.GetFinalString(comment) : string.Empty);
                            }

                            if (notifyGrab)
                            {
                                this.AddNotificationMessage(_path);
                            }
                        });
                }
                else
                {

                    // Outside APM, an output is swapped for the video source it currently shows.
                    // If the record service or its output panel is not available, this source is
                    // skipped.
                    if (source.Type == GrabSourceTypeEnum.OutputSource)
                    {
                        // Determine what video source a given output is showing and set that as the grab target rather than the output
                        var recordService = ServiceResolver.ResolveService<IRecordService>();
                        if (recordService == null || recordService.OutputConfigPanel == null)
                            continue;

                        GrabSourceTypeEnum videoSourceType = default(GrabSourceTypeEnum);
                        object column = null;
                        Components.UI.Services.Interfaces.Entities.IOutputConfigPanel outputConfigPanel = recordService.OutputConfigPanel;
                        outputConfigPanel.GetOutputVideoSource(source.OutputIndex.Value,
                            out videoSourceType,
                            out column);
                        source = new GrabSourceItem(videoSourceType);
                        if (videoSourceType == GrabSourceTypeEnum.InputSource)
                        {
                            source.Column = column as Column;
                        }
                    }
                    // Picks the snapshot feed, the switcher index and the file path. Example: a
                    // program grab with file name "Capture" writes "Capture (Program).png" in the
                    // chosen folder, or "Capture (Program) (1).png" if that exists.
                    switch (source.Type)
                    {
                        case GrabSourceTypeEnum.InputSource:

                            // Frame-buffer and ME frame-buffer columns are grabbed as frame-buffer
                            // inputs; every other input column is grabbed as a mix-effect input.
                            videoType = source.Column.Type == ColumnType.ME_FrameBuffer || source.Column.Type == ColumnType.FrameBuffer
                                                           ? Framework.UI.Video.Switcher.Thumbnail.Thumbnail.VideoSourceType.FrameBufferInput
                                                           : Framework.UI.Video.Switcher.Thumbnail.Thumbnail.VideoSourceType.MixEffectInput;
                            videoSourceIndex = source.Column.SwitcherInputNumber.Value;
                            path = FindNextFilename(dir, source.Column.CustomLongName, ".png");
                            name = source.Column.CustomLongName;
                            break;

                        case GrabSourceTypeEnum.ProgramSource:
                            videoType = Framework.UI.Video.Switcher.Thumbnail.Thumbnail.VideoSourceType.Program;
                            path = FindNextFilename(dir, String.Format("{0} ({1})", filename, "Program"), ".png");
                            name = "Program";
                            break;

                        case GrabSourceTypeEnum.PreviewSource:
                            videoType = Framework.UI.Video.Switcher.Thumbnail.Thumbnail.VideoSourceType.Preview;
                            path = FindNextFilename(dir, String.Format("{0} ({1})", filename, "Preview"), ".png");
                            name = "Preview";
                            {
                                // A preview grab also records the switcher input of the first
                                // switcher view's B-source column, or 0 if that column has no
                                // number, so its display count can be raised.
                                var tmp = Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.ElementAt(0).TheSwitcherPaneData.OutSimInpData.SourceBColumn();
                                videoSourceIndex = tmp.SwitcherInputNumber.GetValueOrDefault();
                            }
                            break;

                        // GrabSources never holds a clean source and no token creates one, so this
                        // case is reached only when an output resolves to the clean feed.
                        case GrabSourceTypeEnum.CleanSource:
                            videoType = Framework.UI.Video.Switcher.Thumbnail.Thumbnail.VideoSourceType.Clean;
                            path = FindNextFilename(dir, String.Format("{0} ({1})", filename, "Clean"), ".png");
                            name = "Clean";
                            break;

                        // Any other type from the output lookup is skipped.
                        default:
                            continue;
                    }

                    // Variables declared inside the loop are captured per iteration, so a deferred
                    // grab keeps its own source, path and index. The callback lowers the display
                    // count that was raised before the grab.
                    var performGrab = new System.Action(() =>
                    {
                        TeeManager.SingletonInstance.TakeSnapshot(videoType, videoSourceIndex, path, null,
                                                                  null, true, true,
                                                                  new Action<string, string, string, object>(
                                (_path, warning, error, data) =>
                                {
                                    if (addTo)
                                    {
                                        string comment = string.IsNullOrEmpty(tsource.Comment) ? this.Comment : tsource.Comment;
                                        this.AddToCallback(_path, name, !string.IsNullOrEmpty(comment)
                                                                            ? this._DataProvider.GetFinalString(comment)
                                                                            : string.Empty);
                                    }
                                    if (notifyGrab)
                                    {
                                        this.AddNotificationMessage(_path);
                                    }
                                    if (source.Type == GrabSourceTypeEnum.PreviewSource || source.Type == GrabSourceTypeEnum.InputSource)
                                    {
                                        if (videoSourceIndex != -1)
                                        {
                                            AdjustQualityForInputSource(videoSourceIndex, false);
                                        }
                                    }
                                }));
                    });

                    // For input and preview grabs, the input's count is raised now and the
                    // snapshot runs 500 ms later through the deferred action. The callback lowers
                    // the count again, so each raise is paired with one lowering.
                    if (source.Type == GrabSourceTypeEnum.PreviewSource || source.Type == GrabSourceTypeEnum.InputSource)
                    {
                        if (videoSourceIndex != -1)
                        {
                            AdjustQualityForInputSource(videoSourceIndex, true );

                            Modules2.Replay.WPF.DeferredAction.Create(performGrab).Defer(TimeSpan.FromMilliseconds(500));

                            continue;
                        }
                    }
                    performGrab();
                }
            }
        }

        /// <summary>
        /// Only the local 0→1 raise and the 1→0 lowering change the shared state. Example: two
        /// overlapping grabs on input 3 give counts 1, 2, 1, 0, so DisplayRefCount goes up once at
        /// the first raise and down once at the last lowering.
        /// </summary>
        private void AdjustQualityForInputSource(int switcherInputNumber, bool increase)
        {
            while (_previewGrabQualitiesUseCount.Count <= switcherInputNumber)
                _previewGrabQualitiesUseCount.Add(new PreviewGrabQualityRefCount());

            int value = 0;
            if (increase)
            {
                value = +1;
                if (_previewGrabQualitiesUseCount[switcherInputNumber].Update(value) > 1)
                    return;
            }
            else
            {
                value = -1;
                if (_previewGrabQualitiesUseCount[switcherInputNumber].Update(value) > 0)
                    return;
            }

            do
            {
                // Grows the shared inputs list until it has an entry at switcherInputNumber. The
                // edit is applied again until ChangedAndSync reports success.
                while (_switcher_input_qualities.GetData().InputsCount <= switcherInputNumber)
                {
                    _switcher_input_qualities.GetData().AddInputs(new FrameWork.Data.Switcher.input_priority.Types.input_type.Builder());
                }
                var input_quality = _switcher_input_qualities.GetData().GetInputs(switcherInputNumber).ToBuilder();
                input_quality.DisplayRefCount += value;
                _switcher_input_qualities.GetData().SetInputs(switcherInputNumber, input_quality);
            }
            while (!_switcher_input_qualities.ChangedAndSync());
        }

        /// <summary>
        /// Posts a notification only when the feature setting is exactly the string "true".
        /// </summary>
        private void AddNotificationMessage(string path)
        {
            if (FrameWork.Versions.CLR.Access.Setting("/features/file_notifications") == "true")
            {
                Components.UI.Config.NotificationSystem.Instance.AddMessage(path, path, new Framework.UI.Thumbnail(path, true), false, true, false, false);
            }
        }

        /// <summary>
        /// Runs through NetUtilities.InvokeIfNecessary. For each selected DDR column it triggers
        /// "&lt;lowercased id&gt;_add_to_playlist" with the file, an optional comment, and current
        /// and select set to true. For each selected frame-buffer column it triggers
        /// "framebuffer_add" with a 1-based index; for example, the third frame buffer gets index
        /// 3. It then sends the still to share if AddToShare is on.
        /// </summary>
        private void AddToCallback(string path, string name, string comment)
        {
            NetUtilities.InvokeIfNecessary(() =>
            {
                foreach (var column in ColumnCollection)
                {
                    if (this.CurrentSelected.Contains(column))
                    {
                        var shortcuts = Shortcuts.Shortcuts.GetShortcuts();
                        var ea = new ShortcutEventArgs();
                        ea.ShortcutName = column.Id.ToLower() + "_add_to_playlist";
                        ea.SetValue("filename", path);
                        if (!string.IsNullOrEmpty(comment))
                        {
                            ea.SetValue("comment", comment);
                        }
                        ea.SetValue("current", true);
                        ea.SetValue("select", true);
                        if (shortcuts != null)
                        {
                            shortcuts.TriggerShortcut(ea.ShortcutName, ea, false);
                        }
                    }
                }

                for (int idx = 0; idx < _FBColumnCollection.Count; idx++)
                {
                    var column = _FBColumnCollection[idx];
                    if (this.CurrentSelected.Contains(column))
                    {
                        var shortcuts = Shortcuts.Shortcuts.GetShortcuts();
                        var ea = new ShortcutEventArgs();
                        ea.SetValue("index", idx + 1);
                        ea.SetValue("filename", path);
                        if (shortcuts != null)
                        {
                            shortcuts.TriggerShortcut("framebuffer_add", ea);
                        }
                    }
                }

                if (this.AddToShare)
                {
                    var shortcuts = Shortcuts.Shortcuts.GetShortcuts();
                    var ea = new ShortcutEventArgs();
                    ea.SetValue("filename", path);
                    ea.SetValue("asstill", true);
                    if (!string.IsNullOrEmpty(name))
                    {
                        ea.SetValue("title", name);
                    }
                    if (!string.IsNullOrEmpty(comment))
                    {
                        ea.SetValue("comment", comment);
                    }
                    if (shortcuts != null)
                    {
                        shortcuts.TriggerShortcut("share_add", ea, false);
                    }
                }
            });
        }

        #endregion

        #region INotifyPropertyChanged

        private void NotifyPropertyChanged(String propertyName)
        {
            this._PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        private event PropertyChangedEventHandler _PropertyChanged;
        /// <summary>
        /// Explicit implementation: subscribers reach PropertyChanged only through an
        /// INotifyPropertyChanged reference, and NotifyPropertyChanged raises it.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { this._PropertyChanged += value; }
            remove { this._PropertyChanged -= value; }
        }

        public static void RegisterNetworkOutputs(Output[] outputs, Output[] inputs)
        {
            _netoutputs = outputs;
            _netinputs  = inputs;
        }

        #endregion

        /// <summary>
        /// Fixed at construction. A source's position is its key in the saved settings.
        /// </summary>
        public readonly GrabSourceItem[] GrabSources;
        private bool _AddGrabTo;
        private bool _AddToShare;
        private List<Column> _CurrentSelected;
        private static ObservableCollection<Column> _ColumnCollection;
        private static ObservableCollection<Column> _FBColumnCollection;
        private DataLinkDataProvider _DataProvider = new DataLinkDataProvider();
        /// <summary>
        /// False until OnSessionInitialized has loaded the saved settings or applied the defaults;
        /// Serialize does nothing while it is false.
        /// </summary>
        private bool _can_serialize;
        private string _comment = "";
        private string _baseName;
        private static Output[] _netoutputs;
        private static Output[] _netinputs;
    }
}
