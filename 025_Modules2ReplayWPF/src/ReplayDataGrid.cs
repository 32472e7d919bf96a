/*
 * Extends the WPF DataGrid for two kinds of lists, recorded clips and playlist entries, with
 * IsPlaylist choosing which model and item types every path works with. Copy, cut and paste come
 * from class-level command bindings. Drag and drop starts in the mouse handlers. Both gather the
 * selection into a DragDropData, which TransferData then either reorders inside the same model or
 * copies into another, before reselecting the result. Undo snapshots are taken just before and
 * just after each delete, paste and drop. While selection is being set in code, or while a single
 * click waits to see whether a double click follows, m_IgnoreSelectionChanges is raised so outside
 * selection listeners can tell those changes apart from user ones.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Components.UI.Controls;
using Components.UI.Shortcuts;
using Window = System.Windows.Window;
using System.Windows.Controls.Primitives;
using System.Runtime.CompilerServices;
using Components.UI.Ext;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// One grid type serves both the clips list and the playlist. The mouse fields below form a
    /// small state machine: a left press records the drag start, a move past the system threshold
    /// runs a blocking drag, and the release resets everything.
    /// </summary>
    public class ReplayDataGrid : DataGrid
    {
        /// <summary>
        /// Raised by the click timer once the system double-click interval passes with no second
        /// click. It carries the cell that was under the mouse when the wait began, which can be
        /// null if the press missed every cell.
        /// </summary>
        public delegate void CellClickEventHandler(ReplayDataGrid dg, DataGridCell cell);
        public event CellClickEventHandler Click;

        /// <summary>
        /// Set in OnBeginningEdit and cleared in OnCellEditEnding and OnRowEditEnding. OnKeyDown
        /// reads it to decide whether Enter commits the edit or starts one.
        /// </summary>
        public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register("IsEditing",
            typeof(bool), typeof(ReplayDataGrid), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// True only while the blocking DragDrop.DoDragDrop call in OnMouseMove runs, so moves
        /// raised during that call cannot start a second drag.
        /// </summary>
        public static readonly DependencyProperty IsDraggingProperty =
            DependencyProperty.Register("IsDragging", typeof(bool), typeof(ReplayDataGrid),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Switches copy rules, selection gathering, transfer targets and undo recording between
        /// PlaylistModel/PlayListItem and ClipsModel/Clip.
        /// </summary>
        public static readonly DependencyProperty IsPlaylistProperty = DependencyProperty.Register("IsPlaylist",
            typeof(bool), typeof(ReplayDataGrid), new FrameworkPropertyMetadata(false));

        // styles for row drop target
        public static readonly DependencyProperty DropAboveRowStyleProperty = DependencyProperty.Register("DropAboveRowStyle", typeof(Style), typeof(ReplayDataGrid), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Applied by OnDragEnter to the hovered row. The row's own style is saved in
        /// m_PreviousDropTargetStyle first and put back on drag leave or drop.
        /// </summary>
        public static readonly DependencyProperty DropBelowRowStyleProperty = DependencyProperty.Register("DropBelowRowStyle", typeof(Style), typeof(ReplayDataGrid), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Raised only from OnExecutedCommitEdit, and only when the preceding cell edit ended with
        /// a commit that was not cancelled.
        /// </summary>
        public event EventHandler CellEditEnded;

        /// <summary>
        /// Grid-relative point of the left press that may become a drag. A separate flag marks it
        /// as set, because the default (0,0) is also a real position.
        /// </summary>
        Point m_DragStartPosition = new Point() { };
        bool m_DragStartPositionSet = false;
        /// <summary>
        /// Set after a drag finishes, so the following button-up does not collapse a multi-cell
        /// selection to the pressed cell.
        /// </summary>
        bool m_HasDragged = false;
        /// <summary>
        /// The already-selected cell that was pressed. If the button goes up without a drag, the
        /// selection shrinks to this cell.
        /// </summary>
        DataGridCell m_MouseDownSelectedCell = null;
        /// <summary>
        /// Used only in Release mode, where the press sets this flag and the button-up starts the
        /// double-click wait. Leaving the grid clears it.
        /// </summary>
        bool m_MouseDownForClick = false;
        /// <summary>
        /// Press starts the double-click wait on mouse down; Release defers it to mouse up.
        /// </summary>
        ClickMode m_MouseClickMode = ClickMode.Press;
        /// <summary>
        /// Records whether the last cell edit ended in an accepted commit. OnBeginningEdit resets
        /// it, and OnExecutedCommitEdit reads it to decide whether CellEditEnded fires.
        /// </summary>
        bool m_CommitAccepted = false;
        /// <summary>
        /// True when the preview press captured the mouse for this grid's subtree. The capture is
        /// released only if this grid still holds it.
        /// </summary>
        bool m_MouseCaptured = false;
        /// <summary>
        /// Read by outside code through IgnoreSelectionChanges. It is raised during programmatic
        /// selection and while a single click is waiting for a possible double click.
        /// </summary>
        bool m_IgnoreSelectionChanges = false;

        /// <summary>
        /// The row currently styled as the drop target, and its earlier style, so the highlight can
        /// be undone.
        /// </summary>
        DataGridRow m_RowDropTarget = null;
        Style m_PreviousDropTargetStyle = null;

        /// <summary>
        /// Number of camera-angle columns, which sit at the end of Columns. Columns.Count minus
        /// this count gives the first camera column. For example, with 10 columns and 4 inputs,
        /// angle 0 is column 6.
        /// </summary>
        int m_NumCameraColumns = 0;

        /// <summary>
        /// Created on the first click wait and reused afterwards. m_ClickedCell is the cell handed
        /// to Click when the timer fires.
        /// </summary>
        DispatcherTimer m_ClickTimer;
        DataGridCell m_ClickedCell;

        /// <summary>
        /// Last cell the mouse moved over. When a press lands on the cells presenter rather than on
        /// a cell, m_RedirectWeirdMouseDown makes OnMouseLeftButtonDown re-raise the press on that
        /// cell.
        /// </summary>
        DataGridCell m_LastMouseOverCell = null;
        bool m_RedirectWeirdMouseDown = false;
        /// <summary>
        /// Undo/redo history kept for this grid. The delete, paste and move recorders feed it, and
        /// callers reach it through the UndoRedo property.
        /// </summary>
        UndoRedo.UndoRedoModelBase m_UndoRedo = new UndoRedo.UndoRedoModelBase();
        #region Constructors

        public ReplayDataGrid()
            : base()
        {
            // Outside the App type, such as in a designer host, no model exists and the camera
            // column count stays 0.
            App app = Application.Current as App;
            m_NumCameraColumns = app != null ? app.Model.NumInputs : 0;

            LoadingRow += ReplayDataGrid_LoadingRow;
        }

        /// <summary>
        /// Defers the keyframe icon refresh until the row has loaded. The handler variable is
        /// declared before it is assigned so the lambda can unhook itself, which makes each row run
        /// it only once per LoadingRow.
        /// </summary>
        private void ReplayDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            RoutedEventHandler onLoaded = null;
            onLoaded = (s, args) =>
            {
                if (e.Row.Item is IKeyframeCollection)
                    ((IKeyframeCollection)e.Row.Item).InvalidateKfIconState();

                e.Row.Loaded -= onLoaded;
                // After the first load, visibility changes on the row take over the icon refresh.
                e.Row.IsVisibleChanged += Row_IsVisibleChanged;
            };
            e.Row.Loaded += onLoaded;
        }

        /// <summary>
        /// Posts the refresh at Input priority, which is below the layout and render priorities, so
        /// it runs after pending layout work for the row.
        /// </summary>
        private async void Row_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is DataGridRow row && row.Item is IKeyframeCollection collection)
            {
                await Dispatcher.InvokeAsync(collection.InvalidateKfIconState, DispatcherPriority.Input);
            }
        }
        /// <summary>
        /// Stops any pending click timer and clears the click-wait flags when the grid is
        /// finalized.
        /// </summary>
        ~ReplayDataGrid()
        {
            CancelWaitForDoubleClick();
        }


        #endregion

        #region Properties

        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        public bool IsDragging
        {
            get { return (bool)GetValue(IsDraggingProperty); }
            set { SetValue(IsDraggingProperty, value); }
        }

        public bool IsPlaylist
        {
            get { return (bool)GetValue(IsPlaylistProperty); }
            set { SetValue(IsPlaylistProperty, value); }
        }

        public Style DropAboveRowStyle
        {
            get { return (Style)GetValue(DropAboveRowStyleProperty); }
            set { SetValue(DropAboveRowStyleProperty, value); }
        }

        public Style DropBelowRowStyle
        {
            get { return (Style)GetValue(DropBelowRowStyleProperty); }
            set { SetValue(DropBelowRowStyleProperty, value); }
        }

        /// <summary>
        /// Exposed read-only so selection-changed handlers elsewhere can skip changes made while
        /// the flag is raised.
        /// </summary>
        public bool IgnoreSelectionChanges => m_IgnoreSelectionChanges;

        #endregion

        #region Copy routed Commands

        /// <summary>
        /// CopyCommand
        /// </summary>
        public static RoutedUICommand CopyCommand
        {
            // The standard Copy command, which OnExecutedCut executes against this grid.
            get { return ApplicationCommands.Copy; }
        }

        /// <summary>
        /// Class-level bindings route Copy, Cut and Paste aimed at any ReplayDataGrid to the static
        /// thunks below. Each thunk casts the target and calls the instance virtual, so a subclass
        /// can override behaviour per instance.
        /// </summary>
        static ReplayDataGrid()
        {
            CommandBinding cbCopy = new CommandBinding(
                                        ApplicationCommands.Copy,
                                        new ExecutedRoutedEventHandler(OnExecutedCopy),
                                        new CanExecuteRoutedEventHandler(OnCanExecuteCopy));
            CommandManager.RegisterClassCommandBinding(typeof(ReplayDataGrid), cbCopy);

            CommandBinding cbCut = new CommandBinding(
                                        ApplicationCommands.Cut,
                                        new ExecutedRoutedEventHandler(OnExecutedCut),
                                        new CanExecuteRoutedEventHandler(OnCanExecuteCut));
            CommandManager.RegisterClassCommandBinding(typeof(ReplayDataGrid), cbCut);

            CommandBinding cbPaste = new CommandBinding(
                                        ApplicationCommands.Paste,
                                        new ExecutedRoutedEventHandler(OnExecutedPaste),
                                        new CanExecuteRoutedEventHandler(OnCanExecutePaste));
            CommandManager.RegisterClassCommandBinding(typeof(ReplayDataGrid), cbPaste);
        }

        private static void OnCanExecuteCopy(object target, CanExecuteRoutedEventArgs e)
        {
            // The binding is registered for this type only, so the target is always a
            // ReplayDataGrid. The other thunks rely on the same fact.
            ReplayDataGrid dg = (ReplayDataGrid)target;
            dg.OnCanExecuteCopy(e);
        }

        private static void OnExecutedCopy(object target, ExecutedRoutedEventArgs e)
        {
            ReplayDataGrid dg = (ReplayDataGrid)target;
            dg.OnExecutedCopy(e);
        }

        private static void OnCanExecuteCut(object target, CanExecuteRoutedEventArgs e)
        {
            ReplayDataGrid dg = (ReplayDataGrid)target;
            dg.OnCanExecuteCut(e);
        }

        private static void OnExecutedCut(object target, ExecutedRoutedEventArgs e)
        {
            ReplayDataGrid dg = (ReplayDataGrid)target;
            dg.OnExecutedCut(e);
        }

        private static void OnCanExecutePaste(object target, CanExecuteRoutedEventArgs e)
        {
            ReplayDataGrid dg = (ReplayDataGrid)target;
            dg.OnCanExecutePaste(e);
        }

        private static void OnExecutedPaste(object target, ExecutedRoutedEventArgs e)
        {
            ReplayDataGrid dg = (ReplayDataGrid)target;
            dg.OnExecutedPaste(e);
        }

        #endregion

        #region Keyboard Routed Event Handlers

        /// <summary>
        /// Runs base first but then always overwrites CanExecute and marks the event handled, so
        /// the base result has no effect.
        /// </summary>
        protected override void OnCanExecuteCopy(CanExecuteRoutedEventArgs e)
        {
            base.OnCanExecuteCopy(e);

            // In the clips list only completed clips in visible columns count. The loop stops at
            // the second match, and after the loop a single match is enough. One matching cell
            // leaves clip set and canCopy false, and the final test then gives true. So the result
            // is true when at least one such cell is selected.
            if (!IsPlaylist)
            {
                Clip clip = null;
                Boolean canCopy = false;
                foreach (DataGridCellInfo info in SelectedCells)
                {
                    Clip current = info.Item as Clip;
                    if (current != null && current.Completed && info.Column.Visibility == Visibility.Visible)
                    {
                        canCopy = clip != null;
                        clip = current;
                        if (canCopy)
                            break;
                    }
                }
                e.CanExecute = canCopy || (clip != null && clip.Completed);
            }
            else
            {
                // In the playlist any selected cell allows Copy.
                e.CanExecute = SelectedCells.Count > 0;
            }

            e.Handled = true;
        }

        protected override void OnExecutedCopy(ExecutedRoutedEventArgs e)
        {
            // Copying from a composite view that merges several clip models clears the undo and
            // redo stacks of every ClipsModel.
            if (UsingCompositeCollection)
                ClearUndoRedoStacks();

            // Passing false means the source model is not stored. A later paste therefore never
            // sees a matching source list and always copies.
            DataObject dataObject = GetDataObject(false);
            if (dataObject == null || !dataObject.GetDataPresent(DragDropData.Name))
                return;

            try
            {
                // Clipboard calls can throw when another process holds the clipboard. Any
                // exception is swallowed, so a failed copy leaves no error behind.
                Clipboard.Clear();
                // With copy set to false the data object is placed without a request to keep it
                // after the process ends.
                Clipboard.SetDataObject(dataObject, false);
            }
            catch
            {
            }
        }
        protected virtual void OnCanExecuteCut(CanExecuteRoutedEventArgs e)
        {
            // Cut is turned off for composite collections, because there is no single model to
            // delete from. Otherwise it follows the Copy rule.
            if (UsingCompositeCollection)
            {
                e.Handled = true;
                e.CanExecute = false;
            }
            else
                OnCanExecuteCopy(e);
        }

        protected virtual void OnExecutedCut(ExecutedRoutedEventArgs e)
        {
            // Runs as the two commands, not as direct calls, so the delete goes through
            // OnExecutedDelete with its undo snapshot and macro shortcut.
            CopyCommand.Execute(null, (IInputElement)this);
            DeleteCommand.Execute(null, (IInputElement)this);
        }

        protected virtual void OnCanExecutePaste(CanExecuteRoutedEventArgs e)
        {
            // Paste is enabled only when the clipboard holds this grid's custom format, and never
            // for a composite view.
            if (UsingCompositeCollection)
            {
                e.Handled = true;
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = Clipboard.ContainsData(DragDropData.Name);
                e.Handled = true;
            }
        }

        protected virtual void OnExecutedPaste(ExecutedRoutedEventArgs e)
        {
            if (!Clipboard.ContainsData(DragDropData.Name))
                return;

            DragDropData data = Clipboard.GetData(DragDropData.Name) as DragDropData;
            if (data == null)
                return;

            // Paste target falls back in order: the current cell, then the last selected cell,
            // then the first item in the first column. An empty grid with no selection leaves the
            // row null, and the items are added at the end of the list.
            DataGridCellInfo currentCell = CurrentCell;
            if (!currentCell.IsValid)
            {
                if (SelectedCells.Count > 0)
                    currentCell = SelectedCells[SelectedCells.Count - 1];
                else if (Items.Count > 0)
                    currentCell = new DataGridCellInfo(Items[0], Columns[0]);
            }

            DataGridRow row = null;
            if (currentCell.IsValid)
            {
                // The row container can be missing when the item is virtualized. Scrolling the
                // item into view lets the generator create it, though the row can still be null.
                row = ItemContainerGenerator.ContainerFromItem(currentCell.Item) as DataGridRow;
                if (row == null)
                {
                    ScrollIntoView(currentCell.Item);
                    row = ItemContainerGenerator.ContainerFromItem(currentCell.Item) as DataGridRow;
                }
            }

            // Undo snapshot before the transfer and index recording after it. The second call
            // reads the selection that TransferData has just moved to the pasted items.
            AddToUndoList_Paste(false, data, row);
            TransferData(data, row, null, false);
            AddToUndoList_Paste(true, data, row);
        }

        public static bool IsValidTextCompositionEvent(TextCompositionEventArgs e)
        {
            // A null event counts as valid, so callers can start an edit without one.
            if (e == null)
                return true;
            // Any Escape or Backspace character rejects the composition, so those keys cannot open
            // an edit.
            for (int i = 0, c = e.Text.Length; i < c; i++)
                if (e.Text[i] == '\x1b' || e.Text[i] == '\x08') // Escape, BackSpace
                    return false;

            return true;
        }
        /// <summary>
        /// Typing into a template-column cell starts an edit with this text event.
        /// OnPreparingCellForEdit then uses it to seed the TextBox.
        /// </summary>
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            if (e.Handled)
                return;

            if (!CurrentCell.IsValid)
                return;

            if (!(CurrentCell.Column is DataGridTemplateColumn))
                return;

            if (!IsValidTextCompositionEvent(e))
                return;

            e.Handled = BeginEdit(e);
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter is taken over before base sees it. It toggles between committing and starting
            // an edit instead of the DataGrid's default move to the next row.
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                if (IsEditing)
                    CommitEdit();
                else
                    BeginEdit();
                return;
            }

            base.OnKeyDown(e);
        }
        #endregion

        #region Edit Handlers

        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {
            // Edits started by the mouse are cancelled, so only keyboard, text or code can open a
            // cell for editing. Base runs only for edits that go on, and IsEditing mirrors the
            // outcome.
            if (e != null && e.EditingEventArgs != null && e.EditingEventArgs is MouseEventArgs)
                e.Cancel = true;
            if (!e.Cancel)
                base.OnBeginningEdit(e);
            IsEditing = !e.Cancel;
            m_CommitAccepted = false;
        }

        protected override void OnPreparingCellForEdit(DataGridPreparingCellForEditEventArgs e)
        {
            base.OnPreparingCellForEdit(e);

            // Only template columns whose editing element is a ContentPresenter with a TextBox
            // inside get the focus and seeding below.
            if (e == null || !(e.Column is DataGridTemplateColumn) || !(e.EditingElement is ContentPresenter))
                return;

            TextBox tb = UiUtils.GetVisualChild<TextBox>(e.EditingElement);
            if (tb == null)
                return;

            tb.Focus();
            // An edit begun by typing replaces the text with the typed characters and puts the
            // caret at the end. Any other start selects all the text for overwriting.
            if (e.EditingEventArgs is TextCompositionEventArgs)
            {
                TextCompositionEventArgs te = e.EditingEventArgs as TextCompositionEventArgs;
                tb.Text = te.Text;
                tb.CaretIndex = tb.Text.Length;
            }
            else
                tb.SelectAll();
        }

        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            // Pushes pending edits to the source before base finishes the edit. A TimeCodeTextBox
            // converts its text to seconds unless the edit was cancelled.
            if (e.Column is DataGridTemplateColumn && e.EditingElement is ContentPresenter)
            {
                TimeCodeTextBox tctb = UiUtils.GetVisualChild<TimeCodeTextBox>(e.EditingElement);
                if (tctb != null)
                {
                    if (e.EditAction != DataGridEditAction.Cancel)
                        tctb.UpdateSeconds();
                }
                else
                {
                    TextBox textBox = UiUtils.GetVisualChild<TextBox>(e.EditingElement);
                    if (textBox != null)
                    {
                        BindingExpression bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
                        if (bindingExpression != null)
                        {
                            // A binding with an Explicit trigger never updates by itself. A commit
                            // pushes the text to the source, and a cancel reloads the text from
                            // the source so the edit is discarded.
                            if (bindingExpression.ParentBinding.UpdateSourceTrigger == UpdateSourceTrigger.Explicit)
                            {
                                if (e.EditAction != DataGridEditAction.Cancel)
                                    bindingExpression.UpdateSource();
                                else
                                    bindingExpression.UpdateTarget();
                            }
                        }
                    }
                }
            }

            base.OnCellEditEnding(e);
            IsEditing = false;
            // Accepted only when this was a commit and no handler cancelled it.
            // OnExecutedCommitEdit uses the result.
            m_CommitAccepted = e.EditAction == DataGridEditAction.Commit && !e.Cancel;
        }

        protected override void OnRowEditEnding(DataGridRowEditEndingEventArgs e)
        {
            base.OnRowEditEnding(e);
            IsEditing = false;
        }

        protected override void OnExecutedCommitEdit(ExecutedRoutedEventArgs e)
        {
            base.OnExecutedCommitEdit(e);
            if (!m_CommitAccepted)
                return;
            if (CellEditEnded != null)
                CellEditEnded(this, EventArgs.Empty);
        }
        #endregion

        #region Selection Handlers

        /// <summary>
        /// Base decides first. This override widens the result to cover cell selections, since base
        /// considers selected items and not cells.
        /// </summary>
        protected override void OnCanExecuteDelete(CanExecuteRoutedEventArgs e)
        {
            base.OnCanExecuteDelete(e);

            if (!CanUserDeleteRows)
                return;

            // In single-select mode with a row already selected, the base result is left as it is.
            if (!CanSelectMultipleItems && SelectedItems.Count > 0)
                return;

            e.CanExecute = SelectedItems.Count > 0 || SelectedCells.Count > 0;
        }

        protected override void OnExecutedDelete(ExecutedRoutedEventArgs e)
        {
            // Snapshot for undo is taken before anything is removed.
            AddToUndoList_Delete();

            // Base delete removes SelectedItems, so the rows of the selected cells are promoted
            // into SelectedItems first. In single-select mode only the first cell's row is added.
            BeginUpdateSelectedItems();
            foreach (DataGridCellInfo info in SelectedCells)
            {
                SelectedItems.Add(info.Item);
                if (!CanSelectMultipleItems)
                    break;
            }
            EndUpdateSelectedItems();

            base.OnExecutedDelete(e);
            // Tells the macro shortcut system that an item was deleted from this kind of list.
            SpoofShortcut("delete_item", null);
        }

        #endregion

        #region Mouse Handlers

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // A double click stops the pending single-click timer, so Click never fires for the
            // first half of a double click.
            CancelWaitForDoubleClick();
            base.OnMouseDoubleClick(e);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            bool doubleClick = e != null && e.ClickCount > 1;
            // A press on the cells presenter itself, between cells, is redirected later only when
            // a hovered cell is known.
            if (e.OriginalSource is DataGridCellsPresenter)
                m_RedirectWeirdMouseDown = m_LastMouseOverCell != null;

            // Only the first press of a sequence starts the wait. A second press arrives as a
            // double click and cancels it.
            if (m_MouseClickMode == ClickMode.Press)
            {
                if (!doubleClick)
                {
                    if (m_RedirectWeirdMouseDown)
                        WaitForDoubleClick(e, m_LastMouseOverCell);
                    else
                        WaitForDoubleClick(e);
                }
            }
            else if (m_MouseClickMode == ClickMode.Release)
                m_MouseDownForClick = true;

            // While editing, or on a second press, the press is left to the editor and the
            // DataGrid, with no capture and no drag start.
            if (IsEditing || doubleClick)
                return;

            Point ptCtrl = e.GetPosition(this);

            // Don't let controls in the DataGrid get capture
            if (PassOnClickEventForControl(this, ptCtrl))
                return;

            // Presses outside any cell, such as on headers or empty space, get no capture or drag
            // handling.
            DataGridCell cell = UiUtils.GetVisualParentFromPoint<DataGridCell>(this, ptCtrl);
            if (cell == null)
                return;

            // Captures for the subtree so the button-up returns to this grid even when released
            // outside it, while children can still get events.
            m_MouseCaptured = Mouse.Capture(this, CaptureMode.SubTree);

            // Pressing a cell that is already selected is marked handled, so the DataGrid does not
            // reduce a multi-selection to this cell. That keeps the whole selection ready for a
            // drag. The anchor is set through reflection so a later Shift-click extends from the
            // current cell.
            if (cell.IsSelected)
            {
                cell.Focus();
                if (CurrentCell.IsValid)
                {
                    if (!SelectionAnchor.HasValue)
                        SelectionAnchor = CurrentCell;
                }
                e.Handled = true;
                m_HasDragged = false;
                m_MouseDownSelectedCell = cell;
            }

            // Don't let keyframe sliders get capture
            if (UiUtils.GetVisualChild<TextSlider>(cell) != null)
            {
                // Keyframe sliders get the press themselves: the click wait stops, the event is
                // unhandled again, and no drag start is recorded.
                CancelWaitForDoubleClick();
                e.Handled = false;
                return;
            }

            // Marks the press position so OnMouseMove can tell when the mouse has gone far enough
            // to start a drag.
            m_DragStartPosition = ptCtrl;
            m_DragStartPositionSet = true;
        }

        /// <summary>
        /// Right presses and releases pull keyboard focus into the grid, so context-menu commands
        /// like Copy route here.
        /// </summary>
        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseRightButtonDown(e);
            if (!IsKeyboardFocusWithin)
                Focus();
        }

        protected override void OnPreviewMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseRightButtonUp(e);
            if (!IsKeyboardFocusWithin)
                Focus();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // Releases the capture taken in the preview handler, but only if this grid still holds
            // it.
            if (m_MouseCaptured && Mouse.Captured == this)
                Mouse.Capture(null);

            m_MouseCaptured = false;

            if (!IsKeyboardFocusWithin)
                Focus();

            // Raises a fresh left-press event on the last hovered cell, so a press that landed
            // between cells still selects that cell. The flag is only set when that cell is known.
            if (m_RedirectWeirdMouseDown)
            {
                MouseButtonEventArgs args = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left);
                args.RoutedEvent = e.RoutedEvent;
                args.Source = m_LastMouseOverCell;
                m_LastMouseOverCell.RaiseEvent(args);
                m_RedirectWeirdMouseDown = false;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            bool doubleClick = e != null && e.ClickCount > 1;
            // Release mode starts the double-click wait here instead of on the press.
            if (m_MouseDownForClick && !doubleClick)
                WaitForDoubleClick(e);

            // A press on an already-selected cell, released without dragging while several cells
            // are selected, shrinks the selection to that cell. It calls the DataGrid's non-public
            // MakeCellSelection through reflection. If the invoke throws, the catch does the same
            // by hand: clear the selection, set the current cell, select it and focus it.
            if (m_MouseDownSelectedCell != null && !m_HasDragged && SelectedCells.Count > 1)
            {
                MethodInfo mi = typeof(DataGrid).GetMethod("MakeCellSelection", BindingFlags.Instance | BindingFlags.NonPublic);
                if (mi != null)
                {
                    try
                    {
                        mi.Invoke(this, new object[] { new DataGridCellInfo(m_MouseDownSelectedCell), true, true });
                    }
                    catch
                    {
                        UnselectAllCells();
                        CurrentCell = new DataGridCellInfo(m_MouseDownSelectedCell);
                        if (!m_MouseDownSelectedCell.IsSelected)
                            SelectedCells.Add(CurrentCell);
                        m_MouseDownSelectedCell.Focus();
                    }
                }
            }

            // Every press-related field is reset here, so the next press starts fresh.
            m_DragStartPosition = new Point() { };
            m_DragStartPositionSet = false;
            m_MouseDownSelectedCell = null;
            m_HasDragged = false;
            m_MouseDownForClick = false;
            if (m_MouseCaptured && Mouse.Captured == this)
                Mouse.Capture(null);
            m_MouseCaptured = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Records the hovered cell on every move, even when no button is down, for the press
            // redirect.
            DataGridCell cell = UiUtils.GetVisualParentFromPoint<DataGridCell>(this, e.GetPosition(this));
            if (cell != null)
                m_LastMouseOverCell = cell;

            // Don't do anything if something else wants or has to capture the mouse
            if (MouseCaptureHandler.GetCapturedElement() != null || e.LeftButton != MouseButtonState.Pressed)
            {
                base.OnMouseMove(e);
                return;
            }

            // With a drag already running or no recorded press, the move goes to base, which
            // handles drag-select. Without a recorded press the event is then marked handled,
            // except over a checkbox, button or menu item.
            if (IsDragging || !m_DragStartPositionSet)
            {
                base.OnMouseMove(e);
                if (!m_DragStartPositionSet && !PassOnClickEventForControl(this, e.GetPosition(this)))
                    e.Handled = true;
                return;
            }

            // From here the move belongs to a possible row drag, so base never sees it.
            e.Handled = true;

            // Both axes must stay within the system drag thresholds for nothing to happen. If both
            // thresholds were 4, moving from (100,50) to (103,52) gives a difference of (-3,-2),
            // and no drag starts.
            Vector diff = m_DragStartPosition - e.GetPosition(this);
            if (Math.Abs(diff.X) <= SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(diff.Y) <= SystemParameters.MinimumVerticalDragDistance)
                return;

            // A real drag has begun, so the pending single click is dropped.
            CancelWaitForDoubleClick();

            // Passing true stores the source model. On drop, CheckDropTarget and TransferData
            // compare it with their own model to choose between move and copy.
            DataObject dataObject = GetDataObject(true);
            if (dataObject == null || !dataObject.GetDataPresent(DragDropData.Name))
                return;

            IsDragging = true;
            // Registering this grid as the captured element makes the check at the top of this
            // method leave later moves to base while the drag runs.
            MouseCaptureHandler.SetCapturedElement(this);

            // DoDragDrop blocks until the drop or cancel, and the drop handlers of the target run
            // during this call. The returned effect is not used.
            DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Move | DragDropEffects.Copy);

            IsDragging = false;
            // Tells the coming button-up that a drag took place, and clears the press state, since
            // the release is not seen as a click.
            m_HasDragged = true;
            MouseCaptureHandler.SetCapturedElement(null);

            m_DragStartPosition = new Point() { };
            m_DragStartPositionSet = false;
            m_MouseDownSelectedCell = null;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving the grid cancels a Release-mode click whose press began here.
            m_MouseDownForClick = false;
        }
        #endregion

        #region Drag Drop Handlers

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);

            // CheckDropTarget sets the allowed effect. None means this data cannot land here, so
            // no row is highlighted.
            CheckDropTarget(this, e);
            if (e.Effects == DragDropEffects.None)
                return;

            if (!e.Data.GetDataPresent(DragDropData.Name))
                return;

            DragDropData data = e.Data.GetData(DragDropData.Name) as DragDropData;
            if (data == null || !data.DragDrop)
                return;

            object dstList = GetItemsModel<object>();
            if (dstList == null)
                return;

            // Paste data carries no source model, so here the source is only set for drags, whose
            // data came from GetDataObject(true).
            object srcList = !data.IsClipsData ? (object)data.SourcePlaylist : (object)data.SourceClips;

            DataGridRow row = UiUtils.GetVisualParentFromPoint<DataGridRow>(this, e.GetPosition(this));
            if (row == null)
                return;
            // The hovered row's current style is saved before the drop style replaces it.
            m_RowDropTarget = row;
            m_PreviousDropTargetStyle = row.Style;

            // In the same list, the first dragged item's index is compared with the hovered row's.
            // Dragging upward shows the drop-above style and dragging downward the drop-below
            // style. For example, item 5 over row 2 shows above, and item 1 over row 4 shows
            // below. Hovering the item's own row changes nothing.
            if (srcList == dstList)
            {
                int diff = 0, curIdx = 0;
                if (data.IsClipsData)
                {
                    diff = data.SourceClips.IndexOf(data.ClipsData[0].Item);
                    curIdx = data.SourceClips.IndexOf(row.Item as Clip);
                }
                else
                {
                    diff = data.SourcePlaylist.IndexOf(data.PlaylistData[0].Item);
                    curIdx = data.SourcePlaylist.IndexOf(row.Item as PlayListItem);
                }

                if (diff != curIdx)
                    row.Style = (diff > curIdx) ? DropAboveRowStyle : DropBelowRowStyle;
            }
            else
            {
                // From another list the items are copied in after the row, so the row always shows
                // the drop-below style.
                row.Style = DropBelowRowStyle;
            }

            ScrollIntoView(row.Item);
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);

            // Puts the saved style back on the highlighted row and forgets it.
            CheckDropTarget(this, e);
            if (m_RowDropTarget != null)
                m_RowDropTarget.Style = m_PreviousDropTargetStyle;
            m_RowDropTarget = null;
            m_PreviousDropTargetStyle = null;
        }

        /// <summary>
        /// Auto-scrolls during a drag. The hovered row is kept in view, and its neighbour above or
        /// below is scrolled in, depending on which half of the row the pointer is in.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            CheckDropTarget(this, e);
            if (e.Effects == DragDropEffects.None)
                return;

            DataGridRow row = UiUtils.GetVisualParentFromPoint<DataGridRow>(this, e.GetPosition(this));
            if (row == null)
                return;

            ScrollIntoView(row.Item);
            // A row with almost no height cannot be split into halves, so no neighbour scroll is
            // done.
            if (row.ActualHeight < 0.01)
                return;

            Point ptMouse = e.GetPosition(row);
            double halfHeight = row.ActualHeight / 2;

            // With a row 20 high, Y = 5 scrolls to the previous item, Y = 15 to the next item, and
            // Y = 10, exactly half, does neither.
            int move = 0;
            if (ptMouse.Y < halfHeight)
                move = -1;
            else if (row.ActualHeight - ptMouse.Y < halfHeight)
                move = 1;

            if (move == 0)
                return;

            int index = ItemContainerGenerator.IndexFromContainer(row);
            if (index < 0)
                return;

            // Stops at the list ends. Index -1, or an index equal to Items.Count, is not scrolled
            // to.
            index = index + move;
            if (index < 0 || index >= Items.Count)
                return;

            ScrollIntoView(Items[index]);
        }
        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            // Reports no effect back to DoDragDrop, because the move or copy is fully done here.
            e.Effects = DragDropEffects.None;
            e.Handled = true;

            if (!e.Data.GetDataPresent(DragDropData.Name))
                return;

            DragDropData data = e.Data.GetData(DragDropData.Name) as DragDropData;
            if (data == null)
                return;

            // The row under the pointer may be null, for example below the last row. The transfer
            // then uses the end of the list.
            DataGridRow row = UiUtils.GetVisualParentFromPoint<DataGridRow>(this, e.GetPosition(this));
            // Undo snapshot before the transfer and index recording after it. The second call
            // reads the selection that TransferData leaves on the moved or copied items.
            AddToUndoList_Move(false, data, row);
            TransferData(data, row, null, true);
            AddToUndoList_Move(true, data, row);

            // Removes the drop highlight after the transfer.
            if (m_RowDropTarget != null)
                m_RowDropTarget.Style = m_PreviousDropTargetStyle;
            m_RowDropTarget = null;
            m_PreviousDropTargetStyle = null;
        }
        #endregion

        #region Business Logic

        #region Selecting

        public void SelectAndFocusRows<T>(List<T> items, Boolean setFocus, int columnIndex) where T : class
        {
            // Selects whole rows. The column index only picks the current cell and the focused
            // cell. Without setFocus the ignore flag is raised, so listeners skip the whole
            // change.
            UnselectAllCells();
            if (items.Count == 0)
                return;

            T first = items.First();
            DataGridCellInfo current = new DataGridCellInfo(first, Columns[columnIndex]);
            if (!setFocus)
                m_IgnoreSelectionChanges = true;

            // Every item except the first is added in one batched update. The first is then added
            // on its own, after the batch.
            BeginUpdateSelectedItems();
            foreach (T item in items)
            {
                if (item != first)
                    SelectedItems.Add(item);
            }
            EndUpdateSelectedItems();

            SelectedItems.Add(first);
            UpdateLayout();
            // Scrolls to the first item at column 0, not at columnIndex. With setFocus the target
            // cell then gets keyboard focus.
            ScrollIntoView(first, Columns[0]);

            if (setFocus)
                SelectCell(first, columnIndex);
            CurrentCell = current;

            m_IgnoreSelectionChanges = false;
        }

        /// <summary>
        /// Same pattern as SelectAndFocusRows, but selects one cell per item, all in the given
        /// column, instead of whole rows.
        /// </summary>
        public void SelectAndFocusCells<T>(List<T> items, Boolean setFocus, int columnIndex) where T : class
        {
            UnselectAllCells();
            if (items.Count == 0)
                return;

            var first = items.First();
            DataGridCellInfo current = new DataGridCellInfo(first, Columns[columnIndex]);

            if (!setFocus)
                m_IgnoreSelectionChanges = true;

            foreach (T item in items)
            {
                if (item != first)
                    SelectedCells.Add(new DataGridCellInfo(item, Columns[columnIndex]));
            }

            SelectedCells.Add(current);
            UpdateLayout();
            ScrollIntoView(first, Columns[columnIndex]);

            if (setFocus)
                SelectCell(first, columnIndex);
            CurrentCell = current;

            m_IgnoreSelectionChanges = false;
        }

        public void SelectAndFocusCells(List<SelectedClip> items, Boolean setFocus)
        {
            UnselectAllCells();
            if (items.Count == 0)
                return;

            // Angles are input numbers, turned into columns by adding the index of the first
            // camera column. With 10 columns and 4 cameras the offset is 6, so angles [0,2] select
            // columns 6 and 8. A first clip with no angles defaults to angle 0.
            int offset = Columns.Count - m_NumCameraColumns;
            Clip first = items[0].Clip;
            int angle = (items[0].Angles.Count > 0 ? items[0].Angles[0] : 0) + offset;
            DataGridCellInfo current = new DataGridCellInfo(first, Columns[angle]);

            if (!setFocus)
                m_IgnoreSelectionChanges = true;

            foreach (SelectedClip item in items)
            {
                foreach (int ang in item.Angles)
                {
                    int column = ang + offset;
                    // Skips the current cell in the loop, because it is added last.
                    if (item.Clip != first || column != angle)
                        SelectedCells.Add(new DataGridCellInfo(item.Clip, Columns[column]));
                }
            }

            SelectedCells.Add(current);
            UpdateLayout();
            ScrollIntoView(first, Columns[angle]);

            if (setFocus)
                SelectCell(first, angle);
            CurrentCell = current;

            m_IgnoreSelectionChanges = false;
        }

        /// <summary>
        /// Restores a selection saved as row and column indexes by SaveSelectedCells, such as after
        /// undo or redo. Indexes refer to the model as it is now.
        /// </summary>
        public void SelectAndFocusCells<M, T>(M model, List<UndoRedo.ClipSelectionInfo> selectionInfoList)
            where M : ObservableCollection<T>
            where T : class
        {
            if (model.Count == 0)
                return;

            var info = selectionInfoList.First();
            var firstIndex = info.RowIndex;

            T first = model[firstIndex];
            var firstColumn = info.ColumnIndex;

            UnselectAllCells();
            UpdateLayout();

            ScrollIntoView(first, Columns[firstColumn]);
            // Focuses the first saved cell through its realized row. If the row or cell container
            // is missing, CurrentCell is left unchanged.
            if (ItemContainerGenerator.ContainerFromItem(first) is DataGridRow row)
            {
                var cellsPresenter = UiUtils.GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(row);
                if(cellsPresenter != null)
                {
                    var cell = cellsPresenter.ItemContainerGenerator.ContainerFromIndex(Columns[firstColumn].DisplayIndex) as System.Windows.Controls.DataGridCell;
                    if(cell != null)
                    {
                        CurrentCell = new DataGridCellInfo(cell);
                        cell.Focus();
                    }
                        
                }
            }

            // The other cells are added with the ignore flag raised. The flag is lowered before
            // the current cell is added last, so only that final addition reaches listeners.
            m_IgnoreSelectionChanges = true;
            foreach(var item in selectionInfoList)
            {
                T targetItem = model[item.RowIndex];
                if (!(targetItem == first && item.ColumnIndex == firstColumn))
                    SelectedCells.Add(new DataGridCellInfo(targetItem, Columns[item.ColumnIndex]));

            }

            m_IgnoreSelectionChanges = false;
            SelectedCells.Add(CurrentCell);

        }
        #endregion

        public DragDropData GetDragDropData(bool dragDrop)
        {
            DragDropData data = new DragDropData();
            data.DragDrop = dragDrop;
            GetSelectedItems(data);
            // Null means nothing copyable was selected. Callers treat that as no copy and no drag.
            return (data.ClipsData.Count == 0 && data.PlaylistData.Count == 0) ? null : data;
        }

        public DataObject GetDataObject(bool dragDrop)
        {
            DragDropData data = GetDragDropData(dragDrop);
            if (data == null)
                return null;

            // Wraps the data under the custom format name that paste, drag enter and drop look up.
            return new DataObject(DragDropData.Name, data);
        }
        public void TransferData(DragDropData data, DataGridRow destRow, object destList, Boolean spoofShortcut)
        {
            // Only the App type supplies the models, and composite views have no single model, so
            // both cases end here with no change.
            if (!(Application.Current is App))
                return;

            if (UsingCompositeCollection)
                return;

            // Playlist entries cannot be dropped or pasted into the clips list.
            if (!IsPlaylist && data.IsPlaylistData)
                return;

            object dstList = destList == null ? GetItemsModel<object>() : destList;
            if (dstList == null)
                return;
            object srcList = !data.IsClipsData ? (object)data.SourcePlaylist : (object)data.SourceClips;

            int itemIndex = -1;
            // The same model on both ends means a drag inside this grid, so the items are
            // reordered rather than copied. Paste data has no source model and never takes this
            // branch. With no target row, the macro position becomes the last index.
            if (srcList == dstList)
            {
                if (IsPlaylist)
                {
                    itemIndex = (destRow != null) ? data.SourcePlaylist.IndexOf(destRow.Item as PlayListItem) : data.SourcePlaylist.Count - 1;
                    var items = RearrangeItems(data.SourcePlaylist, data.PlaylistData, destRow);
                    SelectAndFocusItems(items);
                }
                else
                {
                    itemIndex = (destRow != null) ? data.SourceClips.IndexOf(destRow.Item as Clip) : data.SourceClips.Count - 1;
                    var items = RearrangeItems(data.SourceClips, data.ClipsData, destRow);
                    SelectAndFocusItems(items);
                }
            }
            else
            {
                // Offset of the first camera column in the source grid: its column count minus
                // this grid's camera count. For example, 10 source columns and 4 cameras give 6.
                int columnOffset = data.NumColumns - m_NumCameraColumns;
                if (data.IsPlaylistData)
                {
                    // Three copy cases follow. Playlist to playlist copies entries. Clips into a
                    // playlist turns each selected angle into an entry, and on a drop the rows are
                    // selected without stealing focus. Clips to clips copies clips and selects
                    // them at the first camera column.
                    var items = CopyFromPlaylist(data.PlaylistData, destRow, dstList);
                    SelectAndFocusRows(items, true, 0);
                }
                else if (IsPlaylist)
                {
                    var items = CopyFromClips(data.ClipsData, columnOffset, data.NumColumns, destRow, dstList);
                    SelectAndFocusRows(items, !data.DragDrop, 0);
                }
                else
                {
                    var items = CopyFromClips(data.ClipsData, destRow, dstList);
                    SelectAndFocusRows(items, true, columnOffset);
                }
            }

            // The macro system only hears about reorders inside the playlist, and only when the
            // caller asks for it, as a drop does. The position it gets is the target index.
            if (spoofShortcut && srcList == dstList && IsPlaylist)
                SpoofShortcut("move_item", new Dictionary<string, object> { { "pos", itemIndex } });
        }

        public void CheckDropTarget(Object sender, DragEventArgs e)
        {
            // Handled is always set and the effect starts as None. Only a drag of this grid's
            // format that may land here is upgraded.
            e.Handled = true;
            e.Effects = DragDropEffects.None;

            if (!e.Data.GetDataPresent(DragDropData.Name))
                return;

            DragDropData data = e.Data.GetData(DragDropData.Name) as DragDropData;
            if (data == null || !data.DragDrop)
                return;

            if (UsingCompositeCollection)
                return;

            if (!IsPlaylist && data.IsPlaylistData)
                return;

            object dstList = GetItemsModel<object>();
            if (dstList == null)
                return;

            object srcList = !data.IsClipsData ? (object)data.SourcePlaylist : (object)data.SourceClips;
            // Move when dropping back onto the same model, Copy otherwise. The same comparison
            // decides between reorder and copy in TransferData.
            e.Effects = (srcList == dstList) ? DragDropEffects.Move : DragDropEffects.Copy;
        }

        #region Undo/Redo

        /// <summary>
        /// Picks the item type from the flag and saves the matching cells.
        /// </summary>
        public List<UndoRedo.ClipSelectionInfo> SaveSelectionState(bool? isClipsData)
        {
             List<UndoRedo.ClipSelectionInfo> selectedCells = null;
            if (isClipsData.Value)
                 selectedCells = SaveSelectedCells<Clip>(isClipsData);
            else
               selectedCells =  SaveSelectedCells<PlayListItem>(isClipsData);
            return selectedCells;
        }

        /// <summary>
        /// Each selected cell whose item is a T is stored as its index in Items and its column's
        /// DisplayIndex, in selection order. The result is null for an empty grid and empty when no
        /// cell matches.
        /// </summary>
        public List<UndoRedo.ClipSelectionInfo> SaveSelectedCells<T>(Boolean? isClipsData) where T : class
        {
            if (this == null || this.Items.Count == 0)
                return null;
            var items = Items;
            var cells = SelectedCells;
            var selectedItems = new List<UndoRedo.ClipSelectionInfo>();
            for (int i = 0; i < cells.Count; i++)
            {
                T clip = cells[i].Item as T;
                if(clip != null)
                {
                    var rowIndex = items.IndexOf(clip);
                    var columnIndex = cells[i].Column.DisplayIndex;
                    var selectionItem = new UndoRedo.ClipSelectionInfo
                    {
                        RowIndex = rowIndex,
                        ColumnIndex = columnIndex
                    };

                    selectedItems.Add(selectionItem);
                }


            }
            return selectedItems;
        }
        /// <summary>
        /// Clears undo and redo history on every clips model of the app, as used when work passes
        /// through the composite view.
        /// </summary>
        public void ClearUndoRedoStacks()
        {
            App app = Application.Current as App;
            if (app == null)
                return;

            foreach (ClipsModel item in app.Model.Clips)
            {
                item.UndoStack.Clear();
                item.RedoStack.Clear();
            }
        }
        public bool UsingCompositeCollection
        {
            // True when the grid shows the composite view that merges several clip models. Cut,
            // paste, drop and transfer are turned off in that case.
            get { return ItemsSource is CompositeCollectionEx<ClipsModel, Clip>; }
        }

        #endregion
        #endregion
        #region Protected Properties
        #region Selection

        /// <summary>
        /// Reads and writes the DataGrid's non-public selection anchor through reflection. The
        /// anchor is where Shift-click extension starts.
        /// </summary>
        protected DataGridCellInfo? SelectionAnchor
        {
            get
            {
                FieldInfo field = typeof(DataGrid).GetField("_selectionAnchor", BindingFlags.Instance | BindingFlags.NonPublic);
                return field.GetValue(this) as DataGridCellInfo?;
            }
            set
            {
                FieldInfo field = typeof(DataGrid).GetField("_selectionAnchor", BindingFlags.Instance | BindingFlags.NonPublic);
                field.SetValue(this, value);
            }
        }
        #endregion

        /// <summary>
        /// Settable so the camera column count can be changed after construction. The
        /// angle-to-column arithmetic uses the current value.
        /// </summary>
        public int NumCameraColumns
        {
            get
            { return m_NumCameraColumns; }
            set
            {
                m_NumCameraColumns = value;
            }
        }

        /// <summary>
        /// The undo/redo model this grid records into.
        /// </summary>
        public UndoRedo.UndoRedoModelBase UndoRedo
        {
            get { return m_UndoRedo; }
        }
        #endregion

        #region Private Methods

        #region Selection

        /// <summary>
        /// Focuses one cell of a realized row. columnIndex is used as a position among the
        /// presenter's cell containers. If the row, presenter or cell is not realized, nothing
        /// happens.
        /// </summary>
        private void SelectCell<T>(T item, int columnIndex)
        {
            DataGridRow row = ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
            if (row == null)
                return;

            System.Windows.Controls.Primitives.DataGridCellsPresenter presenter = UiUtils.GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(row);
            if (presenter == null)
                return;

            DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
            if (cell == null)
                return;

            cell.Focus();
        }
        #endregion

        /// <summary>
        /// Returns true when the point hits a CheckBox, Button or MenuItem, or a type derived from
        /// one of them. The walk goes up the visual tree from the hit element and stops at the
        /// first DataGridCell, so elements above the cell are never checked.
        /// </summary>
        private Boolean PassOnClickEventForControl(UIElement reference, Point point)
        {
            Type[] types = new Type[]
            {
                typeof(CheckBox),
                typeof(Button),
                typeof(MenuItem)
            };

            DependencyObject obj = reference.InputHitTest(point) as DependencyObject;
            while (obj != null)
            {
                if (obj is DataGridCell)
                    break;
                Type objType = obj.GetType();
                for (int i = 0; i < types.Length; i++)
                {
                    if (types[i].IsAssignableFrom(objType))
                        return true;
                }
                obj = VisualTreeHelper.GetParent(obj);
            }
            return false;
        }

        private void GetSelectedClipItems(DragDropData data)
        {
            if (!(Application.Current is App))
                return;

            // Records the grid's column count so a copy into the playlist can work out where the
            // camera columns start.
            data.NumColumns = Columns.Count;

            // The source model is stored only for drags outside the composite view. Without it,
            // TransferData copies rather than moves.
            if (data.DragDrop && !UsingCompositeCollection)
            {
                data.SourceClips = GetItemsModel<ClipsModel>();
                if (data.SourceClips == null)
                    return;
            }

            // One probe item is reused for lookups. Equality compares only the Item reference, so
            // IndexOf finds an existing entry for the same clip whatever its columns are.
            DragDropItem<Clip> item = new DragDropItem<Clip>(null);
            foreach (DataGridCellInfo info in SelectedCells)
            {
                Clip c = info.Item as Clip;
                // Only completed clips in visible columns are gathered, the same rule
                // OnCanExecuteCopy applies.
                if (c != null && c.Completed && info.Column.Visibility == Visibility.Visible)
                {
                    item.Item = c;
                    int row = data.ClipsData.IndexOf(item);
                    if (row < 0)
                    {
                        data.ClipsData.Add(new DragDropItem<Clip>(c));
                        row = data.ClipsData.Count - 1;
                    }

                    // A cell in display column 0 stands for the whole clip and adds every visible
                    // camera column. With 10 columns, 4 cameras and all visible, that adds 6, 7, 8
                    // and 9. Any other cell adds its own display index once.
                    if (info.Column.DisplayIndex == 0)
                    {
                        for (int i = data.NumColumns - m_NumCameraColumns; i < Columns.Count; i++)
                        {
                            if (Columns[i].Visibility == Visibility.Visible && data.ClipsData[row].Columns.IndexOf(i) < 0)
                                data.ClipsData[row].Columns.Add(i);
                        }
                    }
                    else if (data.ClipsData[row].Columns.IndexOf(info.Column.DisplayIndex) < 0)
                        data.ClipsData[row].Columns.Add(info.Column.DisplayIndex);
                }
            }
        }

        private void GetSelectedPlaylistItems(DragDropData data)
        {
            if (data.DragDrop)
            {
                // For a drag, the playlist model is stored as the source so a drop onto the same
                // playlist reorders.
                data.SourcePlaylist = GetItemsModel<PlaylistModel>();
                if (data.SourcePlaylist == null)
                    return;
            }

            DragDropItem<PlayListItem> item = new DragDropItem<PlayListItem>(null);
            // Every selected playlist cell counts, with no completed or visibility test. Columns
            // gather as display indexes, without duplicates.
            foreach (DataGridCellInfo info in SelectedCells)
            {
                PlayListItem p = info.Item as PlayListItem;
                if (p != null)
                {
                    item.Item = p;
                    int row = data.PlaylistData.IndexOf(item);
                    if (row < 0)
                    {
                        data.PlaylistData.Add(new DragDropItem<PlayListItem>(p));
                        row = data.PlaylistData.Count - 1;
                    }

                    if (data.PlaylistData[row].Columns.IndexOf(info.Column.DisplayIndex) < 0)
                        data.PlaylistData[row].Columns.Add(info.Column.DisplayIndex);
                }
            }
        }

        private void GetSelectedItems(DragDropData data)
        {
            if (IsPlaylist)
                GetSelectedPlaylistItems(data);
            else
                GetSelectedClipItems(data);
        }

        /// <summary>
        /// This function is used to rearrange an item in the Playlist or clips 
        /// using cut and paste or drag and drop
        /// </summary>
        /// <typeparam name="M">the model class which is eather ClipsModel or PlaylistModel</typeparam>
        /// <typeparam name="T">the type of item which belongs to the model, it's either Clip or PlaylistItem</typeparam>
        /// <param name="model">the model containing the items to be rearranged, here it will be either Clips or Playlist</param>
        /// <param name="items">the items to move in the model</param>
        /// <param name="row">The rearranged items will start from the location of this 
        /// row's DataGridRow, or where null is supplied, from last row of list</param>
        /// <returns>the items which were moved eg for selecting after function call</returns>
        /// <see cref="@paste@drag@"/>

        private List<DragDropItem<T>> RearrangeItems<M, T>(M model, List<DragDropItem<T>> items, DataGridRow row)
            where M : ObservableCollection<T>
            where T : class
        {
            List<DragDropItem<T>> itemsMoved = new List<DragDropItem<T>>();
            itemsMoved.AddRange(items);

            int toIndex = 0;
            if (row != null)
            {
                T item = row.Item as T;
                if (item == null)
                    return itemsMoved;

                DragDropItem<T> dropItem = new DragDropItem<T>(item);
                if (items.Contains(dropItem))
                    return itemsMoved;
            }
            // decides from where the rearranged items will start, by row or from last row
            toIndex = (row != null) ? model.IndexOf((row.Item as T)) : model.Count - 1;

            // find when the loop goes beyond current to top or bottom of list
            bool? goingUp = null;
            // The first item fixes the direction. A later item on the other side of toIndex steps
            // it back one when going up, or forward one when going down, within the list bounds,
            // before its move.
            foreach (DragDropItem<T> item in items)
            {

                int fromIndex = model.IndexOf(item.Item);
                if (goingUp == null)
                    goingUp = (fromIndex > toIndex);
                else if (goingUp.Value != (fromIndex > toIndex))
                {
                    if (goingUp.Value)
                    {
                        if (toIndex > 0)
                            toIndex--;
                    }
                    else
                    {
                        if (toIndex + 1 < model.Count)
                            toIndex++;
                    }
                }
                model.Move(fromIndex, toIndex);
                // When moving upward, the next item lands just below the one just placed, so the
                // moved group keeps its order.
                if (goingUp.Value && toIndex + 1 < model.Count)
                    toIndex++;
            }
            // Clip IDs are resynced over the moved block, starting at the first moved item's new
            // index, so IDs follow the new order.
            ClipsModel cm = model as ClipsModel;
            if (cm != null)
            {
                int startIndex = model.IndexOf(items[0].Item);
                cm.ReSyncID(startIndex, items.Count);
            }

            // A filtered view is refreshed so the filter is applied again after the moves.
            ICollectionView view = ItemsSource as ICollectionView;
            if (view != null && view.Filter != null)
                view.Refresh();

            return itemsMoved;
        }

        /// <summary>
        /// makes a copy of Clips , used paste or drag and drop
        /// </summary>
        /// <param name="items">the Clips to copy</param>
        /// <param name="row">the Clips are inserted after
        /// the Datagridrow of this value, or if null, after the last item</param>
        /// <param name="dstList">the Model to copy the clips to</param>
        /// <returns>list of the new Clips inserted into dstList</returns>
        /// <seealso cref="@paste@drag@"/>

        private List<Clip> CopyFromClips(List<DragDropItem<Clip>> items, DataGridRow row, object dstList)
        {
            List<Clip> clipsCopied = new List<Clip>();
            ClipsModel clipsModel = dstList as ClipsModel;
            if (clipsModel == null)
                return clipsCopied;

            // A target row that holds no Clip cancels the copy and returns an empty list.
            if (row != null && (row.Item is Clip) == false)
                return clipsCopied;

                                                        //get the index after this row
            int fromIndex = row != null ? (clipsModel.IndexOf(row.Item as Clip) + 1)

                                                            //or the end of list
                                                            : clipsModel.Count;

            int startIndex = fromIndex; // keep the start of insert index for ReSyncId call at end
            foreach (DragDropItem<Clip> item in items)
            {
                //make new clip from old Clip
                Clip newClip = new Clip(item.Item);
                clipsModel.Insert(fromIndex++, newClip);
                KeyframeCollection.GetKeyframes(item.Item.KfSwapId)
                    .ForEach(x => newClip.AddKeyframe(new PtzKeyframe(x, newClip)));
                clipsCopied.Add(newClip);
                newClip.InvalidateKfIconState();

            }

                                    // adjust the media id of the inserted items so they werent duplicated
            clipsModel.ReSyncID(startIndex, clipsCopied.Count);
            return clipsCopied;
        }

        /// <summary>
        /// makes a copy of Clips to be added to playlist. Used paste or drag and drop.
        /// the Clips are either placed after gridRow's DataGridRow or at the end of the list
        /// </summary>
        /// <param name="items">Clips to be copied, the value can be also be obtianed from <see cref="DataGridUtils.GetSelectedClips(ReplayDataGrid, Int32)"/> , but 
        /// this method's caption specifies the clips are not from the playlist so leave it like this</param>
        /// <param name="columnOffset">the start of the camera columns in gridRow.Columns, used to determine the input number of each angle</param>
        /// <param name="lastColumn">the end of the camera columns in gridRow.Columns</param>
        /// <param name="row">the PlaylistItem's gridRow, the clips will be copied after this gridRow's DataGridRow</param>
        /// <param name="dstList">the Playlist to add the items to</param>
        /// <returns>a list of  the new PlaylistItems made from the Clip, for the caller to select etc after call</returns>
        /// <seealso cref="@paste@drag@"/>

        private List<PlayListItem> CopyFromClips(List<DragDropItem<Clip>> items, int columnOffset, int lastColumn, DataGridRow row, object dstList)
        {
            List<PlayListItem> playlistItems = new List<PlayListItem>();
            PlaylistModel playlistModel = dstList as PlaylistModel;
            if (playlistModel == null)
                return playlistItems;

            // A target row that holds no PlayListItem cancels the copy and returns an empty list.
            if (row != null && (row.Item is PlayListItem) == false)
                return playlistItems;

                                                                //get the playlistitem index which is after this row, or the end of list if row is null
            int fromIndex = row != null ? (playlistModel.IndexOf(row.Item as PlayListItem) + 1) : playlistModel.Count;

            foreach (DragDropItem<Clip> item in items)          // copy each Clip into a playlistitem
            {
                List<int> AngleList = new List<int>();
                // A file-based clip always gives one entry, at input 0.
                if (!string.IsNullOrEmpty(item.Item.FilePath))
                {
                    AngleList.Add(columnOffset);
                }
                else if (item.Columns.Contains(0))      // if the column 0 is one of the selected angle cells, keyframes, etc, add every angle
                {
                    // When column 0 was selected along with camera columns, only those camera
                    // columns are used. When column 0 alone was selected, every column from
                    // columnOffset up to lastColumn is used. With offset 6 and lastColumn 10, [0]
                    // gives 6 to 9, and [0,7,9] gives 7 and 9.
                    if (item.Columns.Count > 1)
                    {
                        foreach (int colIndex in item.Columns)
                        {

                            if (colIndex >= columnOffset)
                            {
                                int angle = colIndex;

                                AngleList.Add(angle);
                            }
                        }
                    }

                    if (AngleList.Count == 0)
                    {
                        for (int col = columnOffset; col < lastColumn; col++)
                        {
                            int angle = col;
                            AngleList.Add(angle);
                        }
                    }

                }
                else                                    // if the column 0 was not one of the selected items, just parse each column
                {
                    // Without column 0, only the selected camera columns count. [2,8] with offset
                    // 6 gives 8.
                    foreach (int col in item.Columns)
                    {
                        if (col >= columnOffset)
                        {
                            int angle = col;

                            AngleList.Add(angle);
                        }
                    }
                }
                if (AngleList.Count == 0) // as a last failsafe in case no columns were inserted
                    AngleList.Add(columnOffset);

                foreach (int destCol in AngleList)//every angle selected
                {
                    PlayListItem newItem = null;

                    // Input number is the column minus the offset, so column 8 with offset 6 is
                    // input 2. The ID string is built from the clip ID with that number plus one,
                    // and the alias is indexed by the input number.
                    int inputNum = destCol - columnOffset;

                    string id = Convert_EventIDToString.Instance.Convert(item.Item.ID, typeof(string), inputNum + 1, null) as string;

                    if (!string.IsNullOrEmpty(item.Item.FilePath))
                    {
                        // A file-based clip makes an entry only for input 0. Any other angle
                        // leaves newItem null and is skipped.
                        if(inputNum == 0)
                        {
                            newItem = new PlayListItem(item.Item.FilePath, item.Item.FrameRate, id, item.Item.Aliases[0], item.Item.StartTC, item.Item.EndTC, item.Item.InTC, item.Item.OutTC);
                        }
                    }
                    else
                    {
                        newItem = new PlayListItem(item.Item.TrackNo, inputNum, item.Item.FrameRate,
                                id,
                                 item.Item.Aliases[inputNum],
                                                            item.Item.StartTC,
                                                        item.Item.EndTC,
                                                    item.Item.InTC,
                                                item.Item.OutTC);
                    }


                    if (newItem != null)
                    {
                        newItem.AudioEnabled = item.Item.AudioEnabled;
                        newItem.AudioVolume = item.Item.AudioLevel;
                        playlistModel.Insert(fromIndex++, newItem); //fromIndex = index this item is inserting at, + 1
                        // Only keyframes whose Angle equals this input, or is -1, are cloned onto
                        // the new entry.
                        KeyframeCollection.GetKeyframes(item.Item.KfSwapId)
                                .Where(x => x.Angle == inputNum || x.Angle == -1)
                                .ToList().ForEach(x => newItem.AddKeyframe(new PtzKeyframe(x, newItem)));
                        playlistItems.Add(newItem);
                        newItem.InvalidateKfIconState();
                    }
                }
            }

            return playlistItems;
        }

        /// <summary>
        /// makes a copy of PlaylistItmes to be added to playlist. Used paste or drag and drop.
        /// the PlaylistItems are either placed after gridRow's DataGridRow or at the end of the list
        /// </summary>
        /// <param name="items">PlaylistItems to be copied, the value can be also be obtained from <see cref="DataGridUtils.GetSelectedPlaylistItems(ReplayDataGrid)"/> , but 
        /// this method's caption specifies the clips are not from the playlist so leave it like this</param>
        /// <param name="row">the PlaylistItem's gridRow, the clips will be copied after this gridRow's DataGridRow</param>
        /// <param name="dstList">the Playlist to add the items to</param>
        /// <returns>a list of  the new PlaylistItems made from the Clip, for the caller to select etc after call</returns>
        /// <seealso cref="@paste@drag@"/>

        private List<PlayListItem> CopyFromPlaylist(List<DragDropItem<PlayListItem>> items, DataGridRow row, object dstList)
        {
            List<PlayListItem> playlistItems = new List<PlayListItem>();
            PlaylistModel playlistModel = dstList as PlaylistModel;
            if (playlistModel == null)
                return playlistItems;

            if (row != null && (row.Item is PlayListItem) == false)
                return playlistItems;

                                                                //get the playlistitem index which is after this row, or the end of list if row is null
            int fromIndex = row != null ? (playlistModel.IndexOf(row.Item as PlayListItem) + 1) : playlistModel.Count;
            foreach (DragDropItem<PlayListItem> item in items)
            {
                PlayListItem newItem = null;
                // Entries with a file path are rebuilt from that file. Other entries are rebuilt
                // from their recorded track and input numbers.
                if (item.Item.FilePath != null)
                {
                    newItem = new PlayListItem(item.Item.FilePath,
                                                            item.Item.FrameRate,
                                                        item.Item.ID,
                                                    item.Item.Name,
                                                item.Item.StartTimecode,
                                                        item.Item.EndTimecode,
                                                    item.Item.InTimecode,
                                                item.Item.OutTimecode);
                }
                else
                {
                    newItem = new PlayListItem(item.Item.RecordedDesc.m_track_no,
                                                            item.Item.RecordedDesc.m_input_no,
                                                            item.Item.FrameRate,
                                                        item.Item.ID,
                                                    item.Item.Name,
                                                item.Item.StartTimecode,
                                                        item.Item.EndTimecode,
                                                    item.Item.InTimecode,
                                                item.Item.OutTimecode);
                }

                // Audio, speed and all the transition and effect settings are copied field by
                // field, followed by the keyframes found through the source's KfSwapId.
                newItem.AudioEnabled = item.Item.AudioEnabled;
                newItem.AudioVolume = item.Item.AudioVolume;
                newItem.Speed = item.Item.Speed;
                newItem.UseTransition = item.Item.UseTransition;
                newItem.TransitionDuration = item.Item.TransitionDuration;
                newItem.TransitionName = item.Item.TransitionName;
                newItem.TransitionEffectPath = item.Item.TransitionEffectPath;
                newItem.EffectAudioFilePath = item.Item.EffectAudioFilePath;
                newItem.EffectReverseAudioFilePath = item.Item.EffectReverseAudioFilePath;
                newItem.TransitionDefaultLength = item.Item.TransitionDefaultLength;
                newItem.TransitionMultiplier = item.Item.TransitionMultiplier;
                newItem.TransitionReverse = item.Item.TransitionReverse;
                newItem.TransitionAudioEnabled = item.Item.TransitionAudioEnabled;
                newItem.TransitionAudioLevel = item.Item.TransitionAudioLevel;
                playlistModel.Insert(fromIndex++, newItem);
                KeyframeCollection.GetKeyframes(item.Item.KfSwapId)
                    .ForEach(x => newItem.AddKeyframe(new PtzKeyframe(x, newItem)));
                playlistItems.Add(newItem);
                newItem.InvalidateKfIconState();

            }
            return playlistItems;
        }

        /// <summary>
        /// Reselects items after a reorder. The first item's first stored column gets focus and
        /// becomes the current cell. The remaining cells are added while the ignore flag is raised,
        /// and the current cell is added last, after the flag is lowered.
        /// </summary>
        private void SelectAndFocusItems<T>(List<DragDropItem<T>> items)
        {
            T first = items[0].Item;
            int colIndex = items[0].Columns[0];

            UnselectAllCells();
            UpdateLayout();

            ScrollIntoView(first, Columns[colIndex]);
            
            if (ItemContainerGenerator.ContainerFromItem(first) is DataGridRow row)
            {
                // get the cell to set the focus on, system will set it to start with all the other
                // selected items selected
                var cellsPresenter = UiUtils.GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(row);
                if(cellsPresenter != null)
                {
                    // Stored columns are display indexes, and the cell container is found through
                    // the column's DisplayIndex.
                    var cell = cellsPresenter.ItemContainerGenerator.ContainerFromIndex(Columns[colIndex].DisplayIndex) as System.Windows.Controls.DataGridCell;

                    if(cell != null)
                    {
                        CurrentCell = new DataGridCellInfo(cell);
                        cell.Focus();
                    }
                        
                }
            }

            // put back all selected cells again
            m_IgnoreSelectionChanges = true;
            foreach(var item in items)
            {
                foreach (int col in item.Columns)
                {
                    if (!((object)item.Item == (object)first && col == colIndex))
                        SelectedCells.Add(new DataGridCellInfo( item.Item, Columns[col]));
                }
            }

            m_IgnoreSelectionChanges = false;
            SelectedCells.Add(CurrentCell);
        }

        private T GetItemsModel<T>() where T : class
        {
            // Unwraps a collection view to its source collection. The result is null when the
            // source is not a T, for example a composite source asked for as ClipsModel.
            var view = ItemsSource as ICollectionView;
            return ((view != null) ? view.SourceCollection : ItemsSource) as T;
        }

        private void WaitForDoubleClick(MouseButtonEventArgs eventArgs)
        {
            // Uses the cell under the event position, which may be null.
            WaitForDoubleClick(eventArgs, UiUtils.GetVisualParentFromPoint<DataGridCell>(this, eventArgs.GetPosition(this)));
        }

        private void WaitForDoubleClick(MouseButtonEventArgs eventArgs, DataGridCell cell)
        {
            if (m_ClickTimer == null)
            {
                m_ClickTimer = new DispatcherTimer();
                // The interval is the system double-click time, so a second click within it
                // cancels the tick through OnMouseDoubleClick.
                m_ClickTimer.Interval = TimeSpan.FromMilliseconds(System.Windows.Forms.SystemInformation.DoubleClickTime);
                // The tick fires once: it stops the timer, raises Click with the saved cell, then
                // lowers the ignore flag and forgets the cell.
                m_ClickTimer.Tick += (EventHandler)((sender, e) =>
               {
                   m_ClickTimer.Stop();
                   if (Click != null)
                       Click(this, m_ClickedCell);
                   m_IgnoreSelectionChanges = false;
                   m_ClickedCell = null;
               });
            }

            // Selection changes during the wait are flagged as ones to ignore until the tick or a
            // cancel.
            m_IgnoreSelectionChanges = true;
            m_ClickedCell = cell;
            m_ClickTimer.Start();
        }

        private void CancelWaitForDoubleClick()
        {
            if (m_ClickTimer != null && m_ClickTimer.IsEnabled)
                m_ClickTimer.Stop();
            // Clears the click-wait state even when no timer was running.
            m_IgnoreSelectionChanges = false;
            m_MouseDownForClick = false;
        }

        #region Undo/Redo

        private void AddToUndoList_Delete()
        {
            List<int> rowIndexes = new List<int>();

            if (!IsPlaylist)
            {
                ClipsModel clipModel = GetItemsModel<ClipsModel>();
                // In the composite view there is no single clips model to snapshot, so the history
                // is cleared instead.
                if (clipModel == null && UsingCompositeCollection)
                {
                    ClearUndoRedoStacks();
                    return;
                }

                List<ClipsModel> undoList = new List<ClipsModel>();
                undoList.Add(clipModel);
                // The model is serialized before the delete so undo can restore it. The sorted row
                // indexes of the selected clips and playlist entries say which rows are being
                // deleted.
                Modules2.Replay.WPF.UndoRedo.UndoState<ClipsModel>.Serialize(undoList);

                List<SelectedClip> selectedClips = DataGridUtils.GetSelectedClips(this, 0);
                if (selectedClips.Count > 0)
                {
                    foreach (SelectedClip clips in selectedClips)
                    {
                        int rowIndex = clipModel.IndexOf(clips.Clip);
                        rowIndexes.Add(rowIndex);
                        rowIndexes.Sort();
                    }

                }

                if (m_UndoRedo != null)
                    m_UndoRedo.AddToUndoCollectionDelete(this, undoList, clipModel, rowIndexes, IsPlaylist);
            }
            else
            {
                PlaylistModel playlistModel = GetItemsModel<PlaylistModel>();
                if (playlistModel == null)
                    return;

                List<PlaylistModel> undoList = new List<PlaylistModel>();
                undoList.Add(playlistModel);
                Modules2.Replay.WPF.UndoRedo.UndoState<PlaylistModel>.Serialize(undoList);

                List<PlayListItem> selectedPlaylistItems = DataGridUtils.GetSelectedPlaylistItems(this);
                if (selectedPlaylistItems.Count > 0)
                {
                    foreach (PlayListItem playlistItems in selectedPlaylistItems)
                    {
                        int rowIndex = playlistModel.IndexOf(playlistItems);
                        rowIndexes.Add(rowIndex);
                        rowIndexes.Sort();
                    }
                }

                if (m_UndoRedo != null)
                    m_UndoRedo.AddToUndoCollectionDelete(this, undoList, playlistModel, rowIndexes, IsPlaylist);

            }
        }

        private void AddToUndoList_Paste(bool hasPasted, DragDropData data, DataGridRow row)
        {
            // Mirrors the TransferData guard: playlist data pasted into the clips list is not
            // recorded.
            if (!IsPlaylist && data.IsPlaylistData)
                return;

            object dstList = GetItemsModel<object>();
            if (dstList == null)
                return;
            // Records against this grid's own model. A null cast leaves the paste recorder with
            // nothing to record.
            if (IsPlaylist)
            {
                List<PlaylistModel> undoList = new List<PlaylistModel>();
                AddToUndoListOnPaste(undoList, dstList as PlaylistModel, row, hasPasted);
            }
            else
            {
                List<ClipsModel> undoList = new List<ClipsModel>();
                AddToUndoListOnPaste(undoList, dstList as ClipsModel, row, hasPasted);
            }
        }

        private void AddToUndoList_Move(bool hasMoved, DragDropData data, DataGridRow row)
        {
            object dstList = GetItemsModel<object>();
            if (dstList == null)
                return;
            object srcList = !data.IsClipsData ? (object)data.SourcePlaylist : (object)data.SourceClips;
            // Playlist to playlist and clips to clips are recorded as moves. Any other pair, clips
            // dropped into the playlist, is recorded as a paste into the playlist.
            if (IsPlaylist && data.IsPlaylistData)
            {
                List<PlaylistModel> undoList = new List<PlaylistModel>();
                AddToUndoListOnMoving(undoList, srcList as PlaylistModel, dstList as PlaylistModel, data.PlaylistData, hasMoved);
            }
            else if(!IsPlaylist && data.IsClipsData)
            {
                List<ClipsModel> undoList = new List<ClipsModel>();
                AddToUndoListOnMoving(undoList, srcList as ClipsModel, dstList as ClipsModel, data.ClipsData, hasMoved);
            }
            else
            {
                List<PlaylistModel> undoList = new List<PlaylistModel>();
                AddToUndoListOnPaste(undoList, dstList as PlaylistModel, row, hasMoved);
            }
        }


        private void AddToUndoListOnMoving<M, T>(List<M> collection, M srcList, M dstList, List<DragDropItem<T>> items, bool hasMoved)
            where M : ObservableCollection<T>
            where T : class
        {
            var rowIndex = -1;
            // The state list holds the single model for an in-place move, or source then
            // destination for a move across models.
            if (srcList == dstList)
                collection.Add(dstList);
            else
            {
                collection.Add(srcList);
                collection.Add(dstList);
            }

            // The before call clears both index lists, serializes the models, and records each
            // dragged item's source index, sorted.
            if (!hasMoved)
            {
                this.m_UndoRedo.UndoRowIndexes.Clear();
                this.m_UndoRedo.RedoRowIndexes.Clear();
                Modules2.Replay.WPF.UndoRedo.UndoState<M>.Serialize(collection);
                foreach (DragDropItem<T> dropData in items)
                {
                    if (srcList.Contains(dropData.Item))
                        rowIndex = srcList.IndexOf(dropData.Item);
                    if (rowIndex >= 0)
                    {
                        this.m_UndoRedo.UndoRowIndexes.Add(rowIndex);
                        m_UndoRedo.UndoRowIndexes.Sort();
                    }
                }

            }
            else
            {
                // The after call records where the moved items now sit. It uses the current
                // selection, which TransferData has set to them, then adds the move to the undo
                // collection.
                if (IsPlaylist)
                {
                    var playlistItem = DataGridUtils.GetSelectedPlaylistItems(this);
                    foreach (var item in playlistItem)
                    {
                        if (dstList.Contains(item as T))
                            rowIndex = dstList.IndexOf(item as T);
                        if (rowIndex >= 0)
                        {
                            m_UndoRedo.RedoRowIndexes.Add(rowIndex);
                            m_UndoRedo.RedoRowIndexes.Sort();
                        }

                    }

                }
                else
                {
                    var clipsItem = DataGridUtils.GetSelectedClips(this, 0);
                    foreach (var item in clipsItem)
                    {
                        if (dstList.Contains(item.Clip as T))
                            rowIndex = dstList.IndexOf(item.Clip as T);
                        if (rowIndex >= 0)
                        {
                            m_UndoRedo.RedoRowIndexes.Add(rowIndex);
                            m_UndoRedo.RedoRowIndexes.Sort();
                        }
                    }
                }

                if (m_UndoRedo != null)
                    m_UndoRedo.AddToUndoCollectionMove(this, collection, dstList, -1, IsPlaylist);

            }

        }

        private void AddToUndoListOnPaste<T>(List<T> collection, T model, DataGridRow row, bool hasPasted) where T : class    //add undo list when pasting or droping items no tone same window
        {
            var rowIndex = -1;
            List<int> rowIndexes = new List<int>();
            IList list = model as IList;
            if (list == null)
                return;

            // The before call only serializes the model, and the after call gathers indexes. Both
            // receive the same model, so the saved state and the recorded indexes refer to one
            // list.
            collection.Add(model);
            if (!hasPasted)
            {

                Modules2.Replay.WPF.UndoRedo.UndoState<T>.Serialize(collection);

                return;
            }

            // After the paste, the selection holds the pasted items, so their indexes in the model
            // are the rows that were added.
            if (IsPlaylist)
            {
                List<PlayListItem> playlistItems = DataGridUtils.GetSelectedPlaylistItems(this);
                foreach (var item in playlistItems)
                {
                    if (list.Contains(item))
                        rowIndex = list.IndexOf(item);
                    if (rowIndex >= 0)
                        rowIndexes.Add(rowIndex);
                }

            }
            else
            {
                List<SelectedClip> selectedClipsItems = DataGridUtils.GetSelectedClips(this, 0);
                foreach(var item in selectedClipsItems)
                {
                    if (list.Contains(item.Clip))
                        rowIndex = list.IndexOf(item.Clip);
                    if (rowIndex >= 0)
                        rowIndexes.Add(rowIndex);

                }
            }

            // Insert point as the copy methods used it: right after the target row, or the list's
            // count when there was no row.
            int toIndex = row != null ? list.IndexOf(row.Item) + 1 : list.Count;
            if(this.m_UndoRedo != null)
                m_UndoRedo.AddToUndoCollectionPaste(this, collection, model, rowIndexes, toIndex, IsPlaylist);

        }

        #endregion

        #endregion

        #region Item Classes

        /// <summary>
        /// Equality compares only Item by reference and ignores Columns, so list lookups work by
        /// item with a bare probe. Columns is null only when Item is null, as in that probe.
        /// </summary>
        [Serializable]
        public struct DragDropItem<T> : IEquatable<DragDropItem<T>>
        {
            public T Item;
            public List<int> Columns;

            public DragDropItem(T item)
            {
                Item = item;
                Columns = (Item != null) ? new List<int>() : null;
            }

            public Boolean Equals(DragDropItem<T> item)
            {
                return ((object)Item == (object)item.Item);
            }
        }

        /// <summary>
        /// Payload for clipboard and drag data. The source models are set only for drags. Item
        /// lists always exist, and the Is...Data flags are true when either a source model or at
        /// least one item is present.
        /// </summary>
        [Serializable]
        public class DragDropData
        {
            #region Constructors

            public DragDropData()
            {
                PlaylistData = new List<DragDropItem<PlayListItem>>();
                ClipsData = new List<DragDropItem<Clip>>();
            }

            ~DragDropData()
            {
                SourcePlaylist = null;
                SourceClips = null;
            }
            #endregion

            #region Properties

            public Boolean DragDrop { get; set; }
            public int NumColumns { get; set; }

            #region Playlist

            public Boolean IsPlaylistData
            {
                get { return SourcePlaylist != null || PlaylistData.Count != 0; }
            }

            public PlaylistModel SourcePlaylist { get; set; }

            public List<DragDropItem<PlayListItem>> PlaylistData { get; set; }

            #endregion

            #region Clips

            public Boolean IsClipsData
            {
                get { return SourceClips != null || ClipsData.Count != 0; }
            }

            public ClipsModel SourceClips { get; set; }

            public List<DragDropItem<Clip>> ClipsData { get; set; }

            #endregion

            #endregion

            #region Fields

            /// <summary>
            /// Format name for the DataObject and the clipboard. Every GetDataPresent, GetData and
            /// ContainsData check in this grid uses it.
            /// </summary>
            public static readonly string Name = "ReplayDataGrid.DragDropData";

            #endregion
        }

        #endregion

        private void SpoofShortcut(string shortcutName, Dictionary<string,object> extraArgs)
        {
            // Builds a shortcut event tagged with the list type, playlist or clipslist, adds any
            // extra arguments, and sends it to the macro system so deletes and moves can be picked
            // up there.
            ShortcutEventArgs eventArgs = new ShortcutEventArgs();
            eventArgs.ShortcutName = shortcutName;

            eventArgs.SetValue("type", IsPlaylist ? "playlist" : "clipslist");

            if(extraArgs != null)
            {
                foreach (var arg in extraArgs)
                    eventArgs.SetValue(arg.Key, arg.Value);
            }

            Shortcuts.GetShortcuts().SendShortcutToMacro(eventArgs.ShortcutName, eventArgs);
        }
    }
}
