/*
 * Runs a WPF dialog that collects the settings for building an installer: publisher and product
 * names, a URL, and license, readme, icon and background files, each either a chosen file or a
 * built-in default. The constructor restores these values and four recent-file lists from
 * UserHandler attributes under one settings group, and the Closing handler writes them back. Each
 * file slot has a browse handler, a recent-items submenu rebuilt each time it opens, and a reset
 * item, and each of these updates the path property, its Default flag and the menu header together
 * (browse and recent items also update that slot's recent list). Create checks the inputs, copies
 * files and a generated script into a new temp folder, asks where to save the executable, and
 * closes with DialogResult true only when every step succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Components.UI.Config;
using Components.UI.Styles;
using Components.UI.WindowedControls;
using Framework.UI.Graphics;
using Framework.UI.Localization;

namespace Components.UI.Holoset
{
    /// <summary>
    /// Installer.xaml の相互作用ロジック
    /// </summary>
    public partial class Installer : Window
    {
        /// <summary>
        /// Shared static commands. Each has a CanExecute handler that always allows it and an
        /// Executed handler that pastes one fixed text into the TextBox that raised the command.
        /// </summary>
        public static RoutedCommand InsertCopyright = new RoutedCommand();
        public static RoutedCommand InsertTrademark = new RoutedCommand();
        public static RoutedCommand InsertRegisteredTrademark = new RoutedCommand();


        /// <summary>
        /// Always true, so this handler never disables the command; the Executed handler alone
        /// decides whether anything is inserted.
        /// </summary>
        private void InsertCopyrightCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Pastes through the clipboard, so the text goes in through TextBox.Paste at the caret and
        /// replaces any selection. The clipboard keeps the inserted text afterwards. Handled is set
        /// only after a paste, so for any other source the command keeps routing.
        /// </summary>
        private void InsertCopyrightExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.OriginalSource == null) return;
            // This is an exact type comparison, so a control derived from TextBox is rejected here
            // even though the cast on the next line would succeed.
            if (e.OriginalSource.GetType() != typeof(TextBox)) return;
            TextBox target = e.OriginalSource as TextBox;
            if (target is null) { return; }
            // Replaces whatever the user had on the clipboard before the paste.
            Clipboard.SetDataObject("(C)");
            target.Paste();
            e.Handled = true;
        }
     
        /// <summary>
        /// Same as InsertCopyrightCanExecute: always executable.
        /// </summary>
        private void InsertTrademarkCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Same clipboard-and-paste steps as InsertCopyrightExecuted, with a different escaped
        /// character.
        /// </summary>
        private void InsertTrademarkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.OriginalSource == null) return;
            if (e.OriginalSource.GetType() != typeof(TextBox)) return;
            TextBox target = e.OriginalSource as TextBox;
            if (target is null) { return; }
            // The escaped character is put on the clipboard and then pasted.
            Clipboard.SetDataObject("\u2122");
            target.Paste();
            e.Handled = true;
        }

        /// <summary>
        /// Same as InsertCopyrightCanExecute: always executable.
        /// </summary>
        private void InsertRegisteredTrademarkCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Same clipboard-and-paste steps as InsertCopyrightExecuted, with a third escaped
        /// character.
        /// </summary>
        private void InsertRegisteredTrademarkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.OriginalSource == null) return;
            if (e.OriginalSource.GetType() != typeof(TextBox)) return;
            TextBox target = e.OriginalSource as TextBox;
            if (target is null) { return; }
            Clipboard.SetDataObject("\u00AE");
            target.Paste();
            e.Handled = true;
        }



        /// <summary>
        /// Registered under the name "InstallerCompanyName" even though the field is
        /// CompanyNameProperty; bindings use the registered name. DEF_COMPANY_NAME applies until
        /// the constructor loads a saved non-empty value. Create rejects the name if it contains
        /// characters that are invalid in file names.
        /// </summary>
        public static readonly DependencyProperty CompanyNameProperty = DependencyProperty.Register("InstallerCompanyName", typeof(string), typeof(Installer), new PropertyMetadata(DEF_COMPANY_NAME));
        public string InstallerCompanyName
        {
            get { return (string)GetValue(CompanyNameProperty); }
            set { SetValue(CompanyNameProperty, value); }
        }

        /// <summary>
        /// Registered as "InstallerEffectName". It is written into the generated script as both the
        /// application name and the version name.
        /// </summary>
        public static readonly DependencyProperty EffectNameProperty = DependencyProperty.Register("InstallerEffectName", typeof(string), typeof(Installer), new PropertyMetadata(DEF_EFFECT_NAME));
        public string InstallerEffectName
        {
            get { return (string)GetValue(EffectNameProperty); }
            set { SetValue(EffectNameProperty, value); }
        }

        /// <summary>
        /// Written into the generated script as the publisher URL define.
        /// </summary>
        public static readonly DependencyProperty InstallerURLProperty = DependencyProperty.Register("InstallerURL", typeof(string), typeof(Installer), new PropertyMetadata(DEF_URL));
        public string InstallerURL
        {
            get { return (string)GetValue(InstallerURLProperty); }
            set { SetValue(InstallerURLProperty, value); }
        }

        /// <summary>
        /// Loaded and saved with the other settings, but not written into the generated script by
        /// Create.
        /// </summary>
        public static readonly DependencyProperty InstallerCopyrightProperty = DependencyProperty.Register("InstallerCopyright", typeof(string), typeof(Installer), new PropertyMetadata(DEF_COPYRIGHT));
        public string InstallerCopyright
        {
            get { return (string)GetValue(InstallerCopyrightProperty); }
            set { SetValue(InstallerCopyrightProperty, value); }
        }

        /// <summary>
        /// Holds either a full file path or the "None" text. The InstallerDefaultEULA flag decides
        /// which applies when the installer is built.
        /// </summary>
        public static readonly DependencyProperty InstallerEULAProperty = DependencyProperty.Register("InstallerEULA", typeof(string), typeof(Installer), new PropertyMetadata(DEF_EULA));
        public string InstallerEULA
        {
            get { return (string)GetValue(InstallerEULAProperty); }
            set { SetValue(InstallerEULAProperty, value); }
        }

        /// <summary>
        /// When true, Create copies no license file and leaves the license define empty. The reset
        /// menu item sets this to true, and browsing or picking a recent file sets it to false.
        /// </summary>
        public static readonly DependencyProperty InstallerDefaultEULAProperty = DependencyProperty.Register("InstallerDefaultEULA", typeof(bool), typeof(Installer), new PropertyMetadata(true));
        public bool InstallerDefaultEULA
        {
            get { return (bool)GetValue(InstallerDefaultEULAProperty); }
            set { SetValue(InstallerDefaultEULAProperty, value); }
        }

        /// <summary>
        /// Holds a full .bmp path or the word "Default". The paired flag below decides whether this
        /// path or the embedded bitmap is staged.
        /// </summary>
        public static readonly DependencyProperty InstallerBackgroundProperty = DependencyProperty.Register("InstallerBackground", typeof(string), typeof(Installer), new PropertyMetadata(DEF_BKG));
        public string InstallerBackground
        {
            get { return (string)GetValue(InstallerBackgroundProperty); }
            set { SetValue(InstallerBackgroundProperty, value); }
        }

        /// <summary>
        /// When true, Create writes the embedded background resource instead of copying
        /// InstallerBackground.
        /// </summary>
        public static readonly DependencyProperty InstallerDefaultBackgroundProperty = DependencyProperty.Register("InstallerDefaultBackground", typeof(bool), typeof(Installer), new PropertyMetadata(true));
        public bool InstallerDefaultBackground
        {
            get { return (bool)GetValue(InstallerDefaultBackgroundProperty); }
            set { SetValue(InstallerDefaultBackgroundProperty, value); }
        }

        /// <summary>
        /// Holds a full .ico path or the word "Default". Either way, the file is staged as
        /// InstallIcon.ico.
        /// </summary>
        public static readonly DependencyProperty InstallerIconProperty = DependencyProperty.Register("InstallerIcon", typeof(string), typeof(Installer), new PropertyMetadata(DEF_ICON));
        public string InstallerIcon
        {
            get { return (string)GetValue(InstallerIconProperty); }
            set { SetValue(InstallerIconProperty, value); }
        }

        /// <summary>
        /// When true, Create writes the embedded icon resource instead of copying InstallerIcon.
        /// </summary>
        public static readonly DependencyProperty InstallerDefaultIconProperty = DependencyProperty.Register("InstallerDefaultIcon", typeof(bool), typeof(Installer), new PropertyMetadata(true));
        public bool InstallerDefaultIcon
        {
            get { return (bool)GetValue(InstallerDefaultIconProperty); }
            set { SetValue(InstallerDefaultIconProperty, value); }
        }

        /// <summary>
        /// Holds a full readme path or the word "Default". When a file is used, its own file name
        /// becomes the readme define.
        /// </summary>
        public static readonly DependencyProperty InstallerReadMeProperty = DependencyProperty.Register("InstallerReadMe", typeof(string), typeof(Installer), new PropertyMetadata(DEF_README));
        public string InstallerReadMe
        {
            get { return (string)GetValue(InstallerReadMeProperty); }
            set { SetValue(InstallerReadMeProperty, value); }
        }

        /// <summary>
        /// When true, Create writes the embedded readme resource under a fixed file name instead of
        /// copying InstallerReadMe.
        /// </summary>
        public static readonly DependencyProperty InstallerDefaultReadMeProperty = DependencyProperty.Register("InstallerDefaultReadMe", typeof(bool), typeof(Installer), new PropertyMetadata(true));
        public bool InstallerDefaultReadMe
        {
            get { return (bool)GetValue(InstallerDefaultReadMeProperty); }
            set { SetValue(InstallerDefaultReadMeProperty, value); }
        }

        /// <summary>
        /// Collects the keys of every resource set it can open in the executing assembly, for the
        /// current culture.
        /// </summary>
        static List<string> GetResourceNames()
        {
            List<string> resources = new List<string>();

            // Each manifest resource name is tried as a ResourceManager base name. A name that
            // fails to open throws inside the try block, the empty catch skips it, and its keys
            // are left out of the result.
            foreach (string r in System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                System.Resources.ResourceManager rm = new System.Resources.ResourceManager(r, System.Reflection.Assembly.GetExecutingAssembly());
                try
                {
                    // Arguments are culture, createIfNotExists and tryParents, so a missing
                    // culture-specific set falls back to a parent culture.
                    foreach (DictionaryEntry res in rm.GetResourceSet(System.Globalization.CultureInfo.CurrentCulture, true, true))
                        resources.Add((string)res.Key);

                }
                catch { }
                // Releases the sets opened by this manager before the next name is tried.
                rm.ReleaseAllResources();
            }

            // Returns an empty list when no name yields a resource set.
            return resources;
        }

        // MRU lists for source files
        public ObservableCollection<string> MRUeula = new ObservableCollection<string>();
        /// <summary>
        /// Like MRUeula, each list is newest first, capped at MAXMRUinstaller by its Add method,
        /// filled from RecentX0, RecentX1… keys in the constructor, and saved back under the same
        /// keys on close.
        /// </summary>
        public ObservableCollection<string> MRUreadme = new ObservableCollection<string>();
        public ObservableCollection<string> MRUbackground = new ObservableCollection<string>();
        public ObservableCollection<string> MRUicon = new ObservableCollection<string>();

        // This is NOT saved for next session.
        public string LastInstallerDir = string.Empty;


        /// <summary>
        /// Defaults for the dependency properties. The constructor compares the "None" and
        /// "Default" values case-insensitively, together with "select file", to reset stored
        /// values.
        /// </summary>
        private const string DEF_COMPANY_NAME = "My Company";
        private const string DEF_EFFECT_NAME = "My LiveSet";
        private const string DEF_URL = "http://www.zennonia.com/";
        private const string DEF_COPYRIGHT = "Copyright (C)2011-2026 ZennoNia, Inc. All Rights Reserved";
        private const string DEF_EULA = "None";
        private const string DEF_BKG = "Default";
        private const string DEF_ICON = "Default";
        private const string DEF_README = "Default";

        /// <summary>
        /// Upper bound on each recent list. Adding a seventh entry drops the oldest one.
        /// </summary>
        private const int MAXMRUinstaller = 6;
        /// <summary>
        /// Settings group passed with every UserHandler GetAttribute and SetAttribute call in this
        /// window.
        /// </summary>
        private const string MODULESETTINGS = "LiveSet_Artisan_Settings";

        /// <summary>
        /// Prefix for embedded resource names. A resource name is this prefix, a dot and the file
        /// name, for example the installation template read in the constructor.
        /// </summary>
        private const string RESOURCELOCATION = "VSE.Resources";
        /// <summary>
        /// Relative folder passed into the generated script as a define. Nothing else here uses it.
        /// </summary>
        private const string EFFECTLOCATION = @"Effects\LiveSets";

        /// <summary>
        /// Script body read once in the constructor and appended after the defines by Create. It
        /// stays empty if the embedded stream has no content.
        /// </summary>
        private string InstallerTemplate = string.Empty;
        /// <summary>
        /// Set by Create to a new GUID-named folder under the system temp path. After a successful
        /// Create, this folder holds every staged file and the script.
        /// </summary>
        public string tempdir = string.Empty;
        /// <summary>
        /// After a save, this holds the chosen file name without its .exe extension.
        /// </summary>
        public string outputname = "Installer.exe";
        /// <summary>
        /// Starting folder for the save dialog. It is replaced by the saved InstallerOutputDir
        /// value, and then by the folder picked in each save.
        /// </summary>
        public string outputdirectory = @"c:\temp";
        /// <summary>
        /// Order matters: the template is read first, then the recent lists, then the saved values,
        /// and the menu headers are set last from the final property values.
        /// </summary>
        public Installer()
        {
            this.InitializeComponent();
            // Starts a window drag only while the left button is actually down, because DragMove
            // throws otherwise.
            TitleBar.MouseDown += (d, e) => { if (e.ChangedButton == MouseButton.Left && e.LeftButton == MouseButtonState.Pressed) this.DragMove(); };

            // load instalation script template
            try
            {
                // If the resource is missing, GetManifestResourceStream returns null and the
                // StreamReader constructor throws. The catch then closes the window, but the rest
                // of the constructor still runs.
                StreamReader sr = new StreamReader(System.Windows.Application.ResourceAssembly.GetManifestResourceStream(RESOURCELOCATION + ".InstallerTemplate.iss"));
                // Peek returns -1 for an empty stream, which leaves InstallerTemplate empty.
                if (sr.Peek() != -1)
                {
                    InstallerTemplate = sr.ReadToEnd();
                }
            }
            catch
            {
                this.Close();
            }
            #region setup MRU lists



            // Reads RecentEula0, RecentEula1 and so on until a key is missing or empty. Paths that
            // no longer exist are skipped but the counter still advances. Example: if 0 exists, 1
            // was deleted, 2 exists and 3 is empty, the list holds the entries from 0 and 2.
            int ordinal = 0;
            bool notdone = true;
            while (notdone)
            {
                string element = UserHandler.GetUserHandler().GetAttribute("RecentEula" + ordinal.ToString(), MODULESETTINGS);
                if (element == null || element == string.Empty)
                {
                    notdone = false;
                    continue;
                }
                if (System.IO.File.Exists(element))
                {
                    // The path is rebuilt as directory, backslash and file name before the
                    // duplicate check, so the list holds that form of each path.
                    element = System.IO.Path.GetDirectoryName(element) + @"\" + System.IO.Path.GetFileName(element);
                    if (!MRUeula.Contains(element))
                        MRUeula.Add(element);
                }
                ordinal++;
            }


            // Same scan over the RecentReadme keys.
            ordinal = 0;
            notdone = true;
            while (notdone)
            {
                string element = UserHandler.GetUserHandler().GetAttribute("RecentReadme" + ordinal.ToString(), MODULESETTINGS);
                if (element == null || element == string.Empty)
                {
                    notdone = false;
                    continue;
                }
                if (System.IO.File.Exists(element))
                {
                    element = System.IO.Path.GetDirectoryName(element) + @"\" + System.IO.Path.GetFileName(element);
                    if (!MRUreadme.Contains(element))
                        MRUreadme.Add(element);
                }
                ordinal++;
            }

            // Same scan over the RecentBackground keys.
            ordinal = 0;
            notdone = true;
            while (notdone)
            {
                string element = UserHandler.GetUserHandler().GetAttribute("RecentBackground" + ordinal.ToString(), MODULESETTINGS);
                if (element == null || element == string.Empty)
                {
                    notdone = false;
                    continue;
                }
                if (System.IO.File.Exists(element))
                {
                    element = System.IO.Path.GetDirectoryName(element) + @"\" + System.IO.Path.GetFileName(element);
                    if (!MRUbackground.Contains(element))
                        MRUbackground.Add(element);
                }
                ordinal++;
            }

            // Same scan over the RecentIcon keys.
            ordinal = 0;
            notdone = true;
            while (notdone)
            {
                string element = UserHandler.GetUserHandler().GetAttribute("RecentIcon" + ordinal.ToString(), MODULESETTINGS);
                if (element == null || element == string.Empty)
                {
                    notdone = false;
                    continue;
                }
                if (System.IO.File.Exists(element))
                {
                    element = System.IO.Path.GetDirectoryName(element) + @"\" + System.IO.Path.GetFileName(element);
                    if (!MRUicon.Contains(element))
                        MRUicon.Add(element);
                }
                ordinal++;
            }


            #endregion
            #region load defaults

            // Each saved string replaces the registered default only when it is non-empty, so a
            // missing key keeps the default.
            string val = UserHandler.GetUserHandler().GetAttribute("InstallerCompanyName", MODULESETTINGS);
            if (!string.IsNullOrEmpty(val)) InstallerCompanyName = val;

            val = UserHandler.GetUserHandler().GetAttribute("InstallerEffectName", MODULESETTINGS);
            if (!string.IsNullOrEmpty(val)) InstallerEffectName = val;

            val = UserHandler.GetUserHandler().GetAttribute("InstallerURL", MODULESETTINGS);
            if (!string.IsNullOrEmpty(val)) InstallerURL = val;

            val = UserHandler.GetUserHandler().GetAttribute("InstallerCopyright", MODULESETTINGS);
            if (!string.IsNullOrEmpty(val)) InstallerCopyright = val;

            val = UserHandler.GetUserHandler().GetAttribute("InstallerEULA", MODULESETTINGS);
            if (!string.IsNullOrEmpty(val)) InstallerEULA = val;

            val = UserHandler.GetUserHandler().GetAttribute("InstallerBackground", MODULESETTINGS);
            if (!string.IsNullOrEmpty(val)) InstallerBackground = val;

            val = UserHandler.GetUserHandler().GetAttribute("InstallerIcon", MODULESETTINGS);
            if (!string.IsNullOrEmpty(val)) InstallerIcon = val;

            val = UserHandler.GetUserHandler().GetAttribute("InstallerReadMe", MODULESETTINGS);
            if (!string.IsNullOrEmpty(val)) InstallerReadMe = val;

            // A saved "None" or "select file" in any letter case is reset to DEF_EULA. Example:
            // "SELECT FILE" becomes "None".
            if (InstallerEULA.ToLower() == "none" || InstallerEULA.ToLower() == "select file")
                InstallerEULA = DEF_EULA;

            bool defres = false;
            // Each flag keeps its default of true unless the saved text parses as a boolean.
            // defres is reused for the parses that follow.
            if (bool.TryParse(UserHandler.GetUserHandler().GetAttribute("InstallerDefaultEULA", MODULESETTINGS), out defres))
                InstallerDefaultEULA = defres;

            // A saved "default" or "select file" in any letter case becomes "Default". The next
            // two blocks do the same for the icon and the readme.
            if (InstallerBackground.ToLower() == "default" || InstallerBackground.ToLower() == "select file")
                InstallerBackground = "Default";
            if (bool.TryParse(UserHandler.GetUserHandler().GetAttribute("InstallerDefaultBackground", MODULESETTINGS), out defres))
                InstallerDefaultBackground = defres;

            if (InstallerIcon.ToLower() == "default" || InstallerIcon.ToLower() == "select file")
                InstallerIcon = "Default";
            if (bool.TryParse(UserHandler.GetUserHandler().GetAttribute("InstallerDefaultIcon", MODULESETTINGS), out defres))
                InstallerDefaultIcon = defres;

            if (InstallerReadMe.ToLower() == "default" || InstallerReadMe.ToLower() == "select file")
                InstallerReadMe = "Default";
            if (bool.TryParse(UserHandler.GetUserHandler().GetAttribute("InstallerDefaultReadMe", MODULESETTINGS), out defres))
                InstallerDefaultReadMe = defres;

            // Restores the last folder chosen in the save dialog.
            val = UserHandler.GetUserHandler().GetAttribute("InstallerOutputDir", MODULESETTINGS);
            if (!string.IsNullOrEmpty(val)) outputdirectory = val;

            // At startup the headers show the full stored value. The browse and recent handlers
            // later show only the file name.
            EulaFileMenu.Header = InstallerEULA;
            BackgroundFileMenu.Header = InstallerBackground;
            IconFileMenu.Header = InstallerIcon;
            ReadmeFileMenu.Header = InstallerReadMe;

            #endregion
        }

        /// <summary>
        /// Add File to MRU eula list
        /// </summary>
        /// <param name="filename">File path</param>
        public void AddMRUeula(string filename)
        {
            // Removes the path if it is already listed, then inserts it at the front, so repeated
            // picks never duplicate. Example: with six entries and a new path, the insert makes
            // seven and the loop drops the last.
            if (MRUeula.Contains(filename)) MRUeula.Remove(filename);
            MRUeula.Insert(0, filename);
            while (MRUeula.Count > MAXMRUinstaller) MRUeula.Remove(MRUeula.Last<string>());

        }

        /// <summary>
        /// Add File to MRU readme list
        /// </summary>
        /// <param name="filename">File path</param>
        public void AddMRUreadme(string filename)
        {
            // Same move-to-front and trimming as AddMRUeula, for the readme list.
            if (MRUreadme.Contains(filename)) MRUreadme.Remove(filename);
            MRUreadme.Insert(0, filename);
            while (MRUreadme.Count > MAXMRUinstaller) MRUreadme.Remove(MRUreadme.Last<string>());

        }

        /// <summary>
        /// Add File to MRU background list
        /// </summary>
        /// <param name="filename">File path</param>
        public void AddMRUbackground(string filename)
        {
            // Same move-to-front and trimming as AddMRUeula, for the background list.
            if (MRUbackground.Contains(filename)) MRUbackground.Remove(filename);
            MRUbackground.Insert(0, filename);
            while (MRUbackground.Count > MAXMRUinstaller) MRUbackground.Remove(MRUbackground.Last<string>());
        }

        /// <summary>
        /// Add File to MRU icon list
        /// </summary>
        /// <param name="filename">File path</param>
        public void AddMRUicon(string filename)
        {
            // Same move-to-front and trimming as AddMRUeula, for the icon list.
            if (MRUicon.Contains(filename)) MRUicon.Remove(filename);
            MRUicon.Insert(0, filename);
            while (MRUicon.Count > MAXMRUinstaller) MRUicon.Remove(MRUicon.Last<string>());
        }

        /// <summary>
        /// Menu click handler for the license slot. Only the item named EulaNoneItem changes
        /// anything, and any other item leaves the selection as it is.
        /// </summary>
        private void EulaFileClick(object sender, RoutedEventArgs e)
        {
            MenuItem source = sender as MenuItem;
            if (source is null) { return; }
            // Resets the path text and the header, and sets the flag to true so Create stages no
            // license file.
            if (source.Name == "EulaNoneItem")
            {
                InstallerEULA = DEF_EULA;
                EulaFileMenu.Header = InstallerEULA;
                InstallerDefaultEULA = true;
                return;
            }


        }

        /// <summary>
        /// Background counterpart of EulaFileClick. Only BackgroundDefaultItem is acted on, and it
        /// switches back to the embedded bitmap.
        /// </summary>
        private void BackgroundFileClick(object sender, RoutedEventArgs e)
        {
            MenuItem source = sender as MenuItem;
            if (source is null) { return; }
            if (source.Name == "BackgroundDefaultItem")
            {
                InstallerBackground = "Default";
                BackgroundFileMenu.Header = InstallerBackground;
                InstallerDefaultBackground = true;
                return;
            }


        }

        /// <summary>
        /// Readme counterpart of EulaFileClick. Only ReadmeDefaultItem is acted on, and it switches
        /// back to the embedded readme.
        /// </summary>
        private void ReadmeFileClick(object sender, RoutedEventArgs e)
        {
            MenuItem source = sender as MenuItem;
            if (source is null) { return; }
            if (source.Name == "ReadmeDefaultItem")
            {
                InstallerReadMe = "Default";
                ReadmeFileMenu.Header = InstallerReadMe;
                InstallerDefaultReadMe = true;
                return;
            }


        }

        /// <summary>
        /// Icon counterpart of EulaFileClick. Only IconDefaultItem is acted on, and it switches
        /// back to the embedded icon.
        /// </summary>
        private void IconFileClick(object sender, RoutedEventArgs e)
        {
            MenuItem source = sender as MenuItem;
            if (source is null) { return; }
            if (source.Name == "IconDefaultItem")
            {
                InstallerIcon = "Default";
                IconFileMenu.Header = InstallerIcon;
                InstallerDefaultIcon = true;
                return;
            }

        }

        /// <summary>
        /// Pop up file browser for eula file path
        /// </summary>
        /// <param name="sender">Object sending message</param>
        /// <param name="e">Message data</param>
        private void EulaBrowseClick(object sender, RoutedEventArgs e)
        {
            // Each pair is a display label and a pattern, separated by "|".
            string filter = "Rich Text Files|*.rtf" + "|Text Files|*.txt";
            // The chosen paths arrive through this callback. With an empty list the current
            // selection is kept. The override cursor is cleared either way.
            Action<List<string>> afterClick = delegate (List<string> files)
            {
                if (files.Count > 0)
                {
                    // Only the first path is used. The property keeps the full path, the header
                    // shows just the file name, and the flag is cleared so Create copies this
                    // file.
                    InstallerEULA = files.First<string>();
                    InstallerDefaultEULA = false;
                    AddMRUeula(InstallerEULA);
                    EulaFileMenu.Header = System.IO.Path.GetFileName(InstallerEULA);
                }

                // set cursor back to normal
                Mouse.OverrideCursor = null;

            };

            // Opens the file dialog with this window as its owner. The selection is handled in
            // afterClick, not here.
            Win32OpenFileDialogUtil.ShowOpenFileDialog("Open", null, filter, false, afterClick, null, this);
        }

        /// <summary>
        /// Pop up file browser for ReadMe file path
        /// </summary>
        /// <param name="sender">Object sending message</param>
        /// <param name="e">Message data</param>
        private void ReadmeBrowseClick(object sender, RoutedEventArgs e)
        {
            // Same flow as EulaBrowseClick, with the readme property, flag and list.
            string filter = "Rich Text Files|*.rtf" + "|Text Files|*.txt";
            Action<List<string>> afterClick = delegate (List<string> files)
            {
                if (files.Count > 0)
                {
                    InstallerReadMe = files.First<string>();
                    InstallerDefaultReadMe = false;
                    AddMRUreadme(InstallerReadMe);
                    ReadmeFileMenu.Header = System.IO.Path.GetFileName(InstallerReadMe);



                }
                // set cursor back to normal
                Mouse.OverrideCursor = null;

            };

            Win32OpenFileDialogUtil.ShowOpenFileDialog("Open", null, filter, false, afterClick, null, this);

        }

        /// <summary>
        /// Pop up file browser for Icon file path
        /// </summary>
        /// <param name="sender">Object sending message</param>
        /// <param name="e">Message data</param>
        private void IconBrowseClick(object sender, RoutedEventArgs e)
        {
            // Same flow as EulaBrowseClick, limited to .ico files.
            string filter = "Icon Files|*.ico";
            Action<List<string>> afterClick = delegate (List<string> files)
            {
                if (files.Count > 0)
                {
                    InstallerIcon = files.First<string>();
                    InstallerDefaultIcon = false;
                    AddMRUicon(InstallerIcon);
                    IconFileMenu.Header = System.IO.Path.GetFileName(InstallerIcon);
                }
                // set cursor back to normal
                Mouse.OverrideCursor = null;

            };

            Win32OpenFileDialogUtil.ShowOpenFileDialog("Open", null, filter, false, afterClick, null, this);
        }

        /// <summary>
        /// Pop up file browser for Background file path
        /// </summary>
        /// <param name="sender">Object sending message</param>
        /// <param name="e">Message data</param>
        private void BackgroundBrowseClick(object sender, RoutedEventArgs e)
        {
            // Same flow as EulaBrowseClick, limited to .bmp files.
            string filter = "Bitmap Image|*.bmp";
            Action<List<string>> afterClick = delegate (List<string> files)
            {
                if (files.Count > 0)
                {
                    InstallerBackground = files.First<string>();
                    InstallerDefaultBackground = false;
                    AddMRUbackground(InstallerBackground);
                    BackgroundFileMenu.Header = System.IO.Path.GetFileName(InstallerBackground);
                }
                // set cursor back to normal
                Mouse.OverrideCursor = null;

            };

            Win32OpenFileDialogUtil.ShowOpenFileDialog("Open", null, filter, false, afterClick, null, this);
        }



        /// <summary>
        /// Handles an item from the recent-license submenu. The item's Tag holds the full path set
        /// in EulaRecentMenu_SubmenuOpened. Re-adding the path moves it to the top of the list. The
        /// file's existence is checked only later, in Create.
        /// </summary>
        private void EulaRecentMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem source = sender as MenuItem;
            if (source is null) { return; }
            if (source.Tag is not null && source.Tag as string != string.Empty)
            {
                InstallerEULA = source.Tag as string;
                InstallerDefaultEULA = false;
                AddMRUeula(InstallerEULA);
                EulaFileMenu.Header = System.IO.Path.GetFileName(InstallerEULA);
            }
        }
        /// <summary>
        /// Background counterpart of EulaRecentMenu_Click.
        /// </summary>
        private void BackgroundRecentMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem source = sender as MenuItem;
            if (source is null) { return; }
            if (source.Tag is not null && source.Tag as string != string.Empty)
            {
                InstallerBackground = source.Tag as string;
                InstallerDefaultBackground = false;
                AddMRUbackground(InstallerBackground);
                BackgroundFileMenu.Header = System.IO.Path.GetFileName(InstallerBackground);
            }
        }
        /// <summary>
        /// Icon counterpart of EulaRecentMenu_Click.
        /// </summary>
        private void IconRecentMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem source = sender as MenuItem;
            if (source is null) { return; }
            if (source.Tag is not null && source.Tag as string != string.Empty)
            {
                InstallerIcon = source.Tag as string;
                InstallerDefaultIcon = false;
                AddMRUicon(InstallerIcon);
                IconFileMenu.Header = System.IO.Path.GetFileName(InstallerIcon);
            }
        }
        /// <summary>
        /// Readme counterpart of EulaRecentMenu_Click.
        /// </summary>
        private void ReadmeRecentMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem source = sender as MenuItem;
            if (source is null) { return; }
            if (source.Tag is not null && source.Tag as string != string.Empty)
            {
                InstallerReadMe = source.Tag as string;
                InstallerDefaultReadMe = false;
                AddMRUreadme(InstallerReadMe);
                ReadmeFileMenu.Header = System.IO.Path.GetFileName(InstallerReadMe);
            }
        }



        /// <summary>
        /// Rebuilds the submenu on every opening, so it always reflects the current MRUeula order.
        /// An empty list shows one disabled placeholder item with localized text.
        /// </summary>
        private void EulaRecentMenu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            MenuItem source = sender as MenuItem;
            if (source is null) { return; }
            source.Items.Clear();
            if (MRUeula.Count < 1)
            {
                MenuItem item = new MenuItem();
                item.Header = LocalizedString.GetStringResource("NoRecentItems");
                item.IsEnabled = false;
                source.Items.Add(item);
                return;
            }
            foreach (string element in MRUeula)
            {
                // The header is made of the grandparent folder, the parent folder and the file
                // name without extension. Example: C:\Docs\Legal\eula.rtf gives "Docs\Legal\eula".
                // Because the extension is stripped from folder names too, a folder "v1.2" shows
                // as "v1".
                string explicitpath = System.IO.Path.GetDirectoryName(element);
                string name = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetDirectoryName(element));
                string buttname = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetDirectoryName(explicitpath));
                string file = System.IO.Path.GetFileNameWithoutExtension(element);

                MenuItem item = new MenuItem();
                item.Header = buttname + "\\" + name + "\\" + file;
                // The full path is kept in Tag for EulaRecentMenu_Click, since the header is
                // shortened.
                item.Tag = element;
                item.Click += EulaRecentMenu_Click;
                source.Items.Add(item);
            }
        }

        /// <summary>
        /// Same rebuild as EulaRecentMenu_SubmenuOpened, over MRUbackground.
        /// </summary>
        private void BackgroundRecentMenu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            MenuItem source = sender as MenuItem;
            if (source is null) { return; }
            source.Items.Clear();
            if (MRUbackground.Count < 1)
            {
                MenuItem item = new MenuItem();
                item.Header = LocalizedString.GetStringResource("NoRecentItems");
                item.IsEnabled = false;
                source.Items.Add(item);
                return;
            }
            foreach (string element in MRUbackground)
            {

                string explicitpath = System.IO.Path.GetDirectoryName(element);
                string name = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetDirectoryName(element));
                string buttname = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetDirectoryName(explicitpath));
                string file = System.IO.Path.GetFileNameWithoutExtension(element);

                MenuItem item = new MenuItem();
                item.Header = buttname + "\\" + name + "\\" + file;
                item.Tag = element;
                item.Click += BackgroundRecentMenu_Click;
                source.Items.Add(item);
            }
        }
        /// <summary>
        /// Same rebuild as EulaRecentMenu_SubmenuOpened, over MRUicon.
        /// </summary>
        private void IconRecentMenu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            MenuItem source = sender as MenuItem;
            if (source is null) { return; }
            source.Items.Clear();
            if (MRUicon.Count < 1)
            {
                MenuItem item = new MenuItem();
                item.Header = LocalizedString.GetStringResource("NoRecentItems");
                item.IsEnabled = false;
                source.Items.Add(item);
                return;
            }
            foreach (string element in MRUicon)
            {
                string explicitpath = System.IO.Path.GetDirectoryName(element);
                string name = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetDirectoryName(element));
                string buttname = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetDirectoryName(explicitpath));
                string file = System.IO.Path.GetFileNameWithoutExtension(element);

                MenuItem item = new MenuItem();
                item.Header = buttname + "\\" + name + "\\" + file;
                item.Tag = element;
                item.Click += IconRecentMenu_Click;
                source.Items.Add(item);
            }
        }
        /// <summary>
        /// Same rebuild as EulaRecentMenu_SubmenuOpened, over MRUreadme.
        /// </summary>
        private void ReadmeRecentMenu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            MenuItem source = sender as MenuItem;
            if (source is null) { return; }
            source.Items.Clear();
            if (MRUreadme.Count < 1)
            {
                MenuItem item = new MenuItem();
                item.Header = LocalizedString.GetStringResource("NoRecentItems");
                item.IsEnabled = false;
                source.Items.Add(item);
                return;
            }
            foreach (string element in MRUreadme)
            {
                string explicitpath = System.IO.Path.GetDirectoryName(element);
                string name = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetDirectoryName(element));
                string buttname = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetDirectoryName(explicitpath));
                string file = System.IO.Path.GetFileNameWithoutExtension(element);

                MenuItem item = new MenuItem();
                item.Header = buttname + "\\" + name + "\\" + file;
                item.Tag = element;
                item.Click += ReadmeRecentMenu_Click;
                source.Items.Add(item);
            }
        }

        /// <summary>
        /// Close button. The result is false, and the Closing handler still saves the current
        /// settings.
        /// </summary>
        private void X_Gadget_Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }


        /// <summary>
        /// Builds the staging folder step by step. Any failure returns early with the window still
        /// open and DialogResult unset. A check that fails shows a dialog first, while a failed
        /// file operation returns without a message.
        /// </summary>
        private void Create_Button_Click(object sender, RoutedEventArgs e)
        {
            // Check file name validity
            if (InstallerCompanyName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                // Error dialogs are centered on the primary display's current mode, not on this
                // window. Example: Left 0, Width 1920 and a dialog 400 wide gives Left 760.
                OKDialog namecrit = new OKDialog();
                namecrit.Dialog_Title.Content = LocalizedString.GetStringResource("InvalidCharacters");
                namecrit.Dialog_Message.Text = LocalizedString.GetStringResource("CompanyNameMustBeAValidFilenamePeriod");
                namecrit.Owner = this;
                namecrit.WindowStartupLocation = WindowStartupLocation.Manual;
                DisplayMode currentMode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                namecrit.Left = currentMode.Left + currentMode.Width / 2 - namecrit.Width / 2;
                namecrit.Top = currentMode.Top + currentMode.Height / 2 - namecrit.Height / 2;
                namecrit.ShowDialog();
                return;
            }

            // create temp locations
            tempdir = System.IO.Path.GetTempPath() + @"\" + Guid.NewGuid().ToString();
            // A new GUID makes an existing folder unlikely. If one does exist it is deleted along
            // with its contents, and a failed delete is ignored.
            if (Directory.Exists(tempdir))
            {
                try
                {
                    Directory.Delete(tempdir, true);
                }
                catch { }
            }
            // If the folder cannot be created, the build stops silently.
            if (!Directory.Exists(tempdir))
            {
                try
                {
                    Directory.CreateDirectory(tempdir);
                }
                catch { return; }
            }
            // copy source files to the temp location if specified
            string license = "";
            // license stays empty when the default flag is set, so the license define in the
            // script is an empty string.
            if (!InstallerDefaultEULA)
            {
                license = System.IO.Path.GetFileName(InstallerEULA);
                if (!System.IO.File.Exists(InstallerEULA))
                {
                    OKDialog namecrit = new OKDialog();
                    namecrit.Dialog_Title.Content = LocalizedString.GetStringResource("MissingLicenseFilePeriod");
                    namecrit.Dialog_Message.Text = LocalizedString.GetStringResource("LicenseFileNotFoundPeriod");
                    namecrit.Owner = this;
                    namecrit.WindowStartupLocation = WindowStartupLocation.Manual;
                    DisplayMode currentMode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                    namecrit.Left = currentMode.Left + currentMode.Width / 2 - namecrit.Width / 2;
                    namecrit.Top = currentMode.Top + currentMode.Height / 2 - namecrit.Height / 2;
                    namecrit.ShowDialog();
                    return;
                }
                try
                {
                    // Copies under the file's own name, overwriting any file of that name already
                    // in the folder.
                    System.IO.File.Copy(InstallerEULA, tempdir + "\\" + license, true);
                }
                catch { return; }
            }
            // The default readme is written from an embedded resource whose name differs from this
            // target file name. A chosen readme keeps its own name instead.
            string readme = "ZennoNiaAnimationStoreReadme.rtf";
            if (InstallerDefaultReadMe)
            {
                if (!ResourceToDisk(RESOURCELOCATION + ".ZennoNiaVirtualSetReadme.rtf", tempdir + "\\" + readme))
                {
                    return;
                }
            }
            else
            {
                readme = System.IO.Path.GetFileName(InstallerReadMe);
                if (!System.IO.File.Exists(InstallerReadMe))
                {
                    OKDialog namecrit = new OKDialog();
                    namecrit.Dialog_Title.Content = LocalizedString.GetStringResource("MissingReadmeFilePeriod");
                    namecrit.Dialog_Message.Text = LocalizedString.GetStringResource("ReadMeFileNotFoundPeriod");
                    namecrit.Owner = this;
                    namecrit.WindowStartupLocation = WindowStartupLocation.Manual;
                    DisplayMode currentMode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                    namecrit.Left = currentMode.Left + currentMode.Width / 2 - namecrit.Width / 2;
                    namecrit.Top = currentMode.Top + currentMode.Height / 2 - namecrit.Height / 2;
                    namecrit.ShowDialog();
                    return;
                }
                try
                {
                    System.IO.File.Copy(InstallerReadMe, tempdir + "\\" + readme, true);
                }
                catch { return; }
            }
            // The icon is staged as InstallIcon.ico whichever source is used, matching the icon
            // define written later in the script.
            if (InstallerDefaultIcon)
            {
                if (!ResourceToDisk(RESOURCELOCATION + @".DefaultInstallIcon.ico", tempdir + "\\InstallIcon.ico"))
                {
                    return;
                }
            }
            else
            {
                if (!System.IO.File.Exists(InstallerIcon))
                {
                    OKDialog namecrit = new OKDialog();
                    namecrit.Dialog_Title.Content = LocalizedString.GetStringResource("MissingIconFilePeriod");
                    namecrit.Dialog_Message.Text = LocalizedString.GetStringResource("IconFileNotFoundPeriod");
                    namecrit.Owner = this;
                    namecrit.WindowStartupLocation = WindowStartupLocation.Manual;
                    DisplayMode currentMode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                    namecrit.Left = currentMode.Left + currentMode.Width / 2 - namecrit.Width / 2;
                    namecrit.Top = currentMode.Top + currentMode.Height / 2 - namecrit.Height / 2;
                    namecrit.ShowDialog();
                    return;
                }
                try
                {
                    System.IO.File.Copy(InstallerIcon, tempdir + "\\InstallIcon.ico", true);
                }
                catch { return; }
            }
            // The background is staged as InstallerBackground.bmp whichever source is used.
            if (InstallerDefaultBackground)
            {
                if (!ResourceToDisk(RESOURCELOCATION + @".InstallerBackground.bmp", tempdir + "\\InstallerBackground.bmp"))
                {
                    return;
                }
            }
            else
            {
                if (!System.IO.File.Exists(InstallerBackground))
                {
                    OKDialog namecrit = new OKDialog();
                    namecrit.Dialog_Title.Content = LocalizedString.GetStringResource("MissingBackgroundFilePeriod");
                    namecrit.Dialog_Message.Text = LocalizedString.GetStringResource("BackgroundFileNotFoundPeriod");
                    namecrit.Owner = this;
                    namecrit.WindowStartupLocation = WindowStartupLocation.Manual;
                    DisplayMode currentMode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                    namecrit.Left = currentMode.Left + currentMode.Width / 2 - namecrit.Width / 2;
                    namecrit.Top = currentMode.Top + currentMode.Height / 2 - namecrit.Height / 2;
                    namecrit.ShowDialog();
                    return;
                }
                try
                {
                    System.IO.File.Copy(InstallerBackground, tempdir + "\\InstallerBackground.bmp", true);
                }
                catch { return; }
            }

            // where to save the installer exe
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            // Opens in the last output folder. The folder picked here is kept and saved on close.
            dlg.InitialDirectory = outputdirectory;
            dlg.DefaultExt = ".exe";
            dlg.Filter = "Executable Files (.exe)|*.exe";
            bool? result = dlg.ShowDialog();
            // A null or false result means the dialog was cancelled.
            if (result == true)
            {
                string chosen = System.IO.Path.GetFileName(dlg.FileName);
                // Removes a trailing .exe in any letter case. Example: "Setup.EXE" gives "Setup",
                // and "Setup" stays "Setup".
                outputname = chosen.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ? chosen.Substring(0, chosen.Length - 4) : chosen;
                outputdirectory = System.IO.Path.GetDirectoryName(dlg.FileName);
            }
            else
            {
                // Cancelling leaves the staged temp folder in place and the window open.
                return;
            }
            // set init script constants
            try
            {
                // Writes the defines first and then the template text, so the template can use
                // them. Each build gets a new GUID for the application-id define.
                StreamWriter outfile = System.IO.File.CreateText(tempdir + "\\InstallScript.iss");
                outfile.WriteLine("#define ZennoNiaAppName \"" + InstallerEffectName + "\"");
                outfile.WriteLine("#define ZennoNiaMyAppVerName \"" + InstallerEffectName + "\"");
                outfile.WriteLine("#define ZennoNiaAppId_raw \"{" + Guid.NewGuid().ToString() + "}\"");
                outfile.WriteLine("#define ZennoNiaAppPublisher \"" + InstallerCompanyName + "\"");
                outfile.WriteLine("#define ZennoNiaAppURL \"" + InstallerURL + "\"");
                outfile.WriteLine("#define ZennoNiaOutputDir \"" + outputdirectory + "\"");
                outfile.WriteLine("#define ZennoNiaOutputName \"" + outputname + "\"");
                outfile.WriteLine("#define ZennoNiaLicense \"" + license + "\"");
                outfile.WriteLine("#define ZennoNiaReadme \"" + readme + "\"");
                outfile.WriteLine("#define ZennoNiaTCDir \"" + EFFECTLOCATION + "\"");
                outfile.WriteLine("#define ZennoNiaIcon \"" + "InstallIcon.ico" + "\"");
                outfile.Write(InstallerTemplate);
                // If any write throws, the catch returns and the build stops.
                outfile.Close();
            }
            catch { return; }
            // The wizard images always come from embedded resources; they have no user setting.
            if (!ResourceToDisk(RESOURCELOCATION + @".Install_wizard_image.bmp", tempdir + "\\Install_wizard_image.bmp"))
            {
                return;
            }
            if (!ResourceToDisk(RESOURCELOCATION + @".Install_wizard_icon.bmp", tempdir + "\\Install_wizard_icon.bmp"))
            {
                return;
            }
            try
            {
                // An empty Effect subfolder is the last thing staged.
                System.IO.Directory.CreateDirectory(tempdir + "\\Effect");
            }
            catch { return; }

            // The only success path. tempdir, outputname and outputdirectory now describe the
            // staged build.
            DialogResult = true;
            this.Close();

        }



        /// <summary>
        /// Copies one embedded resource to a file. Returns false when the resource is missing or
        /// any step throws, and true otherwise.
        /// </summary>
        private bool ResourceToDisk(string respath, string destpath)
        {
            try
            {
                Byte[] data;
                System.IO.Stream resource = System.Windows.Application.ResourceAssembly.GetManifestResourceStream(respath);
                if (resource == null) return false;
                // The buffer is sized to the whole stream length, so the resource is read in one
                // call and written in one call.
                data = new Byte[resource.Length];
                resource.Read(data, 0, (int)resource.Length);
                // FileMode.Create overwrites an existing file at destpath.
                System.IO.FileStream outfile = new System.IO.FileStream(destpath, FileMode.Create);
                outfile.Write(data, 0, (int)resource.Length);
                outfile.Close();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Runs on every close, whether through Create, the close button or the system. It saves
        /// the current field values and each recent list.
        /// </summary>
        private void InstallerWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // save default values
            UserHandler.GetUserHandler().SetAttribute("InstallerCompanyName", InstallerCompanyName, MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerURL", InstallerURL, MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerCopyright", InstallerCopyright, MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerEULA", InstallerEULA, MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerDefaultEULA", InstallerDefaultEULA.ToString(), MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerBackground", InstallerBackground, MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerDefaultBackground", InstallerDefaultBackground.ToString(), MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerIcon", InstallerIcon, MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerDefaultIcon", InstallerDefaultIcon.ToString(), MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerReadMe", InstallerReadMe, MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerDefaultReadMe", InstallerDefaultReadMe.ToString(), MODULESETTINGS, false);
            UserHandler.GetUserHandler().SetAttribute("InstallerOutputDir", outputdirectory, MODULESETTINGS, false);
            // save MRU lists
            // eula
            for (int i = 0; i < MRUeula.Count; i++)
            {
                // Saved indices follow list order, so the constructor's scan from index 0 restores
                // the newest-first order.
                UserHandler.GetUserHandler().SetAttribute("RecentEula" + i.ToString(), MRUeula[i], MODULESETTINGS, false);
            }
            // background
            for (int i = 0; i < MRUbackground.Count; i++)
            {
                // Same numbering as the license list, under RecentBackground keys.
                UserHandler.GetUserHandler().SetAttribute("RecentBackground" + i.ToString(), MRUbackground[i], MODULESETTINGS, false);
            }
            // readme
            for (int i = 0; i < MRUreadme.Count; i++)
            {
                // Same numbering as the license list, under RecentReadme keys.
                UserHandler.GetUserHandler().SetAttribute("RecentReadme" + i.ToString(), MRUreadme[i], MODULESETTINGS, false);
            }
            // icon
            for (int i = 0; i < MRUicon.Count; i++)
            {
                // Same numbering as the license list, under RecentIcon keys.
                UserHandler.GetUserHandler().SetAttribute("RecentIcon" + i.ToString(), MRUicon[i], MODULESETTINGS, false);
            }
        }

        /// <summary>
        /// Lets the window be dragged from whichever element raises this handler.
        /// </summary>
        void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
