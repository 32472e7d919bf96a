using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using Microsoft.Win32;
using System.Management;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Xml.Linq;

using Components.UI.Styles;
using Components.UI.WindowedControls;
using Components.UI.Config;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Graphics;

namespace Video_Effect_Editor
{
    /// <summary>
    /// Interaction logic for Installer.xaml
    /// </summary>
    public partial class Installer : Window
    {
        /******************************************************/
        /***DEFAULT INSTALLER VALUES***************************/
        private const string DEF_COMPANY_NAME = "My Company";
        private const string DEF_EFFECT_NAME = "My Effect";
        private const string DEF_URL = "Your Url Here";
        private const string DEF_COPYRIGHT = "Your Copyright Here";
        /// <summary>
        /// The string "None" is also the value the constructor and the menu handlers use to mean
        /// that no file is chosen for EULA, background, icon or readme.
        /// </summary>
        private const string DEF_EULA = "None";
        private const string DEF_BKG = "None";
        private const string DEF_ICON = "None";
        private const string DEF_README = "None";

        /***CLIPBOARD INSERTION COMMANDS***********************/
        public static RoutedCommand InsertCopyright = new RoutedCommand();
        /// <summary>
        /// Each of these commands acts only where a CommandBinding routes it to the matching
        /// CanExecute and Executed handlers below.
        /// </summary>
        public static RoutedCommand InsertTrademark = new RoutedCommand();
        public static RoutedCommand InsertRegisteredTrademark = new RoutedCommand();

        /***COMMANDS*******************************************/
        void InsertCopyrightCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is always enabled; whether it does anything is decided in the Executed
            // handler by the focused element's type.
            e.CanExecute = true;
        }

        void InsertCopyrightExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The exact type comparison rejects subclasses of TextBox as well as other text
            // controls, so the symbol is inserted only into a plain TextBox.
            if (e.OriginalSource == null ||
                e.OriginalSource.GetType() != typeof(TextBox))
            {
                return;
            }

            TextBox textbox = e.OriginalSource as TextBox;
            if (textbox == null)
            {
                return;
            }

