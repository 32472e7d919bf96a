/*
 * Lets the user pick one of several eight-connector input/output layouts and a video standard, and
 * writes the result to a JSON connector configuration file. When the app reports 12G, layouts come
 * from a precomputed table and are chosen from a grouped dropdown menu. Otherwise they come from
 * radio buttons whose Tag holds the input count. The last saved layout index and standard are read
 * from the current user's registry at startup and written back on close. Every layout or standard
 * change rewrites the JSON file. The close handler exits with code 0 when nothing changed and 1
 * otherwise.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace PrisaDex.NC1ConnectorConfigurator
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// None means no standard was stored. The numeric values 0, 1 and 2 are what the registry
        /// "VStandard" value holds.
        /// </summary>
        public enum FormatType
        {
            None,
            NTSC,
            PAL
        };

        /// <summary>
        /// Holds the eight connectors of the applied 12G layout. Code here replaces the collection
        /// with a fresh one instead of editing it, so bound views see one property change per
        /// selection.
        /// </summary>
        public static readonly DependencyProperty CurrentSelectionProperty =
           DependencyProperty.Register("CurrentSelection", typeof(ObservableCollection<Connector>), typeof(MainWindow), new UIPropertyMetadata(null));

        /// <summary>
        /// Name of the startup standard for the 12G view. It is set once in InitializeBoardConfigs
        /// from VideoStandard.ToString().
        /// </summary>
        public static readonly DependencyProperty SelectedVideoStandardProperty =
           DependencyProperty.Register("SelectedVideoStandard", typeof(string), typeof(MainWindow), new UIPropertyMetadata(null));

        /// <summary>
        /// Same as SelectedVideoStandard, but it is set only on the 3G path.
        /// </summary>
        public static readonly DependencyProperty SelectedVideoStandardNC1Property =
           DependencyProperty.Register("SelectedVideoStandardNC1", typeof(string), typeof(MainWindow), new UIPropertyMetadata(null));

        #region Variables
        /// <summary>
        /// Index loaded from the registry, or -1 when absent or unreadable. On the 12G path it
        /// indexes ConfigList and ConnectorList; on the 3G path it indexes _ConfigButtons.
        /// OnCloseClicked overwrites it with the current choice.
        /// </summary>
        public int SerializedConfigIndex { get; set; }
        /// <summary>
        /// Keys of _ConfigDescriptions in enumeration order. It is filled only on the 12G path, so
        /// the 3G path must not touch it.
        /// </summary>
        public List<string> ConfigList { get; set; }
        /// <summary>
        /// Parallel to _ConfigButtons: entry k describes the radio button at index k.
        /// </summary>
        private List<BoardConfig> _BoardConfigList = new List<BoardConfig>();
        private List<RadioButton> _ConfigButtons = new List<RadioButton>();
         /// <summary>
         /// Set after the first PopulateDevicesMenu call so the menu items are built once only.
         /// </summary>
         bool populated;
        List<ConnectorGroup> items;
        /// <summary>
        /// Index of the last 12G layout applied. It stays 0 until GroupSelectionChanged runs.
        /// </summary>
        int selectedGroupIndex;
        private readonly int _NumChannels = 8;
        public List<Connector[]> ConnectorList { get; set; }
        /// <summary>
        /// Receive and transmit counts of the layout last applied, 4/4 before any. The 3G
        /// video-standard handler reuses them to rewrite the file.
        /// </summary>
        private int _NumRxChannels = 4;
        private int _NumTxChannels = 4;
        private App m_App;

        /// <summary>
        /// Fallback radio-button index for the 3G path, meaning the third button found.
        /// </summary>
        const int _DEFAULT_CONFIG_INDEX = 2;
        /// <summary>
        /// Fallback 12G index: key 16 of _ConfigDescriptions, "4 3G In, 4 3G Out".
        /// </summary>
        const int _DEFAULT_12G_CONFIG_INDEX = 16;

        /// <summary>
        /// Opened writable at startup and kept open until SaveConfigDataToRegistry closes it. It
        /// stays null if opening or creating the subkey threw.
        /// </summary>
        private Microsoft.Win32.RegistryKey? _ConfigKey = null;

        string _RegPath = @"SOFTWARE\ZennoNia\NC1IO\ConnectorConfig";

        /// <summary>
        /// Standard as persisted. _video_standard is the working value, and OnCloseClicked compares
        /// the two to decide on the exit code.
        /// </summary>
        public FormatType VideoStandard { get; set; }

        FormatType _video_standard = FormatType.NTSC;

        /// <summary>
        /// Layout labels for the 12G menu. The value is only a group key, one submenu per value,
        /// and a key's position in the dictionary is its index into ConnectorList. Text from the
        /// first underscore onward is stripped from the shown label.
        /// </summary>
        readonly Dictionary<string, int> _ConfigDescriptions = new Dictionary<string, int> {
      { "2 12G In, 4 3G In", 0 },
      { "1 12G In, 6 3G In", 0 },
      { "8 3G In", 0 },
      { "2 12G In, 3 3G In, 1 3G Out", 1 },
      { "1 12G In, 5 3G In, 1 3G Out", 1 },
      { "7 3G In, 1 3G Out", 1 },
      { "2 12G In, 2 3G In, 2 3G Out", 2 },
      { "1 12G In, 4 3G In, 2 3G Out", 2 },
      { "6 3G In, 2 3G Out", 2 },
      { "2 12G In, 2 3G In, 2 3G Out _REF2_", 3 },
      { "1 12G In, 3 3G In, 3 3G Out", 3 },
      { "1 12G In, 4 3G In, 2 3G Out _REF2_", 3 },
      { "5 3G In, 3 3G Out", 3 },
      { "1 12G In, 2 3G In, 1 12G Out, 2 3G Out", 4 },
      { "1 12G In, 2 3G In, 4 3G Out", 4 },
      { "4 3G In, 1 12G Out, 2 3G Out", 4 },
      { "4 3G In, 4 3G Out", 4 },
      { "1 12G In, 1 3G In, 1 12G Out, 3 3G Out", 5 },
      { "1 12G In, 1 3G In, 5 3G Out", 5 },
      { "3 3G In, 1 12G Out, 3 3G Out", 5 },
      { "3 3G In, 5 3G Out", 5 },
      { "1 12G In, 1 12G Out, 4 3G Out", 6 },
      { "1 12G In, 6 3G Out", 6 },
      { "2 3G In, 1 12G Out, 4 3G Out", 6 },
      { "2 3G In, 6 3G Out", 6 },
      { "1 12G In, 1 12G Out, 4 3G Out _REF6_", 7 },
      { "1 12G In, 6 3G Out _REF6_", 7 },
      { "1 3G In, 1 12G Out, 5 3G Out", 7 },
      { "1 3G In, 7 3G Out", 7 },
      { "2 12G Out, 4 3G Out", 8 },
      { "1 12G Out, 6 3G Out", 8 },
      { "8 3G Out", 8 }
        };

        public ObservableCollection<Connector> CurrentSelection
        {
            get { return (ObservableCollection<Connector>)GetValue(CurrentSelectionProperty); }
            set { SetValue(CurrentSelectionProperty, value); }
        }

        public string SelectedVideoStandard
        {
            get { return (string)GetValue(SelectedVideoStandardProperty); }
            set { SetValue(SelectedVideoStandardProperty, value); }
        }

        public string SelectedVideoStandardNC1
        {
            get { return (string)GetValue(SelectedVideoStandardNC1Property); }
            set { SetValue(SelectedVideoStandardNC1Property, value); }
        }

        public App TheApp
        {
            get => m_App;
        }

        #endregion Variables

        #region Constructor
        /// <summary>
        /// Order matters. The registry values must be known before InitializeBoardConfigs picks a
        /// layout, and the layout tables must exist before it indexes them. InitializeComponent
        /// must run before InitializeBoardConfigs reads the named controls.
        /// </summary>
        public MainWindow(App app)
        {
            m_App = app;

            InitRegistryData();
            if(m_App.Is12G)
                InitializeConfigList();

            InitializeComponent();
            InitializeBoardConfigs();
        }
        #endregion Constructor

        #region Protected Methods
        void InitRegistryData()
        {
            // These defaults survive when the key or values are missing or when parsing throws.
            SerializedConfigIndex = -1;
            VideoStandard = FormatType.None;

            try
            {
                // Opened writable so SaveConfigDataToRegistry can later update the same key.
                _ConfigKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(_RegPath, true);

                if (_ConfigKey != null)
                {
                    object? value = _ConfigKey.GetValue("Index");
                    if (value != null)
                    {
                        // A non-numeric value throws here. The empty catch then skips reading
                        // VStandard, leaving the standard at None.
                        SerializedConfigIndex = int.Parse(value.ToString()!);
                    }

                    value = _ConfigKey.GetValue("VStandard");
                    if (value != null)
                    {
                        int vs = int.Parse(value.ToString()!);
                        // SaveConfigDataToRegistry writes (int)VideoStandard, so 1 reads back as
                        // NTSC and 2 as PAL. A stored 0 (None) is also read as NTSC, and any other
                        // number leaves None.
                        switch (vs)
                        {
                            case 0:
                            case 1:
                                VideoStandard = FormatType.NTSC;
                                break;
                            case 2:
                                VideoStandard = FormatType.PAL;
                                break;
                        }
                    }
                }

                else {
                    // The fresh subkey has no values, so the -1 and None defaults stand.
                    _ConfigKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(_RegPath);
                }
            }
            catch
            {
            }
        }

        void InitializeConfigList()
        {
            // Menu indexes rely on the key order of this list matching the order in which
            // ConnectorList is built below.
            ConfigList = _ConfigDescriptions.Keys.ToList();

            ConnectorList = new List<Connector[]>();

            // Runs with i = 8 down to 0, where i is the number of leading input connectors. Each
            // pass adds three or four variants. Passes 8, 7, 6 and 0 add three and passes 5 to 1
            // add four, giving 32 entries, one per description. Example: index 16 is the fourth
            // entry of pass i = 4, the SD variant with four inputs.
            for (int i = _NumChannels; i >= 0; i--)
            {
                // 3G Spec
                Connector[] cl3G = new Connector[_NumChannels];
                for (int j = 0; j < _NumChannels; j++)
                {
                    // Inputs always occupy the first i positions, outputs the rest.
                    bool isInput = j < i;
                    bool isGenlock = j == 0 || j == 4;
                    bool isAlpha = j == 1 || j == 5;
                    // Marks an odd-position output as disabled when the connector before it is
                    // also an output. For i = 3: position 3 stays enabled because 2 is an input,
                    // while 5 and 7 are disabled. Positions are filled in ascending order, so
                    // cl3G[j - 1] is already set when read.
                    bool isDisabled = !isInput && j % 2 != 0 && j > 0 && !cl3G[j - 1].IsInput;
                    cl3G[j] = new Connector(isInput, isGenlock, isAlpha, isDisabled);
                }
                ConnectorList.Add(cl3G);

                // 12G Spec
                Connector[] cl12G = new Connector[_NumChannels];
                for (int j = 0; j < _NumChannels; j++)
                {
                    bool isInput = j < i;
                    bool isGenlock = j == 0;
                    bool isAlpha = j == 1;
                    bool isDisabled = !isInput && j % 2 != 0 && j > 0 && !cl12G[j - 1].IsInput;
                    cl12G[j] = new Connector(isInput, isGenlock, isAlpha, isDisabled);
                }
                ConnectorList.Add(cl12G);

                // 12G Spec with genlock and alpha at positions 4 and 5
                if ((i > 0) && (i < 6))
                {
                    // Only passes with 1 to 5 inputs get this variant, which is why those passes
                    // add four layouts.
                    Connector[] cl12G_Alt = new Connector[_NumChannels];
                    for (int j = 0; j < _NumChannels; j++)
                    {
                        bool isInput = j < i;
                        bool isGenlock = j == 4;
                        bool isAlpha = j == 5;
                        bool isDisabled = !isInput && j % 2 != 0 && j > 0 && !cl12G_Alt[j - 1].IsInput;
                        cl12G_Alt[j] = new Connector(isInput, isGenlock, isAlpha, isDisabled);
                    }
                    ConnectorList.Add(cl12G_Alt);
                }

                // Plain variant with no genlock or alpha positions.
                Connector[] clSD = new Connector[_NumChannels];
                for (int j = 0; j < _NumChannels; j++)
                {
                    bool isInput = j < i;
                    bool isGenlock = false;
                    bool isAlpha = false;
                    bool isDisabled = !isInput && j % 2 != 0 && j > 0 && !clSD[j - 1].IsInput;
                    clSD[j] = new Connector(isInput, isGenlock, isAlpha, isDisabled);
                }
                ConnectorList.Add(clSD);
            }
        }

        void PopulateDevicesMenu(Menu menu)
        {
            // GetGroupFromIndex may call this before the menu is opened, so repeat calls must do
            // nothing.
            if (populated)
                return;
            
            items = new List<ConnectorGroup>();

            var _configCount = _ConfigDescriptions.Count;

            // GroupBy keeps the order in which each group value first appears, so submenus come
            // out in group order 0 to 8.
            _ConfigDescriptions.GroupBy(x => x.Value)
              .ToList()
              .ForEach(x =>
              {
                  // Reversing makes each submenu list its entries in the reverse of their table
                  // order. The header is taken from the entry that is last in the table.
                  var values = x.Reverse().ToList();
                  var firstValue = values[0];

                  // The header drops the speed tags. For example, "5 3G In, 3 3G Out" becomes "5
                  // In, 3  Out", with double spaces left behind.
                  var firstString = firstValue.Key.Replace("3G", string.Empty);
                  firstString = firstString.Replace("12G", string.Empty);

                  var subMenu = new MenuItem { Header = firstString };
                  menu.Items.Add(subMenu);
                  values.ForEach(y =>
                  {
                      // The item's index is the key's position in the whole table, which is also
                      // its ConnectorList position.
                      var index = _ConfigDescriptions.Keys.ToList().IndexOf(y.Key);
                      // Keys carrying a suffix such as "_REF2_" are cut at the first underscore.
                      // For example, "1 12G In, 4 3G In, 2 3G Out _REF2_" shows as "1 12G In, 4 3G
                      // In, 2 3G Out " with a trailing space.
                      var pos = y.Key.IndexOf('_');
                      ConnectorGroup connectorGroup;
                      if(pos > 0)
                      {
                          connectorGroup = new ConnectorGroup(y.Key.Remove(pos, y.Key.Length - pos), index);

                      }
                      else
                      {
                          connectorGroup = new ConnectorGroup(y.Key, index);
                      }
                      items.Add(connectorGroup);
                      subMenu.Items.Add(connectorGroup);
                  });
              });
            
            // Each click applies the layout, closes the dropdown toggle and shows the item's text
            // on it.
            items.ForEach(x =>
            {
                x.Click += (e,v) =>
                {
                    GroupSelectionChanged(x.Index);
                    GroupDropdownButton.IsChecked = false;
                    GroupDropdownButton.Content = x.ToString();
                };
            });
            
            populated = true;
        }

        void GroupSelectionChanged(int index)
        {
            selectedGroupIndex = index;

            // Index must be within 0 to 31, or the ConnectorList lookup throws.
            CurrentSelection = new ObservableCollection<Connector>(ConnectorList[index]);
            
            int inCnt = 0;
            int outCnt = 0;

            // Disabled connectors are not inputs, so they count toward the transmit total.
            // Example: i = 3 gives 3 receive and 5 transmit.
            for (int i = 0; i < _NumChannels; i++)
            {
                if (CurrentSelection[i].IsInput)
                    inCnt++;
                else
                    outCnt++;
            }

            _NumRxChannels = inCnt;
            _NumTxChannels = outCnt;

            // The per-connector overload is used so the 12G file also lists each connector's
            // PinLabel.
            SetBoardConfigurationJson(inCnt, outCnt, CurrentSelection);
        }

        ConnectorGroup GetGroupFromIndex(int index)
        {
            // Builds the menu on demand so a group can be looked up before the menu is shown.
            if (items == null)
            {
                PopulateDevicesMenu(GroupDropdownMenu);
            }
            
            // Single throws unless exactly one item has this index. Table positions are distinct,
            // so any index from 0 to 31 matches one item.
            return items.Single(x => x.Index == index);
        }

        void SetSelectedGroup(int index)
        {
            GroupDropdownButton.IsChecked = false;
            GroupDropdownButton.Content = GetGroupFromIndex(index).ToString();
        }

        void InitializeBoardConfigs()
        {
            // A missing or unreadable standard becomes NTSC for both the persisted and the working
            // value. Otherwise the working value starts equal to the persisted one.
            if (VideoStandard == FormatType.None)
                VideoStandard = _video_standard = FormatType.NTSC;
            else
                _video_standard = VideoStandard;

            if (m_App.Is12G)
            {
                int configIndex = SerializedConfigIndex;
                // An out-of-range saved index falls back to 16. For example, a saved -1 (nothing
                // stored) or a saved 40 both select "4 3G In, 4 3G Out".
                int newIndex = (configIndex >= 0) && (configIndex < ConfigList.Count) ? configIndex : _DEFAULT_12G_CONFIG_INDEX;

                // Labels the dropdown first, which also builds the menu, and then applies the
                // layout and writes the file.
                SetSelectedGroup(newIndex);
                GroupSelectionChanged(newIndex);

                SelectedVideoStandard = VideoStandard.ToString();
            }
            else
            {
                // get all the config options from the known radio buttons;
                foreach (var child in ConnectorColumn1.Children.Cast<UIElement>())
                {
                    // Only RadioButton children are counted, and each Tag must parse as an integer
                    // input count, or int.Parse throws. The transmit count is whatever is left of
                    // the eight channels.
                    if (child is RadioButton panel)
                    {
                        int nbRx = int.Parse(panel.Tag.ToString()!);
                        int nbTx = _NumChannels - nbRx;
                        // Each button overwrites these counts. The real values are set by the
                        // OnConnecterConfigClicked call below.
                        _NumRxChannels = nbRx;
                        _NumTxChannels = nbTx;
                        _BoardConfigList.Add(new BoardConfig() { NumInputChannels = nbRx, NumOutputChannels = nbTx });
                        _ConfigButtons.Add(panel);
                    }
                }

                foreach (var child in ConnectorColumn2.Children.Cast<UIElement>())
                {
                    if (child is RadioButton panel)
                    {
                        int nbRx = int.Parse(panel.Tag.ToString()!);
                        int nbTx = _NumChannels - nbRx;
                        _NumRxChannels = nbRx;
                        _NumTxChannels = nbTx;
                        _BoardConfigList.Add(new BoardConfig() { NumInputChannels = nbRx, NumOutputChannels = nbTx });
                        _ConfigButtons.Add(panel);
                    }
                }

                // With no buttons nothing is selected, and no file is written at startup.
                if (_ConfigButtons.Count > 0)
                {
                    int configIndex = SerializedConfigIndex;
                    int newIndex = (configIndex >= 0) && (configIndex < _ConfigButtons.Count) ? configIndex : _DEFAULT_CONFIG_INDEX;
                    // Calls the click handler directly to check the button and write the file. The
                    // event args are never read there, so passing null is harmless.
                    OnConnecterConfigClicked(_ConfigButtons[newIndex], null!);
                }

                SelectedVideoStandardNC1 = VideoStandard.ToString();
            }
        }
        #endregion Private Methods

        #region Event Handling

        void OnConnecterConfigClicked(object sender, RoutedEventArgs e)
        {
            // Only radio buttons carry a parsable Tag, so other senders are ignored.
            if (sender is not RadioButton radioButton)
                return;

            int nbRxNewConfig = int.Parse(radioButton.Tag.ToString()!);

            // Matches by input count and takes the first match. A Tag with no matching entry
            // leaves the file and state unchanged.
            for (int i = 0; i < _BoardConfigList.Count; i++)
            {
                if (nbRxNewConfig == _BoardConfigList[i].NumInputChannels)
                {
                    int nbTxNewConfig = _NumChannels - nbRxNewConfig;
                    SetBoardConfigurationJson(nbRxNewConfig, nbTxNewConfig);
                    radioButton.IsChecked = true;
                    _NumRxChannels = nbRxNewConfig;
                    _NumTxChannels = nbTxNewConfig;
                    return;
                }
            }
        }

        private void VideoStandard_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Values other than "NTSC" and "PAL" keep the previous working standard, but the file
            // is still rewritten.
            if (sender is not ComboBox combo || combo.SelectedValue == null)
                return;

            switch (combo.SelectedValue as string)
            {
                case "NTSC": _video_standard = FormatType.NTSC; break;
                case "PAL": _video_standard = FormatType.PAL; break;
            }

            int configIndex = SerializedConfigIndex;

            if (m_App.Is12G)
            {
                // In both branches configIndex ends equal to selectedGroupIndex, so the currently
                // applied layout is rewritten with the new standard.
                if (SerializedConfigIndex != selectedGroupIndex)
                {
                    configIndex = selectedGroupIndex;
                }
                CurrentSelection = new ObservableCollection<Connector>(ConnectorList[configIndex]);

                int inCnt = 0;
                int outCnt = 0;

                for (int i = 0; i < _NumChannels; i++)
                {
                    if (CurrentSelection[i].IsInput)
                        inCnt++;
                    else
                        outCnt++;
                }

                SetBoardConfigurationJson(inCnt, outCnt, CurrentSelection);
            }
            else
            {
                // On the 3G path the counts stored by the last radio-button selection are reused.
                SetBoardConfigurationJson(_NumRxChannels, _NumTxChannels);
            }
        }

        /// <summary>
        /// Writes {"Board_Config": {...}} holding the board type, receive and transmit counts, a
        /// constant bidirectional flag and the working video standard. The file lives in a fixed
        /// folder under the machine-wide application data directory.
        /// </summary>
        void SetBoardConfigurationJson(int nbRx, int nbTx)
        {
            var devName = m_App.Is12G ? "12G" : "3G";
            try
            {
                var jsonConfig = new JObject(
                  new JProperty("Board_Config",
                    new JObject(
                      new JProperty("Board_Type", devName),
                      new JProperty("NB_RxChannels", nbRx),
                      new JProperty("NB_TxChannels", nbTx),
                      new JProperty("Is_Bidirectional", true),
                      new JProperty("Video_Standard", _video_standard))));

                // The folder is created on first use. CreateDirectory also creates the missing
                // parent folders.
                string localAppDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ZennoNia", "NC1IO");
                if (!Directory.Exists(localAppDir))
                {
                    Directory.CreateDirectory(localAppDir);
                }

                string configPath = Path.Combine(localAppDir, @"nc1_connector_config.json");
                File.WriteAllText(configPath!, jsonConfig.ToString());

                // File.CreateText truncates the file, so it ends up holding what JsonTextWriter
                // writes here.
                using (StreamWriter file = File.CreateText(configPath!))
                using (JsonTextWriter writer = new JsonTextWriter(file))
                {
                    jsonConfig.WriteTo(writer);
                }
            }
            catch (Exception ex)
            {
                // Any failure in creating the folder or writing the file is reported to the user.
                // The in-memory selection is kept either way.
                MessageBox.Show("Could not write the connector configuration file: " + ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same as the two-count overload, but it adds a top-level "Channel_Config" array next to
        /// "Board_Config" with one PinLabel per connector, in connector order.
        /// </summary>
        void SetBoardConfigurationJson(int nbRx, int nbTx, ObservableCollection<Connector> ConnectionList)
        {
            var devName = m_App.Is12G ? "12G" : "3G";
            try
            {
                var channelList = new JArray();
                foreach (Connector connector in ConnectionList)
                {
                    channelList.Add(connector.PinLabel);
                }

                var jsonConfig = new JObject(
                  new JProperty("Board_Config",
                    new JObject(
                      new JProperty("Board_Type", devName),
                      new JProperty("NB_RxChannels", nbRx),
                      new JProperty("NB_TxChannels", nbTx),
                      new JProperty("Is_Bidirectional", true),
                      new JProperty("Video_Standard", _video_standard))), new JProperty("Channel_Config", channelList));

                string localAppDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ZennoNia", "NC1IO");
                if (!Directory.Exists(localAppDir))
                {
                    Directory.CreateDirectory(localAppDir);
                }

                string configPath = Path.Combine(localAppDir, @"nc1_connector_config.json");
                File.WriteAllText(configPath!, jsonConfig.ToString());

                using (StreamWriter file = File.CreateText(configPath!))
                using (JsonTextWriter writer = new JsonTextWriter(file))
                {
                    jsonConfig.WriteTo(writer);
                }
            }catch (Exception ex)
            {
                MessageBox.Show("Could not write the connector configuration file: " + ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Persists the selection and exits. Exit code 0 means neither the layout index nor the
        /// standard differs from what was loaded, and 1 means something changed.
        /// </summary>
        public void OnCloseClicked(object sender, RoutedEventArgs args)
        {
            bool noReboot = false;

            if (m_App.Is12G)
            {
                // The comparison must run before SerializedConfigIndex and VideoStandard are
                // overwritten below.
                noReboot = SerializedConfigIndex == selectedGroupIndex && VideoStandard == _video_standard;
                SerializedConfigIndex = selectedGroupIndex;
            }
            else
            {
                // FindIndex gives -1 when no button is checked. That counts as changed unless -1
                // was also the loaded index, and -1 is then saved.
                noReboot = SerializedConfigIndex == _ConfigButtons.FindIndex(v => v.IsChecked == true) &&
                  VideoStandard == _video_standard;

                SerializedConfigIndex = _ConfigButtons.FindIndex(v => v.IsChecked == true);
            }

            // The working standard becomes the persisted one so SaveConfigDataToRegistry writes
            // it.
            VideoStandard = _video_standard;

            SaveConfigDataToRegistry();

            // Close the application with return code: 0 no reboot, 1 reboot
            System.Windows.Application.Current.Shutdown(noReboot ? 0 : 1);
        }
        #endregion Event Handling

        #region Registry
        /// <summary>
        /// Stores both values as integers and then closes the key, so this can succeed only once
        /// per run. Any exception, including a null key after a failed open, is swallowed and
        /// nothing further is saved.
        /// </summary>
        void SaveConfigDataToRegistry()
        {
            try
            {
                string key = "Index";
                // Each value is deleted before it is rewritten, so SetValue creates it again from
                // the int argument.
                if (_ConfigKey!.GetValue(key) != null)
                {
                    _ConfigKey.DeleteValue(key);
                }
                _ConfigKey.SetValue(key, SerializedConfigIndex);

                key = "VStandard";
                if (_ConfigKey!.GetValue(key) != null)
                {
                    _ConfigKey.DeleteValue(key);
                }
                // Stored as the enum's number: None 0, NTSC 1, PAL 2, matching the mapping
                // InitRegistryData reads.
                _ConfigKey.SetValue(key, (int)VideoStandard);

                _ConfigKey.Close();
            }
            catch
            {
            }
        }

        public static T? GetVisualChild<T>(DependencyObject current) where T : DependencyObject
        {
            // With no predicate, the first child of type T found by the search below is returned.
            return GetVisualChild<T>(current, null);
        }

        /// <summary>
        /// A recursive helper method for walking the visual tree to find
        /// the first child of type T that matches the condition. This method
        /// should work with all visuals, not just controls.
        /// </summary>
        public static T? GetVisualChild<T>(DependencyObject current, Predicate<T>? cond) where T : DependencyObject
        {
            if (current is null)
            {
                return null;
            }

            // GetChildrenCount on a null argument is never reached because of the check above.
            int childNum = VisualTreeHelper.GetChildrenCount(current);
            if (childNum == 0)
            {
                return null;
            }

            for (int i = 0; i < childNum; i++)
            {
                var child = VisualTreeHelper.GetChild(current, i);
                // The predicate is tried only on children that are already of type T.
                if (child is T)
                {
                    if (cond == null || cond((T)child))
                    {
                        // We found the child element
                        return child as T;
                    }
                }
            }

            // If we get here, none of the direct children was a matching T.
            // Now recursively go through the visual children, asking them
            // to do the same thing
            for (int i = 0; i < childNum; i++)
            {
                // Direct children always win over deeper matches. Deeper levels are then searched
                // child by child, so a grandchild under the first child beats one under the second
                // child.
                T? newChild = GetVisualChild(VisualTreeHelper.GetChild(current, i), cond);
                if (newChild != null)
                {
                    return newChild;
                }
            }

            // If we get here, none of the visual children was a matching T
            // or had a visual child that matched
            return null;
        }
        #endregion Config File Save
    }
}
