/*
 * Handles the tag editor's file import and export, along with several menu, input and link
 * handlers of the main window. The import and export dialogs only choose a path and remember the
 * last folder and format in session settings; they then hand the path to the "import-tags" or
 * "export-tags" shortcut. OnExportShortcutTriggered takes a file name from shortcut arguments and
 * picks the spreadsheet, CSV or zip writer by extension. The writers read
 * m_main_model.TagsCollection, and the zip writer also reads TagsDataTables and
 * TagsDataGridColumnWidthInfo, which the export button and row deletion refresh from the live
 * grid. The remaining handlers open helper windows and popups, pass state on to shortcuts and
 * macros, and store one registry value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Components.UI.Config;
using Components.UI.Ext;
using Components.UI.Macros;
using Components.UI.Shortcuts;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using Framework.UI.Video;
using Framework.UI.Video.WebServer;
using Microsoft.Win32;
using Newtonsoft.Json;
using Workbook = DocumentFormat.OpenXml.Spreadsheet.Workbook;
using Sheet = DocumentFormat.OpenXml.Spreadsheet.Sheet;
using Components.UI.RemoteCapture;

namespace Modules2.Replay.WPF
{
    public partial class MainWindow
    {
        #region Excel Tag File Methods
        /// <summary>
        /// Import tags (IMPORT MENU)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnImportTagsButtonClicked(object sender, RoutedEventArgs e)
        {
            // Only a Button may start the import; other senders return without opening a dialog.
            if (!(sender is Button))
                return;

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = LocalizedString.GetStringResource("ImportTags");
            openFileDialog.Filter = "CSV files (*csv)|*.csv";
            openFileDialog.Multiselect = false;

            // Reopens the dialog in the folder used by the last successful import, when one was
            // saved.
            var dir = SessionHandler.GetSessionHandler().GetAttribute("LastImportDir", "TagEditor_Settings");
            if (!string.IsNullOrEmpty(dir))
            {
                openFileDialog.InitialDirectory = dir;
            }

            if (_supportsExcelTags)
            {
                if (EnableTagging2023)
                {
                    // With the newer tagging enabled, CSV, zip and xlsx share one combined filter
                    // entry, so no remembered format has to be preselected.
                    openFileDialog.Filter = "CSV File; CSV + Styling; Spreadsheet (*.xlsx)|*.csv;*.zip;*.xlsx";
                }
                else
                {
                    openFileDialog.Filter = "CSV files (*csv)|*.csv| Spreadsheet (*.xlsx)|*.xlsx";
                    // An empty saved format falls back to "xlsx", so a first import preselects the
                    // spreadsheet filter.
                    var lastFormat = SessionHandler.GetSessionHandler().GetAttribute("LastTagImportFormat", "TagEditor_Settings");
                    if (string.IsNullOrEmpty(lastFormat))
                    {
                        lastFormat = "xlsx";
                    }

                    if (string.Compare(lastFormat, "csv", true) == 0)
                    {
                        // FilterIndex is 1-based, so 1 is the first "CSV" entry in the filter
                        // string and 2 is the spreadsheet entry.
                        openFileDialog.FilterIndex = 1; // CSV filter
                    }
                    else if (string.Compare(lastFormat, "xlsx", true) == 0)
                    {
                        openFileDialog.FilterIndex = 2; // xlsx filter
                    }
                    else if (EnableTagging2023 && string.Compare(lastFormat, "zip", true) == 0)
                    {
                        openFileDialog.FilterIndex = 3; // zip filter
                    }
                    else
                    {
                        openFileDialog.FilterIndex = EnableTagging2023 ? 3 : 2; // Excel filter
                    }
                }
            }

            bool? result = openFileDialog.ShowDialog();
            if (result == true)
            {
                // The folder is saved only after the user confirms; a cancelled dialog leaves the
                // stored folder unchanged.
                var selectedDir = Path.GetDirectoryName(openFileDialog.FileName);
                SessionHandler.GetSessionHandler().SetAttribute("LastImportDir", selectedDir, "TagEditor_Settings", true);

                // Only this path records the chosen format. It is the one where the dialog shows
                // separate CSV and xlsx filters that can be preselected next time.
                if (_supportsExcelTags && !EnableTagging2023)
                {
                    var extension = Path.GetExtension(openFileDialog.FileName);
                    // The extension is lowered before the check, so ".XLSX" and ".xlsx" are both
                    // stored as "xlsx".
                    if (!string.IsNullOrEmpty(extension) && extension.ToLower().Contains("xlsx"))
                    {
                        SessionHandler.GetSessionHandler().SetAttribute("LastTagImportFormat", "xlsx", "TagEditor_Settings");
                    }
                    else if (EnableTagging2023 && !string.IsNullOrEmpty(extension) && extension.ToLower().Contains("zip"))
                    {
                        SessionHandler.GetSessionHandler().SetAttribute("LastTagImportFormat", "zip", "TagEditor_Settings");
                    }
                    else
                    {
                        SessionHandler.GetSessionHandler().SetAttribute("LastTagImportFormat", "csv", "TagEditor_Settings");
                    }
                }

                var shortcut = Shortcuts.GetShortcuts();
                // The file is not read here; the chosen path goes to the "import-tags" shortcut as
                // its value.
                shortcut.TriggerShortcut("import-tags", openFileDialog.FileName);
            }
        }

        /// <summary>
        /// Export tags (API)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnExportShortcutTriggered(object sender, ShortcutEventArgs e)
        {
            if (e == null)
                return;

            // The file name comes from the shortcut's Value. Anything that is not a non-empty
            // string produces a notification and nothing is written.
            var fileName = e.Value as string;
            if (string.IsNullOrEmpty(fileName))
            {
                NotificationSystem.Instance.AddMessage("Tag Export requires a valid filename.");
                return;
            }

            if (_supportsExcelTags)
            {
                var extension = Path.GetExtension(fileName);
                // Routes by extension, ignoring case. ".xlsx" goes to the spreadsheet writer,
                // ".zip" goes to the zip writer only when the newer tagging is on, and anything
                // else is written as CSV, including a ".zip" name when that tagging is off.
                if (!string.IsNullOrEmpty(extension) && extension.ToLower().Contains("xlsx"))
                {
                    SessionHandler.GetSessionHandler().SetAttribute("LastTagExportFormat", "xlsx", "TagEditor_Settings");
                    WriteTagsExcel(fileName);
                }
                else if (EnableTagging2023 && !string.IsNullOrEmpty(extension) && extension.ToLower().Contains("zip"))
                {
                    // The zip route does not update LastTagExportFormat, so the next export dialog
                    // keeps whichever of csv or xlsx was stored before.
                    WriteTagsAndStylesToZip(fileName);
                }
                else
                {
                    SessionHandler.GetSessionHandler().SetAttribute("LastTagExportFormat", "csv", "TagEditor_Settings");
                    WriteTagsCsv(fileName);
                }
            }
            else
            {
                // Without spreadsheet support, an ".xlsx" name is still written by the CSV writer.
                var extension = Path.GetExtension(fileName);
                if (EnableTagging2023 && !string.IsNullOrEmpty(extension) && extension.ToLower().Contains("zip"))
                {
                    WriteTagsAndStylesToZip(fileName);
                }
                else
                {
                    WriteTagsCsv(fileName);
                }
            }
        }

        /// <summary>
        /// Export tags (EXPORT MENU)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnExportTagsButtonClicked(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = LocalizedString.GetStringResource("ExportTags");
            saveFileDialog.Filter = "CSV files (*csv)|*.csv";
            saveFileDialog.CheckPathExists = true;

            var dir = SessionHandler.GetSessionHandler().GetAttribute("LastExportDir", "TagEditor_Settings");
            if (!string.IsNullOrEmpty(dir))
            {
                saveFileDialog.InitialDirectory = dir;
            }

            // The filter order differs by mode: with the newer tagging it is CSV=1, zip=2, xlsx=3,
            // otherwise CSV=1, xlsx=2. The indices chosen below follow that order.
            if (_supportsExcelTags)
            {
                if (EnableTagging2023)
                {
                    saveFileDialog.Filter = "CSV File|*.csv|CSV + Styling|*.zip|Spreadsheet (*.xlsx)|*.xlsx";
                }
                else
                {
                    saveFileDialog.Filter = "CSV files (*csv)|*.csv| Spreadsheet (*.xlsx)|*.xlsx";
                }

                // Reads the format stored by OnExportShortcutTriggered, defaulting to "xlsx" when
                // nothing has been saved.
                var lastFormat = SessionHandler.GetSessionHandler().GetAttribute("LastTagExportFormat", "TagEditor_Settings");
                if (string.IsNullOrEmpty(lastFormat))
                {
                    lastFormat = "xlsx";
                }

                if (string.Compare(lastFormat, "csv", true) == 0)
                {
                    saveFileDialog.FilterIndex = 1; // CSV filter
                }
                else if (string.Compare(lastFormat, "xlsx", true) == 0)
                {
                    saveFileDialog.FilterIndex = EnableTagging2023 ? 3 : 2; // xlsx filter
                }
                else if (EnableTagging2023 && string.Compare(lastFormat, "zip", true) == 0)
                {
                    saveFileDialog.FilterIndex = 2; // zip filter
                }
                else
                {
                    saveFileDialog.FilterIndex = EnableTagging2023 ? 3 : 2; // Excel filter
                }
            }

            bool? result = saveFileDialog.ShowDialog();

            if (result == true)
            {
                // Copies the current grid's column widths into TagsDataGridColumnWidthInfo before
                // exporting. The zip writer serializes those stored widths, so this makes manual
                // resizes since the last snapshot part of the export.
                if (EnableTagging2023)
                {
                    if (TagsDataGrid != null)
                    {
                        // The current sheet's key is its position in TagsCollection. -1 (sheet not
                        // found) skips the snapshot.
                        int curTagsId = m_main_model.TagsCollection.IndexOf(m_current_tag);
                        if (curTagsId >= 0 && TagsDataGridColumnWidthInfo.ContainsKey(curTagsId))
                        {
                            if (!TagsDataGridColumnWidthInfo.ContainsKey(curTagsId))
                            {
                                TagsDataGridColumnWidthInfo[curTagsId] = new DataGridLength[Tags.NO_TAGS_COL];
                            }

                            // Stops at whichever is smaller, NO_TAGS_COL or the number of grid
                            // columns, so a grid with fewer columns does not index past its end.
                            for (int k = 0; k < Tags.NO_TAGS_COL && k < TagsDataGrid.Columns.Count; k++)
                            {
                                TagsDataGridColumnWidthInfo[curTagsId][k] = TagsDataGrid.Columns[k].Width;
                            }
                        }
                    }
                }

                var exportDir = Path.GetDirectoryName(saveFileDialog.FileName);
                SessionHandler.GetSessionHandler().SetAttribute("LastExportDir", exportDir, "TagEditor_Settings", true);

                var shortcut = Shortcuts.GetShortcuts();
                // Like import, the export itself is delegated: the chosen path is passed as the
                // "export-tags" shortcut value.
                shortcut.TriggerShortcut("export-tags", saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Clicking a column header while editing tags selects that column in every row. A plain
        /// click replaces the selection, and Ctrl+click adds the column to it.
        /// </summary>
        private void OnDataGridColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            if (!EnableTagging2023)
                return;

            if (!IsEditingTags)
                return;

            if (!(sender is DataGridColumnHeader header))
            {
                return;
            }

            // Only Ctrl held on its own counts as additive, because Modifiers is compared for
            // equality; Ctrl+Shift clears the selection like a plain click.
            if (Keyboard.Modifiers != ModifierKeys.Control)
            {
                TagsDataGrid.UnselectAllCells();
            }

            // LastSelectedIndex updates are turned off while cells are added in bulk and turned
            // back on once LastSelectedIndex has been set explicitly.
            TheTaggingButtonPropertyPanel.UpdateLastSelectedIndex = false;

            foreach (object row in TagsDataGrid.Items)
            {
                DataGridCellInfo info = new DataGridCellInfo(row, TagsDataGrid.Columns[header.DisplayIndex]);

                // In additive mode, cells already selected are skipped so they are not added
                // twice.
                if (Keyboard.Modifiers != ModifierKeys.Control ||
                    !TagsDataGrid.SelectedCells.Contains(info))
                {
                    TagsDataGrid.SelectedCells.Add(new DataGridCellInfo(row, TagsDataGrid.Columns[header.DisplayIndex]));

                }
            }

            // Stores the linear index of the clicked column's cell in the last row, counted row by
            // row. With 4 rows and a row width of 8, header 2 gives 3 * 8 + 2 = 26.
            TheTaggingButtonPropertyPanel.LastSelectedIndex = (TagsDataGrid.Items.Count - 1) * Tags.NO_TAGS_COL + header.DisplayIndex;
            TheTaggingButtonPropertyPanel.UpdateLastSelectedIndex = true;
        }

        /// <summary>
        /// Writes one worksheet per tag sheet in TagsCollection order, with each row of tag names
        /// as inline-string cells. Any exception, including a failed file create, is reported as a
        /// notification.
        /// </summary>
        private void WriteTagsExcel(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return;

            try
            { 
                // Create makes a new package at the path; the parts added below are saved when the
                // using block disposes the document.
                using (var spreadsheetDocument = SpreadsheetDocument.Create(fileName, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
                {
                    var workbookPart = spreadsheetDocument.AddWorkbookPart();
            
                    Workbook workbook = new Workbook();
                    // Declares the "r" relationships namespace, which is the prefix of the
                    // Sheet.Id attribute set below.
                    workbook.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");

                    var sheets = new Sheets();
                    workbook.Append(sheets);

                    workbookPart.Workbook = workbook;
                    var sheetNames = new List<string>();

                    // In Excel, Sheet ids start with 1 and go up
                    for (int i = 0; i < m_main_model.TagsCollection.Count; i++)
                    {
                        // Excel sheet ids are 1-based, so the sheet at index 0 gets id 1 and
                        // relationship id "rId1".
                        uint sheetId = (uint)i + 1;
                        var tagSheet = m_main_model.TagsCollection[i];
                        string safeSheetName = SafeSheetName(tagSheet.Name);

                        // Guarantee unique sheet names
                        var sheetName = safeSheetName;
                        int cnt = 2;
                        // Sheet names are compared in lower case because Excel treats them
                        // case-insensitively. A second "Tags" becomes "Tags 2" and a third "Tags
                        // 3".
                        while (sheetNames.Contains(sheetName.ToLower()))
                        {
                            // The base is cut to 29 characters so that a suffix such as " 2" still
                            // fits within Excel's 31-character sheet-name limit.
                            if (safeSheetName.Length > 29)
                            {
                                safeSheetName = safeSheetName.Remove(29);
                            }

                            sheetName = string.Format("{0} {1}", safeSheetName, cnt.ToString());
                            cnt++;
                        }

                        sheetNames.Add(sheetName.ToLower());

                        Sheet sheet = new Sheet()
                        {
                            Name = sheetName,
                            SheetId = sheetId,
                            Id = string.Format("rId{0}", sheetId)
                        };

                        sheets.Append(sheet);

                        // The part is added under the same "rId" string set as the Sheet's Id.
                        // That shared id is what ties the sheet entry to its worksheet content.
                        var worksheetPart = workbookPart.AddNewPart<WorksheetPart>(string.Format("rId{0}", sheetId));

                        var worksheet = new Worksheet();

                        var sheetData = new SheetData();

                        // In the older mode, a sheet is filled only when it holds exactly
                        // Tags.MinTags tags; otherwise its worksheet is written with no rows.
                        if (EnableTagging2023 || tagSheet.Count == Tags.MinTags)
                        {
                            int numRows;
                            if (EnableTagging2023)
                            {
                                // Integer division: tags past the last full row of NO_TAGS_ROW are
                                // not written.
                                numRows = tagSheet.Count / Tags.NO_TAGS_ROW;
                            }
                            else
                            {
                                numRows = Tags.MinTags / Tags.NO_TAGS_ROW;
                            }

                            for (int row = 0; row < numRows; row++)
                            {
                                int rowIndex = row + 1;

                                var rowData = new List<string>();
                                for (int col = 0; col < Tags.NO_TAGS_ROW; col++)
                                {
                                    // Tags are stored row by row, so row r, column c reads tag
                                    // NO_TAGS_ROW * r + c.
                                    var curTagIndex = Tags.NO_TAGS_ROW * row + col;
                                    rowData.Add(tagSheet[curTagIndex].Name ?? string.Empty);
                                }

                                sheetData.Append(CreateContentRow(rowIndex, rowData, Tags.NO_TAGS_ROW));
                            }
                        }

                        worksheet.Append(sheetData);

                        worksheetPart.Worksheet = worksheet;
                    }
                }
            }
            catch
            {
                NotificationSystem.Instance.AddMessage("Failed to export tags to spreadsheet (.xlsx) file");
            }
        }

        /// <summary>
        /// Builds a row of exactly maxColumns inline-string cells. Missing or null data is written
        /// as empty text, so every row has the same width.
        /// </summary>
        private static Row CreateContentRow(int rowIndex, List<string> data, int maxColumns)
        {
            var row = new Row() { RowIndex = (uint)rowIndex };

            for (int index = 0; index < maxColumns; index++)
            {
                string content = string.Empty;

                if (index < data.Count)
                {
                    content = data[index];
                }

                // Column letters are computed from 'A' plus the index. Index 2 in row 3 produces
                // the reference "C3".
                var colIndex = Convert.ToChar(Convert.ToInt32('A') + index);
                var colRow = colIndex + rowIndex.ToString();

                var cell = new Cell()
                {
                    CellReference = colRow,
                    DataType = CellValues.InlineString,
                    InlineString = new InlineString()
                    {
                        Text = new Text() { Text = content ?? "" }
                    }
                };

                row.Append(cell);
            }

            return row;
        }

        /// <summary>
        /// Returns a name Excel accepts as a sheet name. It strips the characters Excel forbids,
        /// falls back to "Untitled Macro" when the name is null, empty or whitespace, and cuts the
        /// result to 31 characters.
        /// </summary>
        private static string SafeSheetName(string sheetName)
        {
            var invalidChars = new[] { '[', ']', '*', '?', ':', '/', '\\' };
            if (!string.IsNullOrWhiteSpace(sheetName))
            {
                // excel doesn't allow these chars in a worksheet name
                // [ ] * ? : / \
                foreach (var invChar in invalidChars)
                {
                    var invString = new string(invChar, 1);
                    // Every occurrence of the character is removed, so "A/B:C" becomes "ABC".
                    if (sheetName.Contains(invChar))
                    {
                        sheetName = sheetName.Replace(invString, "");
                    }
                }
            }

            // default with at least something
            if (string.IsNullOrWhiteSpace(sheetName))
            {
                sheetName = "Untitled Macro";
            }

            // Truncation happens after the fallback, so the result is never longer than 31
            // characters. Callers that add a suffix shorten the base again.
            if (sheetName.Length > 31)
            {
                sheetName = sheetName.Remove(31);
            }

            return sheetName;
        }

        private void WriteTagsCsv(string fileName)
        {
            // A null or empty path writes nothing and produces no notification.
            if (string.IsNullOrEmpty(fileName))
                return;

            try
            {
                // Each tag sheet is appended to one CSV in collection order. Write failures
                // produce a notification.
                using (var writer = new CsvFileWriter(fileName))
                {
                    foreach (var tags in m_main_model.TagsCollection)
                    {
                        writer.WriteTags(tags);
                    }
                }
            }
            catch
            {
                NotificationSystem.Instance.AddMessage("Failed to export tags to CSV file");
            }
        }

        /// <summary>
        /// Writes a zip that holds the same CSV as WriteTagsCsv plus a JSON file of the grid's
        /// TagData cells with column widths. Both entries are named after the target file's base
        /// name, so "show.zip" holds "show.csv" and "show.json".
        /// </summary>
        private void WriteTagsAndStylesToZip(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return;

            try
            {
                // FileMode.Create replaces any existing file. The archive is opened in Update mode
                // on that empty stream.
                using (var stream = new FileStream(fileName, FileMode.Create))
                {
                    using (var zip_archive = new ZipArchive(stream, ZipArchiveMode.Update))
                    {
                        // The CSV entry's stream is closed by its using block before the JSON
                        // entry is created. This keeps only one entry open at a time.
                        using (var csv_file_writer = new CsvFileWriter(zip_archive.CreateEntry(Path.GetFileNameWithoutExtension(fileName) + ".csv").Open()))
                        {
                            foreach (var tags in m_main_model.TagsCollection)
                            {
                                csv_file_writer.WriteTags(tags);
                            }
                        }

                        using (var json_stream = zip_archive.CreateEntry(Path.GetFileNameWithoutExtension(fileName) + ".json").Open())
                        {
                            // Builds one list per entry in TagsDataTables by flattening every
                            // row's cells in row order. Each cell is cast to TagData, so a cell of
                            // any other type throws and is reported through the catch.
                            List<List<TagData>> export_list = TagsDataTables.Select(delegate (KeyValuePair<int, DataTable> pair)
                            {
                                DataTable dt = pair.Value;
                                List<TagData> export_tag_list = new List<TagData>();

                                for (int row_id = 0; row_id < dt.Rows.Count; row_id++)
                                {
                                    export_tag_list.AddRange(dt.Rows[row_id].ItemArray.Cast<TagData>().ToList());
                                }

                                // Column widths travel on the first NO_TAGS_COL items of each
                                // flattened list. The table therefore needs that many cells, and
                                // its key needs a stored width array; otherwise the lookup throws
                                // and the export fails with a notification.
                                for (int col = 0; col < Tags.NO_TAGS_COL; col++)
                                {
                                    export_tag_list[col].ColumnWidthForCerial = TagsDataGridColumnWidthInfo[pair.Key][col].Value;
                                }

                                return export_tag_list;
                            }).ToList();

                            using (var json_writer = new StreamWriter(json_stream, Encoding.UTF8))
                            {
                                // The whole list of lists is serialized in one call and flushed
                                // before the writer and the entry stream close.
                                json_writer.Write(JsonConvert.SerializeObject(export_list));
                                json_writer.Flush();
                            }
                        }
                    }
                }
            }
            catch
            {
                NotificationSystem.Instance.AddMessage("Failed to export tags and styles to zip file");
            }
        }
        #endregion

        #region Macro Window Handler
        /// <summary>
        /// launch macro legacy configuration window 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LaunchMacroConfiguration(object sender, RoutedEventArgs e)
        {
            if (m_MacrosSupport != null)
            {
                // The owner handle is set at most once, and only when the switcher windows exist.
                // Until then the editor opens without that owner and a later call retries.
                if (!m_MacrosSupport.OwnerHadleIsSet)
                {
                    if (m_main_model?.SwitcherDisplaySettings?.SwitcherWindows != null)
                    {
                        m_MacrosSupport.SetOwnerHandle(m_main_model.SwitcherDisplaySettings.SwitcherWindows.HwndPreviews);
                    }
                }

                m_MacrosSupport.ShowEditor();
            }
        }

        /// <summary>
        /// launch global macro variable configuration window 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LaunchGlobalMacroVariableConfiguration(object sender, RoutedEventArgs e)
        {
            // The global variables window is created once and kept in a field. Later calls only
            // make it visible again if it was collapsed.
            if (m_globalVariablesConfiguration == null)
            {
                var currentMainWindow = Application.Current.MainWindow;

                m_globalVariablesConfiguration = new GlobalVariablesConfiguration();
                m_globalVariablesConfiguration.OpenWindowOnPrimaryMonitor(currentMainWindow);
                m_globalVariablesConfiguration.FixOwner();
            }
            else
            {
                if (m_globalVariablesConfiguration.Visibility == Visibility.Collapsed)
                {
                    m_globalVariablesConfiguration.Visibility = Visibility.Visible;
                }
            }
        }
        #endregion Macro Window Handler

        #region Input handlers

        private void OnOverlayControlDskSourceChanged(object sender, EventArgs e)
        {
            // Ignores senders that are not an OverlayControl and refreshes the DSK previews for
            // that control's output index.
            if (!(sender is OverlayControl control))
                return;

            UpdateDSKPreviews(control.OutputIndex);
        }

        /// <summary>
        /// playlist_import_media launches this dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPlaylistImportMediaClicked(object sender, RoutedEventArgs e)
        {
            // Holding Ctrl or Shift opens the Windows file browser instead of the media browser,
            // centred on the clicked element and aimed at its multiview.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control ||
                    (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                ShowWindowsFileBrowser(true, GetPointForElementOnScreenToCenterNewWindow(sender), GetMultiviewIndexFromElement(sender));
                return;
            }

            // A non-null m_MediaBrowser means a browser is already open, so a second click does
            // nothing.
            if (m_MediaBrowser != null)
            {
                return;
            }

            // create a browser
            m_MediaBrowser = new MediaBrowser(this);
            m_MediaBrowser.AllowMultiple = true;
            m_MediaBrowser.Clips = true;
            m_MediaBrowser.Stills = true;
            m_MediaBrowser.CenterPoint = GetPointForElementOnScreenToCenterNewWindow(sender);
            m_MediaBrowser.TargetMultiviewIndex = GetMultiviewIndexFromElement(sender);

            // Clips are forwarded only when Show returns true; the field is cleared either way so
            // the next click can open a new browser.
            if (m_MediaBrowser.Show())
            {
                // The selected clips are joined into one delimited string, because the shortcut
                // carries a single value.
                var clips = m_controller_main.Ops.JoinStringWithDelimeter(m_MediaBrowser.SelectedClips);

                // send a list of clips as a string to the macros processor under a valid shortcut name
                var args = new ShortcutEventArgs();
                args.Value = clips;
                Shortcuts.GetShortcuts().TriggerShortcut("import_file_playlist", args);
            }

            // done with media browser
            m_MediaBrowser = null;
        }

        /// <summary>
        /// Handles the 'Click' event for ProcampMonitors submenu item of EditMenu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClickProcampMonitorsMenuItem(object sender, RoutedEventArgs e)
        {
            // perform layout to ensure required size of the panel is calculated correctly
            TheWorkspacesProcampPanel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            // The popup is centred on the primary display's work area. For a work area at left 0
            // and 1920 wide, with a panel that wants 600, x = 0 + 960 - 300 = 660.
            var workArea = DisplayManager.PrimaryDisplay.WorkingArea; // will always open on primary display

            var x = workArea.Left + workArea.Width / 2 - TheWorkspacesProcampPanel.DesiredSize.Width / 2;
            var y = workArea.Top + workArea.Height / 2 - TheWorkspacesProcampPanel.DesiredSize.Height / 2;

            // Absolute placement makes PlacementRectangle a screen position rather than one
            // relative to a target element.
            TheWorkspacesProcampPopup.Placement = PlacementMode.Absolute;
            TheWorkspacesProcampPopup.PlacementRectangle = new Rect(x, y, 0, 0);
            TheWorkspacesProcampPopup.IsOpen = true;

            // focus the main view on close/collapse of the popup
            TheWorkspacesProcampPopup.Closed -= FocusWindowOnPopupClosed;
            // Detaching before attaching keeps exactly one Closed handler however many times the
            // menu item is clicked.
            TheWorkspacesProcampPopup.Closed += FocusWindowOnPopupClosed;
        }

        public void OnHelpDialogCloseClicked(object sender, RoutedEventArgs e)
        {
            Help_toggle.IsChecked = false;
        }

        private void OnWebCSAlertDialogCloseClicked(object sender, RoutedEventArgs e)
        {
            ControlSurfaceAlert_popup.IsOpen = false;
        }

        private void FocusWindowOnPopupClosed(object sender, EventArgs e)
        {
            SetFocusOnWindow();
        }

        /// <summary>
        /// handle a resource level macro state changed event...
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMacrosStateChanged(object sender, EventArgs e)
        {
            // The UI-thread action is built once and reused for every state change.
            if (m_MacroStateChangedAction == null)
            {
                m_MacroStateChangedAction = new Action(() =>
                {
                    if (!IsClosing)
                    {
                        m_MacrosControl.MacrosChanged(true);
                    }
                });
            }

            // Invoke runs the action on the UI thread and waits for it to finish. The action is
            // skipped while the window is closing.
            Dispatcher.Invoke(m_MacroStateChangedAction);
        }

        /// <summary>
        /// shortcut state changed..
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnShortcutStateChanged(object sender, FeedbackEventArgs e)
        {
            // Without the cached shortcut-state XML there is nothing to update, so the event is
            // dropped.
            if (m_shortcut_states_xml == null) return;

            bool found = false;

            // update cache
            if (m_shortcut_pgDic == null)
            {
                m_shortcut_pgDic = new PageDictionary();
            }

            // Only the first child whose "name" matches the shortcut gets the new value.
            foreach (var child in m_shortcut_states_xml.Elements())
            {
                // look for matching shortcut name
                var name = child.Attribute("name").Value;

                if (e.ShortcutName == name)
                {
                    child.SetAttributeValue("value", e.Value); // <-- update value node
                    found = true;
                    break;
                }
            }

            // After a match, the whole XML document is republished as the "shortcut_states" page;
            // unmatched shortcut names leave the page unchanged.
            if (found)
            {
                // update dictionary with new value of the shortcut...
                m_shortcut_pgDic.UpdatePage("shortcut_states", m_shortcut_states_xml.ToString());
            }
        }

        #endregion Input handlers

        #region Web CS Alert

        private void OnCSShowAlertPopupChecked(object sender, RoutedEventArgs e)
        {
            try
            { 
                // Opens the key writable under the local machine hive and creates it if absent.
                // Any failure, such as missing rights, is swallowed, so the setting is simply not
                // stored.
                RegistryKey _key_ndi = Registry.LocalMachine.OpenSubKey("Software\\ZennoNia\\Version", true);
                if (_key_ndi == null)
                {
                    _key_ndi = Registry.LocalMachine.CreateSubKey("Software\\ZennoNia\\Version");
                }

                if (_key_ndi != null)
                {
                    // The stored value is the inverse of the checkbox: 0 when checked, 1 when
                    // unchecked or indeterminate.
                    _key_ndi.SetValue("show_webcs_alert", ((CheckBox)sender).IsChecked.GetValueOrDefault() ? 0 : 1);
                    _key_ndi.Close();
                }
            }
            catch { }
        }

        private void OnCurrentMasterTimecodeChanged(object sender, EventArgs e)
        {
            // Copies the master timecode's current text into the display.
            Timecode1.Text = MasterTimecode.CurrentMasterTimecode.CurrentTimecode;
        }

        private void OnLowBandwidthClick(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            if (checkbox == null)
            {
                return;
            }

            var extIn = checkbox.DataContext as ExternalInputSourceController;
            if (extIn == null)
            {
                return;
            }

            ShortcutEventArgs args = new ShortcutEventArgs();
            // The shortcut number is 1-based: an input with SwitcherIn 0 becomes
            // "input1_force_low_bandwidth".
            args.ShortcutName = $"input{extIn.SwitcherIn + 1}_force_low_bandwidth";
            args.SetValue((bool)checkbox.IsChecked);

            // The macro receives the checkbox's current IsChecked value under that shortcut name.
            Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, checkbox.IsChecked);
        }


        private void VisitZennoNiaStore(object sender, RoutedEventArgs e)
        {
            // Opens the page in the default browser through the shell; an exception from
            // Process.Start is not caught here.
            Process.Start(new ProcessStartInfo("https://store.vendor.example") { UseShellExecute = true });
        }

        protected void VisitSupport(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://help.vendor.example/help") { UseShellExecute = true });
        }

        protected void OpenEngineManager(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://localhost:8088") { UseShellExecute = true });
        }

        /// <summary>
        /// Opens the NDI web site in the default browser
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnUrlClicked(object sender, RoutedEventArgs e)
        {
            string url = "http://ndi.video";

            try
            {
                // Unlike the other link handlers, a failure to launch the browser is swallowed.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch { }
        }

        private void VisitCheckForUpdatesPage(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://www.vendor.example/downloads.html") { UseShellExecute = true });
        }

        #endregion Web CS Alert

        private void DeleteTagsRowKeyHandler(object sender, KeyEventArgs e)
        {
            // Only the Delete key while editing tags triggers row deletion; Handled keeps the key
            // from reaching the grid's own handling.
            if ((e.Key != Key.Delete) || (!IsEditingTags))
            {
                return;
            }

            e.Handled = true;
            DeleteTagsRowHandler();
        }

        /// <summary>
        /// Deletes the selected grid rows from the current tag sheet while keeping at least
        /// NO_TAGS_ROW rows. Each row is removed from both CurrentTag and the bound DataTable, and
        /// the user's column widths are preserved across the rebinding.
        /// </summary>
        private void DeleteTagsRowHandler()
        {
            // Removes the row's NO_TAGS_COL consecutive tags, starting at the ID held by its first
            // cell, and then renumbers later tags so each ID equals its index. With a row width of
            // 8 and a first ID of 16, tags 16–23 go and the old tag 24 becomes 16.
            void DeleteTagsRowHelper(DataRowView rowView)
            {
                if (rowView == null)
                {
                    return;
                }

                var cellView = rowView.Row[0] as TagData;
                if (cellView == null)
                {
                    return;
                }

                int TagIDx = cellView.TagItemFromCollection.ID;

                for (int ix = 0; ix < Tags.NO_TAGS_COL; ix++)
                {
                    CurrentTag.RemoveAt(TagIDx);
                }

                for (; TagIDx < CurrentTag.Count; TagIDx++)
                {
                    CurrentTag[TagIDx].ID = TagIDx;
                }
            }

            var curTagId = m_main_model.TagsCollection.IndexOf(m_current_tag);

            if (TagsDataGrid == null ||
                curTagId < 0 ||
                !TagsDataTables.ContainsKey(curTagId))
            {
                return;
            }

            // A sheet already at NO_TAGS_ROW rows or fewer is left as is.
            if (TagsDataTables[curTagId].Rows.Count <= Tags.NO_TAGS_ROW)
            {
                return;
            }

            var deleted_row_cnt = 0;
            // The selection is copied first because deleting rows changes
            // TagsDataGrid.SelectedItems during the loop.
            var selected_rows = new List<object>(TagsDataGrid.SelectedItems.Cast<object>());
            if (selected_rows.Count == 0)
            {
                return;
            }

            // Saves the current column widths so they can be written back after the ItemsSource
            // swaps below.
            if (TagsDataGridColumnWidthInfo.ContainsKey(curTagId))
            {
                var tags_column_width = TagsDataGridColumnWidthInfo[curTagId];

                if (tags_column_width != null)
                {
                    for (int colId = 0; colId < Tags.NO_TAGS_COL && colId < tags_column_width.Length; colId++)
                    {
                        tags_column_width[colId] = TagsDataGrid.Columns[colId].Width;
                    }
                }
            }

            // Need to explicitly remove the row from DataTable and list of Tags
            var tag_table_stored = TagsDataTables[curTagId].Copy();
            // While rows are removed, the grid shows a copy of the table instead of the table
            // being changed.
            TagsDataGrid.ItemsSource = tag_table_stored.DefaultView;

            var total_items_cnt = TagsDataTables[curTagId].Rows.Count;

            foreach (var row_item in selected_rows)
            {
                // Stops once the remaining row count would reach NO_TAGS_ROW, so a large selection
                // deletes only down to that floor.
                if ((total_items_cnt - deleted_row_cnt) <= Tags.NO_TAGS_ROW)
                {
                    break;
                }

                var rowView = row_item as DataRowView;
                if (rowView != null)
                {
                    DeleteTagsRowHelper(rowView);
                    TagsDataTables[curTagId].Rows.Remove(rowView.Row);
                    deleted_row_cnt++;
                }
            }

            // Rebinds the grid to the edited table, then writes back the saved widths.
            TagsDataGrid.ItemsSource = TagsDataTables[curTagId].DefaultView;

            if (TagsDataGridColumnWidthInfo.ContainsKey(curTagId))
            {
                var tags_column_width = TagsDataGridColumnWidthInfo[curTagId];

                if (tags_column_width != null)
                {
                    for (int colId = 0; colId < Tags.NO_TAGS_COL && colId < tags_column_width.Length; colId++)
                    {
                        TagsDataGrid.Columns[colId].Width = tags_column_width[colId];
                    }
                }
            }
        }

        /// <summary>
        /// The delete button uses the same path as the Delete key, without the editing-mode check.
        /// </summary>
        private void DeleteTagRowButton_Click(object sender, RoutedEventArgs e)
        {
            DeleteTagsRowHandler();
        }
    }
}
