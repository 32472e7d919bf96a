/*
 * Manages the shared macro state: gesture slot resets, favorites, drag and drop between folders,
 * deletion, gesture sorting and conflict marking, and loading macros from configuration, session
 * and add-on files. The static collections Controllers, Gestures, Favorites, SelectedItems and
 * HiddenControllers are read and changed by nearly every method here. Every macro adds four
 * gesture objects to Gestures, and the deletion paths take them out again. UpdateConflicts only
 * compares neighbouring entries, so callers run SortGestures first and UpdateTransportControls
 * after. Loading parses the main file first, then syncs the system commands folder with
 * KeyboardConfiguration, then adds session macros and puts loose macros into a folder.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Collections.ObjectModel;

using FrameWork.Win32Utilities;
using FrameWork.Versions;

using Components.UI.Config;
using Components.UI.Shortcuts;
using Components.UI.Macros.Input;

namespace Components.UI.Macros
{
	public sealed partial class ConfigurationManager
	{
		/// <summary>
		/// Either cancels a recording of the secondary gesture or, when none is running, clears the
		/// secondary gesture of every selected macro. It then stops all four recording modes and
		/// refreshes sorting, conflicts and transport controls.
		/// </summary>
		public static void CancelOrResetSecondaryGesture()
		{
			TransportController.IsHitTestVisible = true;
			// Read before the recording flags are cleared, so the shortcut state gets the text
			// that was shown when the call began.
			string previousValue = TransportController.GestureText;

			// A running recording is only cancelled and the stored gesture is kept. An empty
			// keyboard gesture is written only when nothing is being recorded.
			if (!TransportController.IsRecordingSecondaryGesture)
			{
				foreach (MacroController selected in SelectedItems)
				{
					selected.SetSecondaryGesture(new Gesture(GestureType.Keyboard, string.Empty));
				}
			}

			TransportController.IsRecordingPrimaryGesture = false;
			TransportController.IsRecordingSecondaryGesture = false;
			TransportController.IsRecordingAlternateGesture = false;
			TransportController.IsRecordingSecondAlternateGesture = false;

			// Sorting has to come before UpdateConflicts because conflicts are only found between
			// entries that sit next to each other.
			SortGestures();
			UpdateConflicts();
			UpdateTransportControls();

			Shortcuts.Shortcuts.GetShortcuts().SetState("surface_delete_macro_secondary_gesture", previousValue);
		}

		/// <summary>
		/// Same cancel-or-clear steps as the secondary variant, applied to the alternate slot and
		/// reported under its own shortcut state key.
		/// </summary>
		public static void CancelOrResetAlternateGesture()
		{
			TransportController.IsHitTestVisible = true;
			string previousValue = TransportController.GestureText;

			if (!TransportController.IsRecordingAlternateGesture)
			{
				foreach (MacroController selected in SelectedItems)
				{
					selected.SetAlternateGesture(new Gesture(GestureType.Keyboard, string.Empty));
				}
			}

			TransportController.IsRecordingPrimaryGesture = false;
			TransportController.IsRecordingSecondaryGesture = false;
			TransportController.IsRecordingAlternateGesture = false;
			TransportController.IsRecordingSecondAlternateGesture = false;

			SortGestures();
			UpdateConflicts();
			UpdateTransportControls();

			Shortcuts.Shortcuts.GetShortcuts().SetState("surface_delete_macro_alternate_gesture", previousValue);
		}

		/// <summary>
		/// Same cancel-or-clear steps, applied to the second alternate slot.
		/// </summary>
		public static void CancelOrResetSecondAlternateGesture()
		{
			TransportController.IsHitTestVisible = true;
			string previousValue = TransportController.GestureText;

			if (!TransportController.IsRecordingSecondAlternateGesture)
			{
				foreach (MacroController selected in SelectedItems)
				{
					selected.SetSecondAlternateGesture(new Gesture(GestureType.Keyboard, string.Empty));
				}
			}

			TransportController.IsRecordingPrimaryGesture = false;
			TransportController.IsRecordingSecondaryGesture = false;
			TransportController.IsRecordingAlternateGesture = false;
			TransportController.IsRecordingSecondAlternateGesture = false;

			SortGestures();
			UpdateConflicts();
			UpdateTransportControls();

			Shortcuts.Shortcuts.GetShortcuts().SetState("surface_delete_macro_secondary_alternate_gesture", previousValue);
		}

		/// <summary>
		/// Puts every selected macro back to its default primary gesture and empties the other
		/// three slots. Any recording in progress is stopped.
		/// </summary>
		public static void ResetToDefaultGestures()
		{
			foreach (MacroController selected in SelectedItems)
			{
				// A new Gesture is built from the default's type and value, so the DefaultGesture
				// object itself is not passed to the setter.
				selected.SetPrimaryGesture(new Gesture(selected.DefaultGesture.Type, selected.DefaultGesture.Value));

				selected.SetSecondaryGesture(new Gesture(GestureType.Keyboard, string.Empty));
				selected.SetAlternateGesture(new Gesture(GestureType.Keyboard, string.Empty));
				selected.SetSecondAlternateGesture(new Gesture(GestureType.Keyboard, string.Empty));
			}

			TransportController.IsRecordingPrimaryGesture = false;
			TransportController.IsRecordingSecondaryGesture = false;
			TransportController.IsRecordingAlternateGesture = false;
			TransportController.IsRecordingSecondAlternateGesture = false;

			SortGestures();
			UpdateConflicts();
			UpdateTransportControls();
		}

		/// <summary>
		/// Macros that are disabled, or whose parent is disabled, are not added. An item already in
		/// Favorites is not added again.
		/// </summary>
		public static void AddToFavorites(MacroController item)
		{
			if (item.IsParentDisabled || item.IsDisabled)
				return;

			if (!Favorites.Contains(item))
			{
				Favorites.Add(item);
			}
		}

		/// <summary>
		/// Removes the item only while its IsFavorite flag is still true. An item whose flag was
		/// already cleared stays in Favorites.
		/// </summary>
		public static void RemoveFromFavorites(MacroController item)
		{
			if (item.IsFavorite && Favorites.Contains(item))
			{
				Favorites.Remove(item);
			}
		}

		public static void MoveToNextConflict(MacroController sender)
		{
			SortGestures();
		}

		public static bool HasItemsToPaste()
		{
			return ClipboardItems.Count > 0;
		}

		/// <summary>
		/// Starts a drag with a copy of the current selection and does nothing when the selection
		/// is empty.
		/// </summary>
		public static void ConfigureDrag(MacroItemControl control)
		{
			// The drag payload uses this copy, so later changes to SelectedItems do not change the
			// list being dragged.
			List<MacroController> dragItems = new List<MacroController>(SelectedItems);
			if (dragItems.Count > 0)
			{
				// Only top-level folders and session folders other than the open one accept drops.
				// All of their children, and all items under other controllers, are marked as
				// non-targets.
				foreach (MacroController item in Controllers)
				{
					// We dont want to allow drops in the current folder.
					if ((item != SelectedFolder) && (item.Type == ElementType.Folder || item.Type == ElementType.SessionFolder))
					{
						item.AllowDrops = true;
						foreach (MacroController child in item.Children)
						{
							child.AllowDrops = false;
						}
					}
					else
					{
						item.AllowDrops = false;
						foreach (MacroController child in item.Children)
						{
							child.AllowDrops = false;
						}
					}
				}

				// The list goes under the "Macros" format key. WPF's DoDragDrop blocks until the
				// drop ends or is cancelled.
				DataObject data = new DataObject("Macros", dragItems);
				const DragDropEffects effects = DragDropEffects.Move | DragDropEffects.Copy | DragDropEffects.Link | DragDropEffects.Scroll;
				DragDrop.DoDragDrop(control, data, effects);
			}
		}

		/// <summary>
		/// Moves the dragged items from the open folder into the target folder, selects them there
		/// and saves. Nothing happens when the target is not a folder or session folder.
		/// </summary>
		public static void CompleteDrag(FolderItemControl control, ref List<MacroController> dragItems)
		{
			if ((control.Controller.Type == ElementType.Folder || control.Controller.Type == ElementType.SessionFolder))
			{
				// Works on a copy, so changes made through the ref list during the move do not
				// affect this loop.
				List<MacroController> draggedItems = new List<MacroController>(dragItems);
				MacroController target = control.Controller;

				foreach (MacroController item in draggedItems)
				{
					// Items are taken out of the current SelectedFolder before SelectFolder
					// switches folders. The later Add calls go to whatever SelectedFolder is after
					// that call.
					SelectedFolder.Children.Remove(item);
				}
				SelectedFolder.SortChildren();
				SelectFolder(target, true);

				// Because the list is reversed, LastSelectedItem ends as the first dragged item.
				// For a drag of [A, B, C], the adds run C, B, A and A is left last.
				draggedItems.Reverse();
				ClearSelections();

				foreach (MacroController item in draggedItems)
				{
					ForceSelect(item);
					LastSelectedItem = item;

					SelectedFolder.Children.Add(item);
				}
				SelectedFolder.SortChildren();

				Save(false);

				if (LastSelectedItem != null)
				{
					// The row index of the last selected item is sent as the sender argument,
					// converted to double. For example, position 3 in the sorted children is sent
					// as 3.0.
					ScrollRequest?.Invoke((double)SelectedFolder.Children.IndexOf(LastSelectedItem), EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Deletes the folder's deletable children and then, if nothing is left, the folder itself.
		/// System folders and null are ignored.
		/// </summary>
		private static void DeleteFolder(MacroController item)
		{
			if (item == null || item.Type == ElementType.SystemFolder)
				return;

			// Runs backwards so that RemoveAt(i) does not shift the indices of children not yet
			// visited.
			for (int i = item.Children.Count - 1; i >= 0; i--)
			{
				MacroController itemchild = item.Children[i];
				DeleteMacro(itemchild);
				// Read-only children stay in the folder. DeleteMacro also leaves their gestures
				// and favorite state alone.
				if (!itemchild.IsReadOnly)
				{
					item.Children.RemoveAt(i);
					itemchild.Delete();
				}
			}

			ClearSelections();
			// Only plain folders are removed, and only when empty. Session folders and folders
			// still holding read-only children stay in Controllers.
			if (item.Type == ElementType.Folder && item.Children.Count == 0)
			{
				// Selects the controller after the open folder, or Count-2 when that would pass
				// the end. With 3 controllers and the open folder at index 2, index 3 becomes 1.
				int index = Controllers.IndexOf(SelectedFolder) + 1;
				if (index >= Controllers.Count)
				{
					index = Controllers.Count - 2;
				}

				SelectFolder(Controllers[index], true);

				Controllers.Remove(item);
				item.Delete();
			}

			// The folder's gestures are gone, so conflict flags are cleared and recomputed over
			// the remaining list. The result is then saved.
			ResetConflicts();
			SortGestures();
			UpdateConflicts();
			UpdateTransportControls();
			Save(false);
		}

		/// <summary>
		/// Unregisters a single macro from the shared state. Read-only and null items are left
		/// untouched, and the item stays in its parent's Children.
		/// </summary>
		private static void DeleteMacro(MacroController item)
		{
			if (item != null && !item.IsReadOnly)
			{
				Gestures.Remove(item.PrimaryGesture);
				Gestures.Remove(item.SecondaryGesture);
				Gestures.Remove(item.AlternateGesture);
				Gestures.Remove(item.SecondAlternateGesture);

				Favorites.Remove(item);

				if (InteruptMacro == item)
				{
					InteruptMacro = null;
				}

				if (LastSelectedItem == item)
				{
					// If the deleted item was the anchor of the selection, the anchor falls back
					// to the last entry in SelectedItems, or null.
					LastSelectedItem = SelectedItems.LastOrDefault();
				}
			}
		}

		/// <summary>
		/// Reorders the collection in place: system folders first, then session folders, then plain
		/// folders, then everything else. Within each group it sorts by Name, then TimeCreated.
		/// </summary>
		private static void SortControllerCollectionByName(ObservableCollection<MacroController> collection)
		{
			// Each key maps the wanted type to "0" and anything else to "1", so the ascending
			// order puts that type ahead of the rest.
			var sortedCollection = collection.OrderBy(controller => controller.Type == ElementType.SystemFolder ? "0" : "1")
											.ThenBy(controller => controller.Type == ElementType.SessionFolder ? "0" : "1")
											.ThenBy(controller => controller.Type == ElementType.Folder ? "0" : "1")
											.ThenBy(controller => controller.Name)
											.ThenBy(controller => controller.TimeCreated).ToList();

			// Items are visited in sorted order, and each one is moved to its final index. The
			// items placed before it are already in position. For [C, A, B], A moves from 1 to 0
			// giving [A, C, B], then B moves from 2 to 1, and C is already in place.
			foreach (var obj in sortedCollection)
			{
				int oldIndex = collection.IndexOf(obj);
				int newIndex = sortedCollection.IndexOf(obj);

				if (oldIndex != newIndex)
				{
					// The flag is raised on the item before its temporary removal, because the
					// item is only being moved. It is not cleared again here.
					obj.IgnoreRemoveHandlers = true;
					collection.RemoveAt(oldIndex);
					collection.Insert(newIndex, obj);
				}
			}
		}

		/// <summary>
		/// Selects a controller without any toggle logic. Null is ignored.
		/// </summary>
		private static void ForceSelect(MacroController controller, bool setAsLastSelected = false)
		{
			if (controller == null)
				return;

			// Only macros go into SelectedItems, with no duplicates, but folders still get their
			// own Select() call.
			if (controller.Type == ElementType.Macro && !SelectedItems.Contains(controller))
			{
				SelectedItems.Add(controller);
			}
			controller.Select();

			if (setAsLastSelected)
			{
				LastSelectedItem = controller;
			}
		}

		/// <summary>
		/// Rebuilds Gestures in ascending Value order so that equal values end up next to each
		/// other for UpdateConflicts.
		/// </summary>
		internal static void SortGestures()
		{
			Gesture[] array = Gestures.ToArray();
			// Uses String.CompareTo, which compares by culture and case. Array.Sort is not stable,
			// so gestures with equal values may swap places.
			Array.Sort(array, (left, right) =>
			{
				return left.Value.CompareTo(right.Value);
			});

			Gestures.Clear();
			Gestures.AddRange(array);
		}

		// A method to heap sort our items.
		private static void HeapSortItems(List<Gesture> collection, int heapSize, int index)
		{
			// Children of a zero-based heap node: index 0 has children 1 and 2, index 1 has
			// children 3 and 4.
			int left = ((index + 1) * 2) - 1;
			int right = (index + 1) * 2;
			int largest = 0;

			// Finds the largest of the node and its children using a case-insensitive comparison.
			// Children at or past heapSize are ignored.
			if (left < heapSize && string.Compare(collection[left].Value, collection[index].Value, true) > 0)
			{
				largest = left;
			}
			else
			{
				largest = index;
			}

			if (right < heapSize && string.Compare(collection[right].Value, collection[largest].Value, true) > 0)
			{
				largest = right;
			}

			// After a swap the moved value may still be smaller than its new children, so the sift
			// continues down that branch until the node is largest.
			if (largest != index)
			{
				Gesture swap = collection[index];
				collection[index] = collection[largest];
				collection[largest] = swap;

				HeapSortItems(collection, heapSize, largest);
			}
		}

		/// <summary>
		/// Flags every enabled gesture whose non-empty value matches, ignoring case, another
		/// enabled gesture that sits next to it in Gestures. The list must already be sorted.
		/// </summary>
		public static void UpdateConflicts()
		{
			ResetConflicts();

			List<Gesture> conflicts = new();
			List<Gesture> subconflicts = new();

			// index always points one past the current left entry. The last entry is only looked
			// at as a right-hand match.
			int index = 1;
			while (index < Gestures.Count)
			{
				Gesture left = Gestures[index - 1];
				Gesture right = null;

				subconflicts.Clear();
				// A disabled or empty left entry cannot start a group, so the walk moves to the
				// next position.
				if (left.IsEnabled && !string.IsNullOrEmpty(left.Value))
				{
					subconflicts.Add(left);
					// Collects the run after left. For values [a, a, b, b], the first pass groups
					// both a's and breaks on the first b. The next left is then Gestures[2], which
					// groups both b's.
					do
					{
						right = Gestures[index];
						index++;

						// In a do-while loop, continue jumps to the condition, so a disabled entry
						// is passed over without ending the run or joining the group.
						if (!right.IsEnabled)
							continue;
						else if (string.Compare(left.Value, right.Value, true) != 0)
							break;

						subconflicts.Add(right);
					}
					while (index < Gestures.Count);
					
					// A run of one gesture is not a conflict. Only groups of two or more are
					// flagged.
					if (subconflicts.Count > 1)
						conflicts.AddRange(subconflicts);
				}
				else
				{
					index++;
				}
			}

			// ForceNotification is raised only while IsConflicted is set, and cleared straight
			// after.
			foreach (Gesture item in conflicts)
			{
				item.ForceNotification = true;
				item.IsConflicted = true;
				item.ForceNotification = false;
			}

			UpdateGestureListState();
		}

		/// <summary>
		/// Clears every conflict flag in Gestures. No notification is forced here.
		/// </summary>
		private static void ResetConflicts()
		{
			foreach (Gesture item in Gestures)
			{
				item.IsConflicted = false;
			}
		}

		/// <summary>
		/// Builds the whole controller tree from the configuration file. Any exception is only
		/// logged, and whatever was added before it stays in place.
		/// </summary>
		private static void LoadConfiguration(string fileLocation)
		{
			// The feature is on only for the exact setting string "true".
			AreKeyframesEnabled = FrameWork.Versions.CLR.Access.Setting("/features/enable_pan_and_scan").Equals("true");
			
			try
			{
				XElement file = XElement.Load(fileLocation);
				// Resolves session.xdm in the session handler's directory to a full path.
				string sessionPathFormatted = Path.GetFullPath(Path.Combine(SessionHandler.GetSessionHandler().GetDirectory(), "./session.xdm"));

				// Load the mappings and setup uncategorized macros folder
				if (String.Compare(file.Name.LocalName, "Header", StringComparison.OrdinalIgnoreCase) == 0)
				{
					// A root not named Header, ignoring case, skips parsing and syncing. Loose
					// macros are still gathered and a first folder is still selected.
					if (IsOldFileType(file))
					{
						// Load Old Macros Format
						LoadOldConfiguration(ref file);
					}
					else
					{
						// Load New Macro Format
						LoadNewConfiguration(ref file);
					}

					// Syncs the system commands folder with KeyboardConfiguration, provided a
					// controller with SystemCommandIdentifier was loaded.
					UpdateControlsFromMappings();
					// No controllers parsed: the system commands folder is built from the keyboard
					// mappings alone.
					if (Controllers.Count == 0)
					{
						MacroController systemFolder = new MacroController(MacroController.SystemCommandIdentifier, forceID: false) { Name = "System Commands", Type = ElementType.SystemFolder, IsReadOnly = true };
						foreach (KeyMapping item in KeyboardConfiguration)
						{
							MacroController child = CreateItemFromMapping(item);

							// Mappings that have an alias, or are not hidden, become visible
							// children. The rest are kept as hidden controllers, and their default
							// gesture is listed as non-bindable.
							if (!String.IsNullOrEmpty(item.Alias) || !item.IsHidden)
							{
								systemFolder.Children.Add(child);
							}
							else
							{
								HiddenControllers.Add(child);
								NonbindableGestures.Add(child.DefaultGesture);
							}

							Gestures.Add(child.PrimaryGesture);
							Gestures.Add(child.SecondaryGesture);
							Gestures.Add(child.AlternateGesture);
							Gestures.Add(child.SecondAlternateGesture);
						}
						Controllers.Add(systemFolder);
						// Runs the sync again now that the system folder is in Controllers.
						UpdateControlsFromMappings();

						if (AreSessionFoldersEnabled)
						{
							LoadSessionConfiguration(sessionPathFormatted);
						}
					}
					else if (SessionFolder == null)
					{
						// Created only when controllers were loaded and no session folder exists
						// yet. It goes straight after the first controller, or at the end when
						// that is the only one.
						SessionFolder = new MacroController(MacroController.SessionFolderIdentifier, forceID: false) { Name = SessionName, Type = ElementType.SessionFolder, IsReadOnly = false };

						if (Controllers.Count == 1)
						{
							Controllers.Add(SessionFolder);
						}
						else
						{
							Controllers.Insert(1, SessionFolder);
						}

						// Fills the folder only when session folders are enabled. If they are, the
						// folder is also renamed to "Session Macros".
						LoadSessionConfiguration(sessionPathFormatted);
					}
				}

				MacroController controller = new MacroController() { Name = "Uncategorized Macros", Type = ElementType.Folder, IsReadOnly = false };
				// Iterates a copy because macros found at top level are removed from Controllers
				// inside the loop.
				foreach (MacroController item in new List<MacroController>(Controllers))
				{
					if (item.Type == ElementType.Macro)
					{
						controller.Children.Add(item);
						Controllers.Remove(item);
					}

					// Remove keyframes collection if the feature is not activated.
					if (!AreKeyframesEnabled && item.Type == ElementType.SystemFolder && item.Name == "System Commands")
					{
						// With the keyframe feature off, keyframe commands are taken out of the
						// system folder only, and only when it keeps its standard name.
						RemoveKeyframesFromController(item);
					}
				}

				if (controller.Children.Count > 0)
				{
					Controllers.Add(controller);
				}

				// Opens the first controller, which is normally the system commands folder.
				MacroController root = Controllers.FirstOrDefault();
				if (root != null)
				{
					SelectFolder(root, true);
				}
			}
			catch
			{
				// Only a debug line is written. The caller gets no signal that loading stopped
				// early.
				Utilities.FrameworkDebugOutput("Exception in LoadConfiguration()", "MACROS");
			}
		}

		/// <summary>
		/// Removes children whose lower-cased name starts with "keyframe". They are collected first
		/// so the collection is not changed while it is enumerated.
		/// </summary>
		private static void RemoveKeyframesFromController(MacroController item)
		{
			List<MacroController> keyframes = new List<MacroController>();
			foreach (MacroController child in item.Children)
			{
				if (child.Name.ToLower().StartsWith("keyframe"))
				{
					keyframes.Add(child);
				}
			}

			foreach (MacroController keyframe in keyframes)
			{
				item.Children.Remove(keyframe);
			}
		}

		/// <summary>
		/// Merges macros from the add-on folders into Controllers and removes add-ons that no
		/// longer appear in any add-on file.
		/// </summary>
		private static void LoadAddOnMacros()
		{
			List<string> addonPaths = DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.Addon);
			// Snapshot taken before scanning, used at the end to find add-ons that have
			// disappeared.
			List<MacroController> previousAddOns = ConfigurationManager.GetPreviousAddons();
			List<MacroController> currentAddOns = new List<MacroController>();
			// Set as soon as any add-on folder exists, even an empty one. It enables the removal
			// pass at the end.
			bool anyDirectory = false;
			foreach (string directory in addonPaths)
			{
				string addOnMacrosPath = Path.Combine(directory, "Macros\\Addons");
				if (Directory.Exists(addOnMacrosPath))
				{
					anyDirectory = true;

					// Only .xdm files directly in Macros\Addons are read. Subfolders are not
					// scanned.
					string[] xmlFiles = Directory.GetFiles(addOnMacrosPath, "*.xdm", SearchOption.TopDirectoryOnly);
					if (xmlFiles.Length > 0)
					{
						foreach (string file in xmlFiles)
						{
							try
							{
								XElement header = XElement.Load(file);
								// Old-format files and files with no Element entries are skipped.
								if (String.Compare(header.Name.LocalName, "Header", StringComparison.OrdinalIgnoreCase) == 0 && !ConfigurationManager.IsOldFileType(header) && header.HasElement("Element"))
								{
									foreach (XElement element in header.Elements("Element"))
									{
										// Parsed with forceID set to true, unlike
										// LoadNewConfiguration, which passes false.
										MacroController addon = MacroController.Parse(element, true);
										if (addon != null)
										{
											currentAddOns.Add(addon);

											// We have to check whether any of our items exist
											// and handle against that first. Otherwise we
											// will overwrite our items and gestures...
											if (ConfigurationManager.Find(addon.Identifier) != null)
											{
												// An existing controller with this identifier is
												// kept. It is only marked as an add-on and receives
												// the children it does not already have.
												MacroController parent = ConfigurationManager.Find(addon.Identifier);
												parent.IsAddOn = true;

												// We cant assume that the children are new machines --
												// Hence we have to check whether they exist already
												// otherwise we will be constantly overwriting what
												// already exists...
												for (int i = 0; i < addon.Children.Count; i++)
												{
													MacroController child = addon.Children[i];
													currentAddOns.Add(child);

													// New children get their gestures registered and are
													// attached to the existing parent. Children already
													// known are only marked as add-ons.
													if (ConfigurationManager.Find(child.Identifier) == null)
													{
														ConfigurationManager.AddGestures(ref child);
														parent.Children.Add(child);
														child.IsAddOn = true;

														if (child.IsFavorite && !ConfigurationManager.Favorites.Contains(child))
														{
															ConfigurationManager.Favorites.Add(child);
														}
													}
													else
													{
														ConfigurationManager.Find(child.Identifier).IsAddOn = true;
													}
												}
											}
											else
											{
												// An add-on not yet in the tree is added at top
												// level after its gestures and its children's
												// gestures are registered.
												addon.IsAddOn = true;
												if (addon.Type == ElementType.Macro)
												{
													ConfigurationManager.AddGestures(ref addon);
												}

												for (int i = 0; i < addon.Children.Count; i++)
												{
													MacroController child = addon.Children[i];
													currentAddOns.Add(child);

													// For children that already exist, the stored
													// controller takes the add-on's favorite flag, and
													// is added to Favorites if that flag is set.
													if (ConfigurationManager.Find(child.Identifier) != null)
													{
														MacroController otherChild = ConfigurationManager.Find(child.Identifier);
														otherChild.IsAddOn = true;
														otherChild.IsFavorite = child.IsFavorite;

														if (otherChild.IsFavorite && !ConfigurationManager.Favorites.Contains(otherChild))
														{
															ConfigurationManager.Favorites.Add(otherChild);
														}
													}
													else
													{
														child.IsAddOn = true;
														ConfigurationManager.AddGestures(ref child);

														if (child.IsFavorite && !ConfigurationManager.Favorites.Contains(child))
														{
															ConfigurationManager.Favorites.Add(child);
														}
													}
												}
												// Each identifier seen in this pass, parent or
												// child, was put into currentAddOns. That list
												// protects the item from the removal step below.
												ConfigurationManager.Controllers.Add(addon);
											}
										}
									}
								}
							}
							catch
							{
								// Quiet failure.
							}
						}
					}

				}
			}

			// Once at least one add-on directory exists, add-ons recorded before the scan and not
			// found in any scanned file are deleted.
			if (anyDirectory)
			{
				foreach (MacroController item in previousAddOns)
				{
					// Compared by identifier. With previous add-ons {X, Y} and files that only
					// define X, Y is force-deleted.
					if (currentAddOns.Where(addon => addon.Identifier == item.Identifier).FirstOrDefault() == null)
					{
						ConfigurationManager.ForceDelete(item);
					}
				}
			}
		}

		/// <summary>
		/// Removes an item regardless of read-only state. It unregisters the item's gestures and
		/// favorites, or, for a folder, those of its direct children, then detaches it from its
		/// parent or from the top level.
		/// </summary>
		private static void ForceDelete(MacroController item)
		{
			MacroController parent = ConfigurationManager.FindParent(item);
			if (item.Type == ElementType.Macro)
			{
				Gestures.Remove(item.PrimaryGesture);
				Gestures.Remove(item.SecondaryGesture);
				Gestures.Remove(item.AlternateGesture);
				Gestures.Remove(item.SecondAlternateGesture);

				Favorites.Remove(item);

				if (InteruptMacro == item)
				{
					InteruptMacro = null;
				}

				if (item.IsPlaying || item.IsRecording)
				{
					item.Stop();
				}
			}
			else
			{
				foreach (MacroController child in item.Children)
				{
					Gestures.Remove(child.PrimaryGesture);
					Gestures.Remove(child.SecondaryGesture);
					Gestures.Remove(child.AlternateGesture);
					Gestures.Remove(child.SecondAlternateGesture);

					Favorites.Remove(child);

					if (InteruptMacro == child)
					{
						InteruptMacro = null;
					}

					if (child.IsPlaying || child.IsRecording)
					{
						item.Stop();
					}
				}
			}
			// Delete runs before the item is removed from its parent collection.
			item.Delete();

			// FindParent returning null means the item is a top-level controller.
			if (parent != null)
			{
				parent.Children.Remove(item);
			}
			else
			{
				Controllers.Remove(item);
			}
		}

		/// <summary>
		/// Collects add-on items among the top-level controllers and their direct children, one per
		/// identifier. Deeper levels are not searched.
		/// </summary>
		private static List<MacroController> GetPreviousAddons()
		{
			List<MacroController> items = new List<MacroController>();

			foreach (MacroController item in Controllers)
			{
				if (items.Count == 0 && item.IsAddOn)
				{
					items.Add(item);
				}
				else if (item.IsAddOn && !ConfigurationManager.ListContainsItem(item.Identifier, ref items))
				{
					items.Add(item);
				}

				foreach (MacroController child in item.Children)
				{
					if (items.Count == 0 && child.IsAddOn)
					{
						items.Add(child);
					}
					else if (child.IsAddOn && !ConfigurationManager.ListContainsItem(child.Identifier, ref items))
					{
						items.Add(child);
					}
				}
			}

			return items;
		}

		/// <summary>
		/// Linear search for a matching Identifier.
		/// </summary>
		private static bool ListContainsItem(Guid id, ref List<MacroController> list)
		{
			return list.Where(item => item.Identifier == id).FirstOrDefault() != null;
		}

		/// <summary>
		/// Registers gestures and favorites for a macro, or for each direct macro child of a
		/// folder. Deeper descendants are not visited.
		/// </summary>
		private static void AddGestures(ref MacroController control)
		{
			if (control.Type == ElementType.Macro)
			{
				Gestures.Add(control.PrimaryGesture);
				Gestures.Add(control.SecondaryGesture);
				Gestures.Add(control.AlternateGesture);
				Gestures.Add(control.SecondAlternateGesture);

				if (control.IsFavorite)
				{
					AddToFavorites(control);
				}
			}
			else
			{
				foreach (MacroController child in control.Children)
				{
					if (child.Type == ElementType.Macro)
					{
						Gestures.Add(child.PrimaryGesture);
						Gestures.Add(child.SecondaryGesture);
						Gestures.Add(child.AlternateGesture);
						Gestures.Add(child.SecondAlternateGesture);

						if (child.IsFavorite)
						{
							AddToFavorites(child);
						}
					}
				}
			}
		}

		/// <summary>
		/// Decides the format from the first Element whose Properties has a User child, which means
		/// old, or a default or gesture child, which means new. If none decides, the file counts as
		/// new.
		/// </summary>
		private static bool IsOldFileType(XElement header)
		{
			foreach (XElement element in header.Elements("Element"))
			{
				if (element.HasElement("Properties"))
				{
					XElement properties = element.Element("Properties");
					if (properties.HasElement("User"))
					{
						return true;
					}
					else if (properties.HasElement("default") || properties.HasElement("gesture"))
					{
						return false;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Builds controllers from the old format. It has no per-element catch, so one failing
		/// element ends the whole load through LoadConfiguration's handler.
		/// </summary>
		private static void LoadOldConfiguration(ref XElement header)
		{
			IEnumerable<XElement> elements = header.Elements("Element");
			if (elements != null && elements.Count() > 0)
			{
				foreach (XElement element in elements)
				{
					// Elements missing the type, name or identifier attribute, or with no child
					// elements, are skipped.
					if (element.HasAttribute("type") && element.HasAttribute("name") && element.HasAttribute("identifier") && element.HasElements)
					{
						MacroController controller = MacroController.OldParse(element);

						if (controller != null)
						{
							// The system commands controller always takes the fixed name, whatever
							// the file says.
							if (controller.Identifier == MacroController.SystemCommandIdentifier)
							{
								controller.Name = "System Commands";
							}
							Controllers.Add(controller);

							// Gestures are registered for top-level macros and for macro children
							// one level down only.
							if (controller.Type == ElementType.Macro)
							{
								Gestures.Add(controller.PrimaryGesture);
								Gestures.Add(controller.SecondaryGesture);
								Gestures.Add(controller.AlternateGesture);
								Gestures.Add(controller.SecondAlternateGesture);

								if (controller.IsFavorite)
								{
									AddToFavorites(controller);
								}
							}
							else
							{
								foreach (MacroController child in controller.Children)
								{
									if (child.Type == ElementType.Macro)
									{
										Gestures.Add(child.PrimaryGesture);
										Gestures.Add(child.SecondaryGesture);
										Gestures.Add(child.AlternateGesture);
										Gestures.Add(child.SecondAlternateGesture);

										if (child.IsFavorite)
										{
											AddToFavorites(child);
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same registration as the old-format loader, but each element is parsed in its own try
		/// block, so a bad element is logged and skipped.
		/// </summary>
		private static void LoadNewConfiguration(ref XElement header)
		{
			IEnumerable<XElement> elements = header.Elements("Element");
			if (elements != null && elements.Count() > 0)
			{
				foreach (XElement element in elements)
				{
					try
					{
						MacroController controller = MacroController.Parse(element, forceID: false);
						if (controller != null)
						{
							Controllers.Add(controller);

							if (controller.Type == ElementType.Macro)
							{
								Gestures.Add(controller.PrimaryGesture);
								Gestures.Add(controller.SecondaryGesture);
								Gestures.Add(controller.AlternateGesture);
								Gestures.Add(controller.SecondAlternateGesture);

								if (controller.IsFavorite)
								{
									AddToFavorites(controller);
								}
							}
							else
							{	
								foreach (MacroController child in controller.Children)
								{
									if (child.Type == ElementType.Macro)
									{
										Gestures.Add(child.PrimaryGesture);
										Gestures.Add(child.SecondaryGesture);
										Gestures.Add(child.AlternateGesture);
										Gestures.Add(child.SecondAlternateGesture);

										if (child.IsFavorite)
										{
											AddToFavorites(child);
										}
									}
								}
							}
						}
					}
					catch
					{
						Utilities.FrameworkDebugOutput("exception in LoadNewConfiguration()", "MACROS");
					}
				}
			}
		}

		/// <summary>
		/// Fills the session folder from the session file. It does nothing at all when session
		/// folders are disabled.
		/// </summary>
		private static void LoadSessionConfiguration(string fileLocation)
		{
			if (AreSessionFoldersEnabled)
			{
				if (SessionFolder == null)
				{
					SessionFolder = new MacroController(MacroController.SessionFolderIdentifier, forceID: false) { Name = "Session Macros", Type = ElementType.SessionFolder, IsReadOnly = false };

					if (Controllers.Count == 1)
					{
						Controllers.Add(SessionFolder);
					}
					else
					{
						Controllers.Insert(1, SessionFolder);
					}
				}

				if (File.Exists(fileLocation))
				{
					// The flag is turned off only while ImportConfiguration runs, and turned back
					// on before the imported items are attached.
					_SendNotificationSystem = false;
					List<MacroController> controllersRoot = ImportConfiguration(fileLocation);
					_SendNotificationSystem = true;
					if (controllersRoot != null)
					{
						foreach (MacroController ic in controllersRoot)
						{
							// Each imported root, with its whole subtree, is registered and
							// appended to the session folder.
							LoadConfigurationItemRecursive(ic, SessionFolder.Children);
						}
					}
				}

				// The fixed name is set even when the folder was created earlier under another
				// name or the file is missing.
				SessionFolder.Name = "Session Macros";
			}
		}

		/// <summary>
		/// Registers a controller and all of its descendants, then adds it to parentCollection.
		/// Null arguments are ignored.
		/// </summary>
		private static void LoadConfigurationItemRecursive(MacroController controller, ObservableCollection<MacroController> parentCollection)
		{
			if (controller == null || parentCollection == null)
				return;

			// Unlike AddGestures, this runs at every depth, so nested macros also get their four
			// gestures and favorite state registered.
			if (controller.Type == ElementType.Macro)
			{
				ConfigurationManager.Gestures.Add(controller.PrimaryGesture);
				ConfigurationManager.Gestures.Add(controller.SecondaryGesture);
				ConfigurationManager.Gestures.Add(controller.AlternateGesture);
				ConfigurationManager.Gestures.Add(controller.SecondAlternateGesture);

				if (controller.IsFavorite)
				{
					ConfigurationManager.AddToFavorites(controller);
				}
			}
			
			controller.IsParented = true;
			controller.IsParentDisabled = false;

			// The children are copied and cleared so that each one is re-added through this
			// method, which registers it on the way.
			List<MacroController> children = new List<MacroController>(controller.Children);
			controller.Children.Clear();
			foreach (MacroController ic in children)
			{
				LoadConfigurationItemRecursive(ic, controller.Children);
			}

			// A parent is added only after its subtree is rebuilt, so it enters the collection
			// with its children already in place.
			parentCollection.Add(controller);
		}

		/// <summary>
		/// Brings the system commands folder in line with KeyboardConfiguration: creates hidden
		/// controllers, updates or adds visible children and drops children that have no mapping.
		/// </summary>
		private static void UpdateControlsFromMappings()
		{
			MacroController addins = ConfigurationManager.Find(MacroController.SystemCommandIdentifier);
			if (addins != null)
			{
				foreach (KeyMapping item in ConfigurationManager.KeyboardConfiguration)
				{
					bool foundItem = false;
					// Aliasless or hidden mappings become a hidden read-only macro, and only once
					// per identifier in HiddenControllers.
					if ((string.IsNullOrEmpty(item.Alias) || item.IsHidden) && !ConfigurationManager.HiddenControllers.Any(hidden => hidden.Identifier == item.Identifier))
					{
						MacroController controller = new MacroController(item.Identifier, forceID: false) { Name = item.Alias, Type = ElementType.Macro, IsReadOnly = true };
						controller.IsLooped = false;
						controller.IsFavorite = false;
						controller.IsHidden = false;
						controller.IsParented = true;
						controller.Playspeed = -1;

						controller.Commands.Add(new ShortcutEntry() { Key = item.Shortcut, Value = item.Value, TimeCode = 0 });

						controller.DefaultGesture.SetGesture(GestureType.Keyboard, item.GetKeyboardShortcut());
						controller.PrimaryGesture.SetGesture(GestureType.Keyboard, item.GetKeyboardShortcut());

						ConfigurationManager.HiddenControllers.Add(controller);

						ConfigurationManager.Gestures.Add(controller.PrimaryGesture);
						ConfigurationManager.Gestures.Add(controller.SecondaryGesture);
						ConfigurationManager.Gestures.Add(controller.AlternateGesture);
						ConfigurationManager.Gestures.Add(controller.SecondAlternateGesture);
					}

					// Walks backwards so that RemoveAt(i) further down leaves unvisited indices
					// unchanged.
					for (int i = addins.Children.Count - 1; i >= 0; i--)
					{
						MacroController child = addins.Children[i];
						if (child.Identifier == item.Identifier)
						{
							string gesture = item.GetKeyboardShortcut();

							child.Name = item.Alias;
							child.IsReadOnly = true;

							// The single command is replaced only when it is missing or bound to a
							// different key.
							if (child.Commands.Count == 0 || child.Commands[0].Key != item.Shortcut)
							{
								child.Commands.Clear();
								child.Commands.Add(new ShortcutEntry() { Key = item.Shortcut, Value = item.Value, TimeCode = 0 });
							}

							// The default is updated when it differs from the mapping, ignoring
							// case. The primary follows only when it still equalled the old
							// default as a keyboard gesture. Default "Ctrl+S" and primary "Ctrl+S"
							// both become "Ctrl+Shift+S", but a primary of "F5" is kept.
							if (string.Compare(child.DefaultGesture.Value, gesture, true) != 0)
							{
								string oldgesture = child.DefaultGesture.Value;
								child.DefaultGesture.SetGesture(GestureType.Keyboard, item.GetKeyboardShortcut());

								if (string.Compare(child.PrimaryGesture.Value, oldgesture, true) == 0 && child.PrimaryGesture.Type == GestureType.Keyboard)
								{
									child.PrimaryGesture.SetGesture(GestureType.Keyboard, item.GetKeyboardShortcut());
								}
							}

							// A mapping that has become hidden or lost its alias is taken out of
							// the visible folder once its data is updated.
							if (string.IsNullOrEmpty(item.Alias) || item.IsHidden)
							{
								addins.Children.RemoveAt(i);
							}
							foundItem = true;
							break;
						}
					}

					// Handling for when a mapping does not exist
					// already, probably due to an update.
					if (!foundItem && !string.IsNullOrEmpty(item.Alias) && !item.IsHidden)
					{
						// A visible mapping with no child yet gets a new read-only macro built the
						// same way as the hidden ones, placed in the folder.
						MacroController child = new MacroController(item.Identifier, forceID: false) { Name = item.Alias, Type = ElementType.Macro, IsReadOnly = true };
						child.IsLooped = false;
						child.IsFavorite = false;
						child.IsHidden = false;
						child.IsParented = true;
						child.Playspeed = -1;

						child.Commands.Add(new ShortcutEntry() { Key = item.Shortcut, Value = item.Value, TimeCode = 0 });

						child.DefaultGesture.SetGesture(GestureType.Keyboard, item.GetKeyboardShortcut());
						child.PrimaryGesture.SetGesture(GestureType.Keyboard, item.GetKeyboardShortcut());

						addins.Children.Add(child);

						ConfigurationManager.Gestures.Add(child.PrimaryGesture);
						ConfigurationManager.Gestures.Add(child.SecondaryGesture);
						ConfigurationManager.Gestures.Add(child.AlternateGesture);
						ConfigurationManager.Gestures.Add(child.SecondAlternateGesture);
					}
				}

				// Second pass, backwards for safe RemoveAt: children with no mapping are removed
				// and their four gestures are unregistered.
				for (int i = addins.Children.Count - 1; i >= 0; i--)
				{
					bool found = false;

					foreach (KeyMapping mapping in ConfigurationManager.KeyboardConfiguration)
					{
						if (mapping.Identifier == addins.Children[i].Identifier)
						{
							found = true;
							break;
						}
					}

					if (!found)
					{
						ConfigurationManager.Gestures.Remove(addins.Children[i].PrimaryGesture);
						ConfigurationManager.Gestures.Remove(addins.Children[i].SecondaryGesture);
						ConfigurationManager.Gestures.Remove(addins.Children[i].AlternateGesture);
						ConfigurationManager.Gestures.Remove(addins.Children[i].SecondAlternateGesture);

						addins.Children.RemoveAt(i);
					}
				}
			}
		}
	}
}
