/*
 * Manages a fixed row of numbered memory presets for a dock: it builds the MemPreset list,
 * registers named shortcuts for its save name, and turns UI requests into events, macro shortcut
 * messages and preset file changes. The public Process methods raise the matching event and then
 * send the action under its shortcut name with the preset's list index. The private Handle methods
 * are attached to those shortcut names and raise the same events without sending anything again.
 * Import and export move one preset as a zip of its XML, an optional thumbnail and an icon folder,
 * and a static part reads or writes a config XML under a channeltemplates folder to set
 * GlobalMemPresetFolder.
 */
using Components.UI.Config;
using Components.UI.Shortcuts;
using FrameWork.Versions.Base.CLR;
using Ionic.Zip;
using Framework.UI;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Linq;

namespace Components.UI.VideoControls.PresetDock
{
    /// <summary>
    /// A preset's position in MemPresets is the index carried by every shortcut and change event,
    /// and IndexOf gives -1 for a preset not in the list.
    /// </summary>
    public class MemPresetDockModel : DependencyObject
    {
        #region Private Values

        /// <summary>
        /// Used as the constructor's default preset count.
        /// </summary>
        public const int DefaultNumPresets = 9;

        private string _DefaultThumbUri;
        /// <summary>
        /// Used both as the config file's name on disk and as the root element's name attribute in
        /// CreateIxtezoConfigXmlDocument.
        /// </summary>
        private static readonly string ZALVIRIA_CONFIG_FILENAME = "SelrotoIpSystemsVideoSwitcherConfig.xml";

        /// <summary>
        /// The default accepts every path; ImportPath treats a null validator as a rejection,
        /// because the null-conditional call falls back to false.
        /// </summary>
        public Func<string, bool> MemPresetImportValidateFunk { get; set; } = (path) => { return true; };
        public string DefaultThumbUri
        {
            get { return _DefaultThumbUri; }
            set { _DefaultThumbUri = value; }
        }

        /// <summary>
        /// Preset events pass the MemPreset itself as the sender, so handlers can act on it without
        /// looking it up by index.
        /// </summary>
        public event EventHandler<MemPresetEventArgs> MemPresetSaveRequest;
        public event EventHandler<MemPresetEventArgs> MemPresetLoadRequest;
        public event EventHandler<MemPresetEventArgs> MemPresetRequestDefault;
        public event EventHandler<MemPresetEventArgs> MemPresetGearRequest;
        public event EventHandler<MemPresetEventArgs> MemPresetImportFinished;
        /// <summary>
        /// Raised after a preset's content or name changes, carrying its list index and whether it
        /// was added, updated, removed or renamed.
        /// </summary>
        public event EventHandler<MemPresetChangedEventArgs> MemPresetChanged;

        /// <summary>
        /// Starts empty; the constructor fills it with NumPresets entries.
        /// </summary>
        private List<MemPreset> _MemPresets = new List<MemPreset>();

        // Derived classes need access to the mempresets, otherwise why would we label it a collection
        public List<MemPreset> MemPresets
        {
            get { return _MemPresets; }
            set { _MemPresets = value; }
        }

        /// <summary>
        /// Read only by the constructor's fill loop, so changing it later does not add or remove
        /// presets.
        /// </summary>
        public int NumPresets { get; set; }

        /// <summary>
        /// Saved name, used to generate <see cref="MemPreset"/> xml files
        /// </summary>
        protected string _SaveName;

        /// <summary>
        /// Prefix of the Shortcuts, leave it as null if you want the <see cref="_SaveName"/> to be used as the prefix.
        /// </summary>
        protected string _ShortcutsPrefix;

        public bool IsOrange { get; set;  }
        #endregion

        #region Constructor