            // The symbol is inserted by placing it on the system clipboard and then calling Paste.
            // Whatever the user had on the clipboard is therefore replaced and stays replaced
            // after the insertion.
            Clipboard.SetDataObject("(C)");
            textbox.Paste();
            // Marking the event handled stops the command from routing further up the element
            // tree.
            e.Handled = true;
        }

        void InsertTrademarkCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        void InsertTrademarkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.OriginalSource == null ||
                e.OriginalSource.GetType() != typeof(TextBox))
            {
                return;
            }

            TextBox textbox = e.OriginalSource as TextBox;
            if (textbox == null)
            {
                return;
            }

            Clipboard.SetDataObject("™");
            textbox.Paste();
            e.Handled = true;
        }

        void InsertRegisteredTrademarkCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        void InsertRegisteredTrademarkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.OriginalSource == null ||
                e.OriginalSource.GetType() != typeof(TextBox))
            {
                return;
            }

            TextBox textbox = e.OriginalSource as TextBox;
            if (textbox == null)
            {
                return;
            }

            // Same clipboard-and-paste path, with the registered sign; the text box inserts it at
            // the caret or over the current selection.
            Clipboard.SetDataObject("®");
            textbox.Paste();
            e.Handled = true;
        }

        /******************************************************/
        /******************************************************/
        /***External SHARED Properties************************/
        public static readonly DependencyProperty CompanyNameProperty =
        DependencyProperty.Register("InstallerCompanyName", typeof(string), typeof(Installer), new PropertyMetadata(DEF_COMPANY_NAME));
        /// <summary>
        /// The registered names carry the Installer prefix, matching the CLR wrappers below, even
        /// where the field name drops it. Bindings resolve by the registered name, so a rename must
        /// change both.
        /// </summary>
        public static readonly DependencyProperty EffectNameProperty =
        DependencyProperty.Register("InstallerEffectName", typeof(string), typeof(Installer), new PropertyMetadata(DEF_EFFECT_NAME));
        public static readonly DependencyProperty InstallerURLProperty =
        DependencyProperty.Register("InstallerURL", typeof(string), typeof(Installer), new PropertyMetadata(DEF_URL));
        public static readonly DependencyProperty InstallerCopyrightProperty =
        DependencyProperty.Register("InstallerCopyright", typeof(string), typeof(Installer), new PropertyMetadata(DEF_COPYRIGHT));
        public static readonly DependencyProperty InstallerEULAProperty =
        DependencyProperty.Register("InstallerEULA", typeof(string), typeof(Installer), new PropertyMetadata("None"));
        /// <summary>
        /// Each Default flag starts true, meaning no custom file is used. Create_Button_Click
        /// copies a file and emits its #define only when the flag is false.
        /// </summary>
        public static readonly DependencyProperty InstallerDefaultEULAProperty =
        DependencyProperty.Register("InstallerDefaultEULA", typeof(bool), typeof(Installer), new PropertyMetadata(true));
        public static readonly DependencyProperty InstallerBackgroundProperty =
        DependencyProperty.Register("InstallerBackground", typeof(string), typeof(Installer), new PropertyMetadata("None"));
        public static readonly DependencyProperty InstallerDefaultBackgroundProperty =
        DependencyProperty.Register("InstallerDefaultBackground", typeof(bool), typeof(Installer), new PropertyMetadata(true));
        public static readonly DependencyProperty InstallerIconProperty =
        DependencyProperty.Register("InstallerIcon", typeof(string), typeof(Installer), new PropertyMetadata("None"));
        public static readonly DependencyProperty InstallerDefaultIconProperty =
        DependencyProperty.Register("InstallerDefaultIcon", typeof(bool), typeof(Installer), new PropertyMetadata(true));
        public static readonly DependencyProperty InstallerReadMeProperty =
        DependencyProperty.Register("InstallerReadMe", typeof(string), typeof(Installer), new PropertyMetadata("None"));
        public static readonly DependencyProperty InstallerDefaultReadMeProperty =
        DependencyProperty.Register("InstallerDefaultReadMe", typeof(bool), typeof(Installer), new PropertyMetadata(true));

        public string InstallerCompanyName
        {
            // The wrappers go through GetValue and SetValue, so code in this window and any XAML
            // bindings read and write the same stored value.
            get { return (string)GetValue(CompanyNameProperty); }
            set { SetValue(CompanyNameProperty, value); }
        }

        public string InstallerEffectName
        {
            get { return (string)GetValue(EffectNameProperty); }
            set { SetValue(EffectNameProperty, value); }
        }

        public string InstallerURL
        {
            get { return (string)GetValue(InstallerURLProperty); }
            set { SetValue(InstallerURLProperty, value); }
        }

        public string InstallerCopyright
        {
            get { return (string)GetValue(InstallerCopyrightProperty); }
            set { SetValue(InstallerCopyrightProperty, value); }
        }

        public string InstallerEULA
        {
            get { return (string)GetValue(InstallerEULAProperty); }
            set { SetValue(InstallerEULAProperty, value); }
        }

        public bool InstallerDefaultEULA
        {
            get { return (bool)GetValue(InstallerDefaultEULAProperty); }
            set { SetValue(InstallerDefaultEULAProperty, value); }
        }

        public string InstallerBackground
        {
            get { return (string)GetValue(InstallerBackgroundProperty); }
            set { SetValue(InstallerBackgroundProperty, value); }
        }

        public bool InstallerDefaultBackground
        {
            get { return (bool)GetValue(InstallerDefaultBackgroundProperty); }
            set { SetValue(InstallerDefaultBackgroundProperty, value); }
        }

        public string InstallerIcon
        {
            get { return (string)GetValue(InstallerIconProperty); }
            set { SetValue(InstallerIconProperty, value); }
        }

        public bool InstallerDefaultIcon
        {
            get { return (bool)GetValue(InstallerDefaultIconProperty); }
            set { SetValue(InstallerDefaultIconProperty, value); }
        }

        public string InstallerReadMe
        {
            get { return (string)GetValue(InstallerReadMeProperty); }
            set { SetValue(InstallerReadMeProperty, value); }
        }

        public bool InstallerDefaultReadMe
        {
            get { return (bool)GetValue(InstallerDefaultReadMeProperty); }
            set { SetValue(InstallerDefaultReadMeProperty, value); }
        }


        /******************************************************/
        /******************************************************/
        /***OUTPUT************ ********************************/
        public string EffectLocation { get; set; }

        /******************************************************/
        /******************************************************/
        /***SUPPORT FUNCTIONS**********************************/
        private static List<string> GetResourceNames()
        {
            // Gathers the keys of every resource set embedded in this assembly. It opens each
            // manifest resource with a ResourceManager and enumerates its entries for the current
            // culture, with fallback to parent cultures allowed.
            List<string> items = new List<string>();

            // The name of the resource is
            // [Default namespace].[Folder names separated by period].[File Name without extension].resource
            foreach (var r in Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                // One ResourceManager is created per manifest resource name; it is released after
                // use so the loaded sets are not held.
                ResourceManager rm = new ResourceManager(r, Assembly.GetExecutingAssembly());

                // A resource that cannot be read as a resource set throws here and is skipped by
                // the empty catch, so the list holds only keys from readable sets.
                try
                {
                    foreach (DictionaryEntry de in rm.GetResourceSet(CultureInfo.CurrentCulture, true, true))
                    {
                        items.Add((string)de.Key);
                    }
                }
                catch
                {

                }

                // Runs for readable and unreadable resources alike, since the catch above swallows
                // the failure before this line.
                rm.ReleaseAllResources();
            }

            return items;
        }

        /******************************************************/
        /******************************************************/
        /***MODULE ATTRIBUTES**********************************/
        private const int MAXMRUinstaller = 6;
        /// <summary>
        /// All persisted keys of this window live under this settings group name: the last values,
        /// the output folder and the RecentEula0, RecentEula1 … lists.
        /// </summary>
        private const string MODULESETTINGS = "VideoEffectEditor_Settings";
        private const string RESOURCELOCATION = "Video_Effect_Editor.Resources";

        /******************************************************/
        /******************************************************/
        /***PRIVATE VARIABLES**********************************/
        public ObservableCollection<string> MRUeula = new ObservableCollection<string>();
        /// <summary>
        /// The four recent-file lists hold full paths, most recent first, with no duplicates. The
        /// constructor fills them from settings, and AddMRU* keeps them capped at MAXMRUinstaller
        /// entries.
        /// </summary>
        public ObservableCollection<string> MRUreadme = new ObservableCollection<string>();
        public ObservableCollection<string> MRUbackground = new ObservableCollection<string>();
        public ObservableCollection<string> MRUicon = new ObservableCollection<string>();
        public string LastInstallerDir = String.Empty;

        /// <summary>
        /// Text of the embedded template resource, read once in the constructor.
        /// Create_Button_Click appends it after the generated #define lines.
        /// </summary>
        private string InstallerTemplate = String.Empty;




        /******************************************************/
        /******************************************************/
        /***OUTPUT VARIABLES***********************************/
        public string tempdir = String.Empty;
        /// <summary>
        /// Replaced by the file name without extension when the save dialog succeeds. For example,
        /// C:\Out\Glow.exe gives "Glow".
        /// </summary>
        public string outputname = "Installer.exe";
        /// <summary>
        /// Restored from settings in the constructor only if the saved folder still exists. It is
        /// reset to C:\ before the save dialog if missing, and saved back on close.
        /// </summary>
        public string outputdirectory = @"c:\";


        /******************************************************/
        /******************************************************/
        /***CONSTRUCTORS***************************************/
        public Installer()
        {
            // Folder name written into the script as the ZennoNiaTCDir define.
            EffectLocation = @"Effects\Animation Stores";

            InitializeComponent(); //this must come before any control items are manipulated.

            // Lets the window be dragged by its title bar. The check for a pressed left button
            // matters because DragMove throws unless the left mouse button is down.
            TitleBar.MouseDown += (p, o) => { if (o.ChangedButton == MouseButton.Left && o.LeftButton == MouseButtonState.Pressed) DragMove(); };

            //Load Installer Template
            {
                // A missing resource makes GetManifestResourceStream return null and the
                // StreamReader constructor throw. Any such failure closes the window rather than
                // continuing without a template.
                try
                {
                    //load the definition template
                    StreamReader inststream = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Video_Effect_Editor.Resources.InstallerTemplate.iss" ));
                    // An empty resource leaves InstallerTemplate as String.Empty, so a created
                    // script would then hold only the generated #define lines.
                    if (inststream.Peek() != -1)
                    {
                        InstallerTemplate = inststream.ReadToEnd();
                    }
                }
                catch
                {
                    Close();
                }
            }

            //load in past values
            {
                //Load Eulas
                int count = 0;
                // Reads RecentEula0, RecentEula1, … in order and stops at the first key that is
                // missing or empty. This loader applies no cap; the MAXMRUinstaller limit is
                // enforced only by AddMRUeula.
                bool cont = true;
                while (cont)
                {
                    string eula = UserHandler.GetUserHandler().GetAttribute("RecentEula" + count.ToString(), MODULESETTINGS);
                    if (eula == null || eula == String.Empty)
                    {
                        cont = false;
                    }
                    else
                    {
                        // Paths whose file no longer exists are dropped, but the counter still
                        // advances, so later keys are still read. For example, if RecentEula1 is
                        // gone from disk, RecentEula2 is still loaded.
                        if (File.Exists(eula))
                        {
                            // Rebuilding the path from directory, separator and file name gives
                            // stored paths a uniform form, so the Contains check below can catch
                            // duplicates written differently.
                            eula = Path.GetDirectoryName(eula) + Path.DirectorySeparatorChar + Path.GetFileName(eula);
                            if (!MRUeula.Contains(eula))
                            {
                                MRUeula.Add(eula);
                            }
                        }
                    }
                    count++;
                }

                //Load Readmes
                count = 0;
                // Same key-scan as the EULA list, over RecentReadme0, RecentReadme1, … into
                // MRUreadme.
                cont = true;
                while (cont)
                {
                    string eula = UserHandler.GetUserHandler().GetAttribute("RecentReadme" + count.ToString(), MODULESETTINGS);
                    if (eula == null || eula == String.Empty)
                    {
                        cont = false;
                    }
                    else
                    {
                        if (File.Exists(eula))
                        {
                            eula = Path.GetDirectoryName(eula) + Path.DirectorySeparatorChar + Path.GetFileName(eula);
                            if (!MRUreadme.Contains(eula))
                            {
                                MRUreadme.Add(eula);
                            }
                        }
                    }
                    count++;
                }

                //Load Backgrounds
                count = 0;
                // Same key-scan over RecentBackground0, RecentBackground1, … into MRUbackground.
                cont = true;
                while (cont)
                {
                    string eula = UserHandler.GetUserHandler().GetAttribute("RecentBackground" + count.ToString(), MODULESETTINGS);
                    if (eula == null || eula == String.Empty)
                    {
                        cont = false;
                    }
                    else
                    {
                        if (File.Exists(eula))
                        {
                            eula = Path.GetDirectoryName(eula) + Path.DirectorySeparatorChar + Path.GetFileName(eula);
                            if (!MRUbackground.Contains(eula))
                            {
                                MRUbackground.Add(eula);
                            }
                        }
                    }
                    count++;
                }

                //Load Icon
                count = 0;
                // Same key-scan over RecentIcon0, RecentIcon1, … into MRUicon.
                cont = true;
                while (cont)
                {
                    string eula = UserHandler.GetUserHandler().GetAttribute("RecentIcon" + count.ToString(), MODULESETTINGS);
                    if (eula == null || eula == String.Empty)
                    {
                        cont = false;
                    }
                    else
                    {
                        if (File.Exists(eula))
                        {
                            eula = Path.GetDirectoryName(eula) + Path.DirectorySeparatorChar + Path.GetFileName(eula);
                            if (!MRUicon.Contains(eula))
                            {
                                MRUicon.Add(eula);
                            }
                        }
                    }
                    count++;
                }

                //Load other variables
                String stValue;

                // Loads Company Name
                stValue = UserHandler.GetUserHandler().GetAttribute("InstallerCompanyName", MODULESETTINGS);
                // A missing or empty stored value leaves the registered default in place, for
                // example "My Company" for the company name.
                if (!String.IsNullOrEmpty(stValue))
                    InstallerCompanyName = stValue;

                // Loads Effect Name
                stValue = UserHandler.GetUserHandler().GetAttribute("InstallerEffectName", MODULESETTINGS);
                if (!String.IsNullOrEmpty(stValue))
                    InstallerEffectName = stValue;

                // Loads Installer URL
                stValue = UserHandler.GetUserHandler().GetAttribute("InstallerURL", MODULESETTINGS);
                if (!String.IsNullOrEmpty(stValue))
                    InstallerURL = stValue;

                // Loads Installer Copyright
                stValue = UserHandler.GetUserHandler().GetAttribute("InstallerCopyright", MODULESETTINGS);
                if (!String.IsNullOrEmpty(stValue))
                    InstallerCopyright = stValue;


                // Loads Installer EULA
                stValue = UserHandler.GetUserHandler().GetAttribute("InstallerEULA", MODULESETTINGS);
                if (!String.IsNullOrEmpty(stValue))
                    InstallerEULA = stValue;
                // The comparison is case-insensitive through ToLower, so a stored "NONE" or
                // "Select File" both become the "None" marker.
                if (InstallerEULA.ToLower() == "none" ||
                    InstallerEULA.ToLower() == "select file")
                {
                    InstallerEULA = "None";
                }

                // Loads The default EULA value
                bool bValue = false;
                // TryParse fails on a missing value, so an absent key leaves the flag at its
                // registered default of true.
                if (bool.TryParse(UserHandler.GetUserHandler().GetAttribute("InstallerDefaultEULA", MODULESETTINGS), out bValue))
                    InstallerDefaultEULA = bValue;


                // Loads Installer Background
                stValue = UserHandler.GetUserHandler().GetAttribute("InstallerBackground", MODULESETTINGS);
                if (!String.IsNullOrEmpty(stValue))
                    InstallerBackground = stValue;
                // Here the values "default" and "select file", in any case, are mapped to "None";
                // any other stored text is kept as the background path.
                if (InstallerBackground.ToLower() == "default" ||
                   InstallerBackground.ToLower() == "select file")
                {
                    InstallerBackground = "None";
                }

                // Loads The default Background value
                if (bool.TryParse(UserHandler.GetUserHandler().GetAttribute("InstallerDefaultBackground", MODULESETTINGS), out bValue))
                    InstallerDefaultBackground = bValue;


                // Loads Installer Icon
                stValue = UserHandler.GetUserHandler().GetAttribute("InstallerIcon", MODULESETTINGS);
                if (!String.IsNullOrEmpty(stValue))
                    InstallerIcon = stValue;
                // Same mapping for the icon: "default" or "select file" in any case become "None".
                if (InstallerIcon.ToLower() == "default" ||
                   InstallerIcon.ToLower() == "select file")
                {
                    InstallerIcon = "None";
                }

                // Loads The default Icon value
                if (bool.TryParse(UserHandler.GetUserHandler().GetAttribute("InstallerDefaultIcon", MODULESETTINGS), out bValue))
                    InstallerDefaultIcon = bValue;


                // Loads Installer ReadMe
                stValue = UserHandler.GetUserHandler().GetAttribute("InstallerReadMe", MODULESETTINGS);
                if (!String.IsNullOrEmpty(stValue))
                    InstallerReadMe = stValue;
                // Same mapping for the readme: "default" or "select file" in any case become
                // "None".
                if (InstallerReadMe.ToLower() == "default" ||
                   InstallerReadMe.ToLower() == "select file")
                {
                    InstallerReadMe = "None";
                }

                // Loads The default ReadMe value
                if (bool.TryParse(UserHandler.GetUserHandler().GetAttribute("InstallerDefaultReadMe", MODULESETTINGS), out bValue))
                    InstallerDefaultReadMe = bValue;

                // Loads Install Output Directory
                stValue = UserHandler.GetUserHandler().GetAttribute("InstallerOutputDir", MODULESETTINGS);
                if (!String.IsNullOrEmpty(stValue))
                {
                    // A saved output folder that no longer exists is ignored, so outputdirectory
                    // keeps its field default of c:\.
                    if (Directory.Exists(stValue))
                    {
                        outputdirectory = stValue;
                    }
                }
            }

            //set eula
            EulaFileMenu.Header = InstallerEULA;
            // At startup the menu headers show the full stored value, while later selections
            // through browse or recent menus show only the file name.
            BackgroundFileMenu.Header = InstallerBackground;
            IconFileMenu.Header = InstallerIcon;
            ReadmeFileMenu.Header = InstallerReadMe;

            // Focus and select-all run after all values are loaded, so the restored company name
            // is highlighted and typing replaces it.
            CompanyNameTextBox.Focus();
            CompanyNameTextBox.SelectAll();
        }

        /******************************************************/
        /******************************************************/
        /***INTERNAL CALLBACK FUNCTIONS************************/
        public void AddMRUeula(String filename)
        {
            // Moves an existing entry to the front instead of duplicating it. For example, [a,b,c]
            // plus c first becomes [a,b], then [c,a,b] after the insert below.
            if (MRUeula.Contains(filename))
            {
                MRUeula.Remove(filename);
            }

            MRUeula.Insert(0, filename);
            // Trims from the end down to MAXMRUinstaller. With six entries, adding a new g gives
            // seven and the last one is removed. Remove deletes the first item equal to the last
            // value, which is the last item because duplicates were removed above.
            while (MRUeula.Count > MAXMRUinstaller)
            {
                MRUeula.Remove(MRUeula.Last<String>());
            }
        }

        /// <summary>
        /// Same move-to-front and cap rule as AddMRUeula, applied to the readme list.
        /// </summary>
        public void AddMRUreadme(String filename)
        {
            if (MRUreadme.Contains(filename))
            {
                MRUreadme.Remove(filename);
            }

            MRUreadme.Insert(0, filename);
            while (MRUreadme.Count > MAXMRUinstaller)
            {
                MRUreadme.Remove(MRUreadme.Last<String>());
            }
        }

        /// <summary>
        /// Same move-to-front and cap rule, applied to the background list.
        /// </summary>
        public void AddMRUbackground(String filename)
        {
            if (MRUbackground.Contains(filename))
            {
                MRUbackground.Remove(filename);
            }

            MRUbackground.Insert(0, filename);
            while (MRUbackground.Count > MAXMRUinstaller)
            {
                MRUbackground.Remove(MRUbackground.Last<String>());
            }
        }

        /// <summary>
        /// Same move-to-front and cap rule, applied to the icon list.
        /// </summary>
        public void AddMRUicon(String filename)
        {
            if (MRUicon.Contains(filename))
            {
                MRUicon.Remove(filename);
            }

            MRUicon.Insert(0, filename);
            while (MRUicon.Count > MAXMRUinstaller)
            {
                MRUicon.Remove(MRUicon.Last<String>());
            }
        }


        /******************************************************/
        /******************************************************/
        /***INTERFACE CALLBACK FUNCTIONS***********************/
        private void EulaFileClick(object sender, RoutedEventArgs e)
        {
            // Shared click handler for the EULA menu; a sender that is not a MenuItem is ignored.
            MenuItem item = sender as MenuItem;
            if (item == null)
            {
                return;
            }

            // Only the item named EulaNoneItem acts. It restores the "None" marker and sets the
            // Default flag, so Create_Button_Click will copy no license file.
            if (item.Name == "EulaNoneItem")
            {
                InstallerEULA = "None";
                EulaFileMenu.Header = InstallerEULA;
                InstallerDefaultEULA = true;
            }
        }

        private void BackgroundFileClick(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item == null)
            {
                return;
            }

            // Only BackgroundDefaultItem acts: it resets the path to "None" and turns the Default
            // flag back on so no custom bitmap is copied.
            if (item.Name == "BackgroundDefaultItem")
            {
                InstallerBackground = "None";
                BackgroundFileMenu.Header = InstallerBackground;
                InstallerDefaultBackground = true;
            }
        }

        private void ReadmeFileClick(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item == null)
            {
                return;
            }

            // Only ReadmeDefaultItem acts, resetting the readme to "None" with the Default flag
            // set.
            if (item.Name == "ReadmeDefaultItem")
            {
                InstallerReadMe = "None";
                ReadmeFileMenu.Header = InstallerReadMe;
                InstallerDefaultReadMe = true;
            }
        }

        private void IconFileClick(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item == null)
            {
                return;
            }

            // Only IconDefaultItem acts, resetting the icon to "None" with the Default flag set.
            if (item.Name == "IconDefaultItem")
            {
                InstallerIcon = "None";
                IconFileMenu.Header = InstallerIcon;
                InstallerDefaultIcon = true;
            }
        }

        private void EulaBrowseClick(object sender, RoutedEventArgs e)
        {
            String FileFilter = "Rich Text Files|*.rtf|Text Files|*.txt";

            // Callback given to the file dialog helper. It receives the chosen paths, and only the
            // first is used because the dialog is opened without multiple selection.
            Action<List<String>> ProcessResults = delegate(List<String> files)
            {
                // Choosing a file stores its full path, clears the Default flag so the file is
                // copied on create, moves it to the front of the recent list and shows just its
                // name in the menu.
                if (files.Count > 0)
                {
                    InstallerEULA = files.First<string>();
                    InstallerDefaultEULA = false;

                    AddMRUeula(InstallerEULA);

                    EulaFileMenu.Header = Path.GetFileName(InstallerEULA);
                }

                // Runs whether or not a file was chosen, so any cursor override is cleared when
                // the dialog finishes.
                Mouse.OverrideCursor = null;
            };

            // Opens the dialog with this window as owner, limited to .rtf and .txt files.
            Win32OpenFileDialogUtil.ShowOpenFileDialog("Open", null, FileFilter, false, ProcessResults, null, this);
        }

        private void ReadmeBrowseClick(object sender, RoutedEventArgs e)
        {
            String FileFilter = "Rich Text Files|*.rtf|Text Files|*.txt";

            // Same selection path as the EULA browse callback, writing the readme property, flag
            // and recent list.
            Action<List<String>> ProcessResults = delegate(List<String> files)
            {
                if (files.Count > 0)
                {
                    InstallerReadMe = files.First<string>();
                    InstallerDefaultReadMe = false;

                    AddMRUreadme(InstallerReadMe);

                    ReadmeFileMenu.Header = Path.GetFileName(InstallerReadMe);
                }

                Mouse.OverrideCursor = null;
            };

            Win32OpenFileDialogUtil.ShowOpenFileDialog("Open", null, FileFilter, false, ProcessResults, null, this);
        }

        private void IconBrowseClick(object sender, RoutedEventArgs e)
        {
            String FileFilter = "Icon Files|*.ico";

            // Same selection path, for a single .ico file chosen as the installer icon.
            Action<List<String>> ProcessResults = delegate(List<String> files)
            {
                if (files.Count > 0)
                {
                    InstallerIcon = files.First<string>();
                    InstallerDefaultIcon = false;

                    AddMRUicon(InstallerIcon);

                    IconFileMenu.Header = Path.GetFileName(InstallerIcon);
                }

                Mouse.OverrideCursor = null;
            };

            Win32OpenFileDialogUtil.ShowOpenFileDialog("Open", null, FileFilter, false, ProcessResults, null, this);
        }

        private void BackgroundBrowseClick(object sender, RoutedEventArgs e)
        {
            String FileFilter = "Bitmap Image|*.bmp";

            // Same selection path, for a single .bmp file chosen as the installer background.
            Action<List<String>> ProcessResults = delegate(List<String> files)
            {
                if (files.Count > 0)
                {
                    InstallerBackground = files.First<string>();
                    InstallerDefaultBackground = false;

                    AddMRUbackground(InstallerBackground);

                    BackgroundFileMenu.Header = Path.GetFileName(InstallerBackground);
                }

                Mouse.OverrideCursor = null;
            };

            Win32OpenFileDialogUtil.ShowOpenFileDialog("Open", null, FileFilter, false, ProcessResults, null, this);
        }

        private void EulaRecentMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item == null)
            {
                return;
            }

            // The Tag holds the full path set when the recent submenu was built. An empty or
            // missing Tag does nothing.
            if (item.Tag != null &&
                item.Tag as string != String.Empty)
            {
                InstallerEULA = item.Tag as string;
                InstallerDefaultEULA = false;

                // Choosing a recent entry moves it back to the front of the list.
                AddMRUeula(InstallerEULA);

                EulaFileMenu.Header = Path.GetFileName(InstallerEULA);
            }
        }

        private void BackgroundRecentMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item == null)
            {
                return;
            }

            if (item.Tag != null &&
                item.Tag as string != String.Empty)
            {
                // Same as picking a recent EULA: the path from Tag is applied, the Default flag is
                // cleared and the entry is moved to the front.
                InstallerBackground = item.Tag as string;
                InstallerDefaultBackground = false;

                AddMRUbackground(InstallerBackground);

                BackgroundFileMenu.Header = Path.GetFileName(InstallerBackground);
            }
        }

        private void IconRecentMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item == null)
            {
                return;
            }

            if (item.Tag != null &&
                item.Tag as string != String.Empty)
            {
                // Recent icon path applied the same way as the other recent-menu handlers.
                InstallerIcon = item.Tag as string;
                InstallerDefaultIcon = false;

                AddMRUicon(InstallerIcon);

                IconFileMenu.Header = Path.GetFileName(InstallerIcon);
            }
        }

        private void ReadmeRecentMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item == null)
            {
                return;
            }

            if (item.Tag != null &&
                item.Tag as string != String.Empty)
            {
                // Recent readme path applied the same way as the other recent-menu handlers.
                InstallerReadMe = item.Tag as string;
                InstallerDefaultReadMe = false;

                AddMRUreadme(InstallerReadMe);

                ReadmeFileMenu.Header = Path.GetFileName(InstallerReadMe);
            }
        }

        private void EulaRecentMenu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            {
                MenuItem item = sender as MenuItem;
                if (item == null)
                {
                    return;
                }

                // The submenu is rebuilt from MRUeula every time it opens, so it always reflects
                // the current list order.
                item.Items.Clear();

                // An empty list shows one disabled, localized placeholder item instead of an empty
                // submenu.
                if (MRUeula.Count < 1)
                {
                    MenuItem noItems = new MenuItem();

                    noItems.Header = LocalizedString.GetStringResource("NoRecentItems");
                    noItems.IsEnabled = false;

                    item.Items.Add(noItems);
                    return;
                }

                foreach (String filename in MRUeula)
                {
                    // The header is built from the file's grandparent folder, parent folder and
                    // name without extension. For example, C:\Fx\Glow\Docs\eula.rtf gives
                    // "Glow\Docs\eula". Because GetFileNameWithoutExtension is applied to folder
                    // names too, a folder named v1.2 appears as v1.
                    String dir = Path.GetDirectoryName(filename);
                    String folder = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(filename));
                    String effectname = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(dir));
                    String file = Path.GetFileNameWithoutExtension(filename);

                    MenuItem newItem = new MenuItem();

                    newItem.Header = effectname + "\\" + folder + "\\" + file;
                    // The full path goes in Tag so the click handler can apply it, while the
                    // header shows only the shortened form.
                    newItem.Tag = filename;
                    newItem.Click += EulaRecentMenu_Click;

                    item.Items.Add(newItem);
                }
            }
        }

        private void BackgroundRecentMenu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            {
                MenuItem item = sender as MenuItem;
                if (item == null)
                {
                    return;
                }

                item.Items.Clear();

                // Same rebuild as the EULA submenu, over MRUbackground, with a disabled
                // placeholder when it is empty.
                if (MRUbackground.Count < 1)
                {
                    MenuItem noItems = new MenuItem();

                    noItems.Header = LocalizedString.GetStringResource("NoRecentItems");
                    noItems.IsEnabled = false;

                    item.Items.Add(noItems);
                    return;
                }

                foreach (String filename in MRUbackground)
                {
                    String dir = Path.GetDirectoryName(filename);
                    String folder = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(filename));
                    String effectname = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(dir));
                    String file = Path.GetFileNameWithoutExtension(filename);

                    MenuItem newItem = new MenuItem();

                    newItem.Header = effectname + "\\" + folder + "\\" + file;
                    newItem.Tag = filename;
                    newItem.Click += BackgroundRecentMenu_Click;

                    item.Items.Add(newItem);
                }
            }
        }

        private void IconRecentMenu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            {
                MenuItem item = sender as MenuItem;
                if (item == null)
                {
                    return;
                }

                item.Items.Clear();

                // Same rebuild over MRUicon, with a disabled placeholder when it is empty.
                if (MRUicon.Count < 1)
                {
                    MenuItem noItems = new MenuItem();

                    noItems.Header = LocalizedString.GetStringResource("NoRecentItems");
                    noItems.IsEnabled = false;

                    item.Items.Add(noItems);
                    return;
                }

                foreach (String filename in MRUicon)
                {
                    String dir = Path.GetDirectoryName(filename);
                    String folder = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(filename));
                    String effectname = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(dir));
                    String file = Path.GetFileNameWithoutExtension(filename);

                    MenuItem newItem = new MenuItem();

                    newItem.Header = effectname + "\\" + folder + "\\" + file;
                    newItem.Tag = filename;
                    newItem.Click += IconRecentMenu_Click;

                    item.Items.Add(newItem);
                }
            }
        }

        private void ReadmeRecentMenu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            {
                MenuItem item = sender as MenuItem;
                if (item == null)
                {
                    return;
                }

                item.Items.Clear();

                // Same rebuild over MRUreadme, with a disabled placeholder when it is empty.
                if (MRUreadme.Count < 1)
                {
                    MenuItem noItems = new MenuItem();

                    noItems.Header = LocalizedString.GetStringResource("NoRecentItems");
                    noItems.IsEnabled = false;

                    item.Items.Add(noItems);
                    return;
                }

                foreach (String filename in MRUreadme)
                {
                    String dir = Path.GetDirectoryName(filename);
                    String folder = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(filename));
                    String effectname = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(dir));
                    String file = Path.GetFileNameWithoutExtension(filename);

                    MenuItem newItem = new MenuItem();

                    newItem.Header = effectname + "\\" + folder + "\\" + file;
                    newItem.Tag = filename;
                    newItem.Click += ReadmeRecentMenu_Click;

                    item.Items.Add(newItem);
                }
            }
        }

        private void X_Gadget_Button_Click(object sender, RoutedEventArgs e)
        {
            // Reports cancel to the caller. Setting DialogResult is valid only for a window opened
            // with ShowDialog. InstallerWindow_Closing still runs and saves the current values.
            DialogResult = false;
            Close();
        }

        private void Create_Button_Click(object sender, RoutedEventArgs e)
        {
            // Rejects a company name containing any character not allowed in a file name. For
            // example, "A/B" or "Co:Ltd" opens the message dialog and nothing is created.
            if (InstallerCompanyName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                OKDialog dialog = new OKDialog();

                dialog.Dialog_Title.Content = LocalizedString.GetStringResource("InvalidCharacters");
                dialog.Dialog_Message.Text = LocalizedString.GetStringResource("CompanyNameMustBeAValidFilenamePeriod");

                dialog.Owner = this;
                dialog.WindowStartupLocation = WindowStartupLocation.Manual;
                DisplayMode modeInfo = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                // Centers the dialog on the primary display. For a 1920×1080 mode at 0,0 and a
                // 400×200 dialog, Left = 960 − 200 = 760 and Top = 540 − 100 = 440.
                dialog.Left = modeInfo.Left + (modeInfo.Width / 2) - (dialog.Width / 2);
                dialog.Top = modeInfo.Top + (modeInfo.Height / 2) - (dialog.Height / 2);

                dialog.ShowDialog();

                return;
            }

            //Clear the tempdir
            tempdir = System.IO.Path.GetTempPath() + @"\" + Guid.NewGuid().ToString();
            // Each click uses a new GUID folder under the temp path. This removal runs only if a
            // folder of that name already exists, and any failure to delete it is ignored.
            if (System.IO.Directory.Exists(tempdir))
            {
                try
                {
                    System.IO.Directory.Delete(tempdir, true);
                }
                catch
                {
                }
            }

            if (!System.IO.Directory.Exists(tempdir))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(tempdir);
                }
                catch
                {
                    // If the folder cannot be created, the method returns without any message and
                    // the window stays open.
                    return;
                }
            }

            //install eula
            String eulaFile = String.Empty;
            // A custom license is used only when the Default flag is false; otherwise eulaFile
            // stays empty and no license define is written.
            if (!InstallerDefaultEULA)
            {
                // Only the file name is kept, because the license is copied next to the script and
                // is referenced by that name in the ZennoNiaLicense define.
                eulaFile = Path.GetFileName(InstallerEULA);
                if (!File.Exists(InstallerEULA))
                {
                    OKDialog dialog = new OKDialog();

                    dialog.Dialog_Title.Content = LocalizedString.GetStringResource("MissingLicenseFilePeriod");
                    dialog.Dialog_Message.Text = LocalizedString.GetStringResource("LicenseFileNotFoundPeriod");

                    dialog.Owner = this;
                    dialog.WindowStartupLocation = WindowStartupLocation.Manual;
                    DisplayMode modeInfo = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                    dialog.Left = modeInfo.Left + (modeInfo.Width / 2) - (dialog.Width / 2);
                    dialog.Top = modeInfo.Top + (modeInfo.Height / 2) - (dialog.Height / 2);

                    dialog.ShowDialog();
                    return;
                }
                else
                {
                    try
                    {
                        // The copy overwrites any file of the same name. A failed copy returns
                        // without a message and leaves the temp folder in place.
                        File.Copy(InstallerEULA, tempdir + @"\" + eulaFile, true);
                    }
                    catch
                    {
                        return;
                    }
                }
            }

            //install readme file
            String readmeFile = String.Empty;
            // Same check-and-copy steps as the license, for the readme file and the ZennoNiaReadme
            // define.
            if (!InstallerDefaultReadMe)
            {
                readmeFile = Path.GetFileName(InstallerReadMe);
                if (!File.Exists(InstallerReadMe))
                {
                    OKDialog dialog = new OKDialog();

                    dialog.Dialog_Title.Content = LocalizedString.GetStringResource("MissingReadmeFilePeriod");
                    dialog.Dialog_Message.Text = LocalizedString.GetStringResource("ReadMeFileNotFoundPeriod");

                    dialog.Owner = this;
                    dialog.WindowStartupLocation = WindowStartupLocation.Manual;
                    DisplayMode modeInfo = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                    dialog.Left = modeInfo.Left + (modeInfo.Width / 2) - (dialog.Width / 2);
                    dialog.Top = modeInfo.Top + (modeInfo.Height / 2) - (dialog.Height / 2);

                    dialog.ShowDialog();
                    return;
                }
                else
                {
                    try
                    {
                        File.Copy(InstallerReadMe, tempdir + @"\" + readmeFile, true);
                    }
                    catch
                    {
                        return;
                    }
                }
            }

            //install new icon
            if (!InstallerDefaultIcon)
            {
                // A custom icon must still exist on disk. A path that has since disappeared stops
                // creation with a message instead of a silent failure.
                if (!File.Exists(InstallerIcon))
                {
                    OKDialog dialog = new OKDialog();

                    dialog.Dialog_Title.Content = LocalizedString.GetStringResource("MissingIconFilePeriod");
                    dialog.Dialog_Message.Text = LocalizedString.GetStringResource("IconFileNotFoundPeriod");

                    dialog.Owner = this;
                    dialog.WindowStartupLocation = WindowStartupLocation.Manual;
                    DisplayMode modeInfo = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                    dialog.Left = modeInfo.Left + (modeInfo.Width / 2) - (dialog.Width / 2);
                    dialog.Top = modeInfo.Top + (modeInfo.Height / 2) - (dialog.Height / 2);

                    dialog.ShowDialog();
                    return;
                }
                else
                {
                    try
                    {
                        // The icon is copied under the fixed name InstallIcon.ico, whatever its
                        // original name, which is the name written in the ZennoNiaIcon define.
                        File.Copy(InstallerIcon, tempdir + @"\InstallIcon.ico", true);
                    }
                    catch
                    {
                        return;
                    }
                }
            }

            //install new background
            if (!InstallerDefaultBackground)
            {
                // Same existence check, for the background bitmap.
                if (!File.Exists(InstallerBackground))
                {
                    OKDialog dialog = new OKDialog();

                    dialog.Dialog_Title.Content = LocalizedString.GetStringResource("MissingBackgroundFilePeriod");
                    dialog.Dialog_Message.Text = LocalizedString.GetStringResource("BackgroundFileNotFoundPeriod");

                    dialog.Owner = this;
                    dialog.WindowStartupLocation = WindowStartupLocation.Manual;
                    DisplayMode modeInfo = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                    dialog.Left = modeInfo.Left + (modeInfo.Width / 2) - (dialog.Width / 2);
                    dialog.Top = modeInfo.Top + (modeInfo.Height / 2) - (dialog.Height / 2);

                    dialog.ShowDialog();
                    return;
                }
                else
                {
                    try
                    {
                        // The background is copied under the fixed name InstallerBackground.bmp.
                        // The script gets only the UseCustomBackground flag and no file name, so
                        // this name is the sole link between the two.
                        File.Copy(InstallerBackground, tempdir + @"\InstallerBackground.bmp", true);
                    }
                    catch
                    {
                        return;
                    }
                }
            }

            //install file
            SaveFileDialog dlg = new SaveFileDialog();
            // Falls back to C:\ when the remembered output folder is empty or no longer exists, so
            // the dialog opens in a valid location.
            if (String.IsNullOrEmpty(outputdirectory) || !Directory.Exists(outputdirectory))
            {
                outputdirectory = "C:\\";
            }
            dlg.InitialDirectory = outputdirectory;
            dlg.DefaultExt = ".exe"; // Default file extension
            dlg.Filter = "Executable Files (.exe)|*.exe"; // Filter files by extension 

            // Show save file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                // Only a confirmed save updates the output name and folder. The name is stored
                // without its extension; for example, D:\Builds\Glow.exe gives outputname "Glow"
                // and outputdirectory "D:\Builds".
                outputname = Path.GetFileNameWithoutExtension(dlg.FileName);
                outputdirectory = Path.GetDirectoryName(dlg.FileName);
            }
            else
            {
                // Cancelling returns after the temp folder and copied files already exist.
                // DialogResult stays unset and the window remains open.
                return;//don't create the project
            }


            //Create the Installer Template
            try
            {
                // The script is written into the temp folder beside the copied files, which is why
                // the file-name defines hold bare names rather than full paths.
                StreamWriter newProjectFile = File.CreateText(tempdir + @"\InstallScript.iss");

                // The values are placed between double quotes exactly as entered, with no
                // escaping.
                newProjectFile.WriteLine("#define ZennoNiaAppName \"" + InstallerEffectName + "\"");
                newProjectFile.WriteLine("#define ZennoNiaMyAppVerName \"" + InstallerEffectName + "\"");
                // A new GUID is generated each time a script is created, so two builds of the same
                // effect get different ids.
                newProjectFile.WriteLine("#define ZennoNiaAppId_raw \"{" + Guid.NewGuid().ToString() + "}\"");
                newProjectFile.WriteLine("#define ZennoNiaAppPublisher \"" + InstallerCompanyName + "\"");
                newProjectFile.WriteLine("#define ZennoNiaAppURL \"" + InstallerURL + "\"");
                newProjectFile.WriteLine("#define ZennoNiaOutputDir \"" + outputdirectory + "\"");
                newProjectFile.WriteLine("#define ZennoNiaOutputName \"" + outputname + "\"");
                newProjectFile.WriteLine("#define ZennoNiaTCDir \"" + EffectLocation + "\"");

                // The optional defines are written only for custom files, so the template can test
                // whether each name is defined.
                if (!InstallerDefaultBackground)
                {
                    newProjectFile.WriteLine("#define UseCustomBackground 1");
                }

                if (!InstallerDefaultEULA)
                {
                    newProjectFile.WriteLine("#define ZennoNiaLicense \"" + eulaFile + "\"");
                }

                if (!InstallerDefaultReadMe)
                {
                    newProjectFile.WriteLine("#define ZennoNiaReadme \"" + readmeFile + "\"");
                }

                if (!InstallerDefaultIcon)
                {
                    newProjectFile.WriteLine("#define ZennoNiaIcon \"InstallIcon.ico\"");
                }

                // The template text follows all the #define lines, so any use it makes of these
                // names comes after their definitions.
                newProjectFile.Write(InstallerTemplate);

                newProjectFile.Close();
            }
            catch
            {
                return;
            }

            //Create all supporting directories
            try
            {
                // Adds an empty Effect subfolder in the temp folder. A failure here returns
                // without setting DialogResult.
                Directory.CreateDirectory(tempdir + @"\Effect");
            }
            catch
            {
                return;
            }

            // Reaching this point means the script and every chosen file are in tempdir. A true
            // DialogResult, together with tempdir, outputname and outputdirectory, is what the
            // window leaves for whoever opened it.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Copies an embedded resource to a file, returning true on success. Any exception,
        /// including a null stream for an unknown resource name, gives false.
        /// </summary>
        private bool ResourceToDisk(string respath, string destpath)
        {
            try
            {
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(respath);

                // The buffer is sized to the whole stream and filled with a single Read call, then
                // written out in full.
                Byte[] buffer = new Byte[stream.Length];
                stream.Read(buffer, 0, (int)(stream.Length));

                // FileMode.Create replaces an existing file at destpath.
                FileStream newFile = new FileStream(destpath, FileMode.Create);
                newFile.Write(buffer, 0, (int)(stream.Length));
                newFile.Close();
            }
            catch
            {
                return false;
            }

            return true;
        }

        private void InstallerWindow_Closing(object sender, CancelEventArgs e)
        {
            // Runs on every close, whether after create, cancel or the X button, so the current
            // values are remembered even when nothing was built.
            UserHandler.GetUserHandler().SetAttribute("InstallerCompanyName", InstallerCompanyName, MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerEffectName", InstallerEffectName, MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerURL", InstallerURL, MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerCopyright", InstallerCopyright, MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerEULA", InstallerEULA, MODULESETTINGS, false);
            // The flags are stored as "True" or "False" text, which bool.TryParse in the
            // constructor reads back.
            UserHandler.GetUserHandler().SetAttribute("InstallerDefaultEULA", InstallerDefaultEULA.ToString(), MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerBackground", InstallerBackground, MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerDefaultBackground", InstallerDefaultBackground.ToString(), MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerIcon", InstallerIcon, MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerDefaultIcon", InstallerDefaultIcon.ToString(), MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerReadMe", InstallerReadMe, MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerDefaultReadMe", InstallerDefaultReadMe.ToString(), MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerOutputDir", outputdirectory, MODULESETTINGS, false);

            // Each list is written as Recent…0 up to Count − 1, in list order, so the most recent
            // file gets index 0 and is loaded first next time.
            for (int i = 0; i < MRUeula.Count; i++)
            {
                UserHandler.GetUserHandler().SetAttribute("RecentEula" + i.ToString(), MRUeula[i], MODULESETTINGS, false);
            }

            for (int i = 0; i < MRUbackground.Count; i++)
            {
                UserHandler.GetUserHandler().SetAttribute("RecentBackground" + i.ToString(), MRUbackground[i], MODULESETTINGS, false);
            }

            for (int i = 0; i < MRUreadme.Count; i++)
            {
                UserHandler.GetUserHandler().SetAttribute("RecentReadme" + i.ToString(), MRUreadme[i], MODULESETTINGS, false);
            }

            for (int i = 0; i < MRUicon.Count; i++)
            {
                UserHandler.GetUserHandler().SetAttribute("RecentIcon" + i.ToString(), MRUicon[i], MODULESETTINGS, false);
            }

            // Called once, after every attribute has been set.
            UserHandler.GetUserHandler().TriggerSaveForExit();
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left mouse button held, which a left-button-down event provides.
            DragMove();
        }

        /// <summary>
        /// Selects the whole text when a text box gains keyboard focus, so typing replaces the
        /// existing value.
        /// </summary>
        private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }
    }
}
