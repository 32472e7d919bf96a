/*
 * Imports macro controllers from .xlsx spreadsheets and XML macro files, and provides the static
 * helpers ConfigurationManager uses to keep track of items, gestures, dialogs and registered
 * components. Controllers are held as a two-level tree of top-level items and their children.
 * GetIndexOfItem and GetItemAtIndex share one flat numbering over that tree, in which each
 * top-level item is followed by all of its children. GotoNextGestureConflictFromLastSelected uses
 * that numbering to find the next controller that shares a conflicted gesture with
 * LastSelectedItem, select it and request a scroll to it. The remaining helpers work on the shared
 * static collections Controllers, Gestures, NonbindableGestures, ManagerComponents,
 * WebInterfaceComponents and Editors.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Collections.Generic;
using System.Xml.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Shortcuts;
using Components.UI.Macros.Input;
using Components.UI.Macros.Controls;

using Application = System.Windows.Application;
using Framework.UI.Localization;
using MessageBox = System.Windows.MessageBox;

namespace Components.UI.Macros
{
	/// <summary>Provides a collection of <see cref="MacroController"/> objects that can be manipulated and configured based on UI user input.</summary>
	public sealed partial class ConfigurationManager
	{
		#region Local Methods

		/// <summary>
		/// Each worksheet becomes one macro. A row whose first cell is "trigger", "playspeed",
		/// "looped", "disabled" or "favorite" (case-insensitive) sets a property of that macro. Any
		/// other first cell is read as a time string and the row becomes a command. Rows with fewer
		/// than two cells are skipped. If any exception escapes, the import returns an empty list.
		/// </summary>
		static List<MacroController> ImportXlsx(string fileLocation)
		{
			List<MacroController> controllers = new List<MacroController>();

			try
			{
				// FileShare.ReadWrite lets the file be read even while another program has it open
				// for writing.
				using (FileStream fileStream = new FileStream(fileLocation, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					using (SpreadsheetDocument document = SpreadsheetDocument.Open(fileStream, false))
					{
						// When the workbook has no shared string table, sst stays null and
						// CellValueToString returns the raw cell text, which for a shared-string
						// cell is its table index.
						SharedStringTable sst = null;
						WorkbookPart workbook = document.WorkbookPart;

						IEnumerable<SharedStringTablePart> sstpart = workbook.GetPartsOfType<SharedStringTablePart>();
						if (sstpart != null && sstpart.Count() > 0)
						{
							sst = sstpart.First().SharedStringTable;
						}

						MacroController tracker = null;

						// This return is inside the try, so the "Failed to import items" message
						// further down is not sent for a workbook with no sheets.
						if (workbook.WorksheetParts.Count() == 0)
						{
							Components.UI.Config.NotificationSystem.Instance.AddMessage("No sheets found in spreadsheet (.xlsx) file", false, false);
							return controllers;
						}
						else if (workbook.WorksheetParts.Count() > 1)
						{
							// A folder is created only when there are two or more sheets; it is
							// named after the file, so "Macros.xlsx" yields a folder "Macros" that
							// holds one macro per sheet.
							tracker = new MacroController();
							tracker.Type = ElementType.Folder;
							tracker.Name = Path.GetFileNameWithoutExtension(fileLocation);
						}

						foreach (WorksheetPart part in workbook.WorksheetParts)
						{
							Worksheet sheet = part.Worksheet;
							if (sheet != null)
							{
								MacroController controller = new MacroController();

								controller.Type = ElementType.Macro;
								controller.IsReadOnly = false;
								controller.Playspeed = 100;

								// A worksheet part carries no name, so the name comes from the
								// workbook's Sheet entry whose relationship id matches this part.
								// If no entry matches, the macro is named "Untitled".
								List<Sheet> sheetNames = workbook.Workbook.Sheets.Cast<Sheet>().ToList();
								string partRelationshipId = document.WorkbookPart.GetIdOfPart(part);
								Sheet msheet = sheetNames.FirstOrDefault(s => s.Id.HasValue && s.Id.Value == partRelationshipId);

								if (msheet != null)
								{
									controller.Name = (string)msheet.Name;
								}
								else
								{
									controller.Name = "Untitled";
								}

								// Running total that SetTimeFromString updates for each command
								// row. It starts from zero again on every sheet.
								double collectiveTime = 0;

								foreach (Row row in sheet.Descendants<Row>())
								{
									// Cell positions count only the cells present in the row's
									// XML, not column letters.
									if (row.Elements<Cell>().Count() > 1)
									{
										Cell[] cells = row.Elements<Cell>().ToArray();

										// A new entry is created for every row, but only command
										// rows add it to the macro.
										ShortcutEntry sc = new ShortcutEntry();

										var entryType = CellValueToString(sst, cells[0]);
										if (!string.IsNullOrEmpty(entryType))
										{
											if (String.Compare(entryType, "trigger", true) == 0)
											{
												// Any exception in a trigger row is swallowed, so
												// one bad trigger row does not abort the rest of the
												// sheet.
												try
												{
													// Trigger row layout is: cells[1] is a one-based
													// gesture index, cells[2] is the gesture type and
													// cells[3] is the value. For example, "trigger, 2,
													// Keyboard, value" targets gesture slot 1.
													if (cells.Count() > 3)
													{
														string idxname = CellValueToString(sst, cells[1]);

														int gestureIndex = 0;
														if (int.TryParse(idxname, out gestureIndex))
														{
															// reduce to zero-based indexing
															gestureIndex -= 1;

															string typeValue = CellValueToString(sst, cells[2]);
															GestureType type = GestureType.None;
															if (!Enum.TryParse<GestureType>(typeValue, true, out type))
															{
																if (String.Compare(typeValue, "Keyboard", true) == 0)
																{
																	type = GestureType.Keyboard;
																}
																else if (String.Compare(typeValue, "Surface", true) == 0)
																{
																	type = GestureType.Surface;
																}
																else if (String.Compare(typeValue, "External", true) == 0)
																{
																	type = GestureType.External;
																}
															}

															// A sheet index of 0 or below becomes -1 or less
															// here and the row is ignored.
															if (type != GestureType.None && gestureIndex > -1)
															{
																string value = CellValueToString(sst, cells[3]);

																Gesture gesture = new Gesture(type, value);
																gesture.Owner = controller;

																// Add the gesture if its index does not exist yet, otherwise update the existing one.

																if (controller.Gestures.Count <= gestureIndex)
																{
																	controller.Gestures.Add(gesture);
																	gesture.ConflictedChanged += controller.OnGestureConflictedChanged;
																}
																else
																{
																	controller.Gestures[gestureIndex].SetGesture(gesture.Type, gesture.Value);
																}
															}
														}
													}
												}
												catch
												{
												}
											}
											else if (String.Compare(entryType, "playspeed", true) == 0)
											{
												if (cells.Count() > 1)
												{
													// A percent sign is removed first, so "75%" parses
													// as 75. "snapshot" stores -1. Text that does not
													// parse leaves the current value, which starts at
													// 100.
													var nval = CellValueToString(sst, cells[1]).Replace("%", "");
													if (String.Compare(nval, "snapshot", true) == 0)
													{
														controller.Playspeed = -1;
													}
													else
													{
														double playspeed = 100;
														if (double.TryParse(nval, out playspeed))
														{
															controller.Playspeed = playspeed;
														}
													}
												}
											}
											else if (String.Compare(entryType, "looped", true) == 0)
											{
												// The flag is true only when the second cell is
												// "true" in any letter case. Anything else, or a
												// missing second cell, sets it false. If a sheet has
												// two such rows, the later one wins.
												controller.IsLooped = false;
												if (cells.Count() > 1 && String.Compare(CellValueToString(sst, cells[1]), "true", true) == 0)
												{
													controller.IsLooped = true;
												}
											}
											else if (String.Compare(entryType, "disabled", true) == 0)
											{
												controller.IsDisabled = false;
												if (cells.Count() > 1 && String.Compare(CellValueToString(sst, cells[1]), "true", true) == 0)
												{
													controller.IsDisabled = true;
												}
											}
											else if (String.Compare(entryType, "favorite", true) == 0)
											{
												controller.IsFavorite = false;
												if (cells.Count() > 1 && String.Compare(CellValueToString(sst, cells[1]), "true", true) == 0)
												{
													controller.IsFavorite = true;
												}
											}
											else
											{
												// The first cell is taken as the time for this
												// command. The running total is advanced before the
												// key is checked, so it moves forward even when the
												// row is then dropped for an empty key.
												collectiveTime = SetTimeFromString(collectiveTime, entryType, ref sc);

												var value = CellValueToString(sst, cells[1]);
												if (!string.IsNullOrEmpty(value))
												{
													sc.Key = value;

													if (cells.Count() > 2)
													{
														sc.Value = CellValueToString(sst, cells[2]);

														// Cells from index 3 onward are read as name/value
														// pairs. For example, with 8 cells the loop reads
														// pairs (3,4) and (5,6), and the unpaired cell 7 is
														// ignored.
														for (int i = 3; (cells.Count() - i) > 1; i += 2)
														{
															ShortcutArg arg = new ShortcutArg(CellValueToString(sst, cells[i]), CellValueToString(sst, cells[i + 1]));
															sc.EntryCollection.Add(arg);
														}
													}

													controller.Commands.Add(sc);
												}
											}
										}
									}
								}

								// Sheet macros are marked as parented only when they go into the
								// multi-sheet folder.
								if (tracker != null)
								{
									controller.IsParented = true;
									controller.IsParentDisabled = false;

									tracker.Children.Add(controller);
								}
								else
								{
									controllers.Add(controller);
								}
							}
						}

						if (tracker != null)
						{
							controllers.Add(tracker);
						}
					}
				}
			}
			catch
			{
				// This message is sent whatever the value of _SendNotificationSystem. Any items
				// built before the failure are discarded.
				Components.UI.Config.NotificationSystem.Instance.AddMessage("Failed to import spreadsheet (.xlsx) file", false, false);
				controllers = new List<MacroController>();
			}

			// Sent when nothing was imported, including after a failure that was already reported
			// above.
			if (controllers.Count == 0 && _SendNotificationSystem)
			{
				Components.UI.Config.NotificationSystem.Instance.AddMessage("Failed to import items from spreadsheet (.xlsx) file", false, false);
			}

			return controllers;
		}

		/// <summary>
		/// Returns null for a null cell or a cell with no value. For a shared string, the cell text
		/// is an index into the table and the entry's InnerText joins any rich text runs. Numbers,
		/// dates and booleans come back as their stored text. A non-numeric shared-string index
		/// makes int.Parse throw, and that exception reaches the caller.
		/// </summary>
		static string CellValueToString(SharedStringTable sst, Cell cell)
		{
			if (cell == null) return null;

			// If the cell represents an integer number, you're done. 
			// For dates, this code returns the serialized value that 
			// represents the date. The code handles strings and booleans individually. 
			// For shared strings, the code looks up the corresponding value in the shared string table. 
			if (cell.DataType != null && cell.DataType == CellValues.SharedString && sst != null)
			{
				// Lookup the value in the shared string table.
				int id = int.Parse(cell.CellValue.Text);
				return sst.ChildElements[id].InnerText;
			}
			else if (cell.DataType != null && cell.DataType == CellValues.InlineString)
			{
				return cell.InnerText;
			}
			else if (cell.CellValue != null)
			{
				return cell.CellValue.Text;
			}

			return null;
		}

		/// <summary>
		/// Reads every "Element" child of the root. IsOldFileType is checked once and picks either
		/// the legacy parser or the current parser for all elements. Elements that parse to null
		/// are skipped. Read-only is cleared on each controller and its direct children only. Any
		/// exception, including a load failure, yields an empty list.
		/// </summary>
		static List<MacroController> ImportConfiguration(string fileLocation)
		{
			List<MacroController> controllers = new List<MacroController>();

			try
			{
				XElement item = XElement.Load(fileLocation, LoadOptions.None);
				if (item != null && item.HasElements)
				{
					IEnumerable<XElement> records = item.Elements("Element");
					if (records.Count() > 0)
					{
						var oldFileType = IsOldFileType(item);

						foreach (XElement element in records)
						{
							MacroController controller = null;
							
							if (oldFileType)
							{
								controller = MacroController.OldParse(element);
							}
							else
							{
								controller = MacroController.Parse(element, true);
							}

							if (controller != null)
							{
								// allow full control, as this is an imported macro..
								controller.IsReadOnly = false;
								foreach (MacroController child in controller.Children)
								{
									child.IsReadOnly = false;
								}

								controllers.Add(controller);
							}
						}
					}
				}
			}
			catch
			{
				controllers = new List<MacroController>();
			}

			if (controllers.Count == 0 && _SendNotificationSystem)
			{
				Components.UI.Config.NotificationSystem.Instance.AddMessage("Failed to import items from Macro (.xdm) File", false, false);
			}

			return controllers;
		}

		/// <summary>
		/// Collects the enabled Surface gestures from Gestures and joins their distinct values with
		/// "|". For example, values "A", "B", "A" give "A|B". The result, or an empty string when
		/// there are none, is written to both surface macro shortcut states.
		/// </summary>
		static void UpdateGestureListState()
		{
			string surfaceState = string.Empty;

			List<Gesture> conditionalString = Gestures.Where(item =>
			{
				return item.IsEnabled && item.Type == GestureType.Surface;
			}).ToList();

			if (conditionalString.Count > 0)
			{
				List<string> associatedStringValues = new List<string>();
				if (conditionalString.Count > 1)
				{
					// create a list and filter for unique values.
					foreach (var item in conditionalString)
					{
						if (!associatedStringValues.Contains(item.Value) && item.IsEnabled)
						{
							associatedStringValues.Add(item.Value);
						}
					}

					if (associatedStringValues.Count > 0)
					{
						surfaceState = string.Join("|", associatedStringValues.ToArray());
					}
				}
				else
				{
					if (conditionalString[0].IsEnabled)
					{
						surfaceState = conditionalString[0].Value;
					}
				}
			}

			Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("surface_macro", surfaceState, "macros", true);
			Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("surface_delete_macro", surfaceState, "macros", true);
		}

		/// <summary>
		/// A match needs the same gesture type and the same value compared case-insensitively. The
		/// list is searched in order.
		/// </summary>
		internal static bool IsNonBindableGesture(Gesture gesture)
		{
			foreach (var item in NonbindableGestures)
			{
				if (gesture.Type == item.Type && String.Compare(gesture.Value, item.Value, true) == 0)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// With no modifiers, returns the Key enum name alone. Otherwise it returns the
		/// ModifierKeys flag names followed by '+' and the key name.
		/// </summary>
		static string GetKeyboardString(ModifierKeys modifiers, Key key)
		{
			string name = Enum.GetName(typeof(Key), key);

			if (modifiers == ModifierKeys.None)
			{
				return name;
			}

			return modifiers.ToString().Trim().Replace(',', '+') + "+" + name;
		}

		/// <summary>
		/// Numbers each top-level controller and then every one of its children, whether expanded
		/// or not. For example, with [A(a1, a2), B] the numbers are A=0, a1=1, a2=2, B=3. Returns
		/// -1 for null or for an item that is not found.
		/// </summary>
		static int GetIndexOfItem(MacroController item)
		{
			int idx = -1;
			if (item == null)
			{
				return idx;
			}

			foreach (var controller in Controllers)
			{
				idx++;
				if (controller == item)
				{
					return idx;
				}

				foreach (MacroController child in controller.Children)
				{
					idx++;
					if (child == item)
					{
						return idx;
					}
				}
			}

			return -1;
		}

		/// <summary>
		/// Reverses the numbering of GetIndexOfItem. Zero or any negative index returns the first
		/// controller, and an index past the end returns null. For example, with [A(a1, a2), B],
		/// index 2 gives c = 2 and so a2, and index 3 skips past A's two children to reach B.
		/// </summary>
		static MacroController GetItemAtIndex(int index)
		{
			if (Controllers == null || Controllers.Count <= 0)
			{
				return null;
			}

			if (index == 0 || index <= -1)
			{
				return Controllers[0];
			}

			int i = -1;
			foreach (var item in Controllers)
			{
				i++;

				if (index == i)
				{
					return item;
				}

				if (item.Children.Count > 0)
				{
					if (index <= i + item.Children.Count)
					{
						var c = index - i;
						return item.Children[c - 1];
					}
					else
					{
						i += item.Children.Count;
					}
				}
			}
			
			return null;
		}

		/// <summary>
		/// Uses the same numbering as GetIndexOfItem, but counts children only under expanded
		/// parents, which matches the item's visible row. For example, with A collapsed, A=0 and
		/// B=1. An item that is not found returns the last counted position, not -1.
		/// </summary>
		static int GetPositionalOffsetIndex(MacroController controller)
		{
			int i = -1;
			if (controller == null)
			{
				return i;
			}

			foreach (var item in Controllers)
			{
				i++;
				if (item == controller)
				{
					return i;
				}
				
				if (item.IsExpanded)
				{
					foreach (MacroController child in item.Children)
					{
						i++;
						if (child == controller)
						{
							return i;
						}
					}
				}
			}

			return i;
		}

		/// <summary>
		/// Blocks the key under each of the eleven listed modifier combinations. Combinations that
		/// are not listed, such as Alt+Shift, are not added.
		/// </summary>
		static void AddNonBindableComboForAllModifiers(Key key)
		{
			var modifierCommands = new[]{
				ModifierKeys.None,
				ModifierKeys.Alt,
				ModifierKeys.Alt | ModifierKeys.Control,
				ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift,
				ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift | ModifierKeys.Windows,
				ModifierKeys.Control,
				ModifierKeys.Control | ModifierKeys.Shift,
				ModifierKeys.Control | ModifierKeys.Shift | ModifierKeys.Windows,
				ModifierKeys.Shift,
				ModifierKeys.Shift | ModifierKeys.Windows,
				ModifierKeys.Windows,
			};

			foreach (var modifier in modifierCommands)
			{
				NonbindableGestures.Add(new Gesture(GestureType.Keyboard, GetKeyboardString(modifier, key)));
			}
		}

		/// <summary>
		/// Builds a read-only, parented macro whose identity comes from the mapping's Identifier.
		/// It holds a single command at time 0 and uses playspeed -1, the value the spreadsheet
		/// import uses for "snapshot". The default and primary gestures both get the mapping's
		/// keyboard shortcut.
		/// </summary>
		static MacroController CreateItemFromMapping(KeyMapping mapping)
		{
			MacroController controller = new MacroController(mapping.Identifier, false)
			{
				Name = mapping.Alias,
				Type = ElementType.Macro,
				IsReadOnly = true,
				IsLooped = false,
				IsFavorite = false,
				IsHidden = false,
				IsParented = true,
				Playspeed = -1.0
			};

			ShortcutEntry command = new ShortcutEntry()
			{
				Key = mapping.Shortcut,
				Value = mapping.Value,
				TimeCode = 0
			};

			controller.Commands.Add(command);

			controller.DefaultGesture.SetGesture(GestureType.Keyboard, mapping.GetKeyboardShortcut());
			controller.PrimaryGesture.SetGesture(GestureType.Keyboard, mapping.GetKeyboardShortcut());

			return controller;
		}

		/// <summary>
		/// After this call, IsNonBindableGesture reports the mapping's shortcut.
		/// </summary>
		static void AddToNonbindable(KeyMapping mapping)
		{
			NonbindableGestures.Add(new Gesture(GestureType.Keyboard, mapping.GetKeyboardShortcut()));
		}

		static ConfirmationDialog CreateDeleteDialog(string title, string message)
		{
			ConfirmationDialog dialog = new ConfirmationDialog(title, message);

			// Detach both handlers once the dialog closes or loses focus.
			EventHandler deactivateHandler = null;
			// Both handlers are declared before they are assigned so that each lambda can refer to
			// the other.
			System.ComponentModel.CancelEventHandler closingHandler = null;
			closingHandler = (object sender, System.ComponentModel.CancelEventArgs args) =>
			{
				dialog.Closing -= closingHandler;
				dialog.Deactivated -= deactivateHandler;
			};

			// Losing focus closes the dialog. Both handlers are removed before Close, so the
			// Closing handler does not run a second time.
			deactivateHandler = (object sender, EventArgs args) =>
			{
				dialog.Closing -= closingHandler;
				dialog.Deactivated -= deactivateHandler;
				// Use this method to forcibly close the dialog
				dialog.Close();
			};

			dialog.Closing += closingHandler;
			dialog.Deactivated += deactivateHandler;

			return dialog;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Runs synchronously on the UI thread. The focused element is made non-focusable for a
		/// moment so that keyboard focus moves to the main window, then it is restored and the
		/// window is activated.
		/// </summary>
		static void ForceWindowFocus()
		{
			Application.Current.Dispatcher.Invoke(() =>
			{
				IInputElement focus = Keyboard.FocusedElement;
				if (focus != null)
				{
					focus.Focusable = false;
				}

				Keyboard.Focus(Application.Current.MainWindow);

				if (focus != null)
				{
					focus.Focusable = true;
				}

				Application.Current?.MainWindow?.Activate();
			});
		}

		/// <summary>
		/// Requests a scroll to the next gesture conflict from the last selected macro controller, and the gesture string type given.
		/// </summary>
		public static void GotoNextGestureConflictFromLastSelected(GestureType type, string gestureText)
		{
			// Both values use the numbering of GetIndexOfItem: index is the best target found so
			// far and selectedIndex is the current selection. Nothing happens unless the last
			// selected item has a conflicted gesture whose type and display text match.
			int index = -1;
			int selectedIndex = -1;

			MacroController controller = LastSelectedItem;
			Gesture matchedGesture = GetGestureMatch(controller, type, gestureText);
			if (controller != null && matchedGesture != null)
			{
				selectedIndex = GetIndexOfItem(controller);
				foreach (MacroController item in Controllers)
				{
					if (item.IsHidden)
					{
						continue;
					}

					if (item != controller)
					{
						if (ContainsGestureMatch(item, matchedGesture))
						{
							int stuff = GetIndexOfItem(item);
							SetCurrentIndex(ref index, ref selectedIndex, ref stuff);
						}
					}

					if (item.Children.Count > 0)
					{
						foreach (MacroController child in item.Children)
						{
							if (child.IsHidden)
							{
								continue;
							}

							// This compares the parent, so the children of the selected item
							// itself are not checked.
							if (item == controller)
							{
								continue;
							}

							if (ContainsGestureMatch(child, matchedGesture))
							{
								int stuff = GetIndexOfItem(child);
								SetCurrentIndex(ref index, ref selectedIndex, ref stuff);
							}
						}
					}
				}

				// When no other match was found, or the best match is the current selection, there
				// is nothing to move to.
				if (index != -1 && index != selectedIndex)
				{
					MacroController item = GetItemAtIndex(index);

					if (item != null)
					{
						ClearSelections();
						ForceSelect(item, false);

						LastSelectedItem = item;

						UpdateTransportControls();

						if (item.IsParented)
						{
							MacroController parent = FindParent(item);
							// Expanding the parent makes the selected child visible.
							if (!parent.IsExpanded)
							{
								parent.ForceExpand();
							}
						}

						if (ScrollRequest != null)
						{
							// A top-level item has no containing controller, so this step only
							// runs for a parented item.
							var cont = Controllers.SingleOrDefault(x => x.Children.Contains(item));
							if (cont != null)
							{
								var indx = cont.Children.IndexOf(item);

								SelectFolder(cont, true);
								Select(item, false);

								// The scroll position passed is the child's index within its
								// folder, not its flat index.
								ScrollRequest((double)indx, EventArgs.Empty);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks the primary, secondary, alternate and second alternate gestures in that order and
		/// returns the first one that is conflicted, has the same type and has display text equal
		/// to gestureText (case-sensitive). Returns null for a null controller or empty text.
		/// </summary>
		static Gesture GetGestureMatch(MacroController controller, GestureType type, string gestureText)
		{
			Gesture gesture = null;
			if (controller == null || string.IsNullOrEmpty(gestureText))
			{
				return gesture;
			}

			if (controller.PrimaryGesture.IsConflicted && controller.PrimaryGesture.Type == type && controller.PrimaryGesture.UserFriendlyValue == gestureText)
			{
				return controller.PrimaryGesture;
			}

			if (controller.SecondaryGesture.IsConflicted && controller.SecondaryGesture.Type == type && controller.SecondaryGesture.UserFriendlyValue == gestureText)
			{
				return controller.SecondaryGesture;
			}

			if (controller.AlternateGesture.IsConflicted && controller.AlternateGesture.Type == type && controller.AlternateGesture.UserFriendlyValue == gestureText)
			{
				return controller.AlternateGesture;
			}

			if (controller.SecondAlternateGesture.IsConflicted && controller.SecondAlternateGesture.Type == type && controller.SecondAlternateGesture.UserFriendlyValue == gestureText)
			{
				return controller.SecondAlternateGesture;
			}

			return gesture;
		}

		/// <summary>
		/// Because this goes through GetGestureMatch, the other controller's gesture must also be
		/// marked conflicted to count as a match.
		/// </summary>
		static bool ContainsGestureMatch(MacroController controller, Gesture gesture)
		{
			return GetGestureMatch(controller, gesture.Type, gesture.UserFriendlyValue) != null;
		}

		/// <summary>
		/// The first candidate is always taken. After that, the nearest candidate after
		/// selectedIndex wins, and if there is none the smallest candidate before it wins, so the
		/// search wraps around. For example, with selected 5 and candidates 2, 7, 9 the result is
		/// 2, then 7, and stays 7. With candidates 2 and 1 the result ends at 1.
		/// </summary>
		static void SetCurrentIndex(ref int currentIndex, ref int selectedIndex, ref int index)
		{
			if (currentIndex == -1)
			{
				currentIndex = index;
			}
			else
			{
				if (index > selectedIndex)
				{
					if (currentIndex == selectedIndex || (currentIndex > selectedIndex && index < currentIndex))
					{
						currentIndex = index;
					}
					else if (currentIndex < selectedIndex)
					{
						currentIndex = index;
					}
				}
				else if (index < selectedIndex)
				{
					if (currentIndex < selectedIndex)
					{
						if (index < currentIndex)
						{
							currentIndex = index;
						}
					}
				}
			}
		}

		static List<MacroController> GetConflictedControlsFromGesture(Gesture gesture)
		{
			return GetConflictedControlsFromGestureCollection(gesture, Controllers);
		}

		/// <summary>
		/// Walks the tree recursively and skips hidden items together with their children. An item
		/// matches if one of its four gesture slots is the same object or has the same Type and
		/// exactly the same Value. The children of a matching item are not searched.
		/// </summary>
		static List<MacroController> GetConflictedControlsFromGestureCollection(Gesture gesture, IEnumerable<MacroController> collection)
		{
			List<MacroController> controllers = new List<MacroController>();
			foreach (MacroController item in collection)
			{
				if (item.IsHidden)
				{
					continue;
				}

				if (item.PrimaryGesture == gesture ||
					item.SecondaryGesture == gesture ||
					item.AlternateGesture == gesture ||
					item.SecondAlternateGesture == gesture)
				{
					controllers.Add(item);
					continue;
				}

				if (item.PrimaryGesture.Type == gesture.Type &&
					item.PrimaryGesture.Value == gesture.Value)
				{
					controllers.Add(item);
					continue;
				}

				if (item.SecondaryGesture.Type == gesture.Type &&
					item.SecondaryGesture.Value == gesture.Value)
				{
					controllers.Add(item);
					continue;
				}

				if (item.AlternateGesture.Type == gesture.Type &&
					item.AlternateGesture.Value == gesture.Value)
				{
					controllers.Add(item);
					continue;
				}

				if (item.SecondAlternateGesture.Type == gesture.Type &&
					item.SecondAlternateGesture.Value == gesture.Value)
				{
					controllers.Add(item);
					continue;
				}

				if (item.Children.Count > 0)
				{
					var temp = GetConflictedControlsFromGestureCollection(gesture, item.Children);
					if (temp.Count > 0)
					{
						controllers.AddRange(temp);
					}
				}
			}

			return controllers;
		}

		static void OnSaveForExit(object sender, EventArgs e)
		{
			// Event-handler form of Save, so Save can be attached to an exit event.
			Save(false);
		}

		/// <summary>
		/// Registers an <see cref="IMacroManagerComponent"/> with this class so that notifications can flow to/from the <see cref="IMacroManagerComponent"/> and this class.
		/// </summary>
		/// <remarks>
		/// This method should be used at system initialization to integrate outside code with the ConfigurationManager class.
		/// </remarks>
		/// <param name="eventManager">The event manager to be added to the internal collection.</param>
		public static void RegisterComponentManager(IMacroManagerComponent eventManager)
		{
			// Registering the same instance twice has no effect.
			if (!ManagerComponents.Contains(eventManager))
			{
				ManagerComponents.Add(eventManager);
			}
		}

		/// <summary>
		/// Returns the name of each registered manager that has at least one macro event whose ID
		/// equals the Identifier of a given controller. Each name appears at most once, and
		/// managers that share an already-found name are not scanned. Null or empty input gives an
		/// empty list.
		/// </summary>
		static List<string> GetManagerWhichContainController(List<MacroController> controllers)
		{
			List<string> managerNames = new List<string>();
			if (controllers != null && controllers.Count > 0)
			{
				List<Guid> idCollection = controllers.Select(item => item.Identifier).ToList();
				foreach (IMacroManagerComponent manager in ManagerComponents)
				{
					if (!managerNames.Contains(manager.Name))
					{
						foreach (IMacroEventComponent macroEvent in manager.MacroEvents)
						{
							if (idCollection.Contains(macroEvent.ID))
							{
								managerNames.Add(manager.Name);
								break;
							}
						}
					}
				}
			}

			return managerNames;
		}

		/// <summary>
		/// Registers a <see cref="IMacroWebInterface"/> with this class so that configuration updates are pushed to it.
		/// </summary>
		/// <remarks>
		/// Use this service at application initialization to allow file configuration updates to propogate Web interfaces as expected.
		/// </remarks>
		/// <param name="webInterface"><see cref="IMacroWebInterface"/> instance to register for updates.</param>
		public static void RegisterWebInterface(IMacroWebInterface webInterface)
		{
			// The new interface receives a full page update as soon as it is added. A repeat
			// registration sends nothing.
			if (!WebInterfaceComponents.Contains(webInterface))
			{
				var payload = GetPageUpdates().ToString(SaveOptions.None);
				WebInterfaceComponents.Add(webInterface);

				webInterface.UpdatePage(payload);
			}
		}

		/// <summary>
		/// Use this method to 'patch' any associated web interfaces registered with this class, if pending changes are made to the current configuration (e.g. edit of MacroController).
		/// </summary>
		public static void UpdateWebInterfaces()
		{
			// The payload is built once and the same string is sent to every registered interface.
			var payload = GetPageUpdates().ToString(SaveOptions.None);
			foreach (IMacroWebInterface webInterface in WebInterfaceComponents)
			{
				webInterface.UpdatePage(payload);
			}
		}

		#endregion

		/// <summary>
		/// Sets the visibility state of all <see cref="MacroExplorerController"/> instances that have been registered with this class.
		/// </summary>
		public static void SetVisibility(Visibility value)
		{
			// Applies the value to every registered editor.
			foreach (var controller in Editors)
			{
				controller.Visibility = value;
			}
		}
	}
}
