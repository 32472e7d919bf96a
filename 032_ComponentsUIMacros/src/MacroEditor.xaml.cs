/*
 * Edits a list of timed shortcut commands as rows of a DataTable shown in MacroDataGrid, and
 * writes them back to the controller. Commands flow into the table through ResetDataGrid and
 * GetDataRowFromItem, which turn absolute time codes into per-row delays. Edits flow back through
 * UpdateCommandsFromData, which rebuilds Controller.Commands by summing those delays, and
 * ApplyChanges then copies the result into Controller.Reference, and on OK into OriginalCommands,
 * before saving the configuration. Undo and redo keep whole-table string snapshots. The
 * itemsSerializing flag is shared by every bulk rewrite, so collection-change and undo handlers
 * skip changes the window makes itself. The table exists only after OnLoaded has run; the window
 * is hidden rather than closed and is rebuilt each time it becomes visible.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Shortcuts;
using Framework.UI.Graphics;
using Framework.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Components.UI.Macros
{
    /// <summary>
    /// Interaction logic for MacroEditor.xaml
    /// </summary>
    public partial class MacroEditor : Window
    {
        /// <summary>
        /// Set while the table or Controller.Commands is being rewritten in bulk;
        /// OnCommandsCollectionChanged and OnDataGridTargetUpdated ignore changes while it is set,
        /// and Undo and Redo refuse to start.
        /// </summary>
        bool itemsSerializing = false;
        /// <summary>
        /// Set only by the OK button for one ApplyChanges call, which then also replaces
        /// OriginalCommands and clears this flag at its end.
        /// </summary>
        bool UpdateOriginals = false;

        /// <summary>
        /// Item of the row whose cell edit last ended; OnDataGridTargetUpdated compares it with the
        /// grid's current item to take one undo snapshot after that edit.
        /// </summary>
        object currentEditCell = null;

        /// <summary>
        /// Backing table of the grid; it stays null until CreateDataTable runs from OnLoaded, which
        /// is why several menu handlers check it first.
        /// </summary>
        DataTable ItemSource = null;

        MacroEditorController Controller;

        /// <summary>
        /// Parameterless constructor that builds its own controller instance.
        /// </summary>
        public MacroEditor() : this(new MacroEditorController())
        {
        }

        /// <summary>
        /// Each snapshot is one list per table row, holding one string per column. The top of the
        /// stack is always the state currently shown, so undo needs at least two entries.
        /// </summary>
        Stack<List<List<string>>> undoStack = new Stack<List<List<string>>>();
        /// <summary>
        /// Filled only by Undo; any new snapshot from SaveUndo discards it.
        /// </summary>
        Stack<List<List<string>>> redoStack = new Stack<List<List<string>>>();

        public MacroEditor(MacroEditorController controller)
        {
            // In the designer no controller is stored and no Loaded handler is attached, so none
            // of the runtime wiring in OnLoaded happens there.
            if(!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                Loaded += OnLoaded;

                Controller = controller;
                this.DataContext = controller;
            }

            // Runs in both cases so the XAML-defined controls exist for OnLoaded.
            this.InitializeComponent();
        }

        private void CreateDataTable()
        {
            // The table is built once; later calls leave the existing binding and rows alone.
            if(this.MacroDataGrid.ItemsSource != null) 
            {
               
                return;
            }

            // Nine key/value pairs give 3 + 18 + 1 = 22 columns with "Select" at index 21.
            // GetDataRowFromItem and UpdateCommandsFromData hard-code index 21 and stop their pair
            // loops at Length - 2, so they depend on this layout.
            const int args = 9;

            ItemSource = new DataTable();
            ItemSource.DefaultView.AllowEdit = true;
            ItemSource.DefaultView.AllowNew = true;
            ItemSource.DefaultView.AllowDelete = true;

            ItemSource.Columns.Add("Delay (Frames)");
            ItemSource.Columns.Add("Shortcut");
            ItemSource.Columns.Add("Value");

            for(int i = 0; i < args; i++)
            {
                ItemSource.Columns.Add(string.Format("Key {0}", i));
                ItemSource.Columns.Add(string.Format("Value {0}", i));
            }

            ItemSource.Columns.Add("Select");

            // Rows are filled before the grid is bound, and ResetDataGrid also clears both stacks
            // and takes the first undo snapshot.
            ResetDataGrid();
            this.MacroDataGrid.ItemsSource = ItemSource.DefaultView;
            // A committed row edit applies the changes straight away.
            MacroDataGrid.RowEditEnding += OnDataGridRowEditEnding;
        }

        /// <summary>
        /// Pushes a snapshot of every row as plain strings and drops the redo history, since
        /// redoing past a new edit would no longer match the table.
        /// </summary>
        private void SaveUndo()
        {
            redoStack = new Stack<List<List<string>>>();

            List<List<string>> saveList = new List<List<string>>();

            foreach(DataRow row in ItemSource.Rows)
            {
                List<string> rowList = new List<string>();

                // DBNull, null, empty and non-string values all become "", so a snapshot never
                // distinguishes an empty cell from a missing one.
                foreach(Object item in row.ItemArray)
                    if(item == null || item.GetType() == typeof(System.DBNull))
                        rowList.Add("");
                    else if(item.GetType() == typeof(String))
                    {
                        string itemString = item as string;
                        if(String.IsNullOrEmpty(itemString))
                            rowList.Add("");
                        else
                            rowList.Add(itemString);
                    }
                    else
                        rowList.Add("");

                saveList.Add(rowList);
            }

            undoStack.Push(saveList);
        }

        private void Undo()
        {
            // Count below 2 means only the current state is stored. For example, after
            // ResetDataGrid the stack holds one snapshot, so undo does nothing until an edit
            // pushes a second; with snapshots A then B, undo moves B to redo and shows A.
            if(itemsSerializing || undoStack.Count < 2)
                return;
            else
                itemsSerializing = true;

            // The state being left goes to the redo stack, and the one below it, which stays on
            // the undo stack as the new current state, is read with Peek.
            redoStack.Push(undoStack.Pop());

            List<List<string>> currentList = undoStack.Peek();

            UpdateGridFromList(currentList);

            CompleteOperation();
        }

        /// <summary>
        /// Redo takes the most recently undone snapshot, shows it and pushes it back so it becomes
        /// the current state again.
        /// </summary>
        private void Redo()
        {
            if(itemsSerializing || redoStack.Count < 1)
                return;
            else
                itemsSerializing = true;

            List<List<string>> currentList = redoStack.Pop();

            UpdateGridFromList(currentList);

            undoStack.Push(currentList);

            CompleteOperation();
        }

        /// <summary>
        /// Recording flag for the window, default false; it is set true when recording starts and
        /// false whenever ConfigurationManager.Stop is called here.
        /// </summary>
        public static readonly DependencyProperty IsRecordingPropProperty =
         DependencyProperty.Register("IsRecordingProp", typeof(bool), typeof(MacroEditor),
             new PropertyMetadata(false));

        public bool IsRecordingProp
        {
            get { return (bool)GetValue(IsRecordingPropProperty); }
            set { SetValue(IsRecordingPropProperty, value); }
        }

        /// <summary>
        /// Resizes the table to the snapshot's row count, then copies the snapshot strings into it
        /// cell by cell.
        /// </summary>
        private void UpdateGridFromList(List<List<string>> currentList)
        {
            // Grows the table by appending rows until its count matches the snapshot.
            while(ItemSource.Rows.Count < currentList.Count)
                ItemSource.Rows.Add(new object[] { ItemSource.NewRow(), 1 });

            // Trailing rows beyond the snapshot are removed from the end.
            while(ItemSource.Rows.Count > currentList.Count)
                ItemSource.Rows.RemoveAt(ItemSource.Rows.Count - 1);

            for(int i = 0; i < currentList.Count; i++)
            {
                List<string> list = currentList[i];
                DataRow row = ItemSource.Rows[i];

                // A row whose column count differs from the snapshot stops the restore: the flag
                // is cleared and the method returns, leaving the rest of the rows as they were.
                if(row.ItemArray.Length != list.Count)
                {
                    if(ItemSource.Rows.Count == 0)
                        ItemSource.Rows.InsertAt(ItemSource.NewRow(), 1);

                    itemsSerializing = false;
                    // column deleted
                    return;
                }
                else
                {
                    for(int j = 0; j < row.ItemArray.Length; j++)
                        row[j] = list[j];
                }
            }

            // An empty snapshot still leaves one blank row in the table; InsertAt with a position
            // past the end appends.
            if(ItemSource.Rows.Count == 0)
                ItemSource.Rows.InsertAt(ItemSource.NewRow(), 1);
        }

        /// <summary>
        /// Ends an undo or redo: the flag is cleared, Apply is enabled, and Controller.Commands is
        /// rebuilt from the restored table, keeping only rows with the select flag set.
        /// </summary>
        private void CompleteOperation()
        {
            itemsSerializing = false;
            Controller.IsApplyEnabled = true;

            UpdateCommandsFromData();
        }

        /// <summary>
        /// Rebuilds the table from Controller.Commands and starts a fresh undo history whose only
        /// entry is the rebuilt table.
        /// </summary>
        private void ResetDataGrid()
        {
            // Rows.Clear and Rows.Add below do not reach OnCommandsCollectionChanged, but the flag
            // also keeps undo and redo from running mid-rebuild.
            itemsSerializing = true;

            undoStack = new Stack<List<List<string>>>();
            redoStack = new Stack<List<List<string>>>();

            // Absolute time code of the previous command, so each row shows the gap since that
            // command rather than an absolute time.
            double lastTime = 0;
            ItemSource.Rows.Clear();

            foreach(ShortcutEntry command in Controller.Commands)
            {
                // An entry with an empty key ends the whole method at once, so later entries, the
                // blank-row fallback and the undo snapshot are skipped.
                if(String.IsNullOrEmpty(command.Key))
                    return;

                // Example: time codes 0, 30 and 45 give delay cells "", "30" and "15", because a
                // zero gap is written as an empty cell.
                DataRow row = GetDataRowFromItem(command, lastTime);
                ItemSource.Rows.Add(row);
                // The absolute value is used, matching the Math.Abs applied to the time code
                // inside GetDataRowFromItem.
                lastTime = Math.Abs(command.TimeCode);
            }

            // The table always keeps at least one row.
            if (ItemSource.Rows.Count == 0)
                ItemSource.Rows.Add(ItemSource.NewRow());

            itemsSerializing = false;
            // This first snapshot is the base state that Undo returns to.
            SaveUndo();
        }

        /// <summary>
        /// Returns the largest time code in Controller.Commands, or 0 when the list is empty or
        /// every time code is zero or negative.
        /// </summary>
        private double GetTotalTime()
        {
            double totalTime = 0;

            for(int i = Controller.Commands.Count - 1; i >= 0; i--)
            {
                ShortcutEntry command = Controller.Commands[i];

                if(command.TimeCode > totalTime)
                    totalTime = command.TimeCode;
            }

            return totalTime;
        }

        /// <summary>
        /// Rebuilds Controller.Commands from the table. Delays add up into absolute time codes;
        /// rows with an empty key are skipped, and unless save_line is true so are rows whose
        /// select cell reads "False".
        /// </summary>
        private void UpdateCommandsFromData(bool save_line = false)
        {
            itemsSerializing = true;

            // Clearing and refilling Commands raises collection changes, which
            // OnCommandsCollectionChanged ignores while itemsSerializing is set.
            Controller.Commands.Clear();

            double lastTotalTime = 0;

            for(int i = 0; i < ItemSource.Rows.Count; i++)
            {
                double delay = 0;
                int index = 0;
                var rowArray = ItemSource.Rows[i].ItemArray;

                ShortcutEntry newEntry = new ShortcutEntry();
                
                // Only the exact text "False" unselects a row; a DBNull cell turns into "", so a
                // newly added row counts as selected.
                newEntry.IsSelected = rowArray[21].ToString() != bool.FalseString;

                // An unselected row is skipped before its delay is read, so its delay does not add
                // to later time codes.
                if(newEntry.IsSelected || save_line)
                {
                    // An empty or DBNull delay is parsed as "0".
                    FixedConvert.ToDoubleTry(rowArray[index] != null && rowArray[index].GetType() != typeof(System.DBNull) ? rowArray[index].ToString() : "0", ref delay);

                    // Time codes accumulate: delays "", "30" and "15" give 0, 30 and 45. The total
                    // is updated before the key check, so a row with no key still shifts the rows
                    // after it.
                    newEntry.TimeCode = delay + lastTotalTime;
                    lastTotalTime = newEntry.TimeCode;
                    index++;
                    newEntry.Key = rowArray[index] != null && rowArray[index].GetType() != typeof(System.DBNull) ? rowArray[index].ToString().Trim(' ') : string.Empty;
                    index++;

                    // A row with no shortcut key produces no command.
                    if(String.IsNullOrEmpty(newEntry.Key))
                        continue;

                    newEntry.Value = rowArray[index] != null && rowArray[index].GetType() != typeof(System.DBNull) ? rowArray[index].ToString() : string.Empty;
                    index++;

                    // Reads the pairs at columns 3–4 through 19–20, which is nine pairs; column 21
                    // is never read here. Every pair is added, including ones whose key is empty.
                    while(index < rowArray.Length - 2)
                    {
                        string key = rowArray[index] != null && rowArray[index].GetType() != typeof(System.DBNull) ? rowArray[index].ToString().Trim(' ') : string.Empty;
                        string value = rowArray[index + 1] != null && rowArray[index + 1].GetType() != typeof(System.DBNull) ? rowArray[index + 1].ToString() : string.Empty;

                        newEntry.EntryCollection.Add(new ShortcutArg(key, value));
                        index += 2;
                    }


                    Controller.Commands.Add(newEntry);
                }
            }

            itemsSerializing = false;
        }

        /// <summary>
        /// Builds one table row for a command, writing the delay relative to lastTime, the trimmed
        /// key, the value, up to nine argument pairs and the select flag. It is used when the table
        /// is rebuilt and when single commands are added.
        /// </summary>
        private DataRow GetDataRowFromItem(ShortcutEntry command, double lastTime)
        {
            int index = 0;
            string shortcutString = "invalid shortcut";
            DataRow newRow = ItemSource.NewRow();

            string delayString = string.Empty;
            // Example: a time code of -50 after a previous time of 20 gives 50 - 20 = 30.
            double newDelay = Math.Abs(command.TimeCode) - lastTime;            // frame

            // A gap of exactly zero leaves the delay cell empty, and a negative gap is written as
            // zero.
            if(newDelay != 0)
            {
                newDelay = newDelay <= 0 ? 0 : newDelay;
                // Rounded to two decimals with midpoint away from zero, so 0.125 becomes 0.13.
                delayString = FixedConvert.ToString(Math.Round(newDelay, 2, MidpointRounding.AwayFromZero));
            }

            if(!String.IsNullOrEmpty(command.Key))
                shortcutString = command.Key.Trim(' ');             // shouldn't happen, just in case

            // A table with fewer than three columns gets the blank row back unfilled.
            if(newRow == null || newRow.ItemArray.Length < 3) // may get called for dummy data
                return newRow;

            newRow[index++] = delayString;
            newRow[index++] = shortcutString.Trim(' ');
            newRow[index++] = command.Value;

            // Extra arguments are dropped once columns 3 to 20 are full, so a command keeps at
            // most nine pairs in the grid.
            if(command.EntryCollection.Count != 0)
            {
                foreach(ShortcutArg arg in command.EntryCollection)
                {
                    if(index < newRow.ItemArray.Length - 2)
                    {
                        newRow[index++] = arg.Key.Trim(' ');
                        newRow[index++] = arg.Value;
                    }
                }
            }

            // Written as bool.ToString(), so UpdateCommandsFromData later sees "True" or "False".
            newRow[21] = command.IsSelected.ToString();
            return newRow;
        }

        /// <summary>
        /// One-time setup that runs on the first Loaded event: it hooks controller and transport
        /// events, builds the table and restores the saved window placement.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Detaching first keeps a second Loaded event from subscribing every handler again.
            Loaded -= OnLoaded;

            IsVisibleChanged += OnIsVisibleChanged;
            Controller.Commands.CollectionChanged += OnCommandsCollectionChanged;

            TransportControls.PlayClicked += OnPlayClicked;
            TransportControls.StopClicked += OnStopClicked;
            TransportControls.RecordClicked += OnRecordButtonClicked;

            TransportControls.Loop_Toggle_Button.Focusable = true;
            TransportControls.Play_Toggle_Button.Focusable = true;
            TransportControls.Stop_Toggle_Button.Focusable = true;
            TransportControls.Rec_Toggle_Button.Focusable = true;

            MacroDataGrid.ContextMenuOpening += OnDataGridContextMenuOpening;

            // The table must exist before the cell-edit handler is attached and before any
            // collection change can add rows to it.
            CreateDataTable();
            MacroDataGrid.CellEditEnding += OnDataGridCellEditEnding;

            // Restores size and position from the session settings written by Serialize.
            Deserialize(SessionHandler.GetSessionHandler());

            // These three handlers share one rule: the grid takes mouse input only while nothing
            // is playing or recording and the transport control itself is hit-test visible.
            Controller.IsPlayingChanged += OnControllerIsPlayingChanged;
            Controller.IsRecordingChanged += OnControllerIsRecordingChanged;
            Controller.TransportControl.HitTestVisibilityChanged += OnHitTestVisibilityChanged;
        }

        /// <summary>
        /// Stores the window geometry under the "CommandEditor_Settings" group; it is called each
        /// time the window is hidden through OnCancelButtonClicked.
        /// </summary>
        public void Serialize(SessionHandler session)
        {
            if(session == null)
            {
                return;
            }

            session.SetAttribute("WindowTop", FixedConvert.ToString(this.Top), "CommandEditor_Settings");
            session.SetAttribute("WindowLeft", FixedConvert.ToString(this.Left), "CommandEditor_Settings");
            session.SetAttribute("WindowWidth", FixedConvert.ToString(this.Width), "CommandEditor_Settings");
            session.SetAttribute("WindowHeight", FixedConvert.ToString(this.Height), "CommandEditor_Settings");
        }

        /// <summary>
        /// Restores the window geometry; if any of the four saved values is missing it centers the
        /// default 875 by 577 size instead, and saved values are clamped to the primary display.
        /// </summary>
        public void Deserialize(SessionHandler session)
        {
            if(session == null || DisplayManager.PrimaryDisplay == null)
            {
                return;
            }

            base.WindowStartupLocation = WindowStartupLocation.Manual;
            System.Drawing.Rectangle displayArea = DisplayManager.PrimaryDisplay.CurrentDisplayMode.Bounds;

            double windowTop = 0;
            double windowLeft = 0;
            // Default size used when no complete geometry has been saved.
            double windowWidth = 875;
            double windowHeight = 577;

            string windowTopString = session.GetAttribute("WindowTop", "CommandEditor_Settings");
            string windowLeftString = session.GetAttribute("WindowLeft", "CommandEditor_Settings");
            string windowWidthString = session.GetAttribute("WindowWidth", "CommandEditor_Settings");
            string windowHeightString = session.GetAttribute("WindowHeight", "CommandEditor_Settings");

            if(string.IsNullOrEmpty(windowTopString) || string.IsNullOrEmpty(windowLeftString) || string.IsNullOrEmpty(windowWidthString) || string.IsNullOrEmpty(windowHeightString))
            {
                // Example: on a 1920 by 1080 display at the origin, top = (1080 - 577) / 2 = 251.5
                // and left = (1920 - 875) / 2 = 522.5.
                windowTop = (displayArea.Top + displayArea.Height - windowHeight) / 2;
                windowLeft = (displayArea.Left + displayArea.Width - windowWidth) / 2;
            }
            else
            {
                // Position is at least 0; width is at least 480 and height at least 488, and
                // neither may exceed the display size.
                windowTop = Math.Max(0, FixedConvert.ToDouble(windowTopString));
                windowLeft = Math.Max(0, FixedConvert.ToDouble(windowLeftString));
                windowWidth = Math.Max(480, FixedConvert.ToDouble(windowWidthString));
                windowWidth = Math.Min(windowWidth, displayArea.Width);
                windowHeight = Math.Max(488, FixedConvert.ToDouble(windowHeightString));
                windowHeight = Math.Min(windowHeight, displayArea.Height);

                // Check to see if the window will fit vertically if its height increases
                if(windowHeight + windowTop > displayArea.Height)
                {
                    // Example: a saved top of 900 with height 600 overflows 1080, so the window is
                    // recentred to top = (1080 - 600) / 2 = 240.
                    windowTop = Math.Max(0, (displayArea.Top + displayArea.Height - windowHeight) / 2);
                }
                    
                // Check to see if the window will fit horizontally if its width increases
                if(windowWidth + windowLeft > displayArea.Width)
                {
                    // The same recentring is applied horizontally when the left edge plus width
                    // exceeds the display width.
                    windowLeft = Math.Max(0, (displayArea.Left + displayArea.Width - windowWidth) / 2);
                }
            }
        
            this.Top = windowTop;
            this.Left = windowLeft;
            this.Width = windowWidth;
            this.Height = windowHeight;
        }

        /// <summary>
        /// Handles the record button by reading the recording state the transport controller
        /// reports. If it reports recording, recording is started; otherwise recording is stopped
        /// and the changes are applied.
        /// </summary>
        private void OnRecordButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The event is always marked cancelled.
            e.Cancel = true;

            if(ConfigurationManager.TransportController.IsRecording)
            {
                ConfigurationManager.Record(true);
                IsRecordingProp = true;
            }
            else
            {
                ConfigurationManager.Stop();
                IsRecordingProp = false;
                // Stopping from this button applies the table straight away.
                this.OnApplyButtonClicked(this, null);
            }
        }

        void OnRedoMenuItemClicked(object sender, RoutedEventArgs e)
        {
            Redo();
        }

        void OnUndoMenuItemClicked(object sender, RoutedEventArgs e)
        {
            Undo();
        }

        void OnTransportControlLoaded(object sender, RoutedEventArgs e)
        {
            ConfigurationManager.UpdateTransportControls();
        }

        /// <summary>
        /// Shift+Enter inserts a line break at the caret instead of ending the edit; any other
        /// Enter is left to normal handling.
        /// </summary>
        void OnValueKeyDown(object sender, KeyEventArgs e)
        {
            TextBox box = sender as TextBox;
            if(box == null)
                return;

            if(e.Key == Key.Return || e.Key == Key.Enter)
            {
                // Only Shift on its own qualifies, so Ctrl+Shift+Enter is not turned into a line
                // break.
                if(Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    int index = box.CaretIndex;
                    box.Text = box.Text.Insert(index, Environment.NewLine);
                    box.CaretIndex = index + Environment.NewLine.Length;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Window-wide shortcut handling. Text editing keys are handled first, and recording
        /// keystrokes are passed to the input handler. Delete, Backspace and Escape act on the grid
        /// or window, and Control combinations map to the cut, copy, paste, insert, undo and redo
        /// actions.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // if we're in a text box, let it handle its own keystrokes
            if(Keyboard.FocusedElement != null && Keyboard.FocusedElement.GetType() != null)
            {
                // The type test is exact, so only plain TextBox or TextBlock focus counts. In that
                // case Tab commits, Escape cancels the cell edit, Enter applies, and every other
                // key returns before the grid shortcuts below.
                if(Keyboard.FocusedElement.GetType() == typeof(TextBox) || Keyboard.FocusedElement.GetType() == typeof(TextBlock))
                {
                    switch(e.Key)
                    {
                        case Key.Tab: // commit changes
                            this.MacroDataGrid.CommitEdit();
                            return;
                        case Key.Escape: // cancel editing of this cell
                            this.MacroDataGrid.CancelEdit();
                            return;
                        case Key.Enter: // apply
                            this.OnApplyButtonClicked(this, null);
                            return;
                    }

                    return;
                }
            }

            // While a macro or a gesture is being recorded, every key press is also passed on to
            // the input handler.
            if(Controller.TransportControl.IsRecording || Controller.TransportControl.IsRecordingPrimaryGesture || Controller.TransportControl.IsRecordingSecondaryGesture)
                Macros.InputHandler.ProcessKeyCombo(e);

            // For this key code the real key is read from SystemKey; Alt+Space, or F10 with any
            // modifiers, is marked handled so it goes no further.
            if((int)e.Key == 156)
            {
                ModifierKeys mods = Keyboard.Modifiers;
                Key key = e.SystemKey;
                if((mods == ModifierKeys.Alt && key == Key.Space) || key == Key.F10)
                    e.Handled = true;
            }

            // Delete and Backspace clear the selected cells and then apply at once, even when no
            // table exists yet.
            if(e.Key == Key.Delete || e.Key == Key.Back)
            {
                if(ItemSource != null)
                {
                    DeleteSelected();
                }

                // Only Backspace is marked handled; Delete keeps routing.
                e.Handled = e.Key == Key.Back;
                this.OnApplyButtonClicked(this, null);
                return;
            }
            else if(e.Key == Key.Escape)
            {
                // Escape outside a text box discards the unapplied edits and hides the window.
                this.OnCancelButtonClicked(this, e);
                e.Handled = true;
            }

            // A bitmask test, so Ctrl together with Shift or Alt still reaches the letter
            // shortcuts.
            if(((int)Keyboard.Modifiers & (int)ModifierKeys.Control) != (int)ModifierKeys.Control)
                return;

            if(e.Key == Key.X)
            {
                this.OnCutMenuItemClicked(this, new RoutedEventArgs());
                return;
            }
            else if(e.Key == Key.C)
            {
                this.OnCopyMenuItemClicked(this, new RoutedEventArgs());
                return;
            }
            else if(e.Key == Key.V)
            {
                // Ctrl+Shift+V inserts new rows before pasting; plain Ctrl+V overwrites cells in
                // place.
                if(((int)Keyboard.Modifiers & (int)ModifierKeys.Shift) == (int)ModifierKeys.Shift)
                    this.OnInsertPasteMenuItemClicked(this, new RoutedEventArgs());
                else
                    this.OnPasteMenuItemClicked(this, new RoutedEventArgs());
                return;
            }
            else if (e.Key == Key.I)
            {
                this.OnInsertMenuItemClicked(this, new RoutedEventArgs());
                return;
            }
            else if(e.Key == Key.Z)
            {
                this.OnUndoMenuItemClicked(this, new RoutedEventArgs());
                return;
            }
            else if(e.Key == Key.Y)
            {
                this.OnRedoMenuItemClicked(this, new RoutedEventArgs());
                return;
            }
        }

        /// <summary>
        /// Clears the value behind every selected cell rather than removing rows, then takes one
        /// undo snapshot. Apply is enabled even when nothing is selected.
        /// </summary>
        private void DeleteSelected()
        {
            Controller.IsApplyEnabled = true;

            if(MacroDataGrid.SelectedCells.Count > 0)
            {
                itemsSerializing = true;

                // Cells that are invalid or not backed by a DataRowView, such as a placeholder
                // row, are skipped.
                foreach(DataGridCellInfo cell in MacroDataGrid.SelectedCells)
                    if(cell.IsValid && cell.Item is DataRowView)
                    {
                        DataRow row = ((DataRowView)cell.Item).Row;
                        int indexRow = ItemSource.Rows.IndexOf(row);

                        int columnIndex = cell.Column.DisplayIndex;

                        if(indexRow >= 0 && columnIndex >= 0 && ItemSource.Rows.Count > indexRow && ItemSource.Columns.Count > columnIndex)
                        {
                            // Table column = display index - 1, clamped at 0. For example, display
                            // index 3 clears table column 2 ("Value"), while display indexes 0 and
                            // 1 both clear the delay column.
                            int index = columnIndex - 1 < 0 ? 0 : columnIndex - 1;
                            ItemSource.Rows[indexRow][index] = string.Empty;
                            MacroDataGrid.UpdateLayout();
                        }
                    }

                itemsSerializing = false;
                // One snapshot covers all cleared cells, so a single undo restores them together.
                SaveUndo();
            }
        }

        void OnApplyButtonClicked(object sender, RoutedEventArgs e)
        {
            ApplyChanges();
        }

        /// <summary>
        /// Writes the edited commands to Controller.Reference as fresh copies. The grid content is
        /// used when Apply is enabled or OK is in progress; otherwise the original commands are
        /// used. Afterwards it refreshes the transport controls and saves the configuration.
        /// </summary>
        private void ApplyChanges()
        {
            var control = Controller.TransportControl;

            // Playback or recording is stopped first so the reference list is not changing while
            // it is replaced.
            if(control.IsRecording || control.IsPlaying)
            {
                ConfigurationManager.Stop();
                IsRecordingProp = false;
            }

            // shallow copy the original command items
            ObservableCollection<ShortcutEntry> newData = new ObservableCollection<ShortcutEntry>(Controller.OriginalCommands);

            // The copy of the originals was taken just above, before they can be cleared below, so
            // it still holds them. The reference list is rewritten between
            // DereferenceCollectionChange and ReferenceCollectionChange.
            Controller.DereferenceCollectionChange();
            Controller.Reference.Commands.Clear();

            // For OK the originals are cleared here and refilled below with the same entries
            // written to the reference list.
            if(UpdateOriginals)
                Controller.OriginalCommands.Clear();

            // if we need to update the output
            if(Controller.IsApplyEnabled || UpdateOriginals)
            {
                // save_line true keeps rows whose select cell reads "False", so unselected
                // commands are kept too and are carried over with IsEnabled false.
                UpdateCommandsFromData(true);
                newData = Controller.Commands;
            }

            // Each command is copied into a new entry with trimmed keys, so later grid edits do
            // not change the applied objects.
            foreach(ShortcutEntry command in newData)
            {
                ShortcutEntry entry = new ShortcutEntry();
                entry.Key = command.Key.Trim(' ');
                entry.Value = command.Value;
                entry.TimeCode = command.TimeCode;
                // The select flag becomes both the enabled and the selected state of the applied
                // entry.
                entry.IsEnabled = command.IsSelected;
                entry.IsSelected = command.IsSelected;

                foreach(ShortcutArg arg in command.EntryCollection)
                {
                    ShortcutArg newArg = new ShortcutArg(arg.Key.Trim(' '), arg.Value);
                    entry.EntryCollection.Add(newArg);
                }

                // Entries whose trimmed key is empty are not applied.
                if(String.IsNullOrEmpty(entry.Key))
                    continue;

                if(UpdateOriginals)
                    Controller.OriginalCommands.Add(entry);

                Controller.Reference.Commands.Add(entry);
            }

            // Apply is disabled again until the next edit enables it.
            Controller.IsApplyEnabled = false;

            ConfigurationManager.UpdateTransportControls();
            ConfigurationManager.Save();
            Controller.ReferenceCollectionChange();

            // Resetting here means only the OK path that set the flag replaces the originals.
            UpdateOriginals = false;
        }

        /// <summary>
        /// Discards unapplied edits: the reference list is refilled with the original command
        /// objects themselves, then the window is hidden and its geometry saved.
        /// </summary>
        void OnCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            var control = Controller.TransportControl;
            
            if(control.IsRecording || control.IsPlaying)
            {
                ConfigurationManager.Stop();
                IsRecordingProp = false;
            }

            Controller.DereferenceCollectionChange();
            Controller.Reference.Commands.Clear();

            // The original instances are added back directly, not copies.
            foreach(ShortcutEntry command in Controller.OriginalCommands)
                Controller.Reference.Commands.Add(command);

            Controller.ReferenceCollectionChange();

            Controller.IsApplyEnabled = false;
            // Collapsing the window raises IsVisibleChanged, which detaches the command collection
            // handler.
            Visibility = Visibility.Collapsed;

            Serialize(SessionHandler.GetSessionHandler());
            ConfigurationManager.UpdateTransportControls();
        }

        /// <summary>
        /// OK applies with UpdateOriginals set, so the originals are replaced, and then goes
        /// through the cancel path, which hides the window. The order matters: the cancel path
        /// restores from the originals, which by then hold the applied entries.
        /// </summary>
        void OnOKButtonClicked(object sender, RoutedEventArgs e)
        {
            UpdateOriginals = true;
            OnApplyButtonClicked(this, e);
            OnCancelButtonClicked(this, e);
            e.Handled = true;
        }

        void OnCloseButtonClicked(object sender, RoutedEventArgs e)
        {
            OnCancelButtonClicked(this, e);
            e.Handled = true;
        }

        /// <summary>
        /// Starting to edit a text cell enables Apply before any value changes.
        /// </summary>
        void OnPreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            if(e.EditingElement is TextBox)
                Controller.IsApplyEnabled = true;
        }

        /// <summary>
        /// Mirrors outside changes to Controller.Commands into the table. Ignored while
        /// itemsSerializing is set, since this window's own rebuilds of Commands would otherwise
        /// add rows twice.
        /// </summary>
        void OnCommandsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if(itemsSerializing)
                return;

            if(e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach(object newItem in e.NewItems)
                {
                    if(newItem is ShortcutEntry)
                    {
                        ShortcutEntry entry = (ShortcutEntry)newItem;

                        if(String.IsNullOrEmpty(entry.Key))
                            continue;

                        double newTimeCode = entry.TimeCode;
                        int newIndex = Controller.Commands.IndexOf(entry);

                        // The delay base is the previous command's time code. For example, if the
                        // previous entry is at 40 and the new one at 55, the row shows a delay of
                        // 15.
                        if(newIndex >= 1)
                            newTimeCode = Controller.Commands[newIndex - 1].TimeCode;

                        newTimeCode = newTimeCode <= 0 ? 0 : newTimeCode;

                        DataRow dataRow = GetDataRowFromItem(entry, newTimeCode);

                        // The row is added later on the dispatcher, then selected, scrolled into
                        // view and snapshotted.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ItemSource.Rows.Add(dataRow);
                            MacroDataGrid.SelectedIndex = ItemSource.Rows.IndexOf(dataRow);
                            MacroDataGrid.ScrollIntoView(MacroDataGrid.SelectedItem);
                            Controller.IsApplyEnabled = true;
                            this.SaveUndo();
                        }));
                    }
                }
            }
            else
            {
                // Any other action (remove, replace, reset or move) rebuilds the whole table from
                // Commands, which clears the rows first.
                ItemSource.Clear();
                foreach(ShortcutEntry command in Controller.Commands)
                {
                    double lastTime = 0;

                    if(ItemSource.Rows.Count != 0)
                    {
                        // Finds the largest time code among the other commands. For example, if
                        // others reach 40 and this command is at 10, its time code becomes 50 so
                        // it lands after them. The first command of the rebuild is forced to 0.
                        for(int index = Controller.Commands.Count - 1; index >= 0; index--)
                        {
                            ShortcutEntry entry = Controller.Commands[index];
                            if(entry != command)
                            {
                                if(entry.TimeCode > lastTime)
                                    lastTime = entry.TimeCode;
                            }
                        }

                        // new entry placed before existing entries
                        if(command.TimeCode < lastTime)
                            command.TimeCode = command.TimeCode + lastTime;
                    }
                    else
                        command.TimeCode = 0;
                    

                    if(String.IsNullOrEmpty(command.Key))
                        continue;

                    DataRow row = GetDataRowFromItem(command, lastTime);
                    // Insert position is one past the selected row. With no selected cells it is
                    // Count + 2, which InsertAt treats as an append; with SelectedIndex 2 the row
                    // goes to index 3.
                    int prev = MacroDataGrid.SelectedIndex;

                    if(MacroDataGrid.SelectedCells != null && MacroDataGrid.SelectedCells.Count == 0)
                        prev = ItemSource.Rows.Count + 1;

                    prev++;

                    ItemSource.Rows.InsertAt(row, prev);
                    MacroDataGrid.SelectedIndex = ItemSource.Rows.IndexOf(row);
                    MacroDataGrid.ScrollIntoView(MacroDataGrid.SelectedItem);
                    Controller.IsApplyEnabled = true;
                    this.SaveUndo();
                }
            }
        }

        /// <summary>
        /// Showing the window rebuilds the table from Commands and disables Apply; hiding it stops
        /// mirroring command changes into the table.
        /// </summary>
        void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(Visibility == Visibility.Visible)
            {
                ResetDataGrid();
                Controller.IsApplyEnabled = false;
                // Removing before adding keeps the handler from being attached twice.
                Controller.Commands.CollectionChanged -= OnCommandsCollectionChanged;
                Controller.Commands.CollectionChanged += OnCommandsCollectionChanged;
            }
            else
            {
                Controller.Commands.CollectionChanged -= OnCommandsCollectionChanged;
            }
        }

        /// <summary>
        /// Committing a row applies the whole table immediately, so the reference list follows grid
        /// edits without pressing Apply.
        /// </summary>
        void OnDataGridRowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            if(e.EditAction == DataGridEditAction.Commit) // row is committed
            {
                Controller.IsApplyEnabled = true;
                OnApplyButtonClicked(this, null);
            }
        }

        /// <summary>
        /// Takes one undo snapshot once a binding update arrives for the item whose cell edit just
        /// ended, then forgets that item so later updates do not snapshot again.
        /// </summary>
        void OnDataGridTargetUpdated(object sender, DataTransferEventArgs e)
        {
            DataGrid data = sender as DataGrid;
            if(data == null || currentEditCell == null)
                return;

            if(currentEditCell == data.CurrentItem)
            {
                currentEditCell = null;

                if(!itemsSerializing)
                    SaveUndo();
            }
        }

        /// <summary>
        /// Remembers the edited item for OnDataGridTargetUpdated and applies the table when the
        /// edit is committed.
        /// </summary>
        void OnDataGridCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if(sender is DataGrid)
            {
                DataGrid data = sender as DataGrid;
                currentEditCell = data.CurrentItem;

                if(e.EditAction == DataGridEditAction.Commit) // row is committed
                {
                    Controller.IsApplyEnabled = true;
                    OnApplyButtonClicked(this, null);
                }
            }
        }

        /// <summary>
        /// Enables Cut and Copy only with a cell selection and the paste items only when the
        /// clipboard has text, then opens the menu itself and marks the event handled.
        /// </summary>
        void OnDataGridContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            CutMenuItem.IsEnabled = CopyMenuItem.IsEnabled = (this.MacroDataGrid.SelectedCells.Count > 0);
            PasteMenuItem.IsEnabled = Clipboard.ContainsText();
            InsertPasteMenuItem.IsEnabled = Clipboard.ContainsText();

            // The null-conditional guards against a grid without a context menu.
            if(this.MacroDataGrid?.ContextMenu != null)
                this.MacroDataGrid.ContextMenu.IsOpen = true;

            e.Handled = true;
        }

        /// <summary>
        /// Playback and recording both lock the grid against mouse input.
        /// </summary>
        private void OnControllerIsPlayingChanged(object sender, EventArgs e)
        {
            MacroDataGrid.IsHitTestVisible = !Controller.Reference.IsPlaying && !Controller.Reference.IsRecording && Controller.TransportControl.IsHitTestVisible;
        }

        private void OnControllerIsRecordingChanged(object sender, EventArgs e)
        {
            MacroDataGrid.IsHitTestVisible = !Controller.Reference.IsPlaying && !Controller.Reference.IsRecording && Controller.TransportControl.IsHitTestVisible;
        }

        private void OnHitTestVisibilityChanged(object sender, EventArgs e)
        {
            // Deferred to the dispatcher, so the grid reads the transport control's visibility
            // after the current change has run.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                MacroDataGrid.IsHitTestVisible = !Controller.Reference.IsPlaying && !Controller.Reference.IsRecording && Controller.TransportControl.IsHitTestVisible;
            }));
        }

        /// <summary>
        /// Copies the selection to the clipboard without headers, clears or removes it through the
        /// delete handler, then snapshots and enables Apply.
        /// </summary>
        void OnCutMenuItemClicked(object sender, RoutedEventArgs e)
        {
            MacroDataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.ExcludeHeader;
            // Any exception from the copy is swallowed so the delete still runs.
            try
            {
                ApplicationCommands.Copy.Execute(null, MacroDataGrid);
            }
            catch
            {
            }
            OnDeleteMenuItemClicked(sender, e);
            SaveUndo();
            Controller.IsApplyEnabled = true;
            // Called from the key handler with a bare RoutedEventArgs whose RoutedEvent is null;
            // Handled is set only for real routed events.
            if(e.RoutedEvent != null)
                e.Handled = true;
        }

        void OnCopyMenuItemClicked(object sender, RoutedEventArgs e)
        {
            MacroDataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.ExcludeHeader;
            try
            {
                ApplicationCommands.Copy.Execute(null, MacroDataGrid);
            }
            catch
            {
            }

            if(e.RoutedEvent != null)
                e.Handled = true;
        }

        /// <summary>
        /// Returns the cell at a column position in a realized row, or null. It applies the row
        /// template when the cell presenter is not yet in the visual tree, and scrolls the column
        /// into view when the cell container is virtualized.
        /// </summary>
        public static DataGridCell GetCell(DataGrid dataGrid, DataGridRow rowContainer, int column)
        {
            if(rowContainer != null)
            {
                DataGridCellsPresenter presenter = WpfUtilities.FindVisualChild<DataGridCellsPresenter>(rowContainer);

                if(presenter == null)
                {
                    // A row that has not been templated yet has no presenter until ApplyTemplate
                    // runs.
                    rowContainer.ApplyTemplate();
                    presenter = WpfUtilities.FindVisualChild<DataGridCellsPresenter>(rowContainer);
                }
                if(presenter != null)
                {
                    DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    if(cell == null)
                    {
                        // Scrolling realizes the cell container so the second lookup can find it.
                        dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                        cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    }
                    return cell;
                }
            }
            return null;
        }

        /// <summary>
        /// Overwrites cells starting at the top-left of the selection, taken as the lowest row
        /// index and lowest display column of any selected cell, or 0,0 with no selection. Rows are
        /// added when the clipboard needs more of them.
        /// </summary>
        void OnPasteMenuItemClicked(object sender, RoutedEventArgs e)
        {
            List<string[]> data = MacroClipboardHelper.ParseClipboardData();
            if(data == null)
            {
                if(e.RoutedEvent != null)
                    e.Handled = true;
                return;
            }

            // Starting from Count acts as "no selection found" and is mapped back to 0 below.
            int minColumn = MacroDataGrid.Columns.Count;
            int minRow = MacroDataGrid.Items.Count;

            foreach(DataGridCellInfo cell in MacroDataGrid.SelectedCells)
            {
                if(cell.Column != null && cell.Item != null)
                {
                    int index = MacroDataGrid.Items.IndexOf(cell.Item);

                    if(index < minRow)
                        minRow = index;

                    if(cell.Column.DisplayIndex < minColumn)
                        minColumn = cell.Column.DisplayIndex;
                }
            }

            if(minColumn == MacroDataGrid.Columns.Count)
                minColumn = 0;

            if(minRow == MacroDataGrid.Items.Count)
                minRow = 0;

            int minRowIndex = Math.Max(0, minRow);
            int maxRowIndex = MacroDataGrid.Items.Count - 1;

            // Example: five items, selection at row 1 and three clipboard lines gives maxRowIndex
            // 4, which already equals 1 + 3, so no rows are added and rows 1 to 3 are pasted.
            if(data.Count > 1)
            {
                while(maxRowIndex < minRowIndex + data.Count)
                {
                    ItemSource.Rows.Add(ItemSource.NewRow());
                    maxRowIndex = MacroDataGrid.Items.Count - 1;
                }
            }
            else
            {
                // A single line pastes only into minRowIndex; pasting into the last item first
                // appends a row.
                maxRowIndex++;

                if(minRowIndex == MacroDataGrid.Items.Count - 1)
                    ItemSource.Rows.Add(ItemSource.NewRow());
            }

            int minColIndex = Math.Max(0, minColumn);
            int maxColIndex = MacroDataGrid.Columns.Count - 1;

            int clipboardRowIndex = 0;

            // Set for the rest of the paste so OnDataGridTargetUpdated does not take a snapshot
            // per pasted cell.
            itemsSerializing = true;

            int index_mod = 0;
            for(int rowIndex = minRowIndex; rowIndex < maxRowIndex && clipboardRowIndex < data.Count; rowIndex++, clipboardRowIndex++)
            {
                index_mod = rowIndex;

                // Before the first row is written, the starting column of that row is blanked
                // through the column's own paste method.
                if(rowIndex == minRowIndex)
                {
                    DataGridColumn dataColumn = MacroDataGrid.ColumnFromDisplayIndex(minColIndex);
                    dataColumn.OnPastingCellClipboardContent(MacroDataGrid.Items[rowIndex], "");
                }

                // overwrite row values
                for(int columnIndex = 0, colPosIndex = minColIndex; columnIndex < data[clipboardRowIndex].Length && colPosIndex < maxColIndex; columnIndex++, colPosIndex++)
                {
                    // Clipboard fields go to successive display columns, but the last display
                    // column is never written, and fields beyond it are dropped.
                    DataGridColumn dataColumn = MacroDataGrid.ColumnFromDisplayIndex(colPosIndex);
                    dataColumn.OnPastingCellClipboardContent(MacroDataGrid.Items[rowIndex], data[clipboardRowIndex][columnIndex]);
                    
                }
            }

            // You can't select non visible yet cells and rows, so:
            // remove current selection
            // move to the last last row visible in list
            // select last pasted cell if available in view
            MacroDataGrid.SelectedCells.Clear();

            // index_mod holds the last row written, or its initial 0 when no row was pasted; the
            // selection moves to the starting column of that row after realizing it.
            object lastRow = MacroDataGrid.Items[index_mod];
            DataGridRow dataRow = MacroDataGrid.ItemContainerGenerator.ContainerFromIndex(index_mod) as DataGridRow;
            if(dataRow == null)
            {
                MacroDataGrid.ScrollIntoView(lastRow);
                dataRow = MacroDataGrid.ItemContainerGenerator.ContainerFromIndex(index_mod) as DataGridRow;
            }

            if(dataRow != null)
            {
                // A cell that still cannot be realized is left unselected.
                DataGridCell cell = GetCell(MacroDataGrid, dataRow, minColIndex);
                if(cell != null)
                {
                    DataGridCellInfo cellInfo = new DataGridCellInfo(cell);
                    MacroDataGrid.SelectedCells.Add(cellInfo);
                    cell.Focus();
                }
            }

            // The paste takes no undo snapshot here.
            itemsSerializing = false;

            Controller.IsApplyEnabled = true;
            if(e.RoutedEvent != null)
                e.Handled = true;
        }

        /// <summary>
        /// Inserts one blank row per clipboard line at the top selected row, selects their first
        /// cells and then runs the normal paste, which starts at that top row and fills the new
        /// rows.
        /// </summary>
        void OnInsertPasteMenuItemClicked(object sender, RoutedEventArgs e)
        {
            List<string[]> data = MacroClipboardHelper.ParseClipboardData();
            if(data == null)
            {
                if(e.RoutedEvent != null)
                    e.Handled = true;
                return;
            }

            // The normal paste at the end clears the flag again.
            itemsSerializing = true;

            this.Controller.IsApplyEnabled = true;

            int minRow = MacroDataGrid.Items.Count;

            foreach(DataGridCellInfo cell in MacroDataGrid.SelectedCells)
                if(cell.Column != null && cell.Item != null)
                {
                    int index = MacroDataGrid.Items.IndexOf(cell.Item);

                    if(index < minRow)
                        minRow = index;
                }

            if(minRow == MacroDataGrid.Items.Count)
                minRow = 0;

            // Each blank row is inserted at the same index, pushing the earlier ones down, so all
            // of them end up contiguous starting at minRow.
            if(minRow < ItemSource.Rows.Count)
                for(int index = 0; index < data.Count; index++)
                    ItemSource.Rows.InsertAt(ItemSource.NewRow(), minRow);
            else
                for(int index = 0; index < data.Count; index++)
                    ItemSource.Rows.Add(ItemSource.NewRow());

            this.MacroDataGrid.SelectedCells.Clear();
            // Selecting the first cell of each new row makes the paste start at minRow, column 0.
            for(int index = minRow; index < minRow + data.Count; index++)
            {
                object select = MacroDataGrid.Items[index];
                DataGridRow newRow = MacroDataGrid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
                if(newRow == null)
                {
                    MacroDataGrid.ScrollIntoView(select);
                    newRow = MacroDataGrid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
                }

                if(newRow != null)
                {
                    DataGridCell cellToSelect = GetCell(MacroDataGrid, newRow, 0);
                    if(cellToSelect != null)
                    {
                        DataGridCellInfo cellInfo = new DataGridCellInfo(cellToSelect);
                        MacroDataGrid.SelectedCells.Add(cellInfo);
                        cellToSelect.Focus();
                    }
                }
            }

            // Reuses the paste handler, which takes the top-left of the selection just made.
            OnPasteMenuItemClicked(sender, e);
        }

        /// <summary>
        /// Adds one blank row above the selected row, or at the end when nothing is selected; no
        /// undo snapshot is taken.
        /// </summary>
        void OnInsertMenuItemClicked(object sender, RoutedEventArgs e)
        {
            if(ItemSource == null)
                return;

            Controller.IsApplyEnabled = true;
            DataRow newRow = ItemSource.NewRow();
            
            // The row takes the selected row's index, so the selected row moves down one.
            if(this.MacroDataGrid.SelectedIndex != -1 || this.MacroDataGrid.SelectedItems.Count != 0)
            {
                int next = this.MacroDataGrid.SelectedIndex;

                if(next < ItemSource.Rows.Count)
                    ItemSource.Rows.InsertAt(newRow, next);
                else
                    ItemSource.Rows.Add(newRow);
            }
            else
                ItemSource.Rows.Add(newRow);
                
        }

        /// <summary>
        /// Removes whole rows for the current selection, takes an undo snapshot and rebuilds
        /// Controller.Commands from the remaining selected rows.
        /// </summary>
        void OnDeleteRowMenuItemClicked(object sender, RoutedEventArgs e)
        {
            if(ItemSource == null)
                return;

            itemsSerializing = true;
            // With only cells selected, the rows that own those cells are added to the row
            // selection so they are removed as well.
            if(this.MacroDataGrid.SelectedItems.Count < 1)
            {
                foreach(DataGridCellInfo cell in MacroDataGrid.SelectedCells)
                    if(cell.IsValid && cell.Item is DataRowView)
                    {
                        DataRow row = ((DataRowView)cell.Item).Row;
                        int indexRow = ItemSource.Rows.IndexOf(row);
                        var dataRow = MacroDataGrid.Items[indexRow];
                        if(dataRow != null && !this.MacroDataGrid.SelectedItems.Contains(dataRow))
                            this.MacroDataGrid.SelectedItems.Add(dataRow);
                    }
            }

            Controller.IsApplyEnabled = true;
            // DataRows are collected first and removed afterwards, because removing rows while
            // walking SelectedItems would change that collection.
            List<DataRow> rows = new List<DataRow>();
            foreach(var row in this.MacroDataGrid.SelectedItems)
            {
                var indexRow = MacroDataGrid.Items.IndexOf(row);
                if(indexRow > -1 && indexRow < ItemSource.Rows.Count)
                    rows.Add(ItemSource.Rows[indexRow]);
            }

            // Only rows whose first field is not null are removed.
            foreach(DataRow row in rows)
                if(row.ItemArray[0] != null)
                    ItemSource.Rows.Remove(row);
            
            itemsSerializing = false;
            // The snapshot is taken before Commands is rebuilt, with the rows already removed.
            SaveUndo();
            UpdateCommandsFromData();
        }

        /// <summary>
        /// Removes selected rows, or clears the selected cells when no whole row is selected, and
        /// then rebuilds Controller.Commands. It takes no snapshot itself; Cut takes one after
        /// calling it.
        /// </summary>
        void OnDeleteMenuItemClicked(object sender, RoutedEventArgs e)
        {
            if(ItemSource == null)
                return;

            Controller.IsApplyEnabled = true;

            // Cell-only selections are cleared in place rather than removed.
            if(this.MacroDataGrid.SelectedItems.Count < 1)
            {
                DeleteSelected();
                UpdateCommandsFromData();
                return;
            }

            List<DataRow> rows = new List<DataRow>();
            foreach(var row in this.MacroDataGrid.SelectedItems)
            {
                int indexRow = MacroDataGrid.Items.IndexOf(row);
                if(indexRow > -1 && indexRow < ItemSource.Rows.Count)
                    rows.Add(ItemSource.Rows[indexRow]);
            }

            foreach(DataRow row in rows)
                if(row.ItemArray[0] != null)
                    ItemSource.Rows.Remove(row);

            UpdateCommandsFromData();
        }

        /// <summary>
        /// Plays what the table currently holds: Commands is rebuilt from the selected rows and
        /// copied into the reference list before ConfigurationManager.Play runs.
        /// </summary>
        void OnPlayClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Controller.DereferenceCollectionChange();

            Controller.Reference.Commands.Clear();
            UpdateCommandsFromData();

            // Stays true only when no commands were built; in that case playback does not start
            // and the reference list stays empty.
            bool localCommand = true;

            foreach(ShortcutEntry command in Controller.Commands)
            {
                localCommand = false;
                Controller.Reference.Commands.Add(command);
            }

            // Notifications are turned back on just before Play.
            if(!localCommand)
            {
                Controller.ReferenceCollectionChange();
                ConfigurationManager.Play();
            }

            e.Cancel = true;
        }

        /// <summary>
        /// Stops playback or recording and restores the reference list to the original commands; a
        /// stopped recording is then applied from the table.
        /// </summary>
        void OnStopClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Read before Stop, since Stop ends the recording and the state would no longer show
            // that a recording was running.
            bool shouldApply = ConfigurationManager.IsRecording;

            ConfigurationManager.Stop();
            IsRecordingProp = false;

            Controller.DereferenceCollectionChange();
            Controller.Reference.Commands.Clear();

            foreach(ShortcutEntry command in Controller.OriginalCommands)
                Controller.Reference.Commands.Add(command);

            Controller.ReferenceCollectionChange();

            e.Cancel = true;

            // Only a stopped recording triggers Apply; stopping playback leaves the originals in
            // place.
            if(shouldApply)
            {
                this.OnApplyButtonClicked(this, null);
            }
        }
    }
}
