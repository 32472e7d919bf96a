/*
 * Lists the session files found on one drive and lets the user pick, filter and open them. Setting
 * Drive triggers RefreshSessionList, which maps the configured session directory onto that drive's
 * root. It looks in each subfolder for a ".session" file named after the folder and turns it
 * through ParseSessionFile into the SessionDetails held in Sessions. FilterText installs a name
 * filter on the list view and remembers the selection made before filtering, so it can be restored
 * when the filter is cleared. Selection, double-click, right-click and restore-backup actions are
 * passed on to subscribers as events.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;

using Framework.UI.Admin;

using Components.UI.VideoControls;
using Components.UI.FileBrowsers;
using Components.UI.Config;
using Components.UI.Controls;
using FrameWork.Win32Utilities;

using FrameWork.Versions.Base.CLR;
using System.CodeDom.Compiler;
using System.Windows.Media;
using static FrameWork.Debug.CLR.DebugOut;

namespace PrisaDex.XDControlPanel.CustomControls {
    /// <summary>
    /// Interaction logic for SessionDriveUserControl.xaml
    /// </summary>
    public partial class SessionDriveUserControl : UserControl {

        /// <summary>
        /// Registered without default metadata, so the brush stays null until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty ControlTextColorBrushProperty =
            DependencyProperty.Register("ControlTextColorBrush", typeof(SolidColorBrush), typeof(SessionDriveUserControl));

        /// <summary>
        /// Raised with the newly selected session only when exactly one SessionDetails item is
        /// added to the selection.
        /// </summary>
        public event EventHandler<SessionDetails> SessionSelected;
        public event EventHandler SessionDoubleClicked;
        public event EventHandler SessionRightClicked;
        public event EventHandler<NTDriveInfo> RestoreBackupRequested;
        /// <summary>
        /// Cleared and refilled by RefreshSessionList; SelectSession searches it by name.
        /// </summary>
        public ObservableCollection<SessionDetails> Sessions { get; } = new ObservableCollection<SessionDetails>();

        /// <summary>
        /// Static, so refreshes across all instances of this control run one at a time.
        /// </summary>
        private static object locker = new object();

        /// <summary>
        /// Any change of drive rebuilds the session list through OnDriveChanged.
        /// </summary>
        public static readonly DependencyProperty DriveProperty =
            DependencyProperty.Register(
                "Drive", typeof(NTDriveInfo),
                typeof(SessionDriveUserControl), new UIPropertyMetadata(OnDriveChanged)
            );
        public NTDriveInfo Drive {
            get {
                return (NTDriveInfo)GetValue(DriveProperty);
            }
            set {
                SetValue(DriveProperty, value);
            }
        }

        /// <summary>
        /// Defaults to empty, which means no filter; every change goes through OnFilterTextChanged.
        /// </summary>
        public static readonly DependencyProperty FilterTextProperty =
            DependencyProperty.Register(
                "FilterText", typeof(string),
                typeof(SessionDriveUserControl), new UIPropertyMetadata(string.Empty, OnFilterTextChanged)
            );
        public string FilterText {
            get {
                return (string)GetValue(FilterTextProperty);
            }
            set {
                SetValue(FilterTextProperty, value);
            }
        }

        public SolidColorBrush ControlTextColorBrush {
            get {
                return (SolidColorBrush)GetValue(ControlTextColorBrushProperty);
            }
            set {
                SetValue(ControlTextColorBrushProperty, value);
            }
        }

        public string DriveName {
            get {
                return Drive.ToString();
            }
        }

        /// <summary>
        /// The selection held when filtering began; the empty-filter branch restores it, and any
        /// explicit or user selection clears it.
        /// </summary>
        private SessionDetails m_PrefilteredSelection = null;

        public int SelectedIndex {
            get {
                return DriveSessionCustomControlListView.SelectedIndex;
            }
        }

        /// <summary>
        /// Read once per instance and handed to every VideoFormat built by ParseSessionFile.
        /// </summary>
        private bool m_SupportHDROptions = ProductConfigRetriever.GetProductConfig().SupportsHDROptions;

        /// <summary>
        /// Shared by all instances: a session name to select after the next drive change, cleared
        /// only once some control manages to select it.
        /// </summary>
        public static string LastLaunchedSession {
            get; set;
        }

        /// <summary>
        /// Refreshes first, so SelectSession searches the new list; keeping LastLaunchedSession
        /// when selection fails lets a later drive change try again.
        /// </summary>
        private static void OnDriveChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e) {
            SessionDriveUserControl control = dependencyObject as SessionDriveUserControl;

            if (control != null) {
                control.RefreshSessionList();
            }

            if(ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(LastLaunchedSession) && control.SelectSession(LastLaunchedSession, scrollToView: true)) { 
                LastLaunchedSession = null;
            }
        }

        private static void OnFilterTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e) {
            string filter = e.NewValue as string;
            SessionDriveUserControl control = dependencyObject as SessionDriveUserControl;

            //reset filter
            if ((filter == null || filter.Length == 0) && control != null) {
                Predicate<object> customDelegateFilterMethod = null;
                control.DriveSessionCustomControlListView.Items.Filter = customDelegateFilterMethod;
                control.Visibility = Visibility.Visible;

                if (control.m_PrefilteredSelection != null) {
                    control.SelectSession(control.m_PrefilteredSelection.Name);
                }

                return;
            }
            
            // Only the first non-empty filter captures the selection, so typing further characters
            // keeps the original choice to restore.
            if(control.m_PrefilteredSelection == null) {
                control.m_PrefilteredSelection = control.DriveSessionCustomControlListView.SelectedItem as SessionDetails;
            }

            //delegate filter method
            Predicate<Object> filterHandler = (s) => {
                // Case-insensitive substring match on Name; an item without a name is hidden.
                // Example: filter "news" keeps "Evening_News".
                bool? contains = (s as SessionDetails)?.Name?.Contains(filter, StringComparison.OrdinalIgnoreCase);
                return contains ?? false;
            };

            control.DriveSessionCustomControlListView.Items.Filter = filterHandler;
            // The whole control collapses when none of this drive's sessions match, so empty
            // drives drop out of view while searching.
            control.Visibility = (control.DriveSessionCustomControlListView.Items.Count == 0) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Returns null when neither the file nor its backup parses, the root is not "session", an
        /// old-style file lacks a format attribute, the session is not loadable, or the product
        /// type excludes this kind of session.
        /// </summary>
        private SessionDetails ParseSessionFile(string location, string sessionFile) {
            StreamReader fileReader = new StreamReader(sessionFile);

            if (fileReader == null) {
                return null;
            }

            XElement xmlSession = null;

            bool errorOccured = false;
            bool usedLKG = false;
            string lastKnownGoodSession = string.Empty;

            // Runs at most twice: once on the session file, then once on the LastKnownGoodSession
            // sibling. Example: "X\A\A.session" fails to parse, so "X\A\A.LastKnownGoodSession" is
            // tried.
            while (xmlSession == null && errorOccured == false) {
                try {
                    // Load one big XML hierarchy
                    xmlSession = XElement.Parse(fileReader.ReadToEnd());
                } catch {
                    fileReader.Close();
                    lastKnownGoodSession = Path.GetDirectoryName(sessionFile) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(sessionFile) + ".LastKnownGoodSession";

                    if (File.Exists(lastKnownGoodSession) && usedLKG == false) {
                        fileReader = new StreamReader(lastKnownGoodSession);
                        usedLKG = true;
                    } else {
                        errorOccured = true;
                    }
                }
            }

            if (xmlSession == null)
                return null;

            // Success path only; the catch above closes the reader whenever a parse fails.
            fileReader.Close();

            if (usedLKG) { 
                // From here on the backup file supplies FullPath and the creation date; Name stays
                // the same because only the extension differs.
                sessionFile = lastKnownGoodSession;
            }

            VideoFormat foundFormat = null;
            List<SDIConfigEntry> cardConfigs = null;

            // The root element name is compared case-insensitively.
            if (xmlSession.Name.ToString().ToLower() != "session") {
                return null;
            }

            // Newer sessions carry a video_format element; if loading it fails the format stays
            // null, but the session is still listed.
            if (xmlSession.Element("video_format") != null) {
                VideoFormat vFormat = new VideoFormat() {
                    SupportsAdvancedAspectRatio = true,
                    SupportsHDROptions = m_SupportHDROptions,
                };
                if (vFormat.TryLoadDataObject(xmlSession.Element("video_format"))) {
                    foundFormat = vFormat;
                }
            } else {
                // Older sessions must have a format attribute or they are skipped; this branch
                // leaves foundFormat null.
                XAttribute xaFormat = xmlSession.Attribute("format");

                if (xaFormat == null) {
                    return null;
                }

                XElement xeFormat = RetrieveFormat.Retrieve(xaFormat.Value);

                if (xeFormat != null) {
                    XAttribute xaShortTag = xeFormat.Attribute("short_tag");
                }
            }

            /// IOCount retrieval

            if (xmlSession.HasElement("hw_connection_counts")) {
                XElement xeConnectionCounts = xmlSession.Element("hw_connection_counts");
                string countsString = xeConnectionCounts.Attribute("no_mv_ain")?.Value?.ToString();
                string outCountsString = xeConnectionCounts.Attribute("no_mv_aout")?.Value?.ToString();
                int inputCount = -1;
                int outputCount = -1;

                // A list is created only when both "a" counts parse, and a second entry is added
                // only when both "b" counts parse. Example: no_mv_ain="4", no_mv_aout="2" and no
                // "b" attributes give one entry (4, 2); no element gives null.
                if (countsString.IsNOTNullOrEmptyOrEmptySpace() && outCountsString.IsNOTNullOrEmptyOrEmptySpace()
                    && Int32.TryParse(countsString, out inputCount)
                    && Int32.TryParse(outCountsString, out outputCount)) {

                    cardConfigs = new List<SDIConfigEntry>();
                    cardConfigs.Add(new SDIConfigEntry(inputCount, outputCount));

                    countsString = xeConnectionCounts.Attribute("no_mv_bin")?.Value?.ToString();
                    outCountsString = xeConnectionCounts.Attribute("no_mv_bout")?.Value?.ToString();

                    if (countsString.IsNOTNullOrEmptyOrEmptySpace() && outCountsString.IsNOTNullOrEmptyOrEmptySpace()
                        && Int32.TryParse(countsString, out inputCount)
                        && Int32.TryParse(outCountsString, out outputCount)) {

                        cardConfigs.Add(new SDIConfigEntry(inputCount, outputCount));
                    }
                }
            }

            // Loadability is checked against the file actually read, which may be the backup.
            if (ProductConfigRetriever.GetProductConfig().RequiresLatestSessionType && !SessionHandler.GetSessionHandler().SessionIsLoadable(Path.GetFullPath(sessionFile), xmlSession)) {
                return null;
            }

            // The presence of this element marks one session kind; one product type rejects such
            // sessions, another accepts only them, and a third shows no sessions at all.
            bool isVideo10Session = xmlSession.Element("ExternalInputsVideo_10") != null;

            if (ProductConfigRetriever.GetProductConfig().ProductType == ProductType.VizXD && isVideo10Session) { // vizengine session on xd controllpanel.
                return null;
            }

            if (ProductConfigRetriever.GetProductConfig().ProductType == ProductType.VizMultiEngine && !isVideo10Session) {
                return null;
            }

            if (ProductConfigRetriever.GetProductConfig().ProductType == ProductType.VizOneXD) {
                return null;
            }

            // The creation date comes from the file system and is formatted as a short date in the
            // current culture.
            FileInfo fileInfo = new FileInfo(sessionFile);

            return new SessionDetails() {
                Name = Path.GetFileNameWithoutExtension(sessionFile),
                FullPath = sessionFile,
                Location = location,
                CreationDate = fileInfo.CreationTime.ToShortDateString(),
                VideoFormat = foundFormat,
                SDICardConfigs = cardConfigs
            };
        }

        public void RefreshSessionList() {
            FrameworkDebugOutput("Locking for Session Refresh: " + Drive?.DriveLetterPretty, "XDC");
            lock (locker) {
                if (Drive == null) {
                    return;
                }

                Sessions.Clear();

                // Keeps the configured folder's path below its root and places it on this drive.
                // Example: "C:\Data\Sessions" with a RootDirectory of "E:\" becomes
                // "E:\Data\Sessions".
                string fullPath = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Session);
                fullPath = Drive.RootDirectory + fullPath.Substring(Path.GetPathRoot(fullPath).Length);

                if (Directory.Exists(fullPath)) {
                    foreach (string subDirectory in Directory.GetDirectories(fullPath)) {
                        //Find .session files in this subdirectory
                        foreach (string file in Directory.GetFiles(subDirectory)) {
                            // Only a file named after its folder with a case-insensitive
                            // ".session" extension counts; folder "Show1" needs "Show1.session".
                            if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(subDirectory) &&
                                Path.GetExtension(file).ToLower() == ".session") {

                                SessionDetails details = ParseSessionFile(fullPath, file);
                                if (details == null) {
                                    // Either way the scan stops at the first matching file, so a
                                    // folder that fails to parse adds nothing.
                                    break;
                                }

                                Sessions.Add(details);
                                break;
                            }
                        }
                    }
                }
            }

            FrameworkDebugOutput("Session Refresh Done", "XDC");
        }

        /// <summary>
        /// Takes the first exact, case-sensitive name match and returns true only if the list view
        /// then reports that item as selected.
        /// </summary>
        public bool SelectSession(string sessionName, bool scrollToView = false) {
            SessionDetails sessionDetails = Sessions.Where(d => d.Name == sessionName).FirstOrDefault();

            if (sessionDetails != null) {
                // Clearing the saved pre-filter selection stops a later filter reset from
                // overriding this explicit choice.
                m_PrefilteredSelection = null;
                DriveSessionCustomControlListView.SelectedItem = sessionDetails;

                if(scrollToView) {
                    DriveSessionCustomControlListView.ScrollIntoView(sessionDetails);
                }

                return (DriveSessionCustomControlListView.SelectedItem == sessionDetails);
            }

            return false;
        }

        public SessionDriveUserControl() {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the SelectionChanged event of the session list view.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // The pre-filter selection is cleared here only when a subscriber exists.
            if (e.AddedItems.Count == 1 && e.AddedItems[0] is SessionDetails && SessionSelected != null) {
                SessionSelected(this, (e.AddedItems[0] as SessionDetails));
                m_PrefilteredSelection = null;
            }
        }

        private void SessionItemMouseDoubleClicked(object sender, MouseButtonEventArgs e) {
            // Only the left button is forwarded.
            if (SessionDoubleClicked != null && e.ChangedButton == MouseButton.Left) { 
                SessionDoubleClicked(this, e);
            }
        }

        private void SessionItemMouseRightButtonUp(object sender, MouseButtonEventArgs e) {
            if (SessionRightClicked != null) {
                SessionRightClicked(this, e);
            }
        }

        /// <summary>
        /// Also drops the saved pre-filter selection, so clearing the filter later does not
        /// reselect anything.
        /// </summary>
        public void ClearSelection() {
            m_PrefilteredSelection = null;
            DriveSessionCustomControlListView.UnselectAll();
        }

        private void RestoreBackupClick(object sender, RoutedEventArgs e) {
            if (RestoreBackupRequested != null) {
                // The current Drive, possibly null, is sent as the event argument.
                RestoreBackupRequested(this, Drive);
            }
        }
    }
}