          /// <summary>
          /// Runs once per type. GlobalMemPresetFolder stays null unless the
          /// "/features/support_export_to_zalviria" setting is "true" and the channeltemplates folder
          /// already exists.
          /// </summary>
          static MemPresetDockModel()
        {
            // Any value other than the exact lowercase string "true" leaves GlobalMemPresetFolder
            // null.
            if (!FrameWork.Versions.CLR.Access.Setting("/features/support_export_to_zalviria").Equals("true"))
            {
                return;
            }

            // The folder sits at the root of the drive holding the system directory, so with a
            // system directory of C:\Windows\system32 it is C:\channeltemplates.
            var ixtezoFolder = Path.Combine(Path.GetPathRoot(Environment.SystemDirectory), "channeltemplates");
            if (!Directory.Exists(ixtezoFolder))
            {
                return;
            }

            // The file name here has the same value as ZALVIRIA_CONFIG_FILENAME, so this path
            // matches the one WriteToXmlFile writes.
            var virtualBoxConfigPath = Path.Combine(ixtezoFolder, "SelrotoIpSystemsVideoSwitcherConfig.xml");
            if (!System.IO.File.Exists(virtualBoxConfigPath))
            {
                // No Emems exist from Selroto Hardware, Create a default and use it.
                var ememSavePath =  Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Selroto\Emems\";
                // Writes a config that points at this folder, so the next run takes the else
                // branch and reads the path back from the file.
                CreateIxtezoConfigXmlDocument(ememSavePath);
                GlobalMemPresetFolder =  ememSavePath;
            }
            else
            {
                try
                {
                    // Only the first item under Properties is read; its value attribute is the
                    // folder path, and a missing attribute gives an empty string.
                    XElement root = XElement.Load(virtualBoxConfigPath);

                    if (root != null)
                    {
                        XElement property = root.Element("Properties");

                        if (property != null && property.Element("item") != null)
                        {
                            var element = property.Element("item");
                            GlobalMemPresetFolder = element.Attribute("value") != null ? element.Attribute("value").Value : string.Empty;
                        }
                    }
                }
                catch
                {
                    // A file that cannot be loaded or parsed gives an empty string, unlike the
                    // null left by the early returns.
                    GlobalMemPresetFolder = string.Empty;
                }
            }
        }
        public static string GlobalMemPresetFolder { get; set; }
        /// <summary>
        /// presetFactory gets the index and save name; when it is supplied, DefaultThumbUri is not
        /// applied to the presets it returns, so the factory must set any default thumbnail itself.
        /// </summary>
        public MemPresetDockModel(string saveName, string defaultThumbUri, int numPresets = DefaultNumPresets, Func<int, string, MemPreset> presetFactory = null, string shortcutsName = null)
        {
            NumPresets = numPresets;
            _SaveName = saveName;
            _ShortcutsPrefix = shortcutsName;
            _DefaultThumbUri = defaultThumbUri;

            // Shortcut names come from the lowercased prefix, so with no shortcutsName and a save
            // name of "Camera", saving becomes "camera_save_to_emem".
            if (String.IsNullOrEmpty(_ShortcutsPrefix))
            {
                _ShortcutsPrefix = _SaveName;
            }

            int i;
            // Each pass adds a preset only when the list has no entry at index i yet; otherwise it
            // repoints that existing preset at this model's save name.
            for (i = 0; i < NumPresets; ++i)
            {
                if (MemPresets.Count <= i)
                {
                    MemPresets.Add(presetFactory != null ? presetFactory(i, _SaveName) : new MemPreset(i, _SaveName) { DefaultThumbUri = DefaultThumbUri });
                }
                else
                {
                    MemPresets[i].PresetSaveName = _SaveName;
                }

                if (_ShortcutsPrefix != null)
                {
                    // save to memory
                    Shortcuts.Shortcuts.GetShortcuts().AddShortcut(_ShortcutsPrefix.ToLower() + "_save_to_emem", typeof(int), typeof(int));
                    // load from memory
                    Shortcuts.Shortcuts.GetShortcuts().AddShortcut(_ShortcutsPrefix.ToLower() + "_load_from_emem", typeof(int), typeof(int));
                    // restore default
                    Shortcuts.Shortcuts.GetShortcuts().AddShortcut(_ShortcutsPrefix.ToLower() + "_restore_default_emem", typeof(int), typeof(int));
                    // reset
                    Shortcuts.Shortcuts.GetShortcuts().AddShortcut(_ShortcutsPrefix.ToLower() + "_clear_emem", typeof(int), typeof(int));
                    // import
                    Shortcuts.Shortcuts.GetShortcuts().AddDynamicShortcut(_ShortcutsPrefix.ToLower() + "_import_emem");
                    // export
                    Shortcuts.Shortcuts.GetShortcuts().AddDynamicShortcut(_ShortcutsPrefix.ToLower() + "_export_emem");
                    // rename
                    Shortcuts.Shortcuts.GetShortcuts().AddDynamicShortcut(_ShortcutsPrefix.ToLower() + "_rename_emem");

                    // Attaching routes each shortcut back to a Handle method, so a sent or
                    // replayed shortcut reaches this model again.
                    Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(_ShortcutsPrefix.ToLower() + "_save_to_emem", HandleSaveShortcut);
                    Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(_ShortcutsPrefix.ToLower() + "_load_from_emem", HandleLoadShortcut);
                    Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(_ShortcutsPrefix.ToLower() + "_restore_default_emem", HandleRestoreShortcut);
                    Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(_ShortcutsPrefix.ToLower() + "_clear_emem", HandleClearShortcut);
                    Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(_ShortcutsPrefix.ToLower() + "_import_emem", HandleImportShortcut);
                    Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(_ShortcutsPrefix.ToLower() + "_export_emem", HandleExportShortcut);
                    Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(_ShortcutsPrefix.ToLower() + "_rename_emem", HandleRenameShortcut);
                }
            }

            ProductType product = FrameWork.Versions.CLR.Access.ProductType();

            // IsOrange only picks the "Selroto" rather than "Zennonia" label in the import and
            // export file filters.
            IsOrange = (product == ProductType.ZennoNiaIxtezoMiniHWKeyDevice ||
                        product == ProductType.ZennoNiaIxtezoMiniKeyDevice || 
                        product == ProductType.ZennoNiaIxtezoMiniHWKeyAppliance || 
                        product == ProductType.CaltaRelIxtezo2nd_Gen || 
                        product == ProductType.CaltaRelIxtezo2nd_GenHWKey);
        }

