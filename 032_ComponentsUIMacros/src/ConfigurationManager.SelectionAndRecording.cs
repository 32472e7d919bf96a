/*
 * Static logic behind the macro list's selection, playback and recording: it moves the selection
 * within the selected folder, switches folders, plays a macro found by name, applies property
 * edits (loop, favorite, disabled, name, playspeed) to the selection, and starts and stops macro
 * and gesture recording. State is shared through static members: SelectedFolder, SelectedItems,
 * LastSelectedItem as the range anchor, and RecordingItem. Most methods change that state and then
 * call UpdateTransportControls, which folds the selection into the transport toolbar. The setters
 * guard against re-entry with Ignore… flags that are raised around the change and lowered
 * afterwards, and most finish with Save(false). The first, last, next, previous and page
 * navigation methods all end in Select, which reads the keyboard modifiers to choose a single,
 * toggle (Control) or range (Shift) selection.
 */
using Framework.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Xml.Linq;

namespace Components.UI.Macros
{
    public sealed partial class ConfigurationManager
    {
        #region Public Methods

        /// <summary>
        /// Replaces the current selection with every child of the selected folder. It does nothing
        /// when there are no controllers or when the folder is missing or empty.
        /// </summary>
        public static void SelectAll()
        {
            if (Controllers.Count == 0)
                return;

            if (SelectedFolder != null && SelectedFolder.Children.Count > 0)
            {
                // Clearing first makes SelectedItems hold only this folder's children, added in
                // display order by the loop below.
                ClearSelections();

                foreach (var macroController in SelectedFolder.Children)
                {
                    // Each child is marked selected and also added to SelectedItems by hand, so
                    // the two stay in step.
                    macroController.Select();
                    SelectedItems.Add(macroController);
                }
                // The anchor goes to the first child, so a later Shift range is measured from the
                // top of the folder.
                LastSelectedItem = SelectedFolder.Children.First();
                // The scroll target is the index of the last child, passed as the sender argument.
                // With 5 children it is 4.0.
                ScrollRequest?.Invoke((double)SelectedFolder.Children.Count - 1, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Alt, Windows and Control are excluded, but Shift is not. With Shift held, Select extends
        /// a range from the anchor to the first item instead of moving a single selection.
        /// </summary>
        public static void SelectFirstItem()
        {
            // Only select first item if no Alt, Windows or Control modifier is pressed
            // and at least one controller is present.

            if (Controllers.Count == 0 ||
                 Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) ||
                 Keyboard.Modifiers.HasFlag(ModifierKeys.Windows) ||
                 Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                return;

            // Without a selected folder, or when it has no children, there is no first item, so
            // nothing changes.
            if (SelectedFolder != null && SelectedFolder.Children.Count > 0)
            {
                Select(SelectedFolder.Children.First(), false);
            }
        }

        /// <summary>
        /// Mirrors SelectFirstItem for the last child, including the Shift range behaviour that
        /// passes through Select.
        /// </summary>
        public static void SelectLastItem()
        {
            // Only select last item if no Alt, Windows or Control modifier is pressed
            // and at least one controller is present.

            if (Controllers.Count == 0 ||
                 Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) ||
                 Keyboard.Modifiers.HasFlag(ModifierKeys.Windows) ||
                 Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                return;

            // A missing or empty folder leaves the selection as it is.
            if (SelectedFolder != null && SelectedFolder.Children.Count > 0)
            {
                Select(SelectedFolder.Children.Last(), false);
            }
        }

        /// <summary>
        /// Moves the selection one position forward from a base item, passing through Select so
        /// Shift extends the range.
        /// </summary>
        public static void SelectNextItem()
        {
            // Only select next item if no Alt, Windows or Control modifier is pressed
            // and at least one controller is present.

            if (Controllers.Count == 0 ||
                 Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) ||
                 Keyboard.Modifiers.HasFlag(ModifierKeys.Windows) ||
                 Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                return;

            // The base is the anchor unless the most recently appended selected item differs from
            // it. In that case movement continues from that newer item rather than jumping back to
            // the anchor.
            MacroController selectionBase = LastSelectedItem;
            if (SelectedItems.Count > 0 &&
                SelectedItems.Last() != LastSelectedItem)
            {
                selectionBase = SelectedItems.Last();
            }

            // With no anchor and an empty selection there is nothing to step from, so the call
            // ends here.
            if (selectionBase != null)
            {
                // A null result, or an item that is not a Macro (for example a folder at that
                // position), stops the move and leaves the selection unchanged.
                var nextItem = GetItemAtIndex(GetIndexOfItem(selectionBase) + 1);
                if (nextItem != null &&
                    nextItem.Type == ElementType.Macro)
                {
                    Select(nextItem, false);
                }
            }
        }

        /// <summary>
        /// Same as SelectNextItem but steps one position back from the base item.
        /// </summary>
        public static void SelectPreviousItem()
        {
            // Only select previous item if no Alt, Windows or Control modifier is pressed
            // and at least one controller is present.

            if (Controllers.Count == 0 ||
                 Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) ||
                 Keyboard.Modifiers.HasFlag(ModifierKeys.Windows) ||
                 Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                return;

            // The base is chosen by the same rule as in SelectNextItem: the anchor, unless the
            // last appended selected item differs.
            MacroController selectionBase = LastSelectedItem;
            if (SelectedItems.Count > 0 &&
                SelectedItems.Last() != LastSelectedItem)
            {
                selectionBase = SelectedItems.Last();
            }

            if (selectionBase != null)
            {
                // Only a Macro at the previous index is selected. A null result or a folder there
                // ends the move.
                var previousItem = GetItemAtIndex(GetIndexOfItem(selectionBase) - 1);
                if (previousItem != null &&
                    previousItem.Type == ElementType.Macro)
                {
                    Select(previousItem, false);
                }
            }
        }

        /// <summary>
        /// Makes the controller the selected folder, or clears the folder when the controller is
        /// null. Macro-type controllers and the folder that is already selected return at once
        /// without any change.
        /// </summary>
        public static void SelectFolder(MacroController controller, bool clearSelections = true)
        {
            if ((controller != null && controller.Type == ElementType.Macro) ||
                 (controller != null && SelectedFolder == controller))
                return;

            // The previous folder is captured before SelectedFolder is overwritten so it can be
            // unselected below.
            MacroController lastFolder = SelectedFolder;
            if (clearSelections)
                ClearSelections();

            if (controller != null)
            {
                // The new folder is force-selected before the previous one is unselected, so at no
                // point is neither folder marked.
                ForceSelect(controller, false);
                SelectedFolder = controller;

                if (lastFolder != null)
                    lastFolder.Unselect();

                // SelectedFolderChanged fires before the first child is selected, so listeners see
                // the new folder before the selection moves into it.
                SelectedFolderChanged?.Invoke(null, EventArgs.Empty);

                // The first child is auto-selected only when the selection was cleared.
                // forceSingleSelection true keeps held modifiers from turning this into a range.
                if (clearSelections && SelectedFolder.Children.Count > 0)
                {
                    Select(SelectedFolder.Children.First(), true);
                }
            }
            else
            {
                // A null controller clears the folder and still raises SelectedFolderChanged.
                SelectedFolder = null;
                SelectedFolderChanged?.Invoke(null, EventArgs.Empty);
            }

            // Conflicts and the toolbar are refreshed in both branches, because the set of visible
            // items has changed.
            UpdateConflicts();
            UpdateTransportControls();
        }

        /// <summary>
        /// Pages the selection upward using the view's scroll offset and page size, both counted in
        /// items. Example: offset 20, page 10, last selected item at index 20 gives new offset 10,
        /// so child 10 is selected. If the last selected item were at index 25, the offset 20 would
        /// be kept and child 20 (the top visible row) selected.
        /// </summary>
        public static void SelectPreviousPage(double currentOffset, double pageSize)
        {
            if (Controllers.Count == 0 || SelectedFolder == null || SelectedFolder.Children.Count == 0)
                return;

            double newOffset = currentOffset;
            // The reference index is the position of the most recently appended selected item in
            // the folder, or 0 when nothing is selected. It is -1 when that item belongs to
            // another folder.
            int index = SelectedItems.Count > 0 ?
                        SelectedFolder.Children.IndexOf(SelectedItems.Last()) :
                        0;

            if (LastSelectedItem == null || index == -1)
            {
                index = 0;
            }
            else if (newOffset == index)
            {
                // Moves back a full page only when the selection already sits at the top of the
                // view. Otherwise the first press just snaps to the top row.
                newOffset -= pageSize;
            }

            // Clamps at the first child. For example, offset 5 with page 10 gives -5, which
            // becomes 0.
            if (newOffset < 0)
                newOffset = 0;

            // The cast truncates a fractional offset, so 12.7 selects child 12.
            Select(SelectedFolder.Children.ElementAt((int)newOffset), false);
        }

        /// <summary>
        /// Pages the selection downward. Example: offset 0, page 10, 30 children, last selected at
        /// index 3 gives new offset 10. If the last selected item were already at index 10, the
        /// offset would advance another page to 20.
        /// </summary>
        public static void SelectNextPage(double currentOffset, double pageSize)
        {
            if (Controllers.Count == 0 || SelectedFolder == null || SelectedFolder.Children.Count == 0)
                return;

            double newOffset = currentOffset + pageSize;
            int index = SelectedItems.Count > 0 ?
                        SelectedFolder.Children.IndexOf(SelectedItems.Last()) :
                        0;

            // With no anchor, or a last selected item outside the folder, paging restarts at the
            // first child.
            if (LastSelectedItem == null ||
                 index == -1)
            {
                newOffset = 0;
            }
            else if (newOffset == index)
            {
                newOffset += pageSize;
            }

            // Clamps to the last child. With 15 children and offset 10 plus page 10, the result 20
            // becomes 14.
            if (newOffset >= SelectedFolder.Children.Count)
                newOffset = (double)SelectedFolder.Children.Count - 1;

            Select(SelectedFolder.Children.ElementAt((int)newOffset), false);
        }

        /// <summary>
        /// Convenience overload that plays with local variables and no shortcut arguments.
        /// </summary>
        public static void PlayByName(string name, List<KeyValuePair<string, string>> localVars)
        {
            PlayByName(name, null, localVars);
        }

        /// <summary>
        /// Finds a controller by exact name and plays it. Null or empty names return at once.
        /// </summary>
        public static void PlayByName(string name, List<ShortcutArg> entries = null, List<KeyValuePair<string, string>> localVars = null)
        {
            if (string.IsNullOrEmpty(name))
                return;

            MacroController controller = null;
            
            // Controllers are searched in order, each top-level item before its own children. Only
            // one level of children is searched, and the first match wins.
            foreach(MacroController macroController in Controllers)
            {
                if (macroController.Name == name)
                {
                    controller = macroController;
                }
                else
                {
                    // The children are searched only when the top-level item itself does not
                    // match.
                    foreach (MacroController childMacroController in macroController.Children)
                    {
                        if (childMacroController.Name == name)
                        {
                            controller = childMacroController;
                            break;
                        }
                    }
                }

                if (controller != null)
                    break;
            }

            // HiddenControllers are searched with the same rule, but only when nothing visible
            // matched.
            if (controller == null)
            {
                foreach (var hiddenController in HiddenControllers)
                {
                    if (hiddenController.Name == name)
                    {
                        controller = hiddenController;
                    }
                    else
                    {
                        foreach (MacroController childMacroController in hiddenController.Children)
                        {
                            if (childMacroController.Name == name)
                            {
                                controller = childMacroController;
                                break;
                            }
                        }
                    }

                    if (controller != null)
                        break;
                }
            }

            if (controller != null)
            {
                // Before playing, every command entry on the matched controller whose Value equals
                // the requested name is switched off.
                foreach (ShortcutEntry entry in controller.Commands)
                {
                    if (entry.Value == name)
                    {
                        entry.IsEnabled = false;
                    }
                }

                // The arguments and local variables are passed straight through to the
                // controller's Play.
                controller.Play("macros", entries, localVars, true);

                // The toolbar reflects only the selection, so it is refreshed only when the played
                // controller is part of it.
                if (controller.IsSelected)
                {
                    UpdateTransportControls();
                }
            }
        }

        /// <summary>
        /// Sets looping on the selected items. A call made while another is still applying returns
        /// at once because IgnoreLoopChanges is set.
        /// </summary>
        public static void SetLooped(bool islooped)
        {
            if (IgnoreLoopChanges)
                return;

            IgnoreLoopChanges = true;
            foreach (MacroController controller in SelectedItems)
            {
                // Only writable macros qualify. Playspeed > -1 excludes snapshots (-1), and it
                // also excludes NaN, because every comparison with NaN is false.
                if (controller.Type == ElementType.Macro &&
                     !controller.IsReadOnly &&
                     controller.Playspeed > -1)
                {
                    controller.IsLooped = islooped;
                }
            }

            // The toolbar is refreshed while the guard is still raised, and the guard is lowered
            // before saving.
            UpdateTransportControls();
            IgnoreLoopChanges = false;
            Save(false);
        }

        /// <summary>
        /// Builds the transport toolbar state from the selection. The first selected item seeds
        /// every value. Each other item can then widen a capability (any item that can play enables
        /// Play) or, where items disagree, collapse a shared value: tri-states become null and
        /// labels become the "None" or null sentinel.
        /// </summary>
        public static void UpdateTransportControls()
        {
            // Re-entrant calls, for example from handlers reacting to the toolbar properties set
            // below, return without work.
            if (IsUpdating)
                return;

            IsUpdating = true;
            List<MacroController> selectedItems = null;
            // The selection is copied under SyncObject so the loops below walk a fixed list.
            lock (SyncObject)
            {
                selectedItems = new List<MacroController>(SelectedItems);
            }

            // clear state before setting
            TransportController.Reset();

            if (selectedItems.Count > 0)
            {
                string playspeedLabel = string.Empty;
                string gestureLabel = string.Empty;
                string secondaryGestureLabel = string.Empty;
                string alternateGestureLabel = string.Empty;
                string secondAlternateGestureLabel = string.Empty;
                GestureType gestureType = GestureType.None;
                GestureType secondaryGestureType = GestureType.None;
                GestureType alternateGestureType = GestureType.None;
                GestureType secondAlternateGestureType = GestureType.None;
                // In these nullable flags, null means the selected items disagree, and false or
                // true means they all agree.
                bool? isLooped = false;
                bool? isPlaying = false;
                bool? isRecording = false;
                bool? isPrimaryGestureConflicted = false;
                bool? isSecondaryGestureConflicted = false;
                bool? isAlternateGestureConflicted = false;
                bool? isSecondAlternateGestureConflicted = false;
                bool canPlay = false;
                bool canLoop = false;
                bool canChangePlaySpeed = false;
                bool canRecord = false;
                bool canSetGesture = false;
                bool canSetSecondaryGesture = false;
                bool canSetAlternateGesture = false;
                bool canSetSecondAlternateGesture = false;

                // Every value starts from the first selected item. The loop below compares each
                // other item against it.
                var re = selectedItems.First();
                gestureLabel = re.PrimaryGesture.UserFriendlyValue;
                secondaryGestureLabel = re.SecondaryGesture.UserFriendlyValue;
                alternateGestureLabel = re.AlternateGesture.UserFriendlyValue;
                secondAlternateGestureLabel = re.SecondAlternateGesture.UserFriendlyValue;
                gestureType = re.PrimaryGesture.Type;
                secondaryGestureType = re.SecondaryGesture.Type;
                alternateGestureType = re.AlternateGesture.Type;
                secondAlternateGestureType = re.SecondAlternateGesture.Type;
                isLooped = re.IsLooped;
                isPlaying = re.IsPlaying;
                // Recording stays available while a recording is running so it can be stopped.
                // Otherwise a new recording needs exactly one recordable item.
                canRecord = IsRecording || (re.CanRecord && SelectedItems.Count == 1);
                isRecording = IsRecording;
                isPrimaryGestureConflicted = re.IsPrimaryConflicted;
                isSecondaryGestureConflicted = re.IsSecondaryConflicted;
                isAlternateGestureConflicted = re.IsAlternateConflicted;
                isSecondAlternateGestureConflicted = re.IsSecondAlternateConflicted;
                canPlay = re.CanPlay;
                // Looping needs a macro with a positive playspeed, which rules out snapshots (-1)
                // and NaN.
                canLoop = re.Type == ElementType.Macro && re.Playspeed > 0;
                canChangePlaySpeed = !re.IsReadOnly;
                canSetGesture = re.Type == ElementType.Macro;
                canSetSecondaryGesture = re.Type == ElementType.Macro;
                canSetAlternateGesture = re.Type == ElementType.Macro;
                canSetSecondAlternateGesture = re.Type == ElementType.Macro;
                
                // Playspeed becomes a label: NaN gives no label, -1 gives the localized snapshot
                // text, and any other value is truncated to a whole percent, so 87.9 becomes
                // "87%".
                if (double.IsNaN(re.Playspeed))
                {
                    playspeedLabel = null;
                }
                else if (re.Playspeed == -1)
                {
                    playspeedLabel = Framework.UI.Localization.Strings.Snapshot;
                }
                else
                {
                    playspeedLabel = $"{(int)re.Playspeed}%";
                }


                foreach (MacroController controller in selectedItems)
                {
                    // The seed item is skipped because its values are already loaded.
                    if (controller != re)
                    {
                        var newPlaySpeedString = string.Empty;
                        
                        // Capabilities are OR-ed across the selection, so a single capable item
                        // enables the control for all.
                        if (!canPlay && controller.CanPlay )
                        {
                            canPlay = true;
                        }

                        if (!canLoop && 
                            !double.IsNaN(controller.Playspeed) &&
                            controller.Playspeed > 0)
                        {
                            canLoop = true;
                        }
                        
                        if (!canChangePlaySpeed &&
                             !controller.IsReadOnly)
                        {
                            canChangePlaySpeed = true;
                        }

                        if (!canSetGesture &&
                             controller.Type == ElementType.Macro)
                        {
                            canSetGesture = true;
                        }

                        if (!canSetSecondaryGesture &&
                             controller.Type == ElementType.Macro)
                        {
                            canSetSecondaryGesture = true;
                        }

                        if (!canSetAlternateGesture &&
                             controller.Type == ElementType.Macro)
                        {
                            canSetAlternateGesture = true;
                        }

                        if (!canSetSecondAlternateGesture &&
                             controller.Type == ElementType.Macro)
                        {
                            canSetSecondAlternateGesture = true;
                        }

                        // Once a tri-state becomes null it stays null. For example, looped, not
                        // looped, looped gives null after the second item.
                        if (isLooped != null)
                        {
                            if (isLooped != controller.IsLooped)
                            {
                                isLooped = null;
                            }
                        }

                        if (isPlaying != null)
                        {
                            if (isPlaying != controller.IsPlaying)
                            {
                                isPlaying = null;
                            }
                        }

                        if (isPrimaryGestureConflicted != null)
                        {
                            if (isPrimaryGestureConflicted != controller.PrimaryGesture.IsConflicted)
                            {
                                isPrimaryGestureConflicted = null;
                            }
                        }

                        if (isSecondaryGestureConflicted != null)
                        {
                            if (isSecondaryGestureConflicted != controller.SecondaryGesture.IsConflicted)
                            {
                                isSecondaryGestureConflicted = null;
                            }
                        }

                        if (isAlternateGestureConflicted != null)
                        {
                            if (isAlternateGestureConflicted != controller.AlternateGesture.IsConflicted)
                            {
                                isAlternateGestureConflicted = null;
                            }
                        }

                        if (isSecondAlternateGestureConflicted != null)
                        {
                            if (isSecondAlternateGestureConflicted != controller.SecondAlternateGesture.IsConflicted)
                            {
                                isSecondAlternateGestureConflicted = null;
                            }
                        }

                        // Each other item's playspeed is formatted the same way as the seed's so
                        // the strings can be compared directly.
                        if (double.IsNaN(controller.Playspeed))
                        {
                            newPlaySpeedString = null;
                        }
                        else if (controller.Playspeed == -1)
                        {
                            newPlaySpeedString = Framework.UI.Localization.Strings.Snapshot;
                        }
                        else
                        {
                            newPlaySpeedString = $"{(int)controller.Playspeed}%";
                        }

                        // Any difference clears the label. A null label then disables playspeed
                        // changes below.
                        if (playspeedLabel != null && 
                            newPlaySpeedString != playspeedLabel)
                        {
                            playspeedLabel = null;
                        }

                        // "None" serves as the mixed or absent marker for gesture labels. It is
                        // turned into empty text when assigned to the toolbar.
                        if (gestureLabel != "None" && 
                             controller.PrimaryGesture.UserFriendlyValue != gestureLabel)
                        {
                            gestureLabel = "None";
                        }

                        // Gesture types fall back to GestureType.None when the items disagree,
                        // independently of their labels.
                        if (gestureType != GestureType.None &&
                             controller.PrimaryGesture.Type != gestureType)
                        {
                            gestureType = GestureType.None;
                        }

                        if (secondaryGestureLabel != "None" && 
                             controller.SecondaryGesture.UserFriendlyValue != secondaryGestureLabel)
                        {
                            secondaryGestureLabel = "None";
                        }

                        if (secondaryGestureType != GestureType.None &&
                             controller.SecondaryGesture.Type != secondaryGestureType)
                        {
                            secondaryGestureType = GestureType.None;
                        }

                        if (alternateGestureLabel != "None" && 
                             controller.AlternateGesture.UserFriendlyValue != alternateGestureLabel)
                        {
                            alternateGestureLabel = "None";
                        }

                        if (alternateGestureType != GestureType.None &&
                             controller.AlternateGesture.Type != alternateGestureType)
                        {
                            alternateGestureType = GestureType.None;
                        }

                        if (secondAlternateGestureLabel != "None" && 
                             controller.SecondAlternateGesture.UserFriendlyValue != secondAlternateGestureLabel)
                        {
                            secondAlternateGestureLabel = "None";
                        }

                        if (secondAlternateGestureType != GestureType.None &&
                             controller.SecondAlternateGesture.Type != secondAlternateGestureType)
                        {
                            secondAlternateGestureType = GestureType.None;
                        }
                    }
                }

                TransportController.HasPrimaryLearnError = false;
                TransportController.HasSecondaryLearnError = false;
                TransportController.HasAlternateLearnError = false;
                TransportController.HasSecondAlternateLearnError = false;
                // A mixed selection (null) shows as looped. Only a selection where all items agree
                // on not looped shows false.
                TransportController.IsLooped = (isLooped != false);
                TransportController.IsPaused = false;
                // Playing uses the same rule: true or mixed displays as playing.
                TransportController.IsPlaying = (isPlaying != false);
                // A conflict shows only when all items share a gesture label and at least one of
                // them may be conflicted (true or mixed).
                TransportController.IsPrimaryConflicted = gestureLabel != "None" && isPrimaryGestureConflicted != false;
                TransportController.IsSecondaryConflicted = secondaryGestureLabel != "None" && isSecondaryGestureConflicted != false;
                TransportController.IsAlternateConflicted = alternateGestureLabel != "None" && isAlternateGestureConflicted != false;
                TransportController.IsSecondAlternateConflicted = secondAlternateGestureLabel != "None" && isSecondAlternateGestureConflicted != false;
                // The recording state comes from the global IsRecording flag, not from the
                // selected items.
                TransportController.IsRecording = isRecording == true;
                TransportController.IsStopped = false;
                // Changing playspeed needs a common, non-empty label. Mixed speeds or NaN
                // therefore disable it even when the items are writable.
                TransportController.CanChangePlayspeed = canChangePlaySpeed && !string.IsNullOrEmpty(playspeedLabel);
                TransportController.CanCreateNewFolder = true;
                // New macros can be created only inside a writable selected folder.
                TransportController.CanCreateNewMacro = SelectedFolder != null && !SelectedFolder.IsReadOnly;
                // Editing is allowed only for a single writable macro that is not playing.
                TransportController.CanEdit = selectedItems.Count == 1 &&
                                               !selectedItems[0].IsReadOnly &&
                                               selectedItems[0].Type == ElementType.Macro &&
                                               !selectedItems[0].IsPlaying;
                TransportController.CanLoop = canLoop;
                TransportController.CanPaste = false;
                TransportController.CanPlay = canPlay;
                TransportController.CanRecord = canRecord;
                TransportController.CanSetGesture = canSetGesture;
                TransportController.CanSetSecondaryGesture = canSetSecondaryGesture;
                TransportController.CanSetAlternateGesture = canSetAlternateGesture;
                TransportController.CanSetSecondAlternateGesture = canSetSecondAlternateGesture;
                // Stop is offered while anything selected is playing, or might be (mixed), or
                // while a recording is running.
                TransportController.CanStop = isPlaying != false || isRecording != false;
                TransportController.GestureText = gestureLabel == "None" ? string.Empty : gestureLabel;
                TransportController.SecondaryGestureText = secondaryGestureLabel == "None" ? string.Empty : secondaryGestureLabel;
                TransportController.AlternateGestureText = alternateGestureLabel == "None" ? string.Empty : alternateGestureLabel;
                TransportController.SecondAlternateGestureText = secondAlternateGestureLabel == "None" ? string.Empty : secondAlternateGestureLabel;
                TransportController.GestureType = gestureType;
                TransportController.SecondaryGestureType = secondaryGestureType;
                TransportController.AlternateGestureType = alternateGestureType;
                TransportController.SecondAlternateGestureType = secondAlternateGestureType;
                TransportController.Playspeed = playspeedLabel;

                // Open editors are told to refresh after the toolbar state settles.
                foreach (MacroExplorerController exp in Editors)
                {
                    exp.NotifyChanges();
                }
            }
            else if (IsRecording == true)
            {
                TransportController.IsRecording = IsRecording;
                TransportController.CanRecord = IsRecording;
            }

            IsUpdating = false;
        }

        /// <summary>
        /// Sets the favorite flag on every selected item. A call made while another is still
        /// applying returns at once.
        /// </summary>
        public static void SetFavorite(bool isFavorite)
        {
            if (IgnoreFavoriteChanges)
                return;

            IgnoreFavoriteChanges = true;

            foreach (MacroController controller in SelectedItems)
            {
                controller.IsFavorite = isFavorite;
                // Only items that are enabled and have an enabled parent enter Favorites, and
                // never twice. Otherwise the item is removed, so favoriting a disabled item keeps
                // its flag but leaves it out of the list.
                if (isFavorite &&
                    !controller.IsDisabled &&
                    !controller.IsParentDisabled)
                {
                    if (Favorites.Contains(controller) == false)
                    {
                        Favorites.Add(controller);
                    }
                }
                else
                {
                    Favorites.Remove(controller);
                }
            }

            IgnoreFavoriteChanges = false;
            Save(false);
        }

        /// <summary>
        /// Disables or enables either the selected folder or the selection. The controller argument
        /// only decides which branch runs: when it is not the selected folder, the change applies
        /// to every selected item instead.
        /// </summary>
        public static void SetDisabled(MacroController controller, bool isDisabled)
        {
            if (IgnoreIsDisabledChanges)
                return;

            IgnoreIsDisabledChanges = true;

            if (controller == SelectedFolder)
            {
                // Disabling a folder marks it, and then each child's IsParentDisabled is set from
                // the folder's new state.
                controller.IsDisabled = isDisabled;

                foreach (MacroController child in controller.Children)
                {
                    child.IsParentDisabled = controller.IsDisabled;
                    // Only items flagged as favorites move. They leave Favorites while they or
                    // their parent are disabled and return once both are enabled again.
                    if (child.IsFavorite)
                    {
                        if (child.IsDisabled ||
                            child.IsParentDisabled)
                        {
                            RemoveFromFavorites(child);
                        }
                        else
                        {
                            AddToFavorites(child);
                        }
                    }
                }

                Save(false);
            }
            else
            {
                // Each selected item gets the new state, and its favorite membership is
                // re-evaluated with the same rule as folder children.
                foreach (MacroController selectedItem in SelectedItems)
                {
                    selectedItem.IsDisabled = isDisabled;
                    if (selectedItem.IsFavorite)
                    {
                        if (selectedItem.IsDisabled ||
                            selectedItem.IsParentDisabled)
                        {
                            RemoveFromFavorites(selectedItem);
                        }
                        else
                        {
                            AddToFavorites(selectedItem);
                        }
                    }
                }

                Save(false);
            }
            
            // After the change, gestures are re-sorted, conflicts recomputed and the toolbar
            // refreshed, all before the re-entry guard drops.
            SortGestures();
            UpdateConflicts();
            UpdateTransportControls();

            IgnoreIsDisabledChanges = false;
        }

        /// <summary>
        /// Renames the selected, enabled, writable children of the selected folder. Duplicates get
        /// numbered suffixes.
        /// </summary>
        public static void SetName(string name)
        {
            if (IgnoreNameChanges)
                return;

            IgnoreNameChanges = true;

            // Starts at -1 so the post-increment below leaves the first item unsuffixed. The first
            // match gives name; the second gives "name (1)"; the third gives "name (2)".
            int additionalItems = -1;

            if (SelectedFolder != null)
            {
                int index = -1;
                MacroController lastController = null;
                foreach (MacroController controller in SelectedFolder.Children)
                {
                    if (controller.IsDisabled == false &&
                        controller.IsReadOnly == false &&
                        controller.IsSelected == true)
                    {
                        if (additionalItems++ >= 0)
                        {
                            controller.Name = $"{name} ({additionalItems})";
                        }
                        else
                        {
                            controller.Name = name;
                        }

                        lastController = controller;
                    }
                }

                foreach (MacroExplorerController exp in Editors)
                {
                    exp.NotifyChanges();
                }

                // Children are re-sorted after the rename, and the folder is saved.
                SelectedFolder.SortChildren();
                Save(false);

                // The scroll index is looked up after sorting, so it points at the last renamed
                // item's new position.
                if (lastController != null)
                {
                    index = SelectedFolder.Children.IndexOf(lastController);
                    ScrollRequest?.Invoke((double)index, EventArgs.Empty);
                }
            }

            IgnoreNameChanges = false;
        }

        /// <summary>
        /// Renames one item by id. It returns without change while the guard is set or when fewer
        /// than two items are selected.
        /// </summary>
        public static void SetName(string name, Guid id)
        {
            if (IgnoreNameChanges || SelectedItems.Count <= 1)
                return;

            var controller = Find(id);

            // Read-only items and session folders keep their names.
            if (controller != null &&
                 controller.IsReadOnly == false &&
                 controller.Type != ElementType.SessionFolder)
            {
                var parent = FindParent(controller);

                // Re-sorting happens only when the name actually changes: within the parent's
                // children, or in the top-level Controllers when the item has no parent.
                if (controller.Name != name)
                { 
                    controller.Name = name;
                    if (parent != null)
                    {
                        parent.SortChildren();
                    }
                    else
                    {
                        SortControllerCollectionByName(Controllers);
                    }
                }
            }

            // The save runs even when the lookup found nothing or the name was left unchanged.
            Save(false);
            IgnoreNameChanges = false;
        }

        /// <summary>
        /// Applies a playspeed label from the toolbar to the selection. Null or empty labels are
        /// ignored. The label must be the localized snapshot text or a number with an optional "%".
        /// </summary>
        public static void SetPlayspeed(string playspeed)
        {
            if (IgnorePlayspeedChanges || string.IsNullOrEmpty(playspeed))
            {
                return;
            }

            IgnorePlayspeedChanges = true;
            foreach (MacroController controller in SelectedItems)
            {
                // Only enabled macros with enabled parents that are writable take the new speed.
                if (controller.IsDisabled == false &&
                    controller.IsParentDisabled == false &&
                    controller.Type == ElementType.Macro &&
                    controller.IsReadOnly == false)
                {
                    // The snapshot label maps to -1, the value the rest of this class treats as a
                    // snapshot.
                    if (playspeed == Framework.UI.Localization.Strings.Snapshot)
                    {
                        controller.Playspeed = -1;
                    }
                    else
                    {
                        // "%" is stripped before parsing, so "75%" becomes 75.
                        controller.Playspeed = double.Parse(playspeed.Replace("%", ""));
                    }
                }
            }

            // The toolbar is refreshed before the guard drops and before the save.
            UpdateTransportControls();
            IgnorePlayspeedChanges = false;
            Save(false);
        }

        /// <summary>
        /// Sets the favorite flag on one item found by id, with the same membership rule as the
        /// selection version but without a re-entry guard. It saves even when no item matches.
        /// </summary>
        public static void SetFavorite(bool isFavorite, Guid id)
        {
            var controller = Find(id);
            if (controller != null)
            {
                controller.IsFavorite = isFavorite;
                if (isFavorite &&
                    !controller.IsDisabled &&
                    !controller.IsParentDisabled)
                {
                    if (Favorites.Contains(controller) == false)
                    {
                        Favorites.Add(controller);
                    }
                }
                else
                {
                    Favorites.Remove(controller);
                }
            }

            Save(false);
        }

        /// <summary>
        /// Central selection entry. Non-Macro controllers are handed to SelectFolder. For macros,
        /// the current modifier keys decide between replacing, toggling and extending the
        /// selection.
        /// </summary>
        public static void Select(MacroController controller, bool forceSingleSelection = false)
        {
            if (controller.Type != ElementType.Macro)
            {
                SelectFolder(controller, true);
                return;
            }

            ModifierKeys modifiers = ModifierKeys.None;
            // Keyboard.Modifiers is read inside NetUtilities.InvokeIfNecessary, and the captured
            // value is used below.
            NetUtilities.InvokeIfNecessary(new Action(() => { modifiers = Keyboard.Modifiers; }));
            // Callers that pass true get a plain single selection whatever keys are held.
            if (forceSingleSelection)
            {
                modifiers = ModifierKeys.None;
            }

            // Only a state with no modifiers clears the selection. A combination such as
            // Control+Shift, or Alt alone, matches no case below, so only the scroll check and the
            // toolbar refresh run.
            if (modifiers == ModifierKeys.None)
            {
                ClearSelections();
            }

            // Selecting the last child asks the view to scroll to the child count, one past the
            // last index. With 8 children, selecting index 7 sends 8.0.
            if (ScrollRequest != null)
            {
                if (SelectedFolder != null && SelectedFolder.Children.Count > 0)
                {
                    var count = SelectedFolder.Children.Count();
                    if (SelectedFolder.Children.IndexOf(controller) == count - 1)
                    {
                        ScrollRequest.Invoke((double)count, EventArgs.Empty);
                    }
                }
            }

            switch (modifiers)
            {
                case ModifierKeys.None:

                    // Controller must be forcefully selected, if previously selected,
                    // to ensure events handlers are re-invoked on controller.
                    ForceSelect(controller, false);
                    LastSelectedItem = controller;

                    break;

                case ModifierKeys.Control:

                    // With Control, the anchor moves to the clicked item before the toggle decides
                    // whether it stays selected.
                    LastSelectedItem = controller;

                    // Clicking an already selected item deselects it, and the anchor falls back to
                    // the last remaining selected item, or to null when none is left.
                    if (controller.IsSelected)
                    {
                        controller.Unselect();
                        SelectedItems.Remove(controller);
                        LastSelectedItem = SelectedItems.LastOrDefault();
                    }
                    else
                    {
                        ForceSelect(controller, false);
                    }

                    break;

                case ModifierKeys.Shift:

                    // A Shift range is rebuilt from scratch: the old selection is cleared and the
                    // items from anchor to target are selected inclusively.
                    if (SelectedItems.Count > 0)
                    {
                        ClearSelections();

                        // If last selected controller was removed, we need to set a new one.
                        if (LastSelectedItem != null)
                        {
                            if (SelectedFolder?.Children.Count > 0)
                            {
                                // An anchor outside the current folder, for example one left from
                                // another folder, cannot start a range, so it is dropped.
                                if (SelectedFolder.Children.Contains(LastSelectedItem) == false)
                                {
                                    LastSelectedItem = null;
                                }
                            }
                        }

                        
                        if (LastSelectedItem != null)
                        {
                            if (SelectedFolder?.Children.Count > 0)
                            {
                                ObservableCollection<MacroController> controllers = SelectedFolder.Children;
                                int firstIndex = controllers.IndexOf(LastSelectedItem);
                                int lastIndex = controllers.IndexOf(controller);

                                // The range works in either direction. Anchor 2 and target 5
                                // select 2, 3, 4, 5; anchor 6 and target 3 select 6, 5, 4, 3. The
                                // anchor itself is not moved, so later Shift clicks pivot on it.
                                if (firstIndex > lastIndex)
                                {
                                    for (int i = firstIndex; i >= lastIndex; i--)
                                    {
                                        // Indices past the end of the children are skipped.
                                        if (controllers.Count > i)
                                        {
                                            ForceSelect(controllers[i], false);

                                        }
                                    }
                                }
                                else
                                {
                                    for (int i = firstIndex; i <= lastIndex; i++)
                                    {
                                        if (controllers.Count > i)
                                        {
                                            ForceSelect(controllers[i], false);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // With nothing to extend from, Shift behaves like a plain click and the
                    // clicked item becomes the new anchor.
                    if (SelectedItems.Count == 0 || LastSelectedItem == null)
                    {
                        // Equiv to mouse click - forcefully re-select item, if in selected list, to
                        // ensure event handlers will run on controller.

                        ForceSelect(controller, false);
                        LastSelectedItem = controller;
                    }

                    break;
            }

            // IgnoreSaveRequests is held true only while the toolbar refreshes after the selection
            // change, and is lowered again before returning.
            IgnoreSaveRequests = true;
            UpdateTransportControls();
            IgnoreSaveRequests = false;
        }
        /// <summary>
        /// Toggles recording. While recording, it stops and reveals the recorded item. Otherwise it
        /// starts recording only when exactly one item is selected, passing append through.
        /// </summary>
        public static void Record(bool append = false)
        {
            if (IsRecording)
            {
                if (RecordingItem != null)
                {
                    RecordingItem.Stop();

                    // The parent is expanded so the recorded item is visible when it is selected.
                    var parent = FindParent(RecordingItem);
                    if (parent != null)
                    {
                        if (parent.IsExpanded == false)
                        {
                            parent.Expand();
                        }
                    }

                    // Ensure controller is refreshed - otherwise, the editor may be populated with
                    // controllers pre-recording.
                    ForceSelect(RecordingItem, false);
                    LastSelectedItem = RecordingItem;
                    // The scroll target is the item's positional offset index multiplied by 22.
                    int positionalOffset = GetPositionalOffsetIndex(RecordingItem);
                    ScrollRequest?.Invoke((double)(positionalOffset * 22), EventArgs.Empty);


                    // RecordingItem is cleared only after the item has been stopped and
                    // reselected.
                    RecordingItem = null;
                }
            }
            else if (SelectedItems.Count == 1)
            {
                // Recording targets the single selected item. With zero or several items selected,
                // only the toolbar is refreshed.
                RecordingItem = SelectedItems[0];
                RecordingItem.Record(append);
            }

            UpdateTransportControls();
        }

        /// <summary>
        /// With no modifiers held, creates a macro (playspeed 100) and starts recording into it at
        /// once. With Shift held, it toggles recording on the current selection through Record.
        /// With any other modifier it does nothing.
        /// </summary>
        public static void RecordNewMacro(string name = "Untitled Macro")
        {
            if (Keyboard.Modifiers == ModifierKeys.None)
            {
                var controller = new MacroController()
                {
                    Name = name,
                    Type = ElementType.Macro,
                    Playspeed = 100,
                    IsParented = true
                };

                // All four gesture slots of the new macro are registered in Gestures up front.
                Gestures.Add(controller.PrimaryGesture);
                Gestures.Add(controller.SecondaryGesture);
                Gestures.Add(controller.AlternateGesture);
                Gestures.Add(controller.SecondAlternateGesture);

                // Placement follows the anchor. A macro anchor puts the new macro into the
                // anchor's parent, or into the session folder when that parent is read-only or
                // missing. A folder anchor takes the macro if it is writable, otherwise the
                // session folder does. With no anchor, the session folder is used.
                if (LastSelectedItem != null)
                {
                    if (LastSelectedItem.Type == ElementType.Macro)
                    {
                        var controllerParent = FindParent(LastSelectedItem);
                        if (controllerParent != null)
                        {
                            if (controllerParent.IsReadOnly == false)
                            {
                                controllerParent.Children.Add(controller);
                                // The new macro inherits its parent's disabled state through
                                // IsParentDisabled.
                                controller.IsParentDisabled = controllerParent.IsDisabled;
                                if (controllerParent.IsExpanded == false)
                                {
                                    controllerParent.Expand();
                                }
                            }
                            else
                            {
                                AddItemToSessionFolder(controller);
                            }
                        }
                        else
                        {
                            AddItemToSessionFolder(controller);
                        }
                    }
                    else
                    {
                        if (LastSelectedItem.IsReadOnly == false)
                        {
                            controller.IsParentDisabled = LastSelectedItem.IsDisabled;
                            LastSelectedItem.Children.Add(controller);
                            if (LastSelectedItem.IsExpanded == false)
                            {
                                LastSelectedItem.Expand();
                            }
                        }
                        else
                        {
                            AddItemToSessionFolder(controller);
                        }
                    }
                }
                else
                {
                    AddItemToSessionFolder(controller);
                }

                // The previous selection is cleared so the new macro ends up as the only selected
                // item.
                ClearSelections();   

                if (ScrollRequest != null)
                {
                    int positionalOffset = GetPositionalOffsetIndex(controller);
                    // Scrolls to the new macro's positional offset index multiplied by 21.
                    ScrollRequest.Invoke(positionalOffset * 21d, EventArgs.Empty);
                }

                controller.Select(); // select controller to ensure event raising
                LastSelectedItem = controller;

                // The macro is added to SelectedItems by hand, becomes RecordingItem and starts a
                // fresh recording (append false).
                SelectedItems.Add(controller);
                RecordingItem = controller;
                controller.Record(false);
                UpdateTransportControls();
            }
            else if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                Record();
            }
        }

        #region Gestures

        /// <summary>
        /// Locks the toolbar, then marks the primary slot as the one being recorded.
        /// </summary>
        public static void RecordPrimaryGesture()
        {
            PrepareForGestureRecording();

            TransportController.IsRecordingPrimaryGesture = true;
        }

        public static void RecordSecondaryGesture()
        {
            PrepareForGestureRecording();

            TransportController.IsRecordingSecondaryGesture = true;
        }

        public static void RecordAlternateGesture()
        {
            PrepareForGestureRecording();

            TransportController.IsRecordingAlternateGesture = true;
        }

        public static void RecordSecondAlternateGesture()
        {
            PrepareForGestureRecording();

            TransportController.IsRecordingSecondAlternateGesture = true;
        }

        /// <summary>
        /// Shared setup for the four gesture recorders. It ends inline editing on the selected
        /// items and switches off every toolbar capability.
        /// </summary>
        private static void PrepareForGestureRecording()
        {
            foreach (MacroController controller in SelectedItems)
            {
                controller.IsEditing = false;
            }

            // Disable all controls until recording is complete.

            TransportController.IsHitTestVisible = false;
            // All four recording flags are cleared so that only the flag set by the calling
            // recorder ends up true.
            TransportController.IsRecordingPrimaryGesture = false;
            TransportController.IsRecordingSecondaryGesture = false;
            TransportController.IsRecordingAlternateGesture = false;
            TransportController.IsRecordingSecondAlternateGesture = false;
            TransportController.CanLoop = false;
            TransportController.CanPlay = false;
            TransportController.CanRecord = false;
            TransportController.CanChangePlayspeed = false;
            TransportController.CanSetGesture = false;
            TransportController.CanSetSecondaryGesture = false;
            TransportController.CanSetAlternateGesture = false;
            TransportController.CanSetSecondAlternateGesture = false;
        }

        /// <summary>
        /// Re-enables the toolbar. If the primary gesture was not being recorded, this acts as a
        /// reset that empties the primary gesture of every selected item. If it was being recorded,
        /// it acts as a cancel that leaves the gestures untouched.
        /// </summary>
        public static void CancelOrResetPrimaryGesture()
        {
            TransportController.IsHitTestVisible = true;
            // The label is captured before the refresh below, so the shortcut state receives the
            // text shown before the reset.
            string label = TransportController.GestureText;

            if (TransportController.IsRecordingPrimaryGesture == false)
            {
                foreach (MacroController controller in SelectedItems)
                {
                    controller.SetPrimaryGesture(new Gesture(GestureType.Keyboard, string.Empty));
                }
            }

            // Every gesture recording flag is cleared, whichever slot was active.
            TransportController.IsRecordingPrimaryGesture = false;
            TransportController.IsRecordingSecondaryGesture = false;
            TransportController.IsRecordingAlternateGesture = false;
            TransportController.IsRecordingSecondAlternateGesture = false;

            // After gestures change, they are re-sorted, conflicts recomputed and the toolbar
            // refreshed, in that order.
            SortGestures();
            UpdateConflicts();
            UpdateTransportControls();

            // Passes the captured label to the shortcut state stored under this key.
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("surface_delete_macro_primate_gesture", label);
        }

        #endregion

        #endregion
    }
}
