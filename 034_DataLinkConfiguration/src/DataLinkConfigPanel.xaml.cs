/*
 * Finds a datalink_cfg.xml among the product configuration folders, loads it as a DataLinkXmlDoc,
 * and hands that XmlDocument to the XAML's xmlConfig XmlDataProvider so bound controls edit its
 * nodes directly. Fixed lists feed the board, port, baud, data-bits, parity and stop-bits combos.
 * Picking a board refills the sport list, and picking a sport writes its name and code into the
 * serial section. Button handlers open dialogs and then add, edit or remove key and network
 * elements in the same document. The only Store call is made when Close is clicked, and
 * _HasLoaded, set on first render, gates the SetDefaultBoardData calls in both scoreboard
 * handlers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using FrameWork.Versions.Base.CLR;
using Framework.UI;
using Framework.UI.Localization;

namespace DataLinkConfiguration;

/// <summary>
/// Interaction logic for DataLinkConfigPanel.xaml
/// </summary>
/// 
public partial class DataLinkConfigPanel : Window, INotifyPropertyChanged
{
    #region Member Variables

    /// <summary>
    /// OnScoreboardBoardItemChanged copies the chosen board's SportList into SportComboItems. Every
    /// board in this table has at least one sport, so the sport combo always has an item at index 0
    /// after a board is picked. The first entry, with an empty Id, is the "None" choice.
    /// </summary>
    List<Board> _BoardComboItems = new List<Board>() { new Board() { Name = "None", Id = "", SportList = new List<Sport>() { new Sport() { Name = "None", SportCode = "0" } } },
                                                        new Board() { Name = "Generic", Id = "Generic", SportList = new List<Sport>() { new Sport() { Name = "Generic", SportCode = "0" } } },
                                                        new Board() { Name = "Daktronics AllSport", Id = "Daktronics", SportList = new List<Sport>() { new Sport() { Name = "Baseball", SportCode = "5501" },new Sport() { Name = "Basketball", SportCode = "1101" },new Sport() { Name = "Football", SportCode = "6601" },new Sport() { Name = "Hockey", SportCode = "4401" },new Sport() { Name = "Soccer", SportCode = "7701" },new Sport() { Name = "Volleyball", SportCode = "2101" } } },
                                                        new Board() { Name = "Daktronics AllSport CG", Id = "DaktronicsCG", SportList = new List<Sport>() { new Sport() { Name = "Baseball", SportCode = "5501" },new Sport() { Name = "Basketball", SportCode = "1101" },new Sport() { Name = "Football", SportCode = "6601" },new Sport() { Name = "Hockey", SportCode = "4401" },new Sport() { Name = "Soccer", SportCode = "7701" },new Sport() { Name = "Volleyball", SportCode = "2101" } } },
                                                        new Board() { Name = "Daktronics AllSport CG v2.9", Id = "DaktronicsCG_v29", SportList = new List<Sport>() { new Sport() { Name = "Baseball", SportCode = "5501" },new Sport() { Name = "Basketball", SportCode = "1101" },new Sport() { Name = "Football", SportCode = "6601" },new Sport() { Name = "Hockey", SportCode = "4401" },new Sport() { Name = "Soccer", SportCode = "7701" },new Sport() { Name = "Volleyball", SportCode = "2101" } } },
                                                        new Board() { Name = "DSI", Id = "DSI", SportList = new List<Sport>() { new Sport() { Name = "Basketball", SportCode = "1101" } } },
                                                        new Board() { Name = "OES", Id = "OES", SportList = new List<Sport>() { new Sport() { Name = "Basketball", SportCode = "1101" },new Sport() { Name = "Hockey", SportCode = "4401" } } },
                                                        new Board() { Name = "TransLux FairPlay", Id = "TransLux", SportList = new List<Sport>() { new Sport() { Name = "Basketball", SportCode = "1101" },new Sport() { Name = "Football", SportCode = "6601" } } },
                                                        new Board() { Name = "TransLux FairPlay v3.05g", Id = "TransLux_v305g", SportList = new List<Sport>() { new Sport() { Name = "Basketball", SportCode = "1101" },new Sport() { Name = "Football", SportCode = "6601" } } },
                                                        new Board() { Name = "WhiteWay", Id = "WhiteWay", SportList = new List<Sport>() { new Sport() { Name = "Basketball", SportCode = "1101" } } },
                                                        new Board() { Name = "WhiteWay Rainbow", Id = "WhiteWayRainbow", SportList = new List<Sport>() { new Sport() { Name = "Basketball", SportCode = "1101" } } },
                                                        
                                                        
                                                        
                                                        };
    /// <summary>
    /// Range(1, 20) starts at 1 and yields twenty values, so the choices are "1" through "20", not
    /// "0" through "19".
    /// </summary>
    List<string> _PortComboItems = Enumerable.Range(1, 20).Select(i => i.ToString()).ToList();
    List<string> _BaudComboItems = new List<string>() { "110",
                                                    "300",
                                                    "600",
                                                    "1200",
                                                    "2400",
                                                    "4800",
                                                    "9600",
                                                    "14400",
                                                    "19200",
                                                    "38400",
                                                    "56000",
                                                    "57600",
                                                    "115200",
                                                    "128000",
                                                    "256000" };
    List<string> _DataBitsComboItems = new List<string>() { "5", "6", "7", "8" };
    List<string> _ParityComboItems = new List<string>() { "0", "1", "2", "3", "4" };
    List<string> _StopBitsComboItems = new List<string>() { "0", "1", "2" };
    /// <summary>
    /// An ObservableCollection, unlike the plain lists above, reports each Clear and Add to the
    /// bound sport combo, so the same instance is refilled in place whenever the board changes.
    /// </summary>
    ObservableCollection<Sport> _SportComboItems = new ObservableCollection<Sport>();
    

    #endregion //Member Variables

    #region ComboBox Objects
    public List<Board> BoardComboItems
    {
        get { return _BoardComboItems; }
    }
    public List<string> PortComboItems
    {
        get { return _PortComboItems; }
    }
    public List<string> BaudComboItems
    {
        get { return _BaudComboItems; }
    }
    public List<string> DataBitsComboItems
    {
        get { return _DataBitsComboItems; }
    }
    public List<string> ParityComboItems
    {
        get { return _ParityComboItems; }
    }
    public List<string> StopBitsComboItems
    {
        get { return _StopBitsComboItems; }
    }
    public ObservableCollection<Sport> SportComboItems
    {
        get { return _SportComboItems; }
    }
    #endregion //ComboBox Objects

    #region Constructor
    public DataLinkConfigPanel()
    {
        // Get all possible paths for typical IxteZo saved artifacts
        List<string> ListOfPaths = ProductPaths.GetConfigurationPaths(ProductCategory.Shared).ToList<string>();  // standard media paths
        // Folders are gathered in a fixed order: Shared, then ConfigurationAssets, then the same
        // two categories with true as the second argument. That order decides ties among equally
        // new files and which folder the fallback below uses.
        ListOfPaths.AddRange(ProductPaths.GetConfigurationPaths(ProductCategory.ConfigurationAssets));          // special utility files
        ListOfPaths.AddRange(ProductPaths.GetConfigurationPaths(ProductCategory.Shared, true));                 // LW
        ListOfPaths.AddRange(ProductPaths.GetConfigurationPaths(ProductCategory.ConfigurationAssets, true));    // LW

        // Now we wants full filenames, check to see if the file needined exists, if it does then add to list => ListOfBestPath
        List<string> ListOfBestPath = new List<string>();

        // Each candidate folder is probed for the same file name, and the matches keep the
        // ListOfPaths order.
        foreach(var path in ListOfPaths)
        {
            string FullFilename = path + @"\datalink_cfg.xml";
            if (File.Exists(FullFilename))
            {
                ListOfBestPath.Add(FullFilename);
            }
        }

        // Can't think of away to evenly divide the logic up in a method at this time. We have good options, so try that before we go looking for whatever is left
        if (ListOfBestPath.Count > 0)
        {
            // Holds the chosen file: the single match, or else the match with the latest
            // last-write time.
            string oldestFile = string.Empty;

            // If we have one result, utilize that, otherwise get last modified file
            if (ListOfBestPath.Count == 1)
            {
                oldestFile = ListOfBestPath.First();
            }
            else
            {

                DateTime OldestDateTime = DateTime.MinValue;
                foreach (var fileName in ListOfBestPath)
                {
                    DateTime CurrentDateTime = File.GetLastWriteTime(fileName);
                    // Starting from DateTime.MinValue lets the first real timestamp win. The
                    // strict greater-than keeps the earlier path on a tie, so files written at
                    // times 5, 7 and 7 yield the second file.
                    if (CurrentDateTime > OldestDateTime)
                    {
                        OldestDateTime = CurrentDateTime;
                        oldestFile = fileName;
                    }
                }
            }

            // Finally, attempt the load from the file.
            if (!string.IsNullOrEmpty(oldestFile))
            {
                Doc = new DataLinkXmlDoc(oldestFile);
            }

        }

        // If there is no file, see if the path exists at least. Only other option is a new file from scratch, which is what the 
        // DataLinkXmlDoc does when you give it a Directory.
        if (Doc == null)
        {
            // This runs only when no folder holds the file. The first folder that exists gets the
            // target file name, and per the comment above the document starts from scratch there.
            // If no folder exists at all, Doc stays null.
            foreach (var path in ListOfPaths)
            {
                if (Directory.Exists(path))
                {
                    Doc = new DataLinkXmlDoc(path + @"\datalink_cfg.xml");
                    break;
                }
            }
        }

        // XAML resources such as xmlConfig exist only after InitializeComponent, so the provider
        // lookup below must come after this call, while Doc is already built by then.
        InitializeComponent();

        // The as-cast and null check leave the controls without a document, rather than throwing,
        // when the resource is absent or of another type.
        XmlDataProvider dataProvider = (this.Resources["xmlConfig"] as XmlDataProvider);        
        if (dataProvider != null)
        {
            // After this assignment, the controls bound through the provider read and write the
            // nodes of Doc itself. Edits in the UI therefore change the document that Store later
            // writes.
            dataProvider.Document = Doc;
        }
    }

    #endregion //Constructor

    #region Properties
    public DataLinkXmlDoc Doc
    {
        get { return _Doc; }
        set {_Doc = value; }
    }
    #endregion //Properties

    #region Events
    public void OnCloseClicked(object sender, System.Windows.RoutedEventArgs args)
    {
        // Store runs before Close so that binding edits and dialog changes made in this window are
        // kept. When Doc is null, the window closes without saving.
        if (Doc != null)
            Doc.Store();
        Close();
    }

    private void OnContentRendered(object sender, System.EventArgs e)
    {
        // This turns true once the window has first rendered. Selection changes raised earlier,
        // while bindings fill the combos from the loaded XML, skip SetDefaultBoardData.
        _HasLoaded = true;
    }

    private void OnScoreboardBoardItemChanged(object sender, RoutedEventArgs e)
    {
        // The list is cleared first, so a null or non-Board selection leaves the sport combo empty
        // and returns before the notification.
        _SportComboItems.Clear();
        Board SelectedBoardItem = BoardCombo.SelectedItem as Board;
        if (SelectedBoardItem == null)
            return;
        foreach (var sport in SelectedBoardItem.SportList)
        {
            _SportComboItems.Add(sport);
        }
        NotifyPropertyChanged("SportComboItems");
        // Index 0 always exists here because every board in the table has at least one sport. For
        // example, picking the OES entry selects its Basketball entry first.
        SportCombo.SelectedIndex = 0;
        if (_HasLoaded)
        {
            // SetDefaultBoardData is called only for board changes made after the first render,
            // not for the selection applied while the saved configuration loads.
            Doc.SetDefaultBoardData();
        }

    }

    private void OnScoreboardSportChanged(object sender, RoutedEventArgs e)
    {
        // The sport has no XAML binding. Its name and code are written here by hand, each only
        // when its element already exists.
        XmlElement DataNode = (XmlElement)Doc.SelectSingleNode("/datalinkconfig/serial/serial/sport");
        if (DataNode != null)
        {
            if (SportCombo.SelectedItem is Sport)
            {
                // The sport node gets Sport.ToString(), while the code node below gets SportCode;
                // picking Hockey, for example, writes "4401" into sportcode. A selection that is
                // not a Sport leaves both nodes untouched.
                DataNode.InnerText = (SportCombo.SelectedItem as Sport).ToString();
            }
        }
        XmlElement CodeNode = (XmlElement)Doc.SelectSingleNode("/datalinkconfig/serial/serial/sportcode");
        if (CodeNode != null && SportCombo.SelectedItem is Sport)
        {
            CodeNode.InnerText = (SportCombo.SelectedItem as Sport).SportCode;
        }
        // As in the board handler, SetDefaultBoardData runs only for sport changes made after the
        // first render.
        if (_HasLoaded)
        {
            Doc.SetDefaultBoardData();
        }
    }

    private void OnDeleteClicked(object sender, RoutedEventArgs e)
    {
        // The confirmation opens over the main application window with ClickAwayMode.Ignore. Only
        // an explicit true result goes on to delete, so cancelling leaves the XML as it is.
        DeleteConfirmationDialogModel dialogmodel = (DeleteConfirmationDialogModel)DialogModel.OpenDialog(new DeleteConfirmationDialogModel(), Application.Current.MainWindow, ClickAwayMode.Ignore);
        if (dialogmodel.DialogResult == true)
        {
            if (sender is Control)
            {
                //if the source of the event is attached to the DataContext we need to figure out what it is.
                if ((sender as Control).DataContext is XmlElement)
                {
                    //we can only handle XmlNodes at this time. If we get some other ming mong thing, this is where you should look first
                    XmlElement DataNode = (XmlElement)(sender as Control).DataContext;
                    if (DataNode != null)
                    {
                        // The element bound to the clicked control is detached from its parent
                        // together with all of its children. A node that has no parent is skipped
                        // by the null-conditional instead of throwing.
                        DataNode.ParentNode?.RemoveChild(DataNode);
                    }
                }

            }
        }
    }

    private void OnQueryGearClicked(object sender, RoutedEventArgs e)
    {
        if (sender is Control)
        {
            //if the source of the event is attached to the DataContext we need to figure out what it is.
            if ((sender as Control).DataContext is XmlElement)
            {
                //we can only handle XmlNodes at this time. If we get some other ming mong thing, this is where you should look first
                XmlElement DataNode = (XmlElement)(sender as Control).DataContext;
                // Only a bound element with both a name attribute and a query child is edited; for
                // any other element the click does nothing and shows no message.
                XmlElement SubElement = DataNode.SelectSingleNode("query") as XmlElement;
                if ((SubElement != null) && (DataNode.HasAttribute("name")))
                {
                    EditQueryDialogModel dialogmodel = new EditQueryDialogModel(DataNode.GetAttribute("name"), SubElement.InnerText);
                    dialogmodel = (EditQueryDialogModel)DialogModel.OpenDialog(dialogmodel, Application.Current.MainWindow);
                    if (dialogmodel.DialogResult == true)
                    {
                        // The existing element is changed in place, renaming its name attribute
                        // and replacing the query text; no element is added or removed.
                        DataNode.SetAttribute("name", dialogmodel.Key);
                        SubElement.InnerText = dialogmodel.Query;
                    }
                }
            }
        }
    }

    private void OnAddQueryClicked(object sender, RoutedEventArgs e)
    {
        AddQueryDialogModel dialogmodel = new AddQueryDialogModel("","");
        dialogmodel = (AddQueryDialogModel)DialogModel.OpenDialog(dialogmodel, Application.Current.MainWindow);
        if (dialogmodel.DialogResult == true)
        {
            // The new key is built before this parent is checked. If the keys element is missing,
            // the key is never attached and the dialog input is dropped.
            XmlElement QueryElement = (XmlElement)Doc.SelectSingleNode("/datalinkconfig/database/database/keys");
            XmlElement KeyElement = Doc.CreateElement("key");
            XmlElement NameElement = Doc.CreateElement("query");
            XmlElement EnabledElement = Doc.CreateElement("enabled");
            KeyElement.SetAttribute("name", dialogmodel.Key);
            // The enabled text is taken from the localized string resource Num1, whereas the
            // network handlers below write a literal "1".
            EnabledElement.InnerText = LocalizedString.GetStringResource("Num1");
            NameElement.InnerText = dialogmodel.Query;
            // Children are appended in a fixed order: query first, then enabled.
            KeyElement.AppendChild(NameElement);
            KeyElement.AppendChild(EnabledElement);
            if (QueryElement == null)
                return;
            QueryElement.AppendChild(KeyElement);
        }
    }

    private void OnAddNetworkClicked(object sender, RoutedEventArgs e)
    {
        AddNetworkDialogModel dialogmodel = new AddNetworkDialogModel();
        // The dialog opens with "6000" as the timeout and "60" as the refresh, and the user may
        // change either value before confirming.
        dialogmodel.TimeOut = "6000";
        dialogmodel.Refresh = "60";
        dialogmodel = (AddNetworkDialogModel)DialogModel.OpenDialog(dialogmodel, Application.Current.MainWindow);
        if (dialogmodel.DialogResult == true)
        {
            XmlElement TheNetworksElement = (XmlElement)Doc.SelectSingleNode("/datalinkconfig/networks");
            XmlElement TheNetworkElement = Doc.CreateElement("network");
            TheNetworkElement.SetAttribute("name", dialogmodel.Name);

            // The user is not asked for blocksize or enabled, so every new network gets "4096" and
            // "1". Each key in this dictionary becomes a child element whose text is the key's
            // value.
            Dictionary<string, string> ChildElements = new Dictionary<string, string>()
                                                        { { "address",dialogmodel.Address },
                                                          { "refresh",dialogmodel.Refresh },
                                                          { "timeout",dialogmodel.TimeOut },
                                                          { "blocksize","4096" },
                                                          { "enabled","1" }};
            foreach (var key in ChildElements.Keys)
            {
                XmlElement ChildOfNetworkElement = Doc.CreateElement(key);
                ChildOfNetworkElement.InnerText=ChildElements[key];
                TheNetworkElement.AppendChild(ChildOfNetworkElement);
            }

            // As with keys, a missing networks element means the new network is built but never
            // added to the document.
            if (TheNetworksElement != null)
            {
                TheNetworksElement.AppendChild(TheNetworkElement);
            }
        }
    }

    private void OnNetworkGearClicked(object sender, RoutedEventArgs e)
    {
        if (sender is Control)
        {
            //if the source of the event is attached to the DataContext we need to figure out what it is.
            if ((sender as Control).DataContext is XmlElement)
            {
                //we can only handle XmlNodes at this time. If we get some other ming mong thing, this is where you should look first
                XmlElement DataNode = (XmlElement)(sender as Control).DataContext;
                if (DataNode.HasAttribute("name"))
                {
                    XmlElement AddressElement = DataNode.SelectSingleNode("address") as XmlElement;
                    XmlElement RefreshElement = DataNode.SelectSingleNode("refresh") as XmlElement;
                    XmlElement TimeOutElement = DataNode.SelectSingleNode("timeout") as XmlElement;
                    // Editing needs the address, refresh and timeout children. If any of them is
                    // missing, the click returns before the dialog opens.
                    if ((AddressElement == null) || (RefreshElement == null) || (TimeOutElement == null))
                        return;

                    EditNetworkDialogModel dialogmodel = new EditNetworkDialogModel()
                        {
                            Name = DataNode.GetAttribute("name")!,
                            Address = AddressElement.InnerText,
                            Refresh = RefreshElement.InnerText,
                            TimeOut = TimeOutElement.InnerText
                    };

                    dialogmodel = (EditNetworkDialogModel)DialogModel.OpenDialog(dialogmodel, Application.Current.MainWindow);
                    if (dialogmodel.DialogResult == true)
                    {
                        DataNode.SetAttribute("name", dialogmodel.Name);
                        //set our other attributes in our control
                        Dictionary<string, string> ChildElements = new Dictionary<string, string>()
                                            { { "address",dialogmodel.Address },
                                                          { "refresh",dialogmodel.Refresh },
                                                          { "timeout",dialogmodel.TimeOut },
                                                          { "blocksize","4096" },
                                                          { "enabled","1" }};
                        // Only children that already exist are updated. When blocksize or enabled
                        // is present, saving the dialog sets it to "4096" or "1", whatever the
                        // file held before; absent children are not created.
                        foreach (var key in ChildElements.Keys)
                        {
                            XmlNode ChildOfNetworkElement = DataNode.SelectSingleNode(key);
                            if ( ChildOfNetworkElement!=null)
                            {
                                ChildOfNetworkElement.InnerText = ChildElements[key];
                            }
                        }
                        
                    }
                }
            }
        }
    }

    #endregion //Events

    #region Helpers
    /// <summary>
    /// Takes a snapshot-free check of the event and raises it for this window; the board handler
    /// uses it to announce SportComboItems after refilling the collection.
    /// </summary>
    protected void NotifyPropertyChanged(string property)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }

    /// <summary>
    /// Gets the product name from the registry.
    /// </summary>
    /// <returns>Registry value.</returns>
    public static string GetProductNameFromRegistry()
    {
        // An empty string is returned when the key is missing, when the value is absent or not a
        // string (the as-cast yields null and the final ?? maps it to empty), or when opening the
        // key throws.
        string retVal = string.Empty;

        try
        {
            Microsoft.Win32.RegistryKey? key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\ZennoNia\\Version\\");
            if (key != null)
            {
                retVal = key.GetValue("product") as string;
            }
        }
        catch
        {
            return retVal;
        }

        return retVal ?? string.Empty;
    }
    #endregion //Helpers
    #region Member Variables

    /// <summary>
    /// This flag is false until OnContentRendered and is read by both scoreboard handlers to decide
    /// whether to call SetDefaultBoardData.
    /// </summary>
    private bool _HasLoaded;
    /// <summary>
    /// Backing field for Doc. It stays null when no configuration folder exists.
    /// </summary>
    private DataLinkXmlDoc _Doc;

    public event PropertyChangedEventHandler? PropertyChanged;

    #endregion //Member Variables
}