        #endregion

        #region Process Requests

        public void ProcessGearRequested(MemPreset memPreset)
        {
            if (memPreset == null)
            {
                return;
            }
            // Only raises the event; nothing is sent as a shortcut and no change event follows.
            MemPresetGearRequest?.Invoke(memPreset, new MemPresetEventArgs(memPreset));
        }

        public void ProcessSaveRequested(MemPreset memPreset)
        {
            if (memPreset == null)
            {
                return;
            }
            // Taken before the save handlers run, because they may create the preset's file and
            // flip HasFile.
            bool emptyInitially = !memPreset.HasFile;

            if (MemPresetSaveRequest != null)
            {
                // Handlers run before the shortcut is sent and before MemPresetChanged, so
                // listeners of the change event see the saved state.
                MemPresetSaveRequest(memPreset, new MemPresetEventArgs(memPreset));
            }

            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(_ShortcutsPrefix.ToLower() + "_save_to_emem", MemPresets.IndexOf(memPreset));
           
            if (MemPresetChanged != null)
            {
                // A preset with no file before the save reports Added; one that already had a file
                // reports Updated.
                MemPresetChanged(memPreset, new MemPresetChangedEventArgs(MemPresets.IndexOf(memPreset), emptyInitially ? MemPresetChangeType.Added : MemPresetChangeType.Updated));
            }
        }

        public void ProcessLoadRequested(MemPreset memPreset)
        {
            if (memPreset == null)
            {
                return;
            }
            if (MemPresetLoadRequest != null)
            {
                MemPresetLoadRequest(memPreset, new MemPresetEventArgs(memPreset));
            }
            // Loading sends the shortcut but raises no MemPresetChanged, since the stored preset
            // is unchanged.
            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(_ShortcutsPrefix.ToLower() + "_load_from_emem", MemPresets.IndexOf(memPreset));
        }
        public void ProcessDefaultRequested(MemPreset memPreset)
        {
            if (memPreset == null)
            {
                return;
            }
            if (MemPresetRequestDefault != null)
            {
                MemPresetRequestDefault(memPreset, new MemPresetEventArgs(memPreset));
            }
            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(_ShortcutsPrefix.ToLower() + "_restore_default_emem", MemPresets.IndexOf(memPreset));
            // The default thumbnail is loaded after the handlers have restored the preset, and the
            // change is reported as Updated.
            memPreset.LoadDefaultThumb();
           
            if (MemPresetChanged != null)
            {
                MemPresetChanged(memPreset, new MemPresetChangedEventArgs(MemPresets.IndexOf(memPreset), MemPresetChangeType.Updated));
            }
        }

