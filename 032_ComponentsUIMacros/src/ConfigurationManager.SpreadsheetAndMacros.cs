/*
 * Exports macros to JSON and to .xlsx workbooks, and handles macro and folder commands: create,
 * snapshot, play, stop, reset shortcuts and delete. Both exports walk each macro's commands in
 * order and carry a running time total, so each plain timed command is written relative to the one
 * before it. The .xlsx export puts one worksheet per macro, with one row per command followed by a
 * block of settings rows. The macro commands act on shared static state: SelectedFolder,
 * SelectedItems, Controllers and Gestures. Most of them end by re-sorting gestures, updating
 * conflicts, refreshing the transport controls and calling Save, in that order.
 */
using Components.UI.Config;
using Components.UI.Macros.Controls;
using Components.UI.Styles;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using FrameWork;
using Framework.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Components.UI.Macros
{
	public sealed partial class ConfigurationManager
	{
		//--- Spreadsheet Import/Export -----------------------------------------

		#region Spreadsheet Import/Export

		public static void ExportJson(string fileName, List<MacroController> controllers)
		{
			// A null or empty name returns silently with no notification.
			if (string.IsNullOrEmpty(fileName))
				return;

			// Built outside the try, so an exception from the JSON build reaches the caller rather
			// than the notification.
			var json = GetJsonData(controllers);

			try
			{
				// An existing file is deleted first so the write replaces it. Any failure in the
				// delete or the write becomes a user notification instead of an exception.
				if (File.Exists(fileName))
					File.Delete(fileName);

				File.WriteAllText(fileName, json.ToString());
			}
			catch
			{
				NotificationSystem.Instance.AddMessage("Failed to export one or more macros to JSON (.json) file", false);
			}
		}


		public static JObject GetJsonData(List<MacroController> controllers)
		{
			// The dynamic JObject lets members such as macros and commands be created by
			// assignment. The result has the shape { macros: [ { name, commands: [...] } ] }.
			dynamic data = new JObject();
			data.macros = new JArray();

			foreach (var controller in controllers)
			{
				dynamic macro = new JObject();
				macro.name = controller.Name;
				macro.commands = new JArray();

				// The running total restarts at zero for each macro. Each command's GetJsonObject
				// receives it by ref, so each entry can work out its time from the entries before
				// it.
				double totalTime = 0.0;

				foreach (var entry in controller.Commands)
				{
					macro.commands.Add(entry.GetJsonObject(ref totalTime));
				}

				data.macros.Add(macro);
			}

			return data;
		}


		public static void ExportXlsx(string filepath, List<MacroController> configList)
		{
			try
			{
				using (SpreadsheetDocument document = SpreadsheetDocument.Create(filepath, SpreadsheetDocumentType.Workbook))
				{
					WorkbookPart workbookpart = document.AddWorkbookPart();

					Workbook workbook = new Workbook();
					// Declares the relationships namespace under the "r" prefix, which the Id
					// attribute of each Sheet element uses.
					workbook.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
					Sheets sheets = new Sheets();

					workbook.Append(sheets);
					workbookpart.Workbook = workbook;

					// Holds lower-cased names, so duplicate sheet names are detected without
					// regard to case.
					var workSheetNames = new List<string>();
					for (var index = 0; index < configList.Count; index++)
					{
						var wsNumber = (uint)index + 1;
						var controller = configList[index];

						// Determine the worksheet name.
						var wsName = SafeSheetName(controller.Name);
						// Suffixes start at 2. For example, three macros named "Intro" give sheets
						// "Intro", "Intro 2" and "Intro 3".
						var count = 2;
						var iterativeName = wsName;

						// Test to see if there is a worksheet of the same name already present.
						// This loop will construct the new name using an incremental number suffix.
						while (workSheetNames.Contains(iterativeName.ToLower()))
						{
							// Trims the base to 29 characters so a space and a one-digit suffix
							// still fit the 31-character sheet name limit.
							if (wsName.Length > 29)
								wsName = wsName.Remove(29);

							iterativeName = string.Format("{0} {1}", wsName, count.ToString());
							++count;
						}

						workSheetNames.Add(iterativeName.ToLower());

						// The relationship id "rId{n}" here must match the id given to AddNewPart
						// below, because that id links this sheet entry to its worksheet part.
						Sheet sheet = new Sheet()
						{
							Name = iterativeName,
							SheetId = wsNumber,
							Id = string.Format("rId{0}", wsNumber)
						};

						sheets.Append(sheet);

						WorksheetPart worksheetPart = workbookpart.AddNewPart<WorksheetPart>(string.Format("rId{0}", wsNumber));
						Worksheet worksheet = new Worksheet();

						var sheetData = new SheetData();
						var totalTime = 0.0;

						for(int j = 0; j < controller.Commands.Count(); j++)
						{
							var content = new List<string>();
							var entry = controller.Commands[j];

							string tsVal = "";
							// Absolute times are written in the current culture's long time
							// pattern. The same pattern is used whether or not the date carries a
							// real year.
							if (entry.IsAbsTime)
							{
								var ci = System.Globalization.CultureInfo.CurrentCulture;
								if (entry.AbsDateTime.Year == DateTime.MinValue.Year)
								{
									// Return time only string.
									tsVal = entry.AbsDateTime.ToString(ci.DateTimeFormat.LongTimePattern);
								}
								else
								{
									tsVal = entry.AbsDateTime.ToString(ci.DateTimeFormat.LongTimePattern);
								}
							}
							else
							if (entry.IsRelativeTimeSpan)
							{
								tsVal = entry.RelativeTimeSpan.ToString();
							}
							else
							{
								// Plain time codes are in milliseconds and are written as seconds
								// since the previous plain command. For example, time codes 500
								// then 1750 give "0.5" and "1.25". A time code earlier than the
								// previous one gives "0.0", and the total still moves to the new
								// value.
								var delay = Math.Max(0, entry.TimeCode - totalTime);
								totalTime = entry.TimeCode;

								tsVal = string.Format("{0:0.0####}", Math.Round((delay / 1000), 5));
							}

							// Row layout: column A holds the time, B the key, C the value, then
							// each argument as a key and value pair in the following columns.
							content.Add(tsVal);
							content.Add(entry.Key ?? "");
							content.Add(entry.Value ?? "");

							foreach (var arg in entry.EntryCollection)
							{
								content.Add(arg.Key ?? "");
								content.Add(arg.Value ?? "");
							}

							// Rows are 1-based, so command j goes to row j + 1.
							sheetData.Append(CreateContentRow(j + 1, content));
						}


						// Insert trigger details	
						var allcontent = new List<string>();

						// Counts the rows already added, so the settings block starts right after
						// the commands. If the macro has no commands, the blank separator row is
						// row 1.
						var nextrowid = (int)sheetData.Count() + 1;

						allcontent = new List<string>();
						allcontent.Add("");
						sheetData.Append(CreateContentRow(nextrowid, allcontent));

						nextrowid++;

						// A NaN playspeed means no playspeed row is written. A value of -1.0,
						// which SnapshotGlobalsToMacro sets, is written as "snapshot".
						if (!double.IsNaN(controller.Playspeed))
						{
							var content = new List<string>();
							content.Add("playspeed");
							if (controller.Playspeed == -1.0)
								content.Add("snapshot");
							else
								content.Add(string.Format("{0:0.#0}%", controller.Playspeed));

							sheetData.Append(CreateContentRow(nextrowid, content));
							nextrowid++;
						}

						// Looping (Optional).
						allcontent = new List<string>();
						allcontent.Add("looped");
						allcontent.Add(controller.IsLooped ? "true" : "false");
						sheetData.Append(CreateContentRow(nextrowid, allcontent));
						nextrowid++;

						// Disabled (Optional).
						allcontent = new List<string>();
						allcontent.Add("disabled");
						allcontent.Add(controller.IsDisabled ? "true" : "false");
						sheetData.Append(CreateContentRow(nextrowid, allcontent));
						nextrowid++;

						// Favorite (Optional).
						allcontent = new List<string>();
						allcontent.Add("favorite");
						allcontent.Add(controller.IsFavorite ? "true" : "false");
						sheetData.Append(CreateContentRow(nextrowid, allcontent));
						nextrowid++;

						// Triggers (if any have been configured).	
						foreach (var gesture in controller.Gestures)
						{
							// Triggers with an empty value are skipped. The number written is the
							// gesture's position in the whole list, so numbering can have gaps: if
							// only the second gesture is set, it is written as trigger 2.
							if (!string.IsNullOrEmpty(gesture.Value))
							{
								var content = new List<string>();
								content.Add("trigger");
								var triggercount = controller.Gestures.IndexOf(gesture) + 1;
								content.Add(triggercount.ToString());
								content.Add(gesture.Type.ToString());
								content.Add(gesture.Value.ToString());

								sheetData.Append(CreateContentRow(nextrowid, content));
								nextrowid++;
							}
						}

						worksheet.Append(sheetData);
						worksheetPart.Worksheet = worksheet;
					}
				}
			}
			catch
			{
				// Any failure while building or saving the workbook becomes a single notification
				// rather than an exception.
				NotificationSystem.Instance.AddMessage("Failed to export one or more macros to spreadsheet (.xlsx) file", false);
			}
		}


		private static Row CreateContentRow(int rowIndex, List<string> data)
		{
			// Every row gets exactly MAX_COLUMNS cells. Missing values become empty cells, and
			// values past that count are dropped.
			Row row = new Row { RowIndex = (uint)rowIndex };

			for (int i = 0; i < MAX_COLUMNS; i++)
			{
				// Maintain empty cells if there is no data
				var cellvalue = string.Empty;
				if (i < data.Count)
					cellvalue = data[i];

				// Column letters count up from 'A', so index 2 in row 5 gives the reference "C5".
				char column = Convert.ToChar(Convert.ToInt32('A') + i);
				string cellref = string.Concat(column, rowIndex);

				// Inline strings keep the text in the cell itself, so the workbook needs no shared
				// string table part.
				Cell cell = new Cell()
				{
					CellReference = cellref,
					DataType = CellValues.InlineString,
					InlineString = new InlineString { Text = new Text() { Text = cellvalue ?? "" } }
				};

				row.Append(cell);
			}

			return row;
		}


		private static string SafeSheetName(string sheetName)
		{
			// https://msdn.microsoft.com/en-us/library/office/documentformat.openxml.spreadsheet.sheet.aspx
			char[] InvalidCharacters = { '[', ']', '*', '?', ':', '/', '\\' };

			// Removes each character in the list. A name that is empty, or becomes empty after
			// removal, falls back to "Untitled Macro" before truncation.
			if (!string.IsNullOrWhiteSpace(sheetName))
			{
				foreach (char c in InvalidCharacters)
				{
					var chs = new string(c, 1);
					if (sheetName.Contains(c))
						sheetName = sheetName.Replace(chs, "");
				}
			}

			if (string.IsNullOrWhiteSpace(sheetName))
				sheetName = "Untitled Macro";

			// Length must be no more than 31.
			if (sheetName.Length > 31)
				sheetName = sheetName.Remove(31);

			return sheetName;
		}


		/// <summary>
		/// Removes every character that Path.GetInvalidFileNameChars reports, leaving the other
		/// characters in order.
		/// </summary>
		private static string StripInvalidCharacters(string fileName)
		{
			// Remove Invalid Chars.
			foreach (char c in Path.GetInvalidFileNameChars())
			{
				var chs = new string(c, 1);
				if (fileName.Contains(c))
					fileName = fileName.Replace(chs, "");
			}

			return fileName;
		}


		/// <summary>
		/// Flattens the tree depth-first. Folders and session folders add none of their own
		/// entries, only their descendants, and each other element is added itself, so the export
		/// list holds leaf items only.
		/// </summary>
		private static void GatherExportControllers(ref List<MacroController> controllerList, MacroController controller)
		{
			if (controller.Type == ElementType.SessionFolder || controller.Type == ElementType.Folder)
			{
				foreach (var childController in controller.Children)
				{
					GatherExportControllers(ref controllerList, childController);
				}
			}
			else
			{
				controllerList.Add(controller);
			}
		}

		#endregion


		//--- Macros ------------------------------------------------------------
		
		#region Macros

		public static void ResetShortcuts()
		{
			// Resets all four gestures of each macro directly in the selected folder, skipping any
			// non-macro child. The re-sort, conflict update, refresh and save still run when no
			// folder is selected.
			if (SelectedFolder != null && SelectedFolder.Children.Count > 0)
			{
				foreach (var macro in SelectedFolder.Children)
				{
					if(macro.Type == ElementType.Macro)
					{
						macro.ResetPrimaryGesture();
						macro.ResetSecondaryGesture();
						macro.ResetAlternateGesture();
						macro.ResetSecondAlternateGesture();
					}
				}
			}
			SortGestures();
			UpdateConflicts();
			UpdateTransportControls();
			Save();
		}


		public static void SnapshotGlobalsToMacro(string name = "Global Variables Snapshot")
		{
			// Does nothing when macro variables are unsupported, or when no folder is selected or
			// the selected folder is read-only.
			if (!_supportsMacroVars || SelectedFolder == null || SelectedFolder.IsReadOnly)
				return;

			// Add new Controller.
			var controller = new MacroController()
			{
				Name = name,
				Type = ElementType.Macro,
				Playspeed = -1.0,
				IsParented = true,
			};

			// The new macro inherits the folder's disabled state. Its four gestures are added to
			// the shared Gestures collection so that gesture sorting and conflict checks include
			// them.
			controller.IsParentDisabled = SelectedFolder.IsDisabled;
			Gestures.Add(controller.PrimaryGesture);
			Gestures.Add(controller.SecondaryGesture);
			Gestures.Add(controller.AlternateGesture);
			Gestures.Add(controller.SecondAlternateGesture);

			// Create entries from global variables.
			foreach (var variable in MacroVariables.GlobalVars)
			{
				// Each global variable becomes a set_global_var command at time 0, with the value
				// written as "key=value".
				var newShortcut = new ShortcutEntry
				{
					Key = "set_global_var",
					TimeCode = 0.0,
					Value = variable.Key + "=" + variable.Value
				};
				controller.Commands.Add(newShortcut);
			}

			// Add Controller to the currently selected folder for editing.
			NetUtilities.InvokeIfNecessary(new Action(() => SelectedFolder.Children.Add(controller)));
			Select(controller, true);
			controller.SelectAndEdit();

			UpdateTransportControls();
			Save();
		}
		/// <summary>
		/// Does the same setup as the snapshot, but with a playspeed of 100 and no commands. It
		/// requires only that a folder is selected, and adds the macro directly.
		/// </summary>
		public static void CreateNewMacro(string name = "Untitled Macro")
		{
			if (SelectedFolder != null)
			{
				// Add new Controller.
				var controller = new MacroController()
				{
					Name = name,
					Type = ElementType.Macro,
					Playspeed = 100,
					IsParented = true,
				};

				controller.IsParentDisabled = SelectedFolder.IsDisabled;
				Gestures.Add(controller.PrimaryGesture);
				Gestures.Add(controller.SecondaryGesture);
				Gestures.Add(controller.AlternateGesture);
				Gestures.Add(controller.SecondAlternateGesture);
				SelectedFolder.Children.Add(controller);

				// Add Controller to the currently selected folder for editing.
				Select(controller, true);
				controller.SelectAndEdit();

				UpdateTransportControls();
				Save();
			}
		}


		/// <summary>
		/// Re-sorts the whole Controllers collection by name after each add, so the list stays
		/// ordered.
		/// </summary>
		private static void AddToControllersAndSort(MacroController item)
		{
			Controllers.Add(item);
			SortControllerCollectionByName(Controllers);
		}


		/// <summary>
		/// The item takes on the session folder's disabled state, and the folder is expanded so the
		/// new item can be seen.
		/// </summary>
		private static void AddItemToSessionFolder(MacroController item)
		{
			SessionFolder.Children.Add(item);
			item.IsParentDisabled = SessionFolder.IsDisabled;
			if (!SessionFolder.IsExpanded)
				SessionFolder.Expand();
		}


		/// <summary>
		/// Unselects every selected item except the selected folder, which keeps its own selection
		/// state, and then empties the list.
		/// </summary>
		public static void ClearSelections()
		{
			foreach (var selected in SelectedItems)
			{
				if (selected != SelectedFolder)
					selected.Unselect();
			}

			SelectedItems.Clear();
		}


		public static void PlayByID(Guid id)
		{
			// Plays with no extra entries or local variables, and without logging.
			PlayByID(id, null, null, false);
		}


		/// <summary>
		/// An id that Find does not resolve is ignored. The transport controls are refreshed only
		/// when the played macro is the selected one, since they reflect the selection.
		/// </summary>
		public static void PlayByID(Guid id, List<ShortcutArg> entries, List<KeyValuePair<string,string>> localVars = null, bool isLogged = false)
		{
			var controller = Find(id);
			if (controller != null)
			{
				controller.Play("macros", entries, localVars, isLogged);

				if (controller.IsSelected)
					UpdateTransportControls();
			}
		}


		public static void StopByID(Guid id)
		{
			var controller = Find(id);
			if (controller != null)
			{
				controller.Stop();

				if (controller.IsSelected)
					UpdateTransportControls();
			}
		}


		/// <summary>
		/// New folders go into the top-level Controllers collection, kept sorted by name, and start
		/// in edit mode.
		/// </summary>
		public static void CreateNewFolder(string name = "Untitled Folder")
		{
			// Add new Folder.
			var controller = new MacroController()
			{
				Name = name,
				Type = ElementType.Folder,
				IsReadOnly = false,
			};

			AddToControllersAndSort(controller);

			// Inform controller to start edit mode.
			SelectFolder(controller, true);
			controller.SelectAndEdit();

			UpdateTransportControls();
			Save();
		}


		public static void DeleteSelections(Window owner)
		{
			// When no items are selected, the delete applies to the selected folder itself.
			if (SelectedItems.Count == 0)
			{
				DeleteSelectedFolder(owner);
				return;
			}

			if (SelectedFolder == null)
			{
				return;
			}

			var prompt = "Delete Macro(s)";
			var message = "Are you sure you want to delete the selected item ?";
			if (SelectedItems.Count > 1)
				message = "Are you sure you want to delete the selected items ?";

			// Check for Macro's being used by other managers.
			var usedByManagers = GetManagerWhichContainController(new List<MacroController>(SelectedItems));
			if (usedByManagers.Count > 0)
			{
				message += "\r\n\r\n";

				if (SelectedItems.Count > 1)
				{
					// Mulitple macros selected.
					message += "Macros have been detected being used elsewhere in the system.\r\n\r\n";
				}
				else
				{
					// Single Macros selected.
					message += "The Selected Macro has been detected being used elsewhere in the system.\r\n\r\n";
				}

				foreach (var manName in usedByManagers)
				{
					message += manName + "\r\n";
				}
			}

			var cf = CreateDeleteDialog(prompt, message);
			cf.Owner = owner;
			if (cf.ShowDialog().GetValueOrDefault() == true)
			{
				// Deletion was accepted.

				// Reset conflicts so they will be recalculated.
				ResetConflicts();

				// Walks the selection from last to first. DeleteMacro runs for every item, but
				// only items that are not read-only are removed from the folder and deleted.
				for (var i = SelectedItems.Count - 1; i >= 0; i--)
				{
					var selected = SelectedItems[i];

					DeleteMacro(selected);

					if (selected.IsReadOnly == false)
					{
						SelectedFolder.Children.Remove(selected);
						selected.Delete();
					}
				}

				ClearSelections();
				SortGestures();
				UpdateConflicts();
				UpdateTransportControls();
				Save();
			}

			// Focus is restored whether the dialog was accepted or cancelled.
			ForceWindowFocus();
		}


		public static void DeleteSelectedFolder(Window owner)
		{
			if (SelectedFolder == null)
				return;

			var prompt = "Delete Folder";
			var folderName = SelectedFolder.Name;
			var folderCount = SelectedFolder.Children.Count;
			var message = string.Format("Are you sure you want to delete \"{0}\" ?", SelectedFolder.Name);

			// Check for Macro's being used by other managers.
			var usedByManagers = GetManagerWhichContainController(new List<MacroController>(SelectedFolder.Children));

			// A session folder cannot be removed, so its prompt talks only about the macros inside
			// it. An empty ordinary folder keeps the plain confirmation message.
			if (SelectedFolder.Type == ElementType.SessionFolder)
			{
				// Modify message for Session Folder as you can't delete the actual folder.
				prompt = "Delete Macro(s)";
				message = string.Format("Only the macro(s) contained within \"{0}\" can be deleted. Do you want to continue?", folderName);

				// Check for Macro's being used by other managers.
				if (usedByManagers.Count > 0)
				{
					message += "\r\n\r\nMacros have been detected being used elsewhere in the system.\r\n\r\n";

					foreach (var manName in usedByManagers)
					{
						message += manName + "\r\n";
					}
				}
			}
			else if (folderCount > 0)
			{
				// Modify message if Folder contains macros.
				message = string.Format("Deleting \"{0}\" will also delete {1} macro(s). Do you want to continue?", folderName, folderCount);

				// Check for Macro's being used by other managers.
				if (usedByManagers.Count > 0)
				{
					message += "\r\n\r\n";

					if (folderCount > 1)
					{
						// Folder contains multiple macros.
						message += "Macros have been detected being used elsewhere in the system.\r\n\r\n";
					}
					else
					{
						// Folder contains a single macro.
						message += "The Selected Macro has been detected being used elsewhere in the system.\r\n\r\n";
					}

					foreach (var manName in usedByManagers)
					{
						message += manName + "\r\n";
					}
				}
			}

			var cf = CreateDeleteDialog(prompt, message);
			cf.Owner = owner;
			// DeleteFolder runs only if the user confirms. Focus is restored either way.
			if (cf.ShowDialog().GetValueOrDefault() == true)
				DeleteFolder(SelectedFolder);

			ForceWindowFocus();
		}

		#endregion
	}
}
