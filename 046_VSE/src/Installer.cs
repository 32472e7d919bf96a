using Components.UI.Config;
using Components.UI.WindowedControls;

using Framework.UI.Graphics;
using Framework.UI.Localization;


using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VSE
{
    public partial class Installer : Window
    {
        /// <summary>
        /// Initial values for the dependency properties below. They are replaced in the constructor
        /// only when a non-empty stored setting exists.
        /// </summary>
        private const string DEF_COMPANY_NAME = @"My Company";
        private const string DEF_EFFECT_NAME = @"My Effect";
        private const string DEF_URL = @"Your Url Here";
        private const string DEF_COPYRIGHT = @"Your Copyright Here";
        /// <summary>
        /// "None" is the path shown while no custom file is chosen. The file pickers, the
        /// "None"/"Default" menu items and the constructor's normalization all fall back to this
        /// exact spelling.
        /// </summary>
        private const string DEF_EULA = @"None";
        private const string DEF_BKG = @"None";
        private const string DEF_ICON = @"None";
        private const string DEF_README = @"None";
        /// <summary>
        /// Commands that insert a symbol into whichever TextBox raised them. The handler pairs
        /// below always allow them, and they act only when the source is a plain TextBox.
        /// </summary>
        public static RoutedCommand InsertCopyright = new RoutedCommand();
        public static RoutedCommand InsertTrademark = new RoutedCommand();
        public static RoutedCommand InsertRegisteredTrademark = new RoutedCommand();

        /// <summary>
        /// Upper bound on each recent-file list. Only the AddMRU* methods enforce it; lists loaded
        /// in the constructor are not trimmed.
        /// </summary>
        private const int MAXMRUinstaller = 6;
        /// <summary>
        /// Settings section name passed to every UserHandler get and set in this class, so all keys
        /// here share one namespace.
        /// </summary>
        private const string MODULESETTINGS = "VSE3_Settings";
        /// <summary>
        /// Manifest resource prefix. Appending ".InstallerTemplate.iss" gives the full resource
        /// name read in the constructor.
        /// </summary>
        private const string RESOURCELOCATION = "VSE.Resources";
        private const string EFFECTLOCATION = @"Effects\LiveSets";

        /// <summary>
        /// Recent-file lists, newest first, one per file kind. Each holds full paths with no
        /// duplicates. They are filled from settings in the constructor, reordered by the AddMRU*
        /// methods, and saved by index in the closing handler.
        /// </summary>
        public ObservableCollection<string> MRUeula = new ObservableCollection<string>();
        public ObservableCollection<string> MRUreadme = new ObservableCollection<string>();
        public ObservableCollection<string> MRUbackground = new ObservableCollection<string>();
        public ObservableCollection<string> MRUicon = new ObservableCollection<string>();
        public string LastInstallerDir = string.Empty;

        /// <summary>
        /// Always enabled. Whether anything happens is decided in the Executed handler by the type
        /// of the source.
        /// </summary>
        private void InsertCopyrightCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void InsertCopyrightExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The exact-type comparison rejects subclasses of TextBox as well as other controls.
            // In either case the event is left unhandled so it can keep routing.
            if (e.OriginalSource == null || e.OriginalSource.GetType() != typeof(TextBox))
            {
                return;
            }
            TextBox tb = e.OriginalSource as TextBox;
            if (tb == null)
            {
                return;
            }
            // The symbol goes through the clipboard so that Paste inserts it at the caret and
            // replaces any selection. The clipboard keeps "(C)" afterwards.
            Clipboard.SetDataObject(@"(C)");
            tb.Paste();
            e.Handled = true;
        }
        private void InsertTrademarkCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void InsertTrademarkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.OriginalSource == null || e.OriginalSource.GetType() != typeof(TextBox))
            {
                return;
            }
            TextBox tb = e.OriginalSource as TextBox;
            if (tb == null)
            {
                return;
            }
            Clipboard.SetDataObject(@"™");
            tb.Paste();
            e.Handled = true;
        }
        private void InsertRegisteredTrademarkCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void InsertRegisteredTrademarkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.OriginalSource == null || e.OriginalSource.GetType() != typeof(TextBox))
            {
                return;
            }
            TextBox tb = e.OriginalSource as TextBox;
            if (tb == null)
            {
                return;
            }
            Clipboard.SetDataObject(@"®");
            tb.Paste();
            e.Handled = true;
        }
        /// <summary>
        /// Publisher name. The create handler rejects it if it holds any character that is invalid
        /// in a file name, and writes it into the script as the publisher define.
        /// </summary>
        public static readonly DependencyProperty CompanyNameProperty = DependencyProperty.Register("InstallerCompanyName", typeof(string), typeof(Installer), new PropertyMetadata(DEF_COMPANY_NAME));
        public string InstallerCompanyName
        {
            get
            {
                return (string)GetValue(CompanyNameProperty);
            }
            set
            {
                SetValue(CompanyNameProperty, value);
            }
        }
        /// <summary>
        /// Effect name. It is written twice into the script, once as the application name and once
        /// as the version name.
        /// </summary>
        public static readonly DependencyProperty EffectNameProperty = DependencyProperty.Register("InstallerEffectName", typeof(string), typeof(Installer), new PropertyMetadata(DEF_EFFECT_NAME));
        public string InstallerEffectName
        {
            get
            {
                return (string)GetValue(EffectNameProperty);
            }
            set
            {
                SetValue(EffectNameProperty, value);
            }
        }
        /// <summary>
        /// Written verbatim into the script as the application URL define.
        /// </summary>
        public static readonly DependencyProperty InstallerURLProperty = DependencyProperty.Register("InstallerURL", typeof(string), typeof(Installer), new PropertyMetadata(DEF_URL));
        public string InstallerURL
        {
            get
            {
                return (string)GetValue(InstallerURLProperty);
            }
            set
            {
                SetValue(InstallerURLProperty, value);
            }
        }
        /// <summary>
        /// Loaded from and saved to settings like the other fields. The shown script writer does
        /// not emit it.
        /// </summary>
        public static readonly DependencyProperty InstallerCopyrightProperty = DependencyProperty.Register("InstallerCopyright", typeof(string), typeof(Installer), new PropertyMetadata(DEF_COPYRIGHT));
        public string InstallerCopyright
        {
            get
            {
                return (string)GetValue(InstallerCopyrightProperty);
            }
            set
            {
                SetValue(InstallerCopyrightProperty, value);
            }
        }
        /// <summary>
        /// Full path of the chosen license file, or "None". It only takes effect when
        /// InstallerDefaultEULA is false, since the create handler reads the flag, not this text.
        /// </summary>
        public static readonly DependencyProperty InstallerEULAProperty = DependencyProperty.Register("InstallerEULA", typeof(string), typeof(Installer), new PropertyMetadata(DEF_EULA));
        public string InstallerEULA
        {
            get
            {
                return (string)GetValue(InstallerEULAProperty);
            }
            set
            {
                SetValue(InstallerEULAProperty, value);
            }
        }
        /// <summary>
        /// True means no custom license: the file is neither copied nor given a define. Choosing a
        /// file sets it false, and the "None" item sets it back to true.
        /// </summary>
        public static readonly DependencyProperty InstallerDefaultEULAProperty = DependencyProperty.Register("InstallerDefaultEULA", typeof(bool), typeof(Installer), new PropertyMetadata(true));
        public bool InstallerDefaultEULA
        {
            get
            {
                return (bool)GetValue(InstallerDefaultEULAProperty);
            }
            set
            {
                SetValue(InstallerDefaultEULAProperty, value);
            }
        }
        /// <summary>
        /// Full path of a chosen bitmap, or "None". It is used only when InstallerDefaultBackground
        /// is false.
        /// </summary>
        public static readonly DependencyProperty InstallerBackgroundProperty = DependencyProperty.Register("InstallerBackground", typeof(string), typeof(Installer), new PropertyMetadata(DEF_BKG));
        public string InstallerBackground
        {
            get
            {
                return (string)GetValue(InstallerBackgroundProperty);
            }
            set
            {
                SetValue(InstallerBackgroundProperty, value);
            }
        }
        /// <summary>
        /// When false, the bitmap is copied under a fixed name and the script gets
        /// UseCustomBackground.
        /// </summary>
        public static readonly DependencyProperty InstallerDefaultBackgroundProperty = DependencyProperty.Register("InstallerDefaultBackground", typeof(bool), typeof(Installer), new PropertyMetadata(true));
        public bool InstallerDefaultBackground
        {
            get
            {
                return (bool)GetValue(InstallerDefaultBackgroundProperty);
            }
            set
            {
                SetValue(InstallerDefaultBackgroundProperty, value);
            }
        }
        /// <summary>
        /// Full path of a chosen .ico file, or "None". It is used only when InstallerDefaultIcon is
        /// false.
        /// </summary>
        public static readonly DependencyProperty InstallerIconProperty = DependencyProperty.Register("InstallerIcon", typeof(string), typeof(Installer), new PropertyMetadata(DEF_ICON));
        public string InstallerIcon
        {
            get
            {
                return (string)GetValue(InstallerIconProperty);
            }
            set
            {
                SetValue(InstallerIconProperty, value);
            }
        }
        /// <summary>
        /// When false, the icon file is copied and the icon define is written into the script.
        /// </summary>
        public static readonly DependencyProperty InstallerDefaultIconProperty = DependencyProperty.Register("InstallerDefaultIcon", typeof(bool), typeof(Installer), new PropertyMetadata(true));
        public bool InstallerDefaultIcon
        {
            get
            {
                return (bool)GetValue(InstallerDefaultIconProperty);
            }
            set
            {
                SetValue(InstallerDefaultIconProperty, value);
            }
        }
        /// <summary>
        /// Full path of the chosen readme file, or "None". It is used only when
        /// InstallerDefaultReadMe is false.
        /// </summary>
        public static readonly DependencyProperty InstallerReadMeProperty = DependencyProperty.Register("InstallerReadMe", typeof(string), typeof(Installer), new PropertyMetadata(DEF_README));
        public string InstallerReadMe
        {
            get
            {
                return (string)GetValue(InstallerReadMeProperty);
            }
            set
            {
                SetValue(InstallerReadMeProperty, value);
            }
        }
        /// <summary>
        /// When false, the readme is copied under its own file name and named in the script's
        /// readme define.
        /// </summary>
        public static readonly DependencyProperty InstallerDefaultReadMeProperty = DependencyProperty.Register("InstallerDefaultReadMe", typeof(bool), typeof(Installer), new PropertyMetadata(true));
        public bool InstallerDefaultReadMe
        {
            get
            {
                return (bool)GetValue(InstallerDefaultReadMeProperty);
            }
            set
            {
                SetValue(InstallerDefaultReadMeProperty, value);
            }
        }

        /// <summary>
        /// Script body loaded from the embedded resource. It stays empty if the resource has no
        /// content, and the create handler appends it after its generated defines.
        /// </summary>
        private string InstallerTemplate = string.Empty;

        /// <summary>
        /// Per-run staging folder. The create handler sets it to a new GUID-named folder under the
        /// system temp path before copying anything into it.
        /// </summary>
        public string tempdir = string.Empty;
        /// <summary>
        /// Starts as "Installer.exe". After a confirmed save it holds the chosen name without
        /// extension, e.g. "Setup" for C:\Out\Setup.exe.
        /// </summary>
        public string outputname = "Installer.exe";
        /// <summary>
        /// Folder for the output executable. It is restored from settings only if that folder still
        /// exists, and is updated from the save dialog.
        /// </summary>
        public string outputdirectory = @"c:\";
        /// <summary>
        /// Order matters: InitializeComponent must run first so TitleBar and the four file menus
        /// exist before handlers are attached and headers are set.
        /// </summary>
        public Installer()
        {
            InitializeComponent();
            // Drags the window by its title bar, but only for a left-button press.
            TitleBar.MouseDown += (object sender, MouseButtonEventArgs e) => { if (e.ChangedButton == MouseButton.Left && e.LeftButton == MouseButtonState.Pressed) DragMove(); };

            // Load InstallerTemplate.iss from Resource
            try
            {
                // A missing resource gives a null stream, and the StreamReader constructor then
                // throws. The catch below handles that case.
                Stream strm = Assembly.GetExecutingAssembly().GetManifestResourceStream(RESOURCELOCATION + ".InstallerTemplate.iss");
                StreamReader sr = new StreamReader(strm);
                // Peek returns -1 for an empty stream, which leaves InstallerTemplate as
                // string.Empty.
                if (sr.Peek() != -1)
                {
                    InstallerTemplate = sr.ReadToEnd();
                }
            }
            catch
            {
                // Any failure reading the template closes the window from inside its own
                // constructor.
                Close();
            }

            // Load MRUs from userprofile
            int i = 0;
            // Reads RecentEula0, RecentEula1, … until the first key that is missing or empty. A
            // stored path whose file no longer exists is skipped, but the scan continues past it.
            bool loop = true;
            while (loop == true)
            {
                string file = UserHandler.GetUserHandler().GetAttribute(@"RecentEula" + i.ToString(), MODULESETTINGS);
                if (file == null || file == string.Empty)
                {
                    loop = false;
                }
                else
                {
                    if (File.Exists(file))
                    {
                        // Rebuilds the path from its folder and file name, e.g.
                        // "C:\Docs\.\eula.rtf" becomes "C:\Docs\eula.rtf". This lets the Contains
                        // check catch differently written duplicates.
                        file = Path.GetDirectoryName(file) + @"\" + Path.GetFileName(file);
                        // Keeps the first occurrence, so the stored newest-first order survives.
                        if (!MRUeula.Contains(file))
                        {
                            MRUeula.Add(file);
                        }
                    }
                }
                i++;
            }
            // Same scan for readme paths, under keys RecentReadme0, RecentReadme1, ….
            i = 0;
            loop = true;
            while (loop == true)
            {
                string file = UserHandler.GetUserHandler().GetAttribute(@"RecentReadme" + i.ToString(), MODULESETTINGS);
                if (file == null || file == string.Empty)
                {
                    loop = false;
                }
                else
                {
                    if (File.Exists(file))
                    {
                        file = Path.GetDirectoryName(file) + @"\" + Path.GetFileName(file);
                        if (!MRUreadme.Contains(file))
                        {
                            MRUreadme.Add(file);
                        }
                    }
                }
                i++;
            }
            // Same scan for background paths, under keys RecentBackground0, ….
            i = 0;
            loop = true;
            while (loop == true)
            {
                string file = UserHandler.GetUserHandler().GetAttribute(@"RecentBackground" + i.ToString(), MODULESETTINGS);
                if (file == null || file == string.Empty)
                {
                    loop = false;
                }
                else
                {
                    if (File.Exists(file))
                    {
                        file = Path.GetDirectoryName(file) + @"\" + Path.GetFileName(file);
                        if (!MRUbackground.Contains(file))
                        {
                            MRUbackground.Add(file);
                        }
                    }
                }
                i++;
            }
            // Same scan for icon paths, under keys RecentIcon0, ….
            i = 0;
            loop = true;
            while (loop == true)
            {
                string file = UserHandler.GetUserHandler().GetAttribute(@"RecentIcon" + i.ToString(), MODULESETTINGS);
                if (file == null || file == string.Empty)
                {
                    loop = false;
                }
                else
                {
                    if (File.Exists(file))
                    {
                        file = Path.GetDirectoryName(file) + @"\" + Path.GetFileName(file);
                        if (!MRUicon.Contains(file))
                        {
                            MRUicon.Add(file);
                        }
                    }
                }
                i++;
            }



            string tempstr;
            // Each text setting overrides its default only when it is non-empty, so a blank stored
            // value keeps the DEF_* value.
            tempstr = UserHandler.GetUserHandler().GetAttribute(@"InstallerCompanyName", MODULESETTINGS);
            if (!string.IsNullOrEmpty(tempstr))
            {
                InstallerCompanyName = tempstr;
            }
            tempstr = UserHandler.GetUserHandler().GetAttribute(@"InstallerEffectName", MODULESETTINGS);
            if (!string.IsNullOrEmpty(tempstr))
            {
                InstallerEffectName = tempstr;
            }
            tempstr = UserHandler.GetUserHandler().GetAttribute(@"InstallerURL", MODULESETTINGS);
            if (!string.IsNullOrEmpty(tempstr))
            {
                InstallerURL = tempstr;
            }
            tempstr = UserHandler.GetUserHandler().GetAttribute(@"InstallerCopyright", MODULESETTINGS);
            if (!string.IsNullOrEmpty(tempstr))
            {
                InstallerCopyright = tempstr;
            }
            tempstr = UserHandler.GetUserHandler().GetAttribute(@"InstallerEULA", MODULESETTINGS);
            if (!string.IsNullOrEmpty(tempstr))
            {
                InstallerEULA = tempstr;
            }
            // Case-insensitive: a stored "NONE" or "Select File" becomes "None". Background, icon
            // and readme below instead map "default" or "select file".
            if (InstallerEULA.ToLower() == @"none" || InstallerEULA.ToLower() == @"select file")
            {
                InstallerEULA = @"None";
            }
            bool tempbool = false;
            // If the stored flag is missing or not "True"/"False", TryParse fails and the flag
            // keeps its default of true.
            if (bool.TryParse(UserHandler.GetUserHandler().GetAttribute(@"InstallerDefaultEULA", MODULESETTINGS), out tempbool))
            {
                InstallerDefaultEULA = tempbool;
            }
            tempstr = UserHandler.GetUserHandler().GetAttribute(@"InstallerBackground", MODULESETTINGS);
            if (!string.IsNullOrEmpty(tempstr))
            {
                InstallerBackground = tempstr;
            }
            // For example, a stored "Default" becomes "None". A stored "none" in another case is
            // left as it is.
            if (InstallerBackground.ToLower() == @"default" || InstallerBackground.ToLower() == @"select file")
            {
                InstallerBackground = @"None";
            }
            if (bool.TryParse(UserHandler.GetUserHandler().GetAttribute(@"InstallerDefaultBackground", MODULESETTINGS), out tempbool))
            {
                InstallerDefaultBackground = tempbool;
            }
            tempstr = UserHandler.GetUserHandler().GetAttribute(@"InstallerIcon", MODULESETTINGS);
            if (!string.IsNullOrEmpty(tempstr))
            {
                InstallerIcon = tempstr;
            }
            if (InstallerIcon.ToLower() == @"default" || InstallerIcon.ToLower() == @"select file")
            {
                InstallerIcon = @"None";
            }
            if (bool.TryParse(UserHandler.GetUserHandler().GetAttribute(@"InstallerDefaultIcon", MODULESETTINGS), out tempbool))
            {
                InstallerDefaultIcon = tempbool;
            }
            tempstr = UserHandler.GetUserHandler().GetAttribute(@"InstallerReadMe", MODULESETTINGS);
            if (!string.IsNullOrEmpty(tempstr))
            {
                InstallerReadMe = tempstr;
            }
            if (InstallerReadMe.ToLower() == @"default" || InstallerReadMe.ToLower() == @"select file")
            {
                InstallerReadMe = @"None";
            }
            if (bool.TryParse(UserHandler.GetUserHandler().GetAttribute(@"InstallerDefaultReadMe", MODULESETTINGS), out tempbool))
            {
                InstallerDefaultReadMe = tempbool;
            }

            // A stored folder that has since been removed is ignored, so outputdirectory stays at
            // its initial value.
            tempstr = UserHandler.GetUserHandler().GetAttribute(@"InstallerOutputDir", MODULESETTINGS);
            if (!string.IsNullOrEmpty(tempstr))
            {
                if (Directory.Exists(tempstr))
                {
                    outputdirectory = tempstr;
                }
            }


            // At startup the headers show the full stored path (or "None"). The pick handlers
            // later show only the file name.
            EulaFileMenu.Header = InstallerEULA;
            BackgroundFileMenu.Header = InstallerBackground;
            IconFileMenu.Header = InstallerIcon;
            ReadmeFileMenu.Header = InstallerReadMe;

        }
        /// <summary>
        /// Collects the keys of every resource set found in the assembly's manifest resources. Each
        /// manifest name is tried as a ResourceManager base name. Any exception while reading one,
        /// such as a name with no matching set, is swallowed, so that name adds no keys.
        /// </summary>
        private static List<string> GetResourceNames()
        {
            List<string> tempstr = new List<string>();
            foreach (string resource in Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {

                ResourceManager rm = new ResourceManager(resource, Assembly.GetExecutingAssembly());
                try
                {
                    // Reads the current-culture set, creating it if needed and falling back to
                    // parent cultures.
                    foreach (DictionaryEntry res in rm.GetResourceSet(System.Globalization.CultureInfo.CurrentCulture, true, true))
                    {
                        tempstr.Add((string)res.Key);
                    }
                }
                catch
                { }
                // Runs after both success and a swallowed failure, releasing the sets this manager
                // opened.
                rm.ReleaseAllResources();
            }
            return tempstr;
        }
        /// <summary>
        /// Moves or adds a path to the front and trims the list to MAXMRUinstaller. Example with
        /// [a,b,c,d,e,f]: adding d gives [d,a,b,c,e,f]; adding g then gives [g,d,a,b,c,e,f], and
        /// the loop drops f. Remove deletes the first equal entry, which is the last one because
        /// the list holds no duplicates.
        /// </summary>
        public void AddMRUeula(string filename)
        {
            if (MRUeula.Contains(filename))
            {
                MRUeula.Remove(filename);
            }
            MRUeula.Insert(0, filename);
            while (MRUeula.Count > MAXMRUinstaller)
            {
                MRUeula.Remove(MRUeula.Last());
            }
        }
        /// <summary>
        /// Same front-insert and trim as AddMRUeula, applied to the readme list.
        /// </summary>
        public void AddMRUreadme(string filename)
        {
            if (MRUreadme.Contains(filename))
            {
                MRUreadme.Remove(filename);
            }
            MRUreadme.Insert(0, filename);
            while (MRUreadme.Count > MAXMRUinstaller)
            {
                MRUreadme.Remove(MRUreadme.Last());
            }
        }
        /// <summary>
        /// Same front-insert and trim as AddMRUeula, applied to the background list.
        /// </summary>
        public void AddMRUbackground(string filename)
        {
            if (MRUbackground.Contains(filename))
            {
                MRUbackground.Remove(filename);
            }
            MRUbackground.Insert(0, filename);
            while (MRUbackground.Count > MAXMRUinstaller)
            {
                MRUbackground.Remove(MRUbackground.Last());
            }
        }
        /// <summary>
        /// Same front-insert and trim as AddMRUeula, applied to the icon list.
        /// </summary>
        public void AddMRUicon(string filename)
        {
            if (MRUicon.Contains(filename))
            {
                MRUicon.Remove(filename);
            }
            MRUicon.Insert(0, filename);
            while (MRUicon.Count > MAXMRUinstaller)
            {
                MRUicon.Remove(MRUicon.Last());
            }
        }
        /// <summary>
        /// Shared click handler for the license menu. Only the item named EulaNoneItem acts: it
        /// resets the path, header and flag together. Clicks on other items fall through with no
        /// effect here.
        /// </summary>
        private void EulaFileClick(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi == null)
            {
                return;
            }
            if (mi.Name == @"EulaNoneItem")
            {
                InstallerEULA = @"None";
                EulaFileMenu.Header = InstallerEULA;
                InstallerDefaultEULA = true;
            }
        }
        /// <summary>
        /// Only BackgroundDefaultItem acts, returning the background to "None" with the default
        /// flag set.
        /// </summary>
        private void BackgroundFileClick(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi == null)
            {
                return;
            }
            if (mi.Name == @"BackgroundDefaultItem")
            {
                InstallerBackground = @"None";
                BackgroundFileMenu.Header = InstallerBackground;
                InstallerDefaultBackground = true;
            }
        }
        /// <summary>
        /// Only ReadmeDefaultItem acts, returning the readme to "None" with the default flag set.
        /// </summary>
        private void ReadmeFileClick(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi == null)
            {
                return;
            }
            if (mi.Name == @"ReadmeDefaultItem")
            {
                InstallerReadMe = @"None";
                ReadmeFileMenu.Header = InstallerReadMe;
                InstallerDefaultReadMe = true;
            }
        }
        /// <summary>
        /// Only IconDefaultItem acts, returning the icon to "None" with the default flag set.
        /// </summary>
        private void IconFileClick(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi == null)
            {
                return;
            }
            if (mi.Name == @"IconDefaultItem")
            {
                InstallerIcon = @"None";
                IconFileMenu.Header = InstallerIcon;
                InstallerDefaultIcon = true;
            }
        }
        /// <summary>
        /// Opens a single-select file picker for .rtf or .txt. The choice is applied later, in the
        /// callback, rather than on return from the call.
        /// </summary>
        private void EulaBrowseClick(object sender, RoutedEventArgs e)
        {
            string extstr = @"Rich Text Files|*.rtf|Text Files|*.txt";
            // Only the first returned path is used. An empty list means the user cancelled, and
            // all state stays unchanged.
            Action<List<string>> returnAction = (files) =>
            {
                if (files.Count > 0)
                {
                    InstallerEULA = files.First();
                    InstallerDefaultEULA = false;
                    AddMRUeula(InstallerEULA);
                    // The header shows just the file name, while InstallerEULA keeps the full path
                    // for copying.
                    EulaFileMenu.Header = Path.GetFileName(InstallerEULA);
                }

                // Clears any cursor override whether or not a file was chosen.
                Mouse.OverrideCursor = null;
            };

            // The arguments pass the title, the filter string, single selection, the callback and
            // this window as owner. The two null arguments are passed through as-is.
            Win32OpenFileDialogUtil.ShowOpenFileDialog(@"Open", null, extstr, false, returnAction, null, this);
        }
        /// <summary>
        /// Same flow as the license picker, but it updates the readme path, flag, list and header.
        /// </summary>
        private void ReadmeBrowseClick(object sender, RoutedEventArgs e)
        {
            string extstr = @"Rich Text Files|*.rtf|Text Files|*.txt";
            Action<List<string>> returnAction = (files) =>
            {
                if (files.Count > 0)
                {
                    InstallerReadMe = files.First();
                    InstallerDefaultReadMe = false;
                    AddMRUreadme(InstallerReadMe);
                    ReadmeFileMenu.Header = Path.GetFileName(InstallerReadMe);
                }
                Mouse.OverrideCursor = null;
            };
            Win32OpenFileDialogUtil.ShowOpenFileDialog(@"Open", null, extstr, false, returnAction, null, this);
        }
        private void IconBrowseClick(object sender, RoutedEventArgs e)
        {
            // Restricts the picker to .ico files. The chosen file is later copied under a fixed
            // name regardless of its own name.
            string extstr = @"Icon Files|*.ico";
            Action<List<string>> returnAction = (files) =>
            {
                if (files.Count > 0)
                {
                    InstallerIcon = files.First();
                    InstallerDefaultIcon = false;
                    AddMRUicon(InstallerIcon);
                    IconFileMenu.Header = Path.GetFileName(InstallerIcon);
                }
                Mouse.OverrideCursor = null;
            };
            Win32OpenFileDialogUtil.ShowOpenFileDialog(@"Open", null, extstr, false, returnAction, null, this);
        }
        private void BackgroundBrowseClick(object sender, RoutedEventArgs e)
        {
            // Restricts the picker to .bmp files, matching the fixed InstallerBackground.bmp name
            // used when copying.
            string extstr = @"Bitmap Image|*.bmp";
            Action<List<string>> returnAction = (files) =>
            {
                if (files.Count > 0)
                {
                    InstallerBackground = files.First();
                    InstallerDefaultBackground = false;
                    AddMRUbackground(InstallerBackground);
                    BackgroundFileMenu.Header = Path.GetFileName(InstallerBackground);
                }
                Mouse.OverrideCursor = null;
            };

            Win32OpenFileDialogUtil.ShowOpenFileDialog(@"Open", null, extstr, false, returnAction, null, this);
        }
        /// <summary>
        /// Applies a recent license entry. The full path comes from the item's Tag, set when the
        /// submenu was built. AddMRUeula then moves that path to the top of the list.
        /// </summary>
        private void EulaRecentMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi == null)
            {
                return;
            }
            // A null Tag or an empty string is ignored. A non-string Tag makes the as-cast yield
            // null, which is not equal to string.Empty, so it would be applied as a null path.
            if (mi.Tag != null && (mi.Tag as string) != string.Empty)
            {
                InstallerEULA = mi.Tag as string;
                InstallerDefaultEULA = false;
                AddMRUeula(InstallerEULA);
                EulaFileMenu.Header = Path.GetFileName(InstallerEULA);
            }
        }
        /// <summary>
        /// Same as the license recent handler, applied to the background path.
        /// </summary>
        private void BackgroundRecentMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi == null)
            {
                return;
            }
            if (mi.Tag != null && (mi.Tag as string) != string.Empty)
            {
                InstallerBackground = mi.Tag as string;
                InstallerDefaultBackground = false;
                AddMRUbackground(InstallerBackground);
                BackgroundFileMenu.Header = Path.GetFileName(InstallerBackground);
            }
        }
        /// <summary>
        /// Same as the license recent handler, applied to the icon path.
        /// </summary>
        private void IconRecentMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi == null)
            {
                return;
            }
            if (mi.Tag != null && (mi.Tag as string) != string.Empty)
            {
                InstallerIcon = mi.Tag as string;
                InstallerDefaultIcon = false;
                AddMRUicon(InstallerIcon);
                IconFileMenu.Header = Path.GetFileName(InstallerIcon);
            }
        }
        /// <summary>
        /// Same as the license recent handler, applied to the readme path.
        /// </summary>
        private void ReadmeRecentMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi == null)
            {
                return;
            }
            if (mi.Tag != null && (mi.Tag as string) != string.Empty)
            {
                InstallerReadMe = mi.Tag as string;
                InstallerDefaultReadMe = false;
                AddMRUreadme(InstallerReadMe);
                ReadmeFileMenu.Header = Path.GetFileName(InstallerReadMe);
            }
        }
        /// <summary>
        /// Rebuilds the recent-license submenu from MRUeula each time it opens, so it always
        /// reflects the current list order.
        /// </summary>
        private void EulaRecentMenu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi == null)
            {
                return;
            }
            mi.Items.Clear();
            // An empty list gets a single disabled, localized placeholder item so the submenu
            // never opens blank.
            if (MRUeula.Count < 1)
            {
                MenuItem item = new MenuItem();
                item.Header = LocalizedString.GetStringResource(@"NoRecentItems");
                item.IsEnabled = false;
                mi.Items.Add(item);
                return;
            }
            foreach (string value in MRUeula)
            {

                // The header shows grandparent\parent\name without extension. Example:
                // "C:\Docs\Legal\eula.rtf" gives DIR "C:\Docs\Legal", DIR2 "Legal", DIR3 "Docs"
                // and FNAME "eula", so the header is "Docs\Legal\eula". Folder names pass through
                // GetFileNameWithoutExtension, so a folder "v1.2" would show as "v1".
                string DIR = Path.GetDirectoryName(value);
                string DIR2 = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(value));
                string DIR3 = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(DIR));
                string FNAME = Path.GetFileNameWithoutExtension(value);
                MenuItem item = new MenuItem();
                item.Header = DIR3 + @"\" + DIR2 + @"\" + FNAME;
                // The full path rides in Tag, and the click handler reads it back from there.
                item.Tag = value;
                item.Click += new RoutedEventHandler(EulaRecentMenu_Click);
                mi.Items.Add(item);
            }
        }
        /// <summary>
        /// Same rebuild as the license submenu, reading MRUbackground.
        /// </summary>
        private void BackgroundRecentMenu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi == null)
            {
                return;
            }
            mi.Items.Clear();
            if (MRUbackground.Count < 1)
            {
                MenuItem item = new MenuItem();
                item.Header = LocalizedString.GetStringResource(@"NoRecentItems");
                item.IsEnabled = false;
                mi.Items.Add(item);
                return;
            }
            foreach (string value in MRUbackground)
            {

                string DIR = Path.GetDirectoryName(value);
                string DIR2 = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(value));
                string DIR3 = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(DIR));
                string FNAME = Path.GetFileNameWithoutExtension(value);
                MenuItem item = new MenuItem();
                item.Header = DIR3 + @"\" + DIR2 + @"\" + FNAME;
                item.Tag = value;
                item.Click += new RoutedEventHandler(BackgroundRecentMenu_Click);
                mi.Items.Add(item);
            }
        }
        /// <summary>
        /// Same rebuild as the license submenu, reading MRUicon.
        /// </summary>
        private void IconRecentMenu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi == null)
            {
                return;
            }
            mi.Items.Clear();
            if (MRUicon.Count < 1)
            {
                MenuItem item = new MenuItem();
                item.Header = LocalizedString.GetStringResource(@"NoRecentItems");
                item.IsEnabled = false;
                mi.Items.Add(item);
                return;
            }
            foreach (string value in MRUicon)
            {
                string DIR = Path.GetDirectoryName(value);
                string DIR2 = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(value));
                string DIR3 = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(DIR));
                string FNAME = Path.GetFileNameWithoutExtension(value);
                MenuItem item = new MenuItem();
                item.Header = DIR3 + @"\" + DIR2 + @"\" + FNAME;
                item.Tag = value;
                item.Click += new RoutedEventHandler(IconRecentMenu_Click);
                mi.Items.Add(item);
            }
        }
        /// <summary>
        /// Same rebuild as the license submenu, reading MRUreadme.
        /// </summary>
        private void ReadmeRecentMenu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi == null)
            {
                return;
            }
            mi.Items.Clear();
            if (MRUreadme.Count < 1)
            {
                MenuItem item = new MenuItem();
                item.Header = LocalizedString.GetStringResource(@"NoRecentItems");
                item.IsEnabled = false;
                mi.Items.Add(item);
                return;
            }
            foreach (string value in MRUreadme)
            {

                string DIR = Path.GetDirectoryName(value);
                string DIR2 = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(value));
                string DIR3 = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(DIR));
                string FNAME = Path.GetFileNameWithoutExtension(value);
                MenuItem item = new MenuItem();
                item.Header = DIR3 + @"\" + DIR2 + @"\" + FNAME;
                item.Tag = value;
                item.Click += new RoutedEventHandler(ReadmeRecentMenu_Click);
                mi.Items.Add(item);
            }
        }


        /// <summary>
        /// Cancels the dialog. Setting DialogResult is only valid on a window opened with
        /// ShowDialog, and the caller then sees false.
        /// </summary>
        private void X_Gadget_Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }
        /// <summary>
        /// Steps run in a fixed order, and each failure returns early with the window left open:
        /// validate the company name, make the staging folder, copy the license, readme, icon and
        /// background, choose the output file, write the script, then create the Effect subfolder.
        /// Only after all of these succeed does the dialog close with true.
        /// </summary>
        private void Create_Button_Click(object sender, RoutedEventArgs e)
        {

            // Example: "Acme/Inc" contains '/', which is in GetInvalidFileNameChars, so the user
            // sees a message and nothing is created.
            if (InstallerCompanyName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                OKDialog ie = new OKDialog();
                ie.Dialog_Title.Content = LocalizedString.GetStringResource("InvalidCharacters");
                ie.Dialog_Message.Text = LocalizedString.GetStringResource("CompanyNameMustBeAValidFilenamePeriod");
                ie.Owner = this;
                ie.WindowStartupLocation = WindowStartupLocation.Manual;
                DisplayMode dm = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                // Centers the message on the primary display. For a display at Left 0 and Width
                // 1920 and a dialog 400 wide, Left = 0 + 960 − 200 = 760.
                ie.Left = dm.Left + (dm.Width / 2) - (ie.Width / 2);
                ie.Top = dm.Top + (dm.Height / 2) - (ie.Height / 2);
                ie.ShowDialog();
                return;
            }

            // Get A TMP Directory
            tempdir = Path.GetTempPath() + @"\" + Guid.NewGuid().ToString();
            // A folder already at this GUID path is removed first. A failed delete is ignored, and
            // the existence check below then skips creation.
            if (Directory.Exists(tempdir))
            {
                try
                {
                    Directory.Delete(tempdir, true);
                }
                catch
                { }
            }
            if (!Directory.Exists(tempdir))
            {
                try
                {
                    Directory.CreateDirectory(tempdir);
                    // Pauses one second after creating the folder, before any copy into it.
                    System.Threading.Thread.Sleep(1000);
                }
                catch (DirectoryNotFoundException)
                {
                    return;
                }
                catch
                {
                    return;
                }
            }

            // Copy Files To Directory specified
            string tempEULAname = string.Empty;
            // Copying and the later license define both depend only on the flag. The stored path
            // must still exist at this point.
            if (!InstallerDefaultEULA)
            {
                // Only the bare file name goes into the script, because the file is copied into
                // the staging folder under that same name.
                tempEULAname = Path.GetFileName(InstallerEULA);
                if (!File.Exists(InstallerEULA))
                {
                    OKDialog ie = new OKDialog();
                    ie.Dialog_Title.Content = LocalizedString.GetStringResource("MissingLicenseFilePeriod");
                    ie.Dialog_Message.Text = LocalizedString.GetStringResource("LicenseFileNotFoundPeriod");
                    ie.Owner = this;
                    ie.WindowStartupLocation = WindowStartupLocation.Manual;
                    DisplayMode dm = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                    ie.Left = dm.Left + (dm.Width / 2) - (ie.Width / 2);
                    ie.Top = dm.Top + (dm.Height / 2) - (ie.Height / 2);
                    ie.ShowDialog();
                    return;
                }
                try
                {
                    // Overwrite is allowed. A copy failure returns silently, with no message
                    // shown.
                    File.Copy(InstallerEULA, tempdir + @"\" + tempEULAname, true);
                }
                catch
                {
                    return;
                }
            }
            string tempREADMEname = string.Empty;
            // Same check-and-copy as the license, keeping the readme's own file name.
            if (!InstallerDefaultReadMe)
            {
                tempREADMEname = Path.GetFileName(InstallerReadMe);
                if (!File.Exists(InstallerReadMe))
                {
                    OKDialog ie = new OKDialog();
                    ie.Dialog_Title.Content = LocalizedString.GetStringResource("MissingReadmeFilePeriod");
                    ie.Dialog_Message.Text = LocalizedString.GetStringResource("ReadMeFileNotFoundPeriod");
                    ie.Owner = this;
                    ie.WindowStartupLocation = WindowStartupLocation.Manual;
                    DisplayMode dm = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                    ie.Left = dm.Left + (dm.Width / 2) - (ie.Width / 2);
                    ie.Top = dm.Top + (dm.Height / 2) - (ie.Height / 2);
                    ie.ShowDialog();
                    return;
                }
                try
                {
                    File.Copy(InstallerReadMe, tempdir + @"\" + tempREADMEname, true);
                }
                catch
                {
                    return;
                }
            }

            // Same check as the license. The icon's source file name is not kept.
            if (!InstallerDefaultIcon)
            {
                if (!File.Exists(InstallerIcon))
                {
                    OKDialog ie = new OKDialog();
                    ie.Dialog_Title.Content = LocalizedString.GetStringResource("MissingIconFilePeriod");
                    ie.Dialog_Message.Text = LocalizedString.GetStringResource("IconFileNotFoundPeriod");
                    ie.Owner = this;
                    ie.WindowStartupLocation = WindowStartupLocation.Manual;
                    DisplayMode dm = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                    ie.Left = dm.Left + (dm.Width / 2) - (ie.Width / 2);
                    ie.Top = dm.Top + (dm.Height / 2) - (ie.Height / 2);
                    ie.ShowDialog();
                    return;
                }
                try
                {
                    // The icon is always copied as "InstallIcon.ico", whatever its source name,
                    // and that fixed name is what the ZennoNiaIcon define points to.
                    File.Copy(InstallerIcon, tempdir + @"\" + @"InstallIcon.ico", true);
                }
                catch
                {
                    return;
                }
            }
            // Same check as the license. The bitmap is always staged as InstallerBackground.bmp.
            if (!InstallerDefaultBackground)
            {
                if (!File.Exists(InstallerBackground))
                {
                    OKDialog ie = new OKDialog();
                    ie.Dialog_Title.Content = LocalizedString.GetStringResource("MissingBackgroundFilePeriod");
                    ie.Dialog_Message.Text = LocalizedString.GetStringResource("BackgroundFileNotFoundPeriod");
                    ie.Owner = this;
                    ie.WindowStartupLocation = WindowStartupLocation.Manual;
                    DisplayMode dm = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                    ie.Left = dm.Left + (dm.Width / 2) - (ie.Width / 2);
                    ie.Top = dm.Top + (dm.Height / 2) - (ie.Height / 2);
                    ie.ShowDialog();
                    return;
                }
                try
                {
                    File.Copy(InstallerBackground, tempdir + @"\" + @"InstallerBackground.bmp", true);
                }
                catch
                {
                    return;
                }
            }

            // Save As Out Exe
            var dlg = new Microsoft.Win32.SaveFileDialog();
            // Falls back to C:\ when the remembered folder is empty or has been removed since it
            // was loaded.
            if (string.IsNullOrEmpty(outputdirectory) || !Directory.Exists(outputdirectory))
            {
                outputdirectory = @"C:\";
            }
            dlg.InitialDirectory = outputdirectory;
            dlg.DefaultExt = ".exe";
            dlg.Filter = @"Executable Files (.exe)|*.exe";
            if (dlg.ShowDialog() == true)
            {
                // Keeps the name without ".exe" and its folder separately, since each is written
                // to the script as its own define.
                outputname = Path.GetFileNameWithoutExtension(dlg.FileName);
                outputdirectory = Path.GetDirectoryName(dlg.FileName);
            }
            else
            {
                // Cancelling the save dialog stops here, before any script is written.
                return;
            }

            // Write The InstallationScript

            try
            {

                // Writes the generated defines first, then the template text, so the defines come
                // before every line of the template. Any exception drops out through the catch
                // below without closing the window.
                StreamWriter iss = File.CreateText(tempdir + @"\" + @"InstallScript.iss");
                // Values are placed inside double quotes as given. Example: effect name "Glow"
                // yields #define ZennoNiaAppName "Glow".
                iss.WriteLine(@"#define ZennoNiaAppName """ + InstallerEffectName + @"""");
                iss.WriteLine(@"#define ZennoNiaMyAppVerName """ + InstallerEffectName + @"""");
                // A new GUID in braces is written on every create, e.g.
                // {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}, so two runs never produce the same id.
                iss.WriteLine(@"#define ZennoNiaAppId_raw """ + @"{" + Guid.NewGuid().ToString() + @"}""");
                iss.WriteLine(@"#define ZennoNiaAppPublisher """ + InstallerCompanyName + @"""");
                iss.WriteLine(@"#define ZennoNiaAppURL """ + InstallerURL + @"""");
                iss.WriteLine(@"#define ZennoNiaOutputDir """ + outputdirectory + @"""");
                iss.WriteLine(@"#define ZennoNiaOutputName """ + outputname + @"""");
                // The literal matches the EFFECTLOCATION constant's value.
                iss.WriteLine(@"#define ZennoNiaTCDir """ + @"Effects\LiveSets" + @"""");
                // Optional defines appear only for features whose default flag is false, so the
                // template can tell a custom file from the default by whether a define exists.
                if (!InstallerDefaultBackground)
                {
                    iss.WriteLine(@"#define UseCustomBackground 1");
                }

                if (!InstallerDefaultEULA)
                {
                    // Names the copied license by its bare file name, relative to the staging
                    // folder that also holds this script.
                    iss.WriteLine(@"#define ZennoNiaLicense " + @"""" + tempEULAname + @"""");
                }
                if (!InstallerDefaultReadMe)
                {
                    iss.WriteLine(@"#define ZennoNiaReadme " + @"""" + tempREADMEname + @"""");
                }
                if (!InstallerDefaultIcon)
                {
                    iss.WriteLine(@"#define ZennoNiaIcon " + @"""" + @"InstallIcon.ico" + @"""");
                }
                // The template text is appended unchanged, after all the defines above.
                iss.Write(InstallerTemplate);
                iss.Close();
            }
            catch { return; }

            try
            {
                // Created last, after the script. The dialog reports success only if this folder
                // can be made.
                Directory.CreateDirectory(tempdir + @"\Effect");
            }
            catch
            {
                return;
            }


            // Success leaves tempdir, outputname and outputdirectory holding this run's values in
            // the public fields.
            this.DialogResult = true;
            Close();
        }
        /// <summary>
        /// Copies an embedded resource to a file, creating the destination folder first if needed.
        /// FileMode.Create replaces any existing file. Returns false on any exception, including a
        /// missing resource, where the null stream fails at its first use.
        /// </summary>
        private bool ResourceToDisk(string respath, string destpath)
        {
            try
            {
                string destdir = Path.GetDirectoryName(destpath);
                if (!Directory.Exists(destdir))
                {
                    Directory.CreateDirectory(destdir);
                }
                // The whole resource is read into one buffer sized from the stream's length and
                // then written out in a single call.
                Stream inputstream = Assembly.GetExecutingAssembly().GetManifestResourceStream(respath);
                byte[] buffer = new byte[inputstream.Length];
                inputstream.Read(buffer, 0, (int)inputstream.Length);
                FileStream FileOut = new FileStream(destpath, FileMode.Create);
                FileOut.Write(buffer, 0, (int)inputstream.Length);
                FileOut.Close();
            }
            catch { return false; }
            return true;
        }
        private void InstallerWindow_Closing(object sender, CancelEventArgs e)
        {
            UserHandler.GetUserHandler().SetAttribute(@"InstallerCompanyName", InstallerCompanyName, MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute(@"InstallerURL", InstallerURL, MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute(@"InstallerCopyright", InstallerCopyright, MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute(@"InstallerEULA", InstallerEULA, MODULESETTINGS, false);
            // Flags are stored through bool.ToString as "True"/"False", which bool.TryParse in the
            // constructor reads back.
            UserHandler.GetUserHandler().SetAttribute(@"InstallerDefaultEULA", InstallerDefaultEULA.ToString(), MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute(@"InstallerBackground", InstallerBackground, MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute(@"InstallerDefaultBackground", InstallerDefaultBackground.ToString(), MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute(@"InstallerIcon", InstallerIcon, MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute(@"InstallerDefaultIcon", InstallerDefaultIcon.ToString(), MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute(@"InstallerReadMe", InstallerReadMe, MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute(@"InstallerDefaultReadMe", InstallerDefaultReadMe.ToString(), MODULESETTINGS, false);

            UserHandler.GetUserHandler().SetAttribute(@"InstallerOutputDir", outputdirectory, MODULESETTINGS, false);

            // Entries are stored under consecutive indices from 0, matching the constructor's
            // scan, which stops at the first missing key.
            for (int i = 0; i < MRUeula.Count; i++)
            {
                UserHandler.GetUserHandler().SetAttribute(@"RecentEula" + i.ToString(), MRUeula[i], MODULESETTINGS, false);
            }
            for (int i = 0; i < MRUbackground.Count; i++)
            {
                UserHandler.GetUserHandler().SetAttribute(@"RecentBackground" + i.ToString(), MRUbackground[i], MODULESETTINGS, false);
            }
            for (int i = 0; i < MRUreadme.Count; i++)
            {
                UserHandler.GetUserHandler().SetAttribute(@"RecentReadme" + i.ToString(), MRUreadme[i], MODULESETTINGS, false);
            }
            for (int i = 0; i < MRUicon.Count; i++)
            {
                UserHandler.GetUserHandler().SetAttribute(@"RecentIcon" + i.ToString(), MRUicon[i], MODULESETTINGS, false);
            }
            // Called once, after all SetAttribute calls, so the save includes every value written
            // above.
            UserHandler.GetUserHandler().TriggerSaveForExit();
        }
        /// <summary>
        /// Lets the window be moved by dragging wherever this handler is attached.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