        public void ProcessImportRequested(MemPreset memPreset)
        {

            // The last folder used for import or export is kept as a session attribute and shared
            // by both dialogs.
            string directory = SessionHandler.GetSessionHandler().GetAttribute("preset_export_directory");
            // BaseDirectory is assumed to end with a separator, so the result is the application
            // folder followed by "Saved Presets\".
            string defaultDirectory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).FullName.ToString() + "Saved Presets\\";
            if (string.IsNullOrEmpty(directory))
            {
                directory = defaultDirectory;
            }

            try
            {
                // A remembered folder that can no longer be created, for example on a drive that
                // is gone, throws DirectoryNotFoundException and falls back to the default folder.
                Directory.CreateDirectory(directory);
            }
            catch (DirectoryNotFoundException)
            {
                directory = defaultDirectory;
                Directory.CreateDirectory(directory);
            }

            // Taken before ImportPath replaces the files; true makes the change event Updated,
            // false makes it Added.
            bool originalHasFile = memPreset.HasFile;

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = LocalizedString.GetStringResource("ImportPreset");
            ofd.Filter =  $"{(IsOrange ? "Selroto" : "Zennonia")} Saved Preset (*." + "emem)|*.emem";
            ofd.InitialDirectory = directory;

            bool? showDialog = DialogManager.ShowDialogEx<OpenFileDialog>(ofd);
            // The shortcut is sent and the folder remembered only after a confirmed dialog and an
            // ImportPath result of true, which it returns unless the validator rejects the XML.
            if (showDialog != null
                && showDialog.Value
                && ImportPath(ofd.FileName, memPreset, originalHasFile))
            {
                ShortcutEventArgs e = new ShortcutEventArgs();
				// The shortcut carries the chosen file path and list index as named values, which
				// HandleImportShortcut reads back.
				e.SetValue("path", ofd.FileName);
				e.SetValue("index", MemPresets.IndexOf(memPreset));
				e.ShortcutName = _ShortcutsPrefix.ToLower() + "_import_emem";
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(e.ShortcutName, e);
                SessionHandler.GetSessionHandler().SetAttribute("preset_export_directory", Path.GetDirectoryName(ofd.FileName), false);
            }
        }

