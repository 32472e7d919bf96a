    /*
     * Moves macros and folders between the configuration tree and files. ImportConfiguration shows
     * an open dialog and reads an .xdm file or, where spreadsheet support is on, an .xlsx file. It
     * passes each macro to ImportItem, which merges it into SelectedFolder and keeps the shared
     * Gestures and Favorites lists in step with the folder. ExportFolder and Export show a save
     * dialog and write the selected folder or the selected items as .xdm XML, a spreadsheet, JSON,
     * or JavaScript built from a script template. The last import and export directory and format
     * are kept as session attributes under CommandEditor_Settings and preselect the next dialog,
     * while small helpers copy an identifier or name to the clipboard and SetTimeFromString turns
     * time text into a ShortcutEntry time.
     */
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using System.Windows;
    using System.Linq;
    using System.Windows.Threading;
    using Components.UI.Macros;
    using System.Data;
    using System.Xml.Linq;
    using Framework.UI.Localization;
    using Components.UI.Config;
    using Framework.UI;
    using System.Runtime.CompilerServices;

    using Newtonsoft.Json;
    using System.Windows.Input;

    namespace Components.UI.Macros
    {
        public sealed partial class ConfigurationManager
        {
            /// <summary>
            /// Imports macros from a file the user picks into the selected folder. It does nothing
            /// when no folder is selected or the folder is read-only, since ImportItem could add
            /// nothing there. After the import it re-sorts the folder, refreshes gestures,
            /// conflicts and transport controls, saves, and asks the view to scroll to the last
            /// selected item.
            /// </summary>
            public static void ImportConfiguration()
            {
                // Select Template File from users system.
                if (SelectedFolder == null || SelectedFolder.IsReadOnly)
                {
                    return;
                }


                OpenFileDialog oFileDialog = new OpenFileDialog();
                oFileDialog.CheckPathExists = true;
                oFileDialog.Filter = "XD Macros (.xdm)|*.xdm";
                oFileDialog.Title = "Import... ";
                oFileDialog.Multiselect = false;

                string sLastImportDir;
                // With spreadsheet support the dialog offers two filters, and the format stored by
                // the previous import picks the starting one. FilterIndex is 1-based, so 1 is .xdm
                // and 2 is .xlsx.
                if (_supportsExcel)
                {
                    oFileDialog.Filter = "XD Macros (.xdm)|*.xdm" +
                                          "| Spreadsheet (*.xlsx)|*.xlsx";

                    // The stored format is compared case-insensitively, because string.Compare is
                    // called with ignoreCase true, so "XLSX" also selects the spreadsheet filter.
                    string lastFormat = SessionHandler.GetSessionHandler().GetAttribute("LastImportFormat", "CommandEditor_Settings");
                    if (string.IsNullOrEmpty(lastFormat))
                    {
                        // When no format has been stored yet, the .xdm filter is preselected.
                        lastFormat = "xdm";
                    }

                    if (string.Compare(lastFormat, "xdm", true) == 0)
                    {
                        oFileDialog.FilterIndex = 1;
                    }
                    else if (string.Compare(lastFormat, "xlsx", true) == 0)
                    {
                        oFileDialog.FilterIndex = 2;
                    }
                    else
                    {
                        // A stored format other than xdm or xlsx ends the method before the dialog
                        // opens, so nothing is imported and the command requery at the end is
                        // skipped as well.
                        return;
                    }
                }
                else
                {
                    oFileDialog.Filter = "XD Macros (.xdm)|*.xdm";
                    oFileDialog.DefaultExt = "xdm";
                }

                // The folder of the last imported file is reused. On first use it falls back to a
                // Macros folder under the root shortcut directory, joined by plain string
                // concatenation rather than Path.Combine.
                sLastImportDir = SessionHandler.GetSessionHandler().GetAttribute("LastImportDir", "CommandEditor_Settings");
                if (string.IsNullOrEmpty(sLastImportDir))
                {
                    sLastImportDir = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Root) + "Macros";
                }

                oFileDialog.InitialDirectory = sLastImportDir;

                if (oFileDialog.ShowDialog() == DialogResult.OK)
                {
                    if (_supportsExcel)
                    {
                        // The filter the user ended on, not the file's extension, is what is
                        // remembered for next time. It is recorded only when spreadsheet support
                        // is on.
                        switch (oFileDialog.FilterIndex)
                        {
                            case 1:
                                SessionHandler.GetSessionHandler().SetAttribute("LastImportFormat", "xdm", "CommandEditor_Settings", false);
                                break;
                            case 2:
                                SessionHandler.GetSessionHandler().SetAttribute("LastImportFormat", "xlsx", "CommandEditor_Settings", false);
                                break;
                        }
                    }

                    string directory = Path.GetDirectoryName(oFileDialog.FileName);
                    // Only the directory is stored, so the next dialog opens where this file was
                    // found.
                    SessionHandler.GetSessionHandler().SetAttribute("LastImportDir", directory, "CommandEditor_Settings", true);

                    // Selections are cleared before the loop below, where ImportItem force-selects
                    // each imported macro.
                    ClearSelections();

                    // The reader is chosen from the file's extension, not the filter. The lowered
                    // extension, such as ".xlsx", must contain xlsx and spreadsheet support must
                    // be on; every other file goes to the .xdm reader.
                    if (Path.GetExtension(oFileDialog.FileName.ToLower()).Contains("xlsx") && _supportsExcel)
                    {
                        // Spreadsheet entries are matched by name (uniqueByName true). A macro
                        // with the same name as one already in the target folder replaces it and
                        // keeps that macro's identifier, gestures and favorite flag.
                        foreach (var controller in ImportXlsx(oFileDialog.FileName))
                        {
                            if (controller.Type == ElementType.Macro)
                            {
                                ImportItem(controller, true, true);
                            }
                            else if (controller.Type == ElementType.Folder && controller.Children.Count > 0)
                            {
                                // An imported folder is merged into the first folder in
                                // Controllers with exactly the same name, compared
                                // case-sensitively. Only when no such folder exists is the
                                // imported folder itself added to the tree.
                                MacroController folder = null;
                                foreach (var folderCheck in ConfigurationManager.Controllers)
                                {
                                    if ((folderCheck.Type == ElementType.Folder) && (string.Compare(folderCheck.Name, controller.Name) == 0))
                                    {
                                        folder = folderCheck;
                                        break;
                                    }
                                }

                                if (folder == null)
                                {
                                    AddToControllersAndSort(controller);
                                    folder = controller;
                                }

                                // The folder is selected before its children are imported because
                                // ImportItem always adds into SelectedFolder.
                                SelectFolder(folder, true);
                                folder.Select();

                                foreach (var item in controller.Children)
                                {
                                    ImportItem(item, true, true);
                                }
                            }

                        }
                    }

                    else
                    {
                        // .xdm entries are matched by identifier (uniqueByName false). Folders are
                        // not recreated here; their macros are flattened into the currently
                        // selected folder. In both branches a folder with no children is skipped.
                        foreach (var controller in ImportConfiguration(oFileDialog.FileName))
                        {
                            if (controller.Type == ElementType.Macro)
                            {
                                ImportItem(controller, false, true);
                            }
                            else if (controller.Type == ElementType.Folder && controller.Children.Count > 0)
                            {
                                foreach (var item in controller.Children)
                                {
                                    ImportItem(item, false, true);
                                }
                            }
                        }
                    }

                    // Sorting and the gesture and conflict updates run once after the whole batch
                    // rather than once per item, and Save(false) then persists the result.
                    SelectedFolder.SortChildren();
                    SortGestures();
                    UpdateConflicts();
                    UpdateTransportControls();
                    Save(false);

                    if (LastSelectedItem != null)
                    {
                        // The scroll position is passed as the sender argument. It is the index of
                        // LastSelectedItem in the folder's children, or -1 when it is not a child
                        // there, since IndexOf returns -1 for a missing item.
                        ScrollRequest?.Invoke((double)SelectedFolder.Children.IndexOf(LastSelectedItem), EventArgs.Empty);
                    }
                }

                // This runs whether or not the dialog was confirmed, so WPF re-queries CanExecute
                // for its commands after every call that reaches this point.
                System.Windows.Application.Current.Dispatcher.Invoke(() => CommandManager.InvalidateRequerySuggested());
            }

            /// <summary>
            /// Fills the timing of command from timeString and returns the running time to pass in
            /// as lastTime for the next entry. A leading '@' marks an absolute time: IsAbsTime is
            /// set, AbsDateTime is parsed with the current culture, and because of
            /// NoCurrentDateDefault a time with no date keeps DateTime's default date rather than
            /// today's; lastTime is then returned unchanged. Otherwise the text is seconds after
            /// lastTime, in milliseconds: lastTime 2000 and "1.5" give TimeCode 2000 + 1.5 * 1000 =
            /// 3500, which is returned.
            /// </summary>
            private static double SetTimeFromString(double lastTime, string timeString, ref ShortcutEntry command)
            {
                double value = lastTime;
                timeString = timeString.Trim();
                // All three timing fields are reset first, so nothing from an earlier use of the
                // entry survives either branch.
                command.TimeCode = 0;
                command.AbsDateTime = DateTime.MinValue;
                command.IsAbsTime = false;
                if (timeString.StartsWith("@"))
                {
                    timeString = timeString.TrimStart('@');
                    command.IsAbsTime = true;
                    DateTime absDateTime;
                    if (DateTime.TryParse(timeString, System.Globalization.CultureInfo.CurrentCulture,System.Globalization.DateTimeStyles.NoCurrentDateDefault,out absDateTime))
                    {
                        // If the text after '@' does not parse, AbsDateTime stays
                        // DateTime.MinValue while IsAbsTime remains true.
                        command.AbsDateTime = absDateTime;
                    }
                }
                else
                {
                    double delta = 0;
                    // A failed parse leaves delta at 0, so unreadable text places the entry at
                    // lastTime with no gap. Parsing uses the current culture's decimal separator.
                    double.TryParse(timeString, out delta);
                    command.TimeCode = lastTime + (delta * 1000);
                    value = command.TimeCode;
                }

                return value;
            }

            /// <summary>
            /// Merges one macro into SelectedFolder, replacing at most one existing child that
            /// matches it, and keeps the shared Gestures and Favorites lists consistent with the
            /// folder. Non-macros, a missing or read-only folder, and a controller that is already
            /// a child are ignored. With uniqueByName the match is by Name, and the imported macro
            /// inherits the old child's identifier, gestures and favorite state. Otherwise the
            /// match is by Identifier, the old child's gestures are dropped, and only its favorite
            /// state carries over.
            /// </summary>
            private static void ImportItem(MacroController controller, bool uniqueByName, bool forceSelection = true)
            {
                if (SelectedFolder == null || SelectedFolder.IsReadOnly || controller.Type != ElementType.Macro)
                {
                    return;
                }
                if (!SelectedFolder.Children.Contains(controller))
                {
                    if (uniqueByName)
                    {
                        foreach (var child in SelectedFolder.Children)
                        {
                            if (child.Name == controller.Name)
                            {
                                // The imported macro takes the old child's identifier, so the
                                // replacement keeps the same identity.
                                controller.Identifier = child.Identifier;
                                // The imported macro's own gestures are discarded, and the
                                // existing child's gestures move to it instead.
                                controller.Gestures.Clear();
                                // The gestures are copied to a separate list first, so the moving
                                // loop below does not enumerate child.Gestures itself while each
                                // gesture is detached and re-owned.
                                List<Gesture> tmpGestures = new List<Gesture>();

                                foreach (Gesture gest in child.Gestures)
                                {
                                    tmpGestures.Add(gest);
                                }

                                foreach (Gesture gest in tmpGestures)
                                {
                                    // Each gesture is taken out of the global list here and added
                                    // back through controller.Gestures near the end of the method,
                                    // so the global list holds it once.
                                    ConfigurationManager.Gestures.Remove(gest);
                                    gest.Owner = controller;
                                    controller.Gestures.Add(gest);
                                }

                                if (child.IsFavorite)
                                {
                                    ConfigurationManager.Favorites.Remove(child);
                                    controller.IsFavorite = true;
                                }

                                // The removal comes right before break, so the foreach never
                                // advances over the changed Children collection. Only the first
                                // matching child is replaced.
                                SelectedFolder.Children.Remove(child);

                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (var child in SelectedFolder.Children)
                        {
                            if (child.Identifier == controller.Identifier)
                            {
                                List<Gesture> tmpGestures = new List<Gesture>();

                                foreach (Gesture gest in child.Gestures)
                                {
                                    tmpGestures.Add(gest);
                                }

                                foreach (Gesture gest in tmpGestures)
                                {
                                    // When matching by identifier, the old child's gestures are
                                    // removed from the global list and not transferred. The
                                    // imported macro keeps the gestures it brought.
                                    ConfigurationManager.Gestures.Remove(gest);
                                }

                                if (child.IsFavorite)
                                {
                                    ConfigurationManager.Favorites.Remove(child);
                                }

                                // The favorite flag is kept if either the old child or the
                                // imported macro had it.
                                if (child.IsFavorite || controller.IsFavorite)
                                {
                                    controller.IsFavorite = true;
                                }

                                SelectedFolder.Children.Remove(child);

                                break;
                            }
                        }
                    }

                    // Registers the new child's gestures and favorite status in the shared lists.
                    // In the name-matched case these are the gestures just moved over.
                    foreach (Gesture gesture in controller.Gestures)
                    {
                        ConfigurationManager.Gestures.Add(gesture);
                    }

                    if (controller.IsFavorite)
                    {
                        ConfigurationManager.Favorites.Add(controller);
                    }

                    if (forceSelection)
                        ForceSelect(controller, true);
                    // The macro is appended at the end; callers sort the folder afterwards, as
                    // ImportConfiguration does.
                    SelectedFolder.Children.Add(controller);

                }
            }

            /// <summary>
            /// Exports the selected folder to a file chosen in a save dialog. A missing or empty
            /// folder ends the call before the dialog opens. The .xdm branch writes the folder
            /// element itself, while the other formats receive its children.
            /// </summary>
            public static void ExportFolder()
            {
                if (SelectedFolder == null || SelectedFolder.Children.Count == 0)
                {
                    return;
                }
                // The suggested file name comes from the folder name after StripInvalidCharacters.
                string filename = StripInvalidCharacters(SelectedFolder.Name);
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Title = LocalizedString.GetStringResource("ExportMacroOparenSCparen");
                // The overwrite prompt is off. The .xdm branch deletes an existing file of the
                // same name before writing.
                dlg.OverwritePrompt = false;
                dlg.CheckFileExists = false;

                // Export has its own remembered directory, separate from LastImportDir, with the
                // same Macros fallback.
                string lastExportDir = SessionHandler.GetSessionHandler().GetAttribute("LastExportDir", "CommandEditor_Settings");
                if (string.IsNullOrEmpty(lastExportDir))
                {
                    lastExportDir = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Root) + "Macros";
                }

                dlg.InitialDirectory = lastExportDir;

                // With spreadsheet support four filters are offered, and FilterIndex 1 to 4 maps
                // to xdm, xlsx, json and js. The remembered format also sets DefaultExt, which
                // shapes the suggested file name.
                if (_supportsExcel)
                {
                    dlg.Filter = "XD Macros (*.xdm)|*.xdm" +
                                 "| Spreadsheet (*.xlsx)|*.xlsx" +
                                 "| JSON (*.json)|*.json" +
                                 "| JavaScript (*.js)|*.js";

                    string lastFormat = SessionHandler.GetSessionHandler().GetAttribute("LastExportFormat", "CommandEditor_Settings");
                    if (string.IsNullOrEmpty(lastFormat))
                    {
                        lastFormat = "xdm";
                    }

                    if (string.Compare(lastFormat, "xdm", true) == 0)
                    {
                        dlg.FilterIndex = 1;
                        dlg.DefaultExt = "xdm";
                    }
                    else if (string.Compare(lastFormat, "xlsx", true) == 0)
                    {
                        dlg.FilterIndex = 2;
                        dlg.DefaultExt = "xlsx";
                    }
                    else if (string.Compare(lastFormat, "json", true) == 0)
                    {
                        dlg.FilterIndex = 3;
                        dlg.DefaultExt = "json";
                    }
                    else if (string.Compare(lastFormat, "js", true) == 0)
                    {
                        dlg.FilterIndex = 4;
                        dlg.DefaultExt = "js";
                    }
                    else
                    {
                        // An unknown remembered format returns before the dialog opens.
                        return;
                    }
                }
                else
                {
                    dlg.Filter = "XD Macros (.xdm)|*.xdm";
                    dlg.DefaultExt = "xdm";
                }

                // Path.ChangeExtension replaces whatever follows the last dot. A folder named
                // "Tools" is suggested as "Tools.xdm", while "Set 1.2" becomes "Set 1.xdm".
                dlg.FileName = Path.ChangeExtension(filename, dlg.DefaultExt);

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    string dir = Path.GetDirectoryName(dlg.FileName);
                    SessionHandler.GetSessionHandler().SetAttribute("LastExportDir", dir, "CommandEditor_Settings", true);

                    // The branch follows the filter the user ended on, not the extension typed
                    // into the name.
                    switch (dlg.FilterIndex)
                    {
                        case 1: //xdm
                            // This is the root of the .xdm format: a header element with type and
                            // ver attributes that holds one element per exported item.
                            XElement xml_root = new XElement("header", new XAttribute("type", "text"), new XAttribute("ver", "1.1"));
                            SessionHandler.GetSessionHandler().SetAttribute("LastExportDir", dir, "CommandEditor_Settings", true);

                            // The flags below are reset on the object returned by Clone(true), so
                            // the written folder is recorded as an editable, enabled, plain
                            // folder.
                            MacroController exportFolder = SelectedFolder.Clone(true);
                            if (exportFolder != null)
                            {
                                exportFolder.IsReadOnly = false;
                                exportFolder.IsDisabled = false;
                                exportFolder.Type = ElementType.Folder;
                                XElement children = exportFolder.GetObjectData();
                                xml_root.Add(children);

                                // If the directory cannot be created, the failure is reported and
                                // break leaves the switch without writing the file.
                                if (!Directory.Exists(dir))
                                {
                                    try
                                    {
                                        Directory.CreateDirectory(dir);
                                    }
                                    catch
                                    {
                                        NotificationSystem.Instance.AddMessage(string.Format("Unable to create directory {0}\nMacro not saved.", dir), PriorityLevel.Warning, false, false);
                                        break;
                                    }
                                }

                                // A failed delete is reported, but the write is still attempted
                                // and reports its own failure if it also fails.
                                if (File.Exists(dlg.FileName))
                                {
                                    try
                                    {
                                        File.Delete(dlg.FileName);
                                    }
                                    catch
                                    {
                                        NotificationSystem.Instance.AddMessage(string.Format("Unable to delete {0}", dlg.FileName), PriorityLevel.Critical, false, false);
                                    }
                                }

                                try
                                {
                                    File.WriteAllText(dlg.FileName, xml_root.ToString(), Encoding.UTF8);
                                }
                                catch
                                {
                                    NotificationSystem.Instance.AddMessage(string.Format("Unable to save macro {0}", dlg.FileName), PriorityLevel.Warning, false, false);
                                }
                            }
                            else
                            {
                                NotificationSystem.Instance.AddMessage("An unexpected error occurred. Macro not saved.", PriorityLevel.Warning, false, false);
                            }
                            break;

                        case 2: //"xlsx";

                            // Records xlsx as the format to preselect next time. ExportXlsx
                            // receives the direct children of the folder.
                            SessionHandler.GetSessionHandler().SetAttribute("LastExportFormat", "xlsx", "CommandEditor_Settings", true);
                            ExportXlsx(dlg.FileName, SelectedFolder.Children.ToList());
                            break;

                        case 3: //json;

                            SessionHandler.GetSessionHandler().SetAttribute("LastExportFormat", "json", "CommandEditor_Settings", true);
                            // GatherExportControllers fills this list, passed by ref, from each
                            // direct child of the folder.
                            List<MacroController> jsonContollers = new List<MacroController>();
                            foreach (var child in SelectedFolder.Children)
                            {
                                GatherExportControllers(ref jsonContollers, child);
                            }

                            // An empty file name falls back to Macros, and the extension is forced
                            // to .json whatever was typed, so "Tools.txt" is written as
                            // "Tools.json".
                            ExportJson(Path.ChangeExtension(string.IsNullOrEmpty(dlg.FileName) == true ? "Macros" : dlg.FileName, ".json"), jsonContollers);
                            break;

                        case 4: //js;

                            SessionHandler.GetSessionHandler().SetAttribute("LastExportFormat", "js", "CommandEditor_Settings", true);
                            List<MacroController> jsContollers = new List<MacroController>();
                            foreach (var child in SelectedFolder.Children)
                            {
                                GatherExportControllers(ref jsContollers, child);
                            }

                            // The extension is forced to .js the same way, with the same Macros
                            // fallback.
                            ExportJavaScript(Path.ChangeExtension(string.IsNullOrEmpty(dlg.FileName) == true ? "Macros" : dlg.FileName, ".js"), jsContollers);
                            break;
                    } //end switch
                }
                // As in ImportConfiguration, commands are re-queried whether or not anything was
                // exported.
                System.Windows.Application.Current.Dispatcher.Invoke(() => CommandManager.InvalidateRequerySuggested());
            }

            /// <summary>
            /// Exports the selected items rather than a whole folder. The suggested name comes from
            /// the first selected item, and the dialog setup matches ExportFolder.
            /// </summary>
            public static void Export()
            {
                if (SelectedItems.Count == 0)
                {
                    return;
                }
                // Only the first selected item names the file, even when several items are
                // exported into it.
                string filename = StripInvalidCharacters(SelectedItems[0].Name);
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Title = LocalizedString.GetStringResource("ExportMacroOparenSCparen");
                dlg.OverwritePrompt = false;
                dlg.CheckFileExists = false;

                string lastExportDir = SessionHandler.GetSessionHandler().GetAttribute("LastExportDir", "CommandEditor_Settings");
                if (string.IsNullOrEmpty(lastExportDir))
                {
                    lastExportDir = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Root) + "Macros";
                }

                dlg.InitialDirectory = lastExportDir;

                if (_supportsExcel)
                {
                    dlg.Filter = "XD Macros (*.xdm)|*.xdm" +
                                 "| Spreadsheet (*.xlsx)|*.xlsx" +
                                 "| JSON (*.json)|*.json" +
                                 "| JavaScript (*.js)|*.js";
                    string lastFormat = SessionHandler.GetSessionHandler().GetAttribute("LastExportFormat", "CommandEditor_Settings");
                    if (string.IsNullOrEmpty(lastFormat))
                    {
                        lastFormat = "xdm";
                    }

                    if (string.Compare(lastFormat, "xdm", true) == 0)
                    {
                        dlg.FilterIndex = 1;
                        dlg.DefaultExt = "xdm";
                    }
                    else if (string.Compare(lastFormat, "xlsx", true) == 0)
                    {
                        dlg.FilterIndex = 2;
                        dlg.DefaultExt = "xlsx";
                    }
                    else if (string.Compare(lastFormat, "json", true) == 0)
                    {
                        dlg.FilterIndex = 3;
                        dlg.DefaultExt = "json";
                    }
                    else if (string.Compare(lastFormat, "js", true) == 0)
                    {
                        dlg.FilterIndex = 4;
                        dlg.DefaultExt = "js";
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    dlg.Filter = "XD Macros (.xdm)|*.xdm";
                    dlg.DefaultExt = "xdm";
                }

                dlg.FileName = Path.ChangeExtension(filename, dlg.DefaultExt);

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    string dir = Path.GetDirectoryName(dlg.FileName);
                    SessionHandler.GetSessionHandler().SetAttribute("LastExportDir", dir, "CommandEditor_Settings", true);

                    switch (dlg.FilterIndex)
                    {
                        case 1: //xdm
                            // Records xdm so the next export dialog preselects it.
                            SessionHandler.GetSessionHandler().SetAttribute("LastExportFormat", "xdm", "CommandEditor_Settings", true);
                            XElement xml_root = new XElement("header", new XAttribute("type", "text"), new XAttribute("ver", "1.1"));

                            foreach (MacroController controller in SelectedItems)
                            {
                                MacroController cloned = controller.Clone(true);
                                // Read-only is cleared on the item and, below, on its direct
                                // children only, so the written elements are not marked read-only.
                                cloned.IsReadOnly = false;
                                // Session types are exported as plain folders or macros, and a keyboard
                                // default gesture is cleared, so the imported copy carries no key
                                // binding from the source.
                                if (cloned.Type == ElementType.SessionFolder)
                                {
                                    cloned.Type = ElementType.Folder;
                                }
                                else if (cloned.Type == ElementType.SessionMacro)
                                {
                                    cloned.Type = ElementType.Macro;
                                }

                                if (!string.IsNullOrEmpty(cloned.DefaultGesture.UserFriendlyValue))
                                {
                                    cloned.DefaultGesture.SetGesture(GestureType.Keyboard, string.Empty);
                                }

                                foreach (MacroController child in cloned.Children)
                                {
                                    child.IsReadOnly = false;
                                }

                                // Items whose GetObjectData returns null are left out of the file.
                                XElement controllerXml = cloned.GetObjectData();
                                if (controllerXml != null)
                                {
                                    xml_root.Add(controllerXml);
                                }
                            }
                            // In this branch, directory creation, deletion and writing are not
                            // inside try blocks, so a failure propagates to the caller.
                            if (!Directory.Exists(dir))
                            {
                                Directory.CreateDirectory(dir);
                            }

                            if (File.Exists(dlg.FileName))
                            {
                                File.Delete(dlg.FileName);
                            }

                            File.WriteAllText(dlg.FileName, xml_root.ToString(), Encoding.UTF8);
                            break;

                        case 2: //"xlsx";

                            SessionHandler.GetSessionHandler().SetAttribute("LastExportFormat", "xlsx", "CommandEditor_Settings", true);
                            // The spreadsheet receives the selected items as a new list.
                            ExportXlsx(dlg.FileName, SelectedItems.ToList());
                            break;

                        case 3:
                            {
                                SessionHandler.GetSessionHandler().SetAttribute("LastExportFormat", "json", "CommandEditor_Settings", true);

                                List<MacroController> jsonContollers = new List<MacroController>();
                                foreach (var item in SelectedItems)
                                {
                                    // Each selected item is passed to GatherExportControllers,
                                    // which adds to the shared list by ref.
                                    GatherExportControllers(ref jsonContollers, item);
                                }

                                ExportJson(Path.ChangeExtension(string.IsNullOrEmpty(dlg.FileName) == true ? "Macros" : dlg.FileName, ".json"), jsonContollers);
                            }
                            break;

                        case 4:
                            {
                                SessionHandler.GetSessionHandler().SetAttribute("LastExportFormat", "js", "CommandEditor_Settings", true);

                                List<MacroController> jsContollers = new List<MacroController>();
                                foreach (var item in SelectedItems)
                                {
                                    GatherExportControllers(ref jsContollers, item);
                                }

                                ExportJavaScript(Path.ChangeExtension(string.IsNullOrEmpty(dlg.FileName) == true ? "Macros" : dlg.FileName, ".js"), jsContollers);
                            }
                            break;
                    } //end switch
                }
                System.Windows.Application.Current.Dispatcher.Invoke(() => CommandManager.InvalidateRequerySuggested());
            }

            /// <summary>
            /// Copies the Identifier of the selected folder, or of the first selected item, to the
            /// clipboard as text; nothing happens when there is nothing to copy. Any exception from
            /// the clipboard, which can fail while another process holds it, is swallowed.
            /// </summary>
            public static void CopyGuid(bool IsFolder = false)
            {
                try
                {
                    if (IsFolder == true)
                    {
                        if (SelectedFolder == null)
                        {
                            return;
                        }
                        System.Windows.Forms.Clipboard.SetText(SelectedFolder.Identifier.ToString());
                    }
                    else
                    {
                        if (SelectedItems.Count == 0)
                        {
                            return;
                        }
                        System.Windows.Forms.Clipboard.SetText(SelectedItems[0].Identifier.ToString());
                    }
                }
                catch {; }
            }

            /// <summary>
            /// Copies the Name of the selected folder, or of the first selected item, through the
            /// WPF clipboard. No exception is caught here, so a clipboard failure reaches the
            /// caller.
            /// </summary>
            public static void CopyName(bool IsFolder = false)
            {
                if (IsFolder == true)
                {
                    if (SelectedFolder == null)
                    {
                        return;
                    }

                    System.Windows.Clipboard.SetText(SelectedFolder.Name.ToString());
                }
                else
                {
                    if (SelectedItems.Count == 0)
                    {
                        return;
                    }

                    System.Windows.Clipboard.SetText(SelectedItems[0].Name);
                }
            }

            /// <summary>
            /// Writes controllers as a JavaScript file by filling the macros_export.js template, a
            /// resource in the Components.UI.Macros assembly. The {JSON} placeholder is replaced
            /// with the text of GetJsonData's result. An empty file name returns at once.
            /// </summary>
            public static void ExportJavaScript(string fileName, List<MacroController> controllers)
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }

                // GetJsonData is called before the try block, so an exception from it does not
                // become the notification below.
                dynamic jsonData = GetJsonData(controllers);

                try
                {

                    // Path.Combine joins the base pack URI, which already ends in '/', with the
                    // resource name. When no stream comes back, nothing is written and no message
                    // is shown.
                    Stream fileStream = System.Windows.Application.GetResourceStream(new Uri(Path.Combine("pack://application:,,,/Components.UI.Macros;component/", "macros_export.js")))?.Stream;
                    if (fileStream != null)
                    {
                        using (var sr = new StreamReader(fileStream))
                        {
                            var jsFile = sr.ReadToEnd();
                            // Any existing file is deleted first. The whole template is then
                            // written with every {JSON} occurrence replaced, and File.WriteAllText
                            // without an encoding writes UTF-8.
                            if (File.Exists(fileName))
                            {
                                File.Delete(fileName);
                            }
                            File.WriteAllText(fileName, jsFile.Replace("{JSON}", jsonData.ToString()));
                        }
                    }
                }
                catch
                {
                    // Every failure from reading the resource through writing the file ends here
                    // with a single notification.
                    NotificationSystem.Instance.AddMessage("Failed to export one or more macros to JavaScript (.js) file", false, false);
                }
            }
        } // end class ConfigurationManager

    } // end namespace Components.UI.Macros
