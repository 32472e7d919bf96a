/*
 * A dialog that shows the stored clip collections in a grid and turns the user's cell selection
 * into a list of clips and camera angles to export. The constructor loads the show from the first
 * session directory and the "Session" application property, sizes the collection list from the
 * saved bucket state, and fills each collection from its saved ClipList state. It then builds the
 * UI and hides the camera columns of inputs that were never recorded. The last NUM_MAX_INPUTS grid
 * columns are taken as camera angles and column 0 as the whole clip. Accept builds SelectedClips
 * before closing with a true DialogResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using Components.UI.Config;
using Config2 = Components.UI.Config.Config2;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace XD300_Launcher
{
    /// <summary>
    /// Interaction logic for ExportDataGrid.xaml
    /// </summary>
    public partial class ExportDataGrid : Window, INotifyPropertyChanged
    {
        #region Constants

        /// <summary>
        /// Together with NUM_MAX_PAGES this gives the default of 4 × 4 = 16 collections when the
        /// bucket state does not name a count.
        /// </summary>
        public static readonly int NUM_MAX_BANKS = 4;
        public static readonly int NUM_MAX_PAGES = 4;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the XD Show
        /// </summary>
        public Config2.Show SessionShow
        {
            get { return m_Show; }
        }

        public List<ClipsModel> Clips
        {
            get { return m_Clips; }
        }

        public ClipsModel CurrentClips
        {
            get { return m_CurrentClips; }
            set
            {
                // Assigning the same collection again raises no notification.
                if (m_CurrentClips == value)
                {
                    return;
                }

                m_CurrentClips = value;
                NotifyPropertyChanged("CurrentClips");
            }
        }

        public List<SelectedClip> SelectedClips { get { return m_SelectedClips; } }

        public bool HasSelectedClips
        {
            get { return m_HasSelectedClips; }
            // Only the selection handler sets this, so bindings see it change as cells are
            // selected.
            private set
            {
                if (m_HasSelectedClips == value)
                {
                    return;
                }

                m_HasSelectedClips = value;
                NotifyPropertyChanged("HasSelectedClips");
            }
        }

        #endregion

        #region Constructor

        public ExportDataGrid()
        {
            // LoadShow must run first, because LoadBucket and LoadClips skip the saved state when
            // m_Show is null.
            LoadShow();
            LoadBucket();
            LoadClips();

            InitializeComponent();

            // Initialize Dynamic DataGrid Channel Columns
            m_NumInputs = XD300_Launcher.Clip.NUM_MAX_INPUTS;
            // This assumes the XAML puts one camera column per input at the end; for example, 11
            // columns and 8 inputs give an offset of 3.
            m_CameraColumnsOffset = ClipsList.Columns.Count - m_NumInputs;

            InitializeDataGridControls();
        }

        #endregion

        #region Private Fields

        private Config2.Show m_Show;
        private string m_SessionPath = String.Empty;
        private String m_SessionName = String.Empty;
        private bool m_HasSelectedClips = false;
        private List<SelectedClip> m_SelectedClips = new List<SelectedClip>();
        private List<ClipsModel> m_Clips = new List<ClipsModel>();
        private ClipsModel m_CurrentClips;
        private int m_NumInputs;
        int m_CameraColumnsOffset;

        #endregion

        #region Public Methods

        /// <summary>
        /// For each input, the first drive that records it and has a session path wins. The
        /// zero-based input index maps to a path pattern from RecordedFilenameFormat, with the
        /// one-based input number as {0} and "%d" as {1}; for example, index 2 passes 3. Inputs
        /// that no drive records are left out of the result.
        /// </summary>
        public Dictionary<int,string> GetRecordPaths(Config2.Show show)
        {
            Dictionary<int, string> retData = new Dictionary<int, string>();

            for (int i = 0; i < XD300_Launcher.Clip.NUM_MAX_INPUTS; ++i)
            {
                for (int drive = 0; drive < show.DriveCount; ++drive)
                {
                    if (show.IsDriveRecordingInputNo(drive, i + 1) == false)
                    {
                        continue;
                    }

                    String sessionPath = show.GetSessionPathOnDrive(drive);
                    if (String.IsNullOrEmpty(sessionPath) == true)
                    {
                        continue;
                    }


                    retData[i] = Path.Combine(sessionPath, String.Format(show.RecordedFilenameFormat, i+1, "%d"));
                    break;
                }
            }

            return retData;
        }

        #endregion

        #region Private Methods

        void OnTitleBarMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            // DragMove is called only while the left button is down.
            this.DragMove();
        }

        void OnTitleBarMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.WindowState == WindowState.Normal)
            {
                this.WindowState = WindowState.Maximized;
            }
            else if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
            }
        }

        void OnAcceptClicked(object sender, RoutedEventArgs e)
        {
            // The selection must be read from the grid before the window closes.
            CreateSelectedClipsList();
            this.DialogResult = true;
            this.Close();
        }

        void OnCancelClicked(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        void OnClipsSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            bool hasSelectedClips = false;
            foreach (DataGridCellInfo cellInfo in dataGrid.SelectedCells)
            {
                // The test uses DisplayIndex, so it follows the on-screen column order rather than
                // the order in Columns.
                int index = cellInfo.Column.DisplayIndex;
                // Cells selected in Clip Properties column or Camera Column is true
                if (index == 0 || index >= m_CameraColumnsOffset)
                {
                    hasSelectedClips = true;
                    break;
                }
            }

            this.HasSelectedClips = hasSelectedClips;
        }

        private void LoadShow()
        {
            m_SessionPath = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Session);
            // The name is null when the "Session" property is missing or is not a string.
            m_SessionName = Application.Current.Properties["Session"] as string;

            m_Show = Config2.Show.Load(m_SessionPath, m_SessionName);
        }

        private void LoadBucket()
        {
            int numClipCollections = NUM_MAX_BANKS * NUM_MAX_PAGES;
            if (m_Show != null)
            {
                XElement bucketXml = m_Show.LoadState("Bucket");

                if (bucketXml != null)
                {
                    // A saved count overrides the default; zero or a negative value leaves no
                    // collections.
                    numClipCollections = ((int?)bucketXml.Attribute("num_clip_collections")) ?? numClipCollections;
                }
            }

            for (int i = 0; i < numClipCollections; ++i)
            {
                m_Clips.Add(new ClipsModel(i));
            }
        }

        private void LoadClips()
        {
            if (m_Show == null)
            {
                return;
            }

            for (int i = 0; i < m_Clips.Count; ++i)
            {
                // State names run ClipList0, ClipList1, … to match the collection ids given in
                // LoadBucket.
                LoadClipsData(String.Format("ClipList{0}", i), m_Clips[i]);
            }
        }

        private void LoadClipsData(string clipsName, ClipsModel clips)
        {
            if (m_Show == null)
            {
                return;
            }

            XElement xml = m_Show.LoadState(clipsName);
            if (xml == null)
            {
                return;
            }

            // The collection name is null when the attribute is missing.
            clips.Name = (string)xml.Attribute("name");

            foreach (XElement xmlElement in xml.Elements("clip"))
            {
                clips.Add(XD300_Launcher.Clip.Load(m_Show, xmlElement));
            }
        }

        private void InitializeDataGridControls()
        {
            // With no show the list is empty, so every camera column is collapsed.
            List<int> recordedInputs = m_Show != null ? m_Show.GetRecordedInputs() : new List<int>();

            // Hide channel columns for clip angles that were not recorded
            for (int i = m_CameraColumnsOffset; i < ClipsList.Columns.Count; ++i)
            {
                // The first camera column maps to input 1; for example, with an offset of 3,
                // column 5 shows only if input 3 was recorded.
                bool match = recordedInputs.Contains(i - m_CameraColumnsOffset + 1);
                ClipsList.Columns[i].Visibility = match ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void CreateSelectedClipsList()
        {
            // One probe value is reused for lookups only. Equals compares just the Clip reference,
            // so IndexOf finds a clip's entry whatever its angles are.
            SelectedClip selectedClip = new SelectedClip();

            foreach (DataGridCellInfo cell in ClipsList.SelectedCells)
            {
                Clip clip = cell.Item as Clip;

                // Skip the cell if no Clips object or not visible
                if (clip == null || cell.Column.Visibility != Visibility.Visible)
                    continue;

                // Skip clips with a Duration less than 2 frames
                if (clip.Duration < (2.0 / clip.FrameRate))
                    continue;

                int anglesIndex = cell.Column.DisplayIndex - m_CameraColumnsOffset;

                // Skip columns that aren't Camera angles
                if (anglesIndex < 0)
                {
                    // Non-camera columns other than column 0 are ignored, and column 0 stands for
                    // the whole clip.
                    if (cell.Column.DisplayIndex != 0)
                        continue;
                    // Label anglesIndex as selected for the whole Clip
                    anglesIndex = -1;
                }

                // Update the SelectedClip struct to lookup cell's Clip
                selectedClip.Clip = clip;

                int selectedClipsIndex = m_SelectedClips.IndexOf(selectedClip);

                // First time we're seeing this clip
                if (selectedClipsIndex < 0)
                {
                    // An entry is added even for a non-native clip, which then keeps an empty
                    // angle list because only native clips get angles below.
                    m_SelectedClips.Add(new SelectedClip(clip));
                    selectedClipsIndex = m_SelectedClips.Count - 1;
                }

                // Mark the Clip's camera angle for export
                if (clip.IsNative)
                {
                    if (anglesIndex < 0)
                    {
                        // Mark Clip as selected for all available camera angles
                        for(int x = m_CameraColumnsOffset; x < ClipsList.Columns.Count; ++x)
                        {
                            if (ClipsList.Columns[x].Visibility == Visibility.Visible)
                            {
                                int index = x - m_CameraColumnsOffset;
                                if (!m_SelectedClips[selectedClipsIndex].SelectedAngles.Contains(index))
                                {
                                    m_SelectedClips[selectedClipsIndex].SelectedAngles.Add(index);
                                }
                            }
                        }
                    }
                    else if (!m_SelectedClips[selectedClipsIndex].SelectedAngles.Contains(anglesIndex))
                    {
                        m_SelectedClips[selectedClipsIndex].SelectedAngles.Add(anglesIndex);
                    }
                }
            }
        }

        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion
    }
}