        public void ProcessExportRequested(MemPreset memPreset)
        {
           	// A preset without a saved XML file cannot be exported, so nothing happens and no
           	// dialog opens.
           	if (!File.Exists(memPreset.SavedXmlFilename))
            {
                return;
            }

            try
            {
                // Writes the display name into the XML as the MemPresetDisplayName attribute,
                // which ImportPath reads back so the name travels with the exported file.
                var xml = XElement.Parse(File.ReadAllText(memPreset.SavedXmlFilename));
                xml.SetAttributeValue("MemPresetDisplayName", memPreset.DisplayName);
                xml.Save(memPreset.SavedXmlFilename);

            }
            catch 
            {
                
            }

            string directory = SessionHandler.GetSessionHandler().GetAttribute("preset_export_directory");
            if (string.IsNullOrEmpty(directory))
            {
                directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).FullName.ToString() + "Saved Presets\\";
            }

            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = LocalizedString.GetStringResource("ExportPreset");
            sfd.DefaultExt = "preset";
            // With save name "Camera", index string "3" and display name "Wide" this gives "Camera
            // - 3 - Wide.emem"; an empty display name gives "Camera - 3.emem".
            sfd.FileName = string.IsNullOrEmpty(memPreset.DisplayName) ? _SaveName + " - " + memPreset.DisplayIndexString + ".emem" :
													_SaveName + " - " + memPreset.DisplayIndexString + " - " + memPreset.DisplayName + ".emem";
            sfd.Filter =$"{(IsOrange ? "Selroto" : "Zennonia")} Saved Preset (*." + "emem)|*.emem";
            try
            {
                // If the folder cannot be created the dialog opens without an initial directory
                // rather than failing.
                Directory.CreateDirectory(directory);
                sfd.InitialDirectory = directory;
            }
            catch
            {
            }
            bool? showDialog = DialogManager.ShowDialogEx<SaveFileDialog>(sfd);
			if (showDialog != null && showDialog.Value)
			{
				ShortcutEventArgs e = new ShortcutEventArgs();
				e.SetValue("path", sfd.FileName);
				e.SetValue("index", MemPresets.IndexOf(memPreset));
				e.ShortcutName = _ShortcutsPrefix.ToLower() + "_export_emem";
				// The export shortcut is sent before the zip is written.
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(e.ShortcutName, e);

				ExportPath(sfd.FileName, memPreset);

                SessionHandler.GetSessionHandler().SetAttribute("preset_export_directory", Path.GetDirectoryName(sfd.FileName), false);
			}
        }

        public void ProcessExportToZalviriaRequested(string memPresetPath, MemPreset memPreset)
        {
			// Writes the zip straight to the given path with no dialog, no shortcut and no change
			// of the remembered folder.
			ExportPath(memPresetPath, memPreset);
        }

        public void ProcessClearRequested(MemPreset memPreset)
        {
            // Clears the preset before sending the shortcut and reporting it as Removed.
            memPreset.Clear();
			
            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(_ShortcutsPrefix.ToLower() + "_clear_emem", MemPresets.IndexOf(memPreset));

            if (MemPresetChanged != null)
            {
                MemPresetChanged(memPreset, new MemPresetChangedEventArgs(MemPresets.IndexOf(memPreset), MemPresetChangeType.Removed));
            }
        }

        /// <summary>
        /// Renaming happens elsewhere; this only sends the preset's current display name as a
        /// rename shortcut and reports the change as Renamed.
        /// </summary>
        public void SpoofRenameShortcut(MemPreset memPreset)
        {
            string displayNameString = memPreset.DisplayName;
            ShortcutEventArgs e = new ShortcutEventArgs();
            e.SetValue("new_name", displayNameString);
            e.SetValue("index", MemPresets.IndexOf(memPreset));
            e.ShortcutName = _ShortcutsPrefix.ToLower() + "_rename_emem";
            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(e.ShortcutName, e);

            if (MemPresetChanged != null)
            {
                MemPresetChanged(memPreset, new MemPresetChangedEventArgs(MemPresets.IndexOf(memPreset), MemPresetChangeType.Renamed));
            }
        }

        #endregion

        #region Handle Requests

        private void HandleSaveShortcut(object sender, Components.UI.Shortcuts.ShortcutEventArgs e)
        {
            // A value that is not a boxed int, or an index outside the list, is ignored without
            // any event.
            if (e.Value is int)
            {
                int intValue = (int)e.Value;
                if (intValue >= 0)
                {
                    if (MemPresets.Count > intValue)
                    {
                        MemPreset memMan = MemPresets[intValue];

                        // Read before the handlers run, so a slot that gains a file through this
                        // save reports Added.
                        bool originalHasFile = memMan.HasFile;

                        if (MemPresetSaveRequest != null && memMan != null)
                        {
                            MemPresetSaveRequest(memMan, new MemPresetEventArgs(memMan));
                        }
                        if (MemPresetChanged != null)
                        {
                            MemPresetChanged(memMan, new MemPresetChangedEventArgs(MemPresets.IndexOf(memMan), originalHasFile ? MemPresetChangeType.Updated : MemPresetChangeType.Added));
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Like ProcessLoadRequested but takes an int index and sends no shortcut.
        /// </summary>
        private void HandleLoadShortcut(object sender, Components.UI.Shortcuts.ShortcutEventArgs e)
        {
            if (e.Value is int)
            {
                int intValue = (int)e.Value;
                if (intValue >= 0)
                {
                    if (MemPresets.Count > intValue)
                    {
                        MemPreset memMan = MemPresets[intValue];

                        if (MemPresetLoadRequest != null && memMan != null)
                        {
                            MemPresetLoadRequest(memMan, new MemPresetEventArgs(memMan));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises the default request and reports Updated, but unlike ProcessDefaultRequested does
        /// not reload the default thumbnail here.
        /// </summary>
        private void HandleRestoreShortcut(object sender, Components.UI.Shortcuts.ShortcutEventArgs e)
        {
            if (e.Value is int)
            {
                int intValue = (int)e.Value;
                if (intValue >= 0)
                {
                    if (MemPresets.Count > intValue)
                    {
                        MemPreset memMan = MemPresets[intValue];

                        if (MemPresetRequestDefault != null && memMan != null)
                        {
                            MemPresetRequestDefault(memMan, new MemPresetEventArgs(memMan));
                        }

                        if (MemPresetChanged != null)
                        {
                            MemPresetChanged(memMan, new MemPresetChangedEventArgs(MemPresets.IndexOf(memMan), MemPresetChangeType.Updated));
                        }
                    }
                }
            }
        }

        private void HandleClearShortcut(object sender, Components.UI.Shortcuts.ShortcutEventArgs e)
        {
            if (e.Value is int)
            {
                int intValue = (int)e.Value;
                if (intValue >= 0)
                {
                    if (MemPresets.Count > intValue)
                    {
                        MemPreset memMan = MemPresets[intValue];

                        // Clears directly, then reports Removed, the same result as
                        // ProcessClearRequested without sending the shortcut.
                        memMan.Clear();

                        if (MemPresetChanged != null)
                        {
                            MemPresetChanged(memMan, new MemPresetChangedEventArgs(MemPresets.IndexOf(memMan), MemPresetChangeType.Removed));
                        }
                    }
                }
            }
        }

        private void HandleRenameShortcut(object sender, Components.UI.Shortcuts.ShortcutEventArgs e)
        {
            // Both values must be present and stored as strings; an int index is not accepted
            // here.
            if (e.HasValue("index") &&
                e.GetValue("index") is string &&
                e.HasValue("new_name") &&
                e.GetValue("new_name") is string)
            {
                int intValue = -1;
                // TryParse writes 0 into intValue when parsing fails, so an index string that
                // cannot be parsed selects the first preset.
                int.TryParse(e.GetValue("index") as string, out intValue);
                if (MemPresets.Count > intValue)
                {
                    if (intValue >= 0)
                    {
                        MemPreset memMan = MemPresets[intValue];
                        // Sets the name and reports Updated; no rename shortcut is sent from here.
                        memMan.DisplayName = e.GetValue("new_name") as string;

                        if (MemPresetChanged != null)
                        {
                            MemPresetChanged(memMan, new MemPresetChangedEventArgs(MemPresets.IndexOf(memMan), MemPresetChangeType.Updated));
                        }
                    }
                }
            }
        }

        private void HandleImportShortcut(object sender, Components.UI.Shortcuts.ShortcutEventArgs e)
        {
            if (e.HasValue("index") &&
                e.GetValue("index") is string &&
                e.HasValue("path") &&
                e.GetValue("path") is string)
            {
                int intValue = -1;
                int.TryParse(e.GetValue("index") as string, out intValue);
                if (MemPresets.Count > intValue)
                {
                    if (intValue >= 0)
                    {
                        MemPreset memMan = MemPresets[intValue];

                        // Holds HasFile, which ImportPath uses to pick Updated when true and Added
                        // when false.
                        bool wasMemPresetEmpty = memMan.HasFile;

                        ImportPath((string)e.GetValue("path"), memMan, wasMemPresetEmpty);
                    }
                }
            }
        }

        private void HandleExportShortcut(object sender, Components.UI.Shortcuts.ShortcutEventArgs e)
        {
            if (e.HasValue("index") &&
                e.GetValue("index") is string &&
                e.HasValue("path") &&
                e.GetValue("path") is string)
            {
                int intValue = -1;
                int.TryParse(e.GetValue("index") as string, out intValue);
                if (MemPresets.Count > intValue)
                {
                    if (intValue >= 0)
                    {
                        MemPreset memMan = MemPresets[intValue];

                        // Writes the zip to the given path without opening a dialog.
                        ExportPath((string)e.GetValue("path"), memMan);
                    }
                }
            }
        }

        #endregion

        #region ImportExportInternal

        private bool ImportPath(string path, MemPreset memPreset, bool wasMemPresetEmpty)
        {
            // The zip is disposed in the finally block, and an IOException from the path check is
            // not caught here, so it leaves ImportPath before any preset file is touched.
            ZipFile zf = new ZipFile(path);
			// Each import extracts into its own randomly named folder under the system temp path.
			string temp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			try
			{
				Directory.CreateDirectory(temp);
				ExtractAllWithinFolder(zf, temp);
			}
			finally
			{
				zf.Dispose();
			}

			// Only the first XML file, the first file with the preset's thumbnail extension and
			// the first subdirectory are used, matching the layout ExportPath writes.
			string[] xmlfilename = Directory.GetFiles(temp, "*.xml");
			string[] thumbfilename = Directory.GetFiles(temp, "*." + memPreset.ThumbExtension);
			string[] iconsdir = Directory.GetDirectories(temp, "*.");

                  
        	try
			{
            

                // An archive with no XML file changes no preset files but still deletes the temp
                // folder and raises the finish and change events.
                if (xmlfilename.Count() > 0)
                {
                    if (File.Exists(memPreset.SavedThumbFilename))
                    {
                        // The old thumbnail is deleted even when the validator later rejects the
                        // XML.
                        File.Delete(memPreset.SavedThumbFilename);
                    }
                    try
                    {
                        if (!Directory.Exists(Path.GetDirectoryName(memPreset.SavedXmlFilename)))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(memPreset.SavedXmlFilename));
                        }

                        if (MemPresetImportValidateFunk?.Invoke(xmlfilename[0]) ?? false)
                        {
                            // The extracted XML replaces the preset's file only after the
                            // validator accepts it.
                            File.Copy(xmlfilename[0], memPreset.SavedXmlFilename, true);

                            if (thumbfilename.Count() > 0)
                            {
                                File.Copy(thumbfilename[0], memPreset.SavedThumbFilename, true);
                            }
                            // The icon folder sits beside the thumbnail and is named after it
                            // without its extension, so a thumbnail at C:\P\preset3.png has its
                            // icons in C:\P\preset3.
                            string fullIconsDir = Path.Combine(Path.GetDirectoryName(memPreset.SavedThumbFilename), Path.GetFileNameWithoutExtension(memPreset.SavedThumbFilename));
                            try
                            {
                                if (Directory.Exists(fullIconsDir))
                                {
                                    // Old icons are removed first so files missing from the
                                    // archive do not linger; icon errors are only logged and do
                                    // not stop the import.
                                    Directory.Delete(fullIconsDir, true);
                                }

                                if (iconsdir.Count() > 0)
                                {
                                    IoPathUtilities.CopyDirectory(iconsdir[0], fullIconsDir, true);
                                }
                            }
                            catch (Exception e)
                            {
                                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(e.Message);
                            }

                            var xml = XElement.Parse(File.ReadAllText(memPreset.SavedXmlFilename));

                            // A missing attribute gives a null display name.
                            memPreset.DisplayName = (string)xml.Attribute("MemPresetDisplayName");

                            memPreset.RefreshThumbnail();
                        }
                        else
                        {
                            NotificationSystem.Instance.AddMessage("Preset Import Failed.", PriorityLevel.High);
                            // Returns before the temp folder is deleted and before any event is
                            // raised.
                            return false;
                        }
                    }
                    catch
                    {
                        // Copy and parse errors land here and only show a message; the method
                        // still goes on to raise the events and return true.
                        NotificationSystem.Instance.AddMessage("Import failed, the source/destination may no longer be available.");
                    }
                }

                Directory.Delete(temp, true);
                MemPresetImportFinished?.Invoke(memPreset, new MemPresetEventArgs(memPreset));
                MemPresetChanged?.Invoke(memPreset, new MemPresetChangedEventArgs(MemPresets.IndexOf(memPreset), wasMemPresetEmpty ? MemPresetChangeType.Updated : MemPresetChangeType.Added));
            }
            catch
            {
                // Reached if deleting the temp folder or an event handler throws; the preset is
                // cleared, yet the method still returns true.
                NotificationSystem.Instance.AddMessage("Preset Import Failed.", PriorityLevel.High);
                memPreset.Clear();
            }
            return true;
        }

        private static void ExtractAllWithinFolder(ZipFile zf, string folder)
        {
            // The trailing separator makes the prefix test strict, so a sibling such as
            // C:\Temp\abc2 does not pass as inside C:\Temp\abc.
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (ZipEntry entry in zf)
            {
                // Every entry is checked before anything is written; an entry named ..\x.xml under
                // C:\Temp\abc\ resolves to C:\Temp\x.xml, which fails the test and throws.
                string target = Path.GetFullPath(Path.Combine(root, entry.FileName));
                if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                {
                    throw new IOException("Archive entry lies outside the extraction folder: " + entry.FileName);
                }
            }
            zf.ExtractAll(folder);
        }

        private void ExportPath(string path, MemPreset memPreset)
        {
            string filePath = path;
            if (File.Exists(filePath))
            {
                // Any existing file is deleted first so the archive is built fresh instead of
                // being added to an old zip.
                File.Delete(filePath);
            }
            ZipFile zf = new ZipFile(filePath);
            // The XML and thumbnail go at the archive root, where ImportPath looks for them.
            zf.AddItem(memPreset.SavedXmlFilename, "");

            if (File.Exists(memPreset.SavedThumbFilename))
            {
                zf.AddItem(memPreset.SavedThumbFilename, "");
            }

            string iconsdir = Path.Combine(Path.GetDirectoryName(memPreset.SavedThumbFilename), Path.GetFileNameWithoutExtension(memPreset.SavedThumbFilename));
            if (Directory.Exists(iconsdir))
            {
                // The icon folder is stored under the thumbnail's base name, so ImportPath finds
                // it as the extracted subdirectory.
                zf.AddDirectory(iconsdir, Path.GetFileNameWithoutExtension(memPreset.SavedThumbFilename));
            }

            // Nothing is written to disk until Save is called.
            zf.Save();
        }

        /// <summary>
        /// Ixtezo Only
        /// Creates an .xml config document in c:/Channeltemplates/ that the Ixtezo Zalviria Player reads, produces:
        /// 
        /// DeviceConfig name= {ZALVIRIA_CONFIG_FILENAME}
        ///              Property 
        ///                  PathToEmem ={ ememPath}
        ///                          
        ///
        /// The path value is the current session ememPath param
        /// </summary>
        /// <param name="ememPath">Emem Path: C:/ProgramData/Roaming/Selroto/Emems/</param>

        public static void CreateIxtezoConfigXmlDocument(string ememPath)
        {
            try
            {
                // This Properties/item structure with a value attribute is the one the static
                // constructor reads back.
                XElement root = new XElement("DeviceConfig");
                root.Add(new XAttribute("name", ZALVIRIA_CONFIG_FILENAME));

                XElement properties = new XElement("Properties");
                properties.Add(new XElement("item", new XAttribute("name", "PathToEmem"), new XAttribute("value", ememPath)));

                root.Add(properties);

                // Write errors are ignored, so GlobalMemPresetFolder can point at a path even when
                // no config file was written.
                WriteToXmlFile(root);
            }
            catch
            {
                // Unable to write the Ixtezo Emem config
            }
        }

        /// <summary>
        /// Writes the provided xml to the expected molar location
        /// </summary>
        /// <param name="xml">Ixtezo config xml</param>

        private static void WriteToXmlFile(XElement xml)
        {
            try
            {
                // This is the molar location for zalviria settings.  If channeltemplates doesn't exist (which it wont unless 
                // it is running on a molar device, then we just create it)

                var ixtezoFolder = Path.Combine(Path.GetPathRoot(Environment.SystemDirectory), "channeltemplates");
                // Creating the folder here means later static constructor runs find it and read
                // the config file.
                if (!Directory.Exists(ixtezoFolder))
                {
                    Directory.CreateDirectory(ixtezoFolder);
                }

                string path = Path.Combine(ixtezoFolder, ZALVIRIA_CONFIG_FILENAME);
                File.WriteAllText(path, xml.ToString());

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                // XmlWriter.Create on the same path replaces the file, so it ends up holding the
                // indented form of the XML.
                using (XmlWriter writer = XmlWriter.Create(path, settings))
                {
                    xml.WriteTo(writer);
                }
            }
            catch
            {
                // Unable to write the Ixtezo Emem config
            }
        }

        #endregion
    }
}
