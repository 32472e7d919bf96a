/*
 * Models one crosspoint output row: it owns an NDI routing handle named after the row's display
 * name and re-points that handle whenever Selection changes. Selection is restored from the
 * session at construction, or taken from the supplied default. When SaveForExit fires, the
 * selection is written back and the routing is destroyed. Each change raises property and
 * source-changed events and is mirrored to the row's shortcut, while a value arriving from that
 * shortcut sets Selection without echoing it back to macros. External-source columns tell the row
 * when their IP source name changes, which refreshes the routing.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using FrameWork.Win32Utilities;
using Framework.UI;
using Framework.UI.Localization;
using Components.UI.VideoControls;
using Components.UI.Config;
using Components.UI.Shortcuts;
using ZennoNia;
using Processing.Ndi;
using Components.UI.Switcher.Interfaces.Constants;

namespace Components.UI.Switcher
{
    public class CrosspointRowModel : INotifyPropertyChanged, ICrosspointRow, IDisposable
    {
        private int _Index;

        private string _DisplayName;
        private string _Selection;
        private string _DefaultSelection;

        private string _SaveName;

        /// <summary>
        /// Native routing handle, created in the constructor and destroyed on SaveForExit. It is
        /// reset to IntPtr.Zero after destroy so that it is released only once.
        /// </summary>
        private IntPtr _NdiMapping;

        /// <summary>
        /// Stays false while the constructor applies the initial selection, so that value is not
        /// sent to macros. It is also cleared briefly while a value from the shortcut itself is
        /// applied.
        /// </summary>
        private bool _SpoofShortcuts;

        /// <summary>
        /// Static, so every row shares one cached machine name.
        /// </summary>
        private static string _ndiMachineName;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<CrosspointRowChangedSourceEventArgs> CrosspointSourceChanged;

        public CrosspointRowModel(int index, string saveName, string rowDefault, string defaultDisplayName)
        {
            _Index = index;
            _SaveName = saveName;
            _DefaultSelection = rowDefault;
            // Saved display names are keyed by a two-digit index; for example, index 3 reads
            // CrosspointDisplayName03, the same key the DisplayName setter writes.
            string retVal = SessionHandler.GetSessionHandler().GetAttribute("CrosspointDisplayName" + index.ToString("00"));
            if (string.IsNullOrEmpty(retVal))
            {
                _DisplayName = defaultDisplayName;
            }
            else
            {
                _DisplayName = retVal;
            }
            // The routing is advertised under the display name; an empty name passes a null
            // pointer.
            NDIlib.routing_create_t createDesc = new NDIlib.routing_create_t()
            {
                p_ndi_name = String.IsNullOrEmpty(_DisplayName) ? IntPtr.Zero : Utf8.StringToUtf8(_DisplayName),
                p_groups = IntPtr.Zero
            };
            _NdiMapping = NDIlib.routing_create(ref createDesc);
            // The UTF-8 copy is freed as soon as routing_create returns, just as SetNdiMapping
            // frees its source strings after use.
            if (createDesc.p_ndi_name != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(createDesc.p_ndi_name);
            }
            SessionHandler handler = SessionHandler.GetSessionHandler();
            // The assignments below run the Selection setter, which relies on the _NdiMapping
            // created above to route the initial source.
            string savedValue = handler.GetAttribute(SessionSaveName);
            if (!string.IsNullOrEmpty(savedValue))
            {
                Selection = savedValue;
            }
            else
            {
                Selection = _DefaultSelection;
            }
            // On exit, the selection is persisted under SessionSaveName and the routing handle is
            // destroyed.
            handler.SaveForExit += (sender, args) =>
            {
                if (Selection != null)
                {
                    handler.SetAttribute(SessionSaveName, Selection, false);
                }
                if (_NdiMapping != IntPtr.Zero)
                {
                    NDIlib.routing_destroy(_NdiMapping);
                    _NdiMapping = IntPtr.Zero;
                }
            };

            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(CrosspointShortcutName, OnCrosspointSourceShortcut);
            // Sending to macros is enabled only after the initial selection has been applied, so
            // later changes are sent too.
            _SpoofShortcuts = true;
        }

        ~CrosspointRowModel()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Points the routing at the current Selection. An external-source column with an IP
        /// address routes to its full name and address, and the name BLACK from either source
        /// clears the routing. Any other known column routes to "machine (short name)", and an
        /// unknown id routes to "machine (selection)". An empty Selection leaves the routing
        /// untouched.
        /// </summary>
        protected void SetNdiMapping()
        {
            if (string.IsNullOrEmpty(Selection))
            {
                return;
            }

            string selectedSource = Selection;
            NDIlib.source_t src = new NDIlib.source_t()
                {
                    p_ndi_name = IntPtr.Zero,
                    p_url_address = IntPtr.Zero
                };

            // Get column by id - this handles both external sources and internet sources
            string columnId = Selection;
            Column externalSourceSource = ColumnList.GetColumnList().GetColumnById(columnId);
            if(externalSourceSource != null && externalSourceSource.Type == ColumnType.ExternalSource && !string.IsNullOrEmpty(externalSourceSource.CurrentIpSourceAddress))
            {
                // For both external and internet sources we assume the presence of a full name and an address
                selectedSource = externalSourceSource.CurrentIpSourceFullName;
                // An IP source whose full name is BLACK clears the routing instead of routing to
                // it.
                if (string.Equals(selectedSource, "BLACK", StringComparison.OrdinalIgnoreCase))
                {
                    NDIlib.routing_clear(_NdiMapping);
                }
                else
                {
                    src.p_ndi_name = String.IsNullOrEmpty(externalSourceSource.CurrentIpSourceFullName) ? IntPtr.Zero : Utf8.StringToUtf8(externalSourceSource.CurrentIpSourceFullName);
                    src.p_url_address = String.IsNullOrEmpty(externalSourceSource.CurrentIpSourceAddress) ? IntPtr.Zero : Utf8.StringToUtf8(externalSourceSource.CurrentIpSourceAddress);
                    NDIlib.routing_change(_NdiMapping, ref src);
                    
                }
            }
            else if(string.Equals(selectedSource, "BLACK", StringComparison.OrdinalIgnoreCase))
            {
                NDIlib.routing_clear(_NdiMapping);
            }
            else if (externalSourceSource != null)
            {
                // Assumption: Local sources register their short names as NDI sources for the local machine name
                string ndiLocalSourceName = ((string.IsNullOrEmpty(NdiMachineName)) ? NetworkUtilities.GetComputerName() : NdiMachineName) + " (" + externalSourceSource.CustomShortName + ")";
                // For example, machine name HOST and short name IN1 give "HOST (IN1)"; an empty
                // NdiMachineName falls back to the network computer name.
                src.p_ndi_name = Utf8.StringToUtf8(ndiLocalSourceName);
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Crosspoint generated NDI name for local source: " + ndiLocalSourceName, "XPOINT");
                NDIlib.routing_change(_NdiMapping, ref src);
            }
            else
            {
                // An unknown column id is used directly as the short name; for example, selection
                // IN2 on HOST gives "HOST (IN2)".
                string finalSource = (string.IsNullOrEmpty(NdiMachineName)) ? NetworkUtilities.GetComputerName() : NdiMachineName;
                src.p_ndi_name = Utf8.StringToUtf8(finalSource + " (" + Selection + ")");
                NDIlib.routing_change(_NdiMapping, ref src);
            }


            // The UTF-8 strings are freed only after routing_change has used them; the BLACK and
            // clear paths allocate nothing, so nothing is freed for them.
            if (src.p_ndi_name != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(src.p_ndi_name);
            }
            if (src.p_url_address != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(src.p_url_address);
            }
        }

        public int Index
        {
            get { return _Index; }
            set { _Index = value; }
        }

        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                _DisplayName = value;
                Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("CrosspointDisplayName" + Index.ToString("00"), value, false);

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("DisplayName"));
                }
            }
        }

        public string Selection
        {
            get { return _Selection; }
            set
            {
                // Assigning the same value does nothing, so no events, rerouting or shortcut
                // updates happen.
                if (value != _Selection)
                {
                    string oldSelection = _Selection;
                    _Selection = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Selection"));
                    }
                    if (CrosspointSourceChanged != null)
                    {
                        // Subscribers receive the row index with the old and new selection, after
                        // PropertyChanged has been raised.
                        CrosspointSourceChanged(this, new CrosspointRowChangedSourceEventArgs(_Index, oldSelection, _Selection));
                    }

                    string columnId = Selection;
                    Column selectedColumn = ColumnList.GetColumnList().GetColumnById(columnId);
                    // Only external-source columns are subscribed, so that their IP name changes
                    // can refresh the routing.
                    if (selectedColumn != null && selectedColumn.Type == ColumnType.ExternalSource)
                    {
                        selectedColumn.CurrentIpSourceNameChanged += OnCurrentIpSourceNameChanged;
                        selectedColumn.OnExtInputSourceChanged += OnColumnExternalSourceChanged;
                    }

                    SetNdiMapping();
                    // The shortcut state always follows the selection; sending to macros is
                    // skipped while _SpoofShortcuts is false.
                    Shortcuts.Shortcuts.GetShortcuts().SetState(CrosspointShortcutName, _Selection);
                    if (_SpoofShortcuts)
                    {
                        Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(CrosspointShortcutName, _Selection);
                    }

                }
            }
        }

        public string DefaultSelection
        {
            get { return _DefaultSelection; }
            set { _DefaultSelection = value; }
        }

        public string SaveName
        {
            get { return _SaveName; }
        }

        public string NdiMachineName
        {
            get
            {
                // Fetched once and cached for all rows; a null result is queried again on the next
                // read.
                if (_ndiMachineName == null)
                {
                    _ndiMachineName = Configuration.GetComputerName();
                }
                return _ndiMachineName;
            }
        }

        private void OnCrosspointSourceShortcut(object sender, ShortcutEventArgs args)
        {
            if (args.Value is string)
            {
                // Clearing the flag keeps a value that came from the shortcut from being sent back
                // to macros; the flag is restored right after.
                _SpoofShortcuts = false;
                Selection = (string) args.Value;
                _SpoofShortcuts = true;
            }            
        }

        private void OnCurrentIpSourceNameChanged(object sender, EventArgs args)
        {
            SetNdiMapping();
        }

        private void OnColumnExternalSourceChanged(object sender, EventArgs e)
        {
            Column externalSourceColumn = sender as Column;
            // Only capture-app columns matter, and only when this row currently selects that
            // column by id, compared without regard to case.
            if (externalSourceColumn == null || !externalSourceColumn.IsExternalSourceCaptureApp)
            {
                return;
            }

            if (externalSourceColumn.Id.Equals(this.Selection, StringComparison.OrdinalIgnoreCase))
            {
                //Post load notification because this column is capture app that is being sourced to crosspoints output via NDI
                NotificationSystem.Instance.AddMessage(Strings.CaptureAppNDIOutputWarningMessage, PriorityLevel.high);
            }
        }

        protected string UintToIp(uint ip)
        {
            uint byte1 = (ip >> 24) & 0xFF;
            uint byte2 = (ip >> 16) & 0xFF;
            uint byte3 = (ip >> 8) & 0xFF;
            uint byte4 = (ip) & 0xFF;
            return string.Format("{0}.{1}.{2}.{3}", byte1, byte2, byte3, byte4);
        }

        private string SessionSaveName
        {
            // For example, save name "Out" and index 2 give "Out2Selection".
            get { return String.Format("{0}{1}Selection", _SaveName, _Index); }
        }

        private string CrosspointShortcutName
        {
            // The name is one-based: index 0 gives out1_crosspoint_source.
            get { return String.Format("out{0}_crosspoint_source", (_Index + 1)); }
        }
    }
}
