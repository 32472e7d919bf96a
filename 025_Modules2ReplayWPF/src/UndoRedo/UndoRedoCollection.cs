/*
 * Records one insert, delete or move of rows in the clips or playlist table and replays it
 * backwards or forwards on the model the main window currently shows. Undo and Redo act only for
 * the newest instance with the same T. They read a state list through UndoState<T>.Deserialize,
 * hand _values to UndoState<T>.Serialize, and then dispatch on the action type. InsertRange and
 * DeleteRange mirror each other: each removes rows in one direction and re-inserts items taken
 * from the first element of the state list in the other. The insert and move paths then adjust
 * clip IDs for clip data, and each path ends by moving the grid's selection and current cell to
 * the affected items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Threading;

namespace Modules2.Replay.WPF.UndoRedo
{
    [Serializable]
    public class UndoRedoCollection<T> : IUndoRedo
    {
        /// <summary>
        /// Values captured when the entry was created; the move helpers read its first and last
        /// elements as lists.
        /// </summary>
        List<T> _values;

        /// <summary>
        /// Rows touched by the change; for a move, the rows before the move.
        /// </summary>
        List<int> _startIndexes;

        /// <summary>
        /// Rows after a move; only the move constructor sets it, so it stays null for inserts and
        /// deletes.
        /// </summary>
        List<int> _endIndexes;

        bool _isClipsModel;

        /// <summary>
        /// Picks the InsertRange, DeleteRange or MoveRange branch in Undo and Redo; any other value
        /// makes both do nothing.
        /// </summary>
        ActionType _actionType;

        /// <summary>
        /// Position from which clip IDs are resynced after an insert on clip data; a negative value
        /// skips the resync, and constructors without this parameter leave it at 0.
        /// </summary>
        int _syncPos = 0;

        /// <summary>
        /// For multi-row clip moves, 0 selects the event-ID rearrangement instead of the plain
        /// multi-selection one; constructors without this parameter leave it at 0.
        /// </summary>
        int _changedColumn = 0;

        /// <summary>
        /// Grid whose current cell and selection are moved after each operation.
        /// </summary>
        ReplayDataGrid _datagrid = null;

        /// <summary>
        /// Static in a generic class, so it is shared only by instances with the same T; it always
        /// holds the ID of the newest such instance.
        /// </summary>
        static int _counter = 0;
        public int ID { get; set; }

        public UndoRedoCollection(ReplayDataGrid dg, List<T> values, List<int> rows, bool isClipsData, ActionType actionType)
        {
            // Interlocked.Increment returns the new value, so each instance gets a distinct ID,
            // and _counter equals it until another instance with the same T is created.
            ID = Interlocked.Increment(ref _counter);
            _datagrid = dg;
            _values = values;
            _startIndexes = rows;
            _isClipsModel = isClipsData;
            _actionType = actionType;
        }

        public UndoRedoCollection(ReplayDataGrid dg, List<T> values, List<int> rows, int syncPos, bool isClipsData, ActionType actionType)
        {
            ID = Interlocked.Increment(ref _counter);
            _datagrid = dg;
            _values = values;
            _startIndexes = rows;
            _syncPos = syncPos;
            _isClipsModel = isClipsData;
            _actionType = actionType;
        }

        public UndoRedoCollection(ReplayDataGrid dg, List<T> values, List<int> oldRows, List<int> newRows, bool isClipsData, int changedColumn, ActionType actionType)
        {
            ID = Interlocked.Increment(ref _counter);
            _datagrid = dg;
            _values = values;
            _startIndexes = oldRows;
            _endIndexes = newRows;
            _isClipsModel = isClipsData;
            _actionType = actionType;
            _changedColumn = changedColumn;
        }

        public void Undo()
        {
            // Only the newest entry acts: once entries with IDs 4 and 5 exist, Undo on entry 4
            // returns at once because _counter is 5.
            if (_counter != ID) return;
            // The state is read before _values is handed to Serialize, so the operation below
            // works on what was read here.
            var state = UndoState<T>.Deserialize();
            if (state == null) return;
            UndoState<T>.Serialize(_values);
            switch (_actionType)
            {
                case ActionType.InsertRange:
                    // Undo of an insert passes isUndo as true, which removes the inserted rows.
                    InsertRange<T>(state, _startIndexes, _syncPos, true, _isClipsModel);
                    break;
                case ActionType.DeleteRange:
                    DeleteRange<T>(state, _startIndexes, true, _isClipsModel);
                    break;
                case ActionType.MoveRange:
                    MoveRange<T>(state, _startIndexes, _endIndexes, true, _isClipsModel);
                    break;
                default:
                    break;
            }
        }

        public void Redo()
        {
            if (_counter != ID) return;
            var state = UndoState<T>.Deserialize();
            if (state == null) return;
            UndoState<T>.Serialize(_values);
            switch (_actionType)
            {
                case ActionType.InsertRange:
                    // Redo re-inserts using the same rows and sync position that undo removed.
                    InsertRange<T>(state, _startIndexes, _syncPos, false, _isClipsModel);
                    break;
                case ActionType.DeleteRange:
                    DeleteRange<T>(state, _startIndexes, false, _isClipsModel);
                    break;
                case ActionType.MoveRange:
                    MoveRange<T>(state, _startIndexes, _endIndexes, false, _isClipsModel);
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Picks a rearrangement helper. More than one state means a multi-row move, and clip data
        /// with column 0 goes to the event-ID helper. A single state goes to the single-selection
        /// helper. newRows[0] becomes the sync position, so an empty newRows throws, and the catch
        /// ends the call.
        /// </summary>
        void MoveRange<T1>(List<T> states, List<int> oldRows, List<int> newRows, bool isUndo, bool isClipsData)
        {
            try
            {
                if (isUndo)
                {
                    if (states.Count > 1)
                    {
                        //In case of fe: undo after 'move across events', we need to rearrange the events respectively
                        if (isClipsData && _changedColumn == 0)
                        {
                            RearrangeClipItemsOnEventIDChanged(states, oldRows, newRows, isUndo, newRows[0]);
                        }
                        else //undo after having multiple selection
                        {
                            RearrangeItemsOnMutipleStates(states, oldRows, newRows, newRows[0], isUndo, isClipsData);
                        }
                    }
                    else //undo after having single selection
                    {
                        RearrangeItemsOnSingleStates(states, oldRows, newRows, newRows[0], isClipsData);
                    }
                }
                else
                {
                    if (states.Count > 1)
                    {
                        //If clips is affected and ID value is changed, then we need to rearrange the clip-lines in respective row
                        if (isClipsData && _changedColumn == 0)
                        {
                            RearrangeClipItemsOnEventIDChanged(states, oldRows, newRows, isUndo, newRows[0]);
                        }
                        else  //redo after having multiple selection
                        {
                            RearrangeItemsOnMutipleStates(states, oldRows, newRows, newRows[0], isUndo, isClipsData);
                        }
                    }
                    else  //redo after having single selection
                    {
                        // Redo swaps the row lists, so the helper removes at the old rows and
                        // inserts at the new ones.
                        RearrangeItemsOnSingleStates(states, newRows, oldRows, newRows[0], isClipsData);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Undo puts deleted items back by taking each row's item from the state list at that same
        /// index; redo deletes the rows again. Rows out of range are skipped one at a time instead
        /// of ending the whole batch.
        /// </summary>
        void DeleteRange<T1>(List<T> states, List<int> rows, bool isUndo, bool isClipsData)
        {
            try
            {
                MainWindow _window = Application.Current.MainWindow as MainWindow;
                if (_window == null || states.Count == 0) return;
                var addedItems = new List<object>();
                if (isClipsData)
                {
                    var clipsModel = _window.GetCurrentClipsModel();
                    var listToCompare = states[0] as ClipsModel;
                    if (isUndo)
                    {
                        //Get the items from states
                        for (int i = 0; i < rows.Count; i++)
                        {
                            var rowToInsert = rows[i];
                            // Ascending order puts each earlier item back before a later index is
                            // used, and an index equal to Count appends. Example: rows 1 and 3 in
                            // a 3-item model insert at 1, giving 4 items, then at 3.
                            if (rowToInsert < 0 || rowToInsert >= listToCompare.Count) continue;
                            var clip = listToCompare[rowToInsert];
                            if (clip == null || rowToInsert > clipsModel.Count) continue;
                            clipsModel.Insert(rowToInsert, clip);
                            addedItems.Add(clip);
                        }
                    }
                    else
                    {
                        //Get the rows from row no values
                        for (int i = rows.Count - 1; i >= 0; i--)
                        {
                            // The loop runs from the highest row down to keep lower indices valid:
                            // for rows 2 and 5, removing 2 first would shift the item at 5 to
                            // index 4.
                            var rowToDelete = rows[i];
                            if (rowToDelete < 0 || rowToDelete >= clipsModel.Count) continue;
                            clipsModel.RemoveAt(rowToDelete);
                        }
                    }
                }
                else
                {
                    // The playlist branch mirrors the clip branch, using PlaylistModel and its
                    // items.
                    var playlistModel = _window.GetCurrentPlaylistModel();
                    var listToCompare = states[0] as PlaylistModel;
                    if (isUndo)
                    {
                        //Get the items from states
                        for (int i = 0; i < rows.Count; i++)
                        {
                            var rowToInsert = rows[i];
                            if (rowToInsert < 0 || rowToInsert >= listToCompare.Count) continue;
                            var playListItem = listToCompare[rowToInsert];
                            if (playListItem == null || rowToInsert > playlistModel.Count) continue;
                            playlistModel.Insert(rowToInsert, playListItem);
                            addedItems.Add(playListItem);
                        }
                    }
                    else
                    {
                        //Get the rows from row no values
                        for (int i = rows.Count - 1; i >= 0; i--)
                        {
                            var rowToDelete = rows[i];
                            if (rowToDelete < 0 || rowToDelete >= playlistModel.Count) continue;
                            playlistModel.RemoveAt(rowToDelete);
                        }
                    }
                }
                // After undo the restored items are selected. After redo the focus goes to the
                // first deleted row, or to the last row if that row is now past the end.
                if (isUndo)
                {
                    SelectAndFocusRows(addedItems);
                }
                else
                {
                    GetItemsForSelection(rows, isClipsData);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Undo removes the pasted rows from the highest index down; redo re-inserts them from the
        /// state list. For clip data, IDs are then resynced from syncPos onward in both directions
        /// unless syncPos is negative.
        /// </summary>
        void InsertRange<T1>(List<T> states, List<int> rows, int syncPos, bool isUndo, bool isClipsData)
        {
            try
            {
                MainWindow _window = Application.Current.MainWindow as MainWindow;
                if (_window == null || states.Count == 0) return;
                var addedItems = new List<object>();
                if (isClipsData)
                {
                    var clipsModel = _window.GetCurrentClipsModel();
                    if (isUndo)
                    {
                        //Get the rows from row no values
                        for (int i = rows.Count - 1; i >= 0; i--)
                        {
                            var rowToDelete = rows[i];
                            if (rowToDelete < 0 || rowToDelete >= clipsModel.Count) continue;
                            clipsModel.RemoveAt(rowToDelete);
                        }
                    }
                    else
                    {
                        ClipsModel listToCompare = null;
                        //Get the ClipsModel to compare list
                        var serializedItem = states[0] as SerializedClipItemHolder;
                        if (serializedItem != null)
                            listToCompare = serializedItem.ClipsModel;
                        if (listToCompare == null)
                        {
                            listToCompare = new ClipsModel();
                            listToCompare.Add(states[0] as Clip);
                        }
                        //Get the items from states
                        for (int i = 0; i < rows.Count; i++)
                        {
                            var rowToInsert = rows[i];
                            if (rowToInsert < 0 || rowToInsert >= listToCompare.Count) continue;
                            var clip = listToCompare[rowToInsert];
                            if (clip == null || rowToInsert > clipsModel.Count) continue;
                            clipsModel.Insert(rowToInsert, clip);
                            addedItems.Add(clip);
                        }
                    }
                    if (syncPos >= 0)
                    {
                        ReSyncClipID(syncPos, clipsModel);
                    }
                }
                else
                {
                    var playlistModel = _window.GetCurrentPlaylistModel();
                    if (isUndo)
                    {
                        //Get the rows from row no values
                        for (int i = rows.Count - 1; i >= 0; i--)
                        {
                            var rowToDelete = rows[i];
                            if (rowToDelete < 0 || rowToDelete >= playlistModel.Count) continue;
                            playlistModel.RemoveAt(rowToDelete);
                        }
                    }
                    else
                    {
                        PlaylistModel listToCompare = null;
                        //Get the PlaylistModel to compare list
                        var serializedItem = states[0] as SerializedClipItemHolder;
                        if (serializedItem != null)
                            listToCompare = serializedItem.PlaylistModel;
                        if (listToCompare == null)
                        {
                            listToCompare = new PlaylistModel();
                            listToCompare.Add(states[0] as PlayListItem);
                        }
                        //Get the items from states
                        for (int i = 0; i < rows.Count; i++)
                        {
                            var rowToInsert = rows[i];
                            if (rowToInsert < 0 || rowToInsert >= listToCompare.Count) continue;
                            var playListItem = listToCompare[rowToInsert];
                            if (playListItem == null || rowToInsert > playlistModel.Count) continue;
                            playlistModel.Insert(rowToInsert, playListItem);
                            addedItems.Add(playListItem);
                        }
                    }
                }
                // Selection is the reverse of DeleteRange: after undo the focus goes near the
                // first removed row, after redo to the re-inserted items.
                if (isUndo)
                {
                    GetItemsForSelection(rows, isClipsData);
                }
                else
                {
                    SelectAndFocusRows(addedItems);
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Uses the last element of _values as the live list and states[0] as the source of moved
        /// items, both through IList. Undo only removes the moved rows at their new positions,
        /// highest first. Redo collects the source items at oldRows and inserts the i-th of them at
        /// the i-th new row.
        /// </summary>
        void RearrangeItemsOnMutipleStates(List<T> states, List<int> oldRows, List<int> newRows, int syncPos, bool isUndo, bool isClipsData)
        {
            if (states.Count < 1 || _values.Count < 1)
                return;

            IList srcList = null, dstList = null;
            List<object> changedClips = new List<object>();

            srcList = (_values[_values.Count - 1] as IList);
            dstList = (states[0] as IList);

            if (srcList == null || dstList == null) return;

            if (isUndo)
            {
                for (int i = (newRows.Count - 1); i >= 0; i--)
                {
                    var row = newRows[i];
                    var param = new object[] { row };
                    // The indexer is read through reflection on the Item property; the row is
                    // removed only if that item is non-null and the row is below Count.
                    var obj = srcList.GetType().GetProperty("Item").GetValue(srcList, param);
                    if (obj != null && row < srcList.Count)
                        srcList.RemoveAt(row);
                }
            }
            else
            {
                foreach (int i in oldRows)
                {
                    var param = new object[] { i };
                    var item = dstList.GetType().GetProperty("Item").GetValue(dstList, param);
                    if (item != null)
                        changedClips.Add(item);
                }

                for (int i = 0; i < newRows.Count; i++)
                {
                    var row = newRows[i];
                    var item = changedClips[i];
                    // A row equal to Count is allowed and appends.
                    if (item != null && row <= srcList.Count)
                        srcList.Insert(row, item);
                }
            }

            if (isClipsData)
            {
                // syncPos comes from newRows[0] in MoveRange, so clip IDs are resynced from the
                // first new row onward.
                ReSyncClipID(syncPos, srcList as ClipsModel);
            }

            // Undo focuses near the first new row; redo selects the moved items as cells.
            if (isUndo)
            {
                GetItemsForSelection(newRows, isClipsData);
            }
            else
            {
                SelectandFocusCells(changedClips);
            }

        }

        /// <summary>
        /// Uses _values[0] as the live list and states[0] as the source. It removes newRows from
        /// the live list highest first, then collects the source items at oldRows and inserts them
        /// back at those same positions. Example: for a row moved from 2 to 5, it removes row 5 and
        /// inserts the source's row 2 at index 2.
        /// </summary>
        void RearrangeItemsOnSingleStates(List<T> states, List<int> oldRows, List<int> newRows, int syncPos, bool isClipsData)
        {
            if (states.Count == 0 || _values.Count == 0)
                return;

            IList srcList = null, dstList = null;

            srcList = (_values[0] as IList);
            dstList = (states[0] as IList);

            if (srcList == null || dstList == null)
                return;

            for (int i = (newRows.Count - 1); i >= 0; i--)
            {
                var row = newRows[i];
                var param = new object[] { row };
                var obj = srcList.GetType().GetProperty("Item").GetValue(srcList, param);
                if (obj != null && row < srcList.Count)
                    srcList.RemoveAt(row);
            }

            List<object> changedClips = new List<object>();
            foreach (int i in oldRows)
            {
                var param = new object[] { i };
                var item = dstList.GetType().GetProperty("Item").GetValue(dstList, param);
                if (item != null)
                    changedClips.Add(item);
            }

            for (int i = 0; i < oldRows.Count; i++)
            {
                var row = oldRows[i];
                var item = changedClips[i];
                if (item != null && row <= srcList.Count)
                    srcList.Insert(row, item);
            }

            if (isClipsData)
            {
                // For clips, each clip in the live list takes the ID of the clip at the same
                // position in the source list.
                ReAssignClipIDs(srcList as ClipsModel, dstList as ClipsModel);
            }

            SelectandFocusCells(changedClips);
        }

        /// <summary>
        /// Moves clips between two lists in _values: the last element (srcList) and the first
        /// (destList). Undo takes the items at oldRows from states[0], removes newRows from srcList
        /// highest first and inserts the items into destList at oldRows. Redo takes the items at
        /// newRows from states[1], removes oldRows from destList and inserts the items into srcList
        /// at newRows.
        /// </summary>
        void RearrangeClipItemsOnEventIDChanged(List<T> states, List<int> oldRows, List<int> newRows, bool isUndo, int syncPos)
        {
            if (states.Count < 1 || _values.Count < 1)
                return;

            IList srcList = null, destList = null, holderList = null;

            srcList = (_values[_values.Count - 1] as IList);
            destList = (_values[0] as IList);

            if (srcList == null || destList == null)
                return;

            List<object> changedClips = new List<object>();
            if (isUndo)
            {
                holderList = (states[0] as IList);
                foreach (int i in oldRows)
                {
                    var param = new object[] { i };
                    var item = holderList.GetType().GetProperty("Item").GetValue(holderList, param);
                    if (item != null)
                        changedClips.Add(item);
                }

                for (int i = (newRows.Count - 1); i >= 0; i--)
                {
                    var row = newRows[i];
                    var param = new object[] { row };
                    var obj = srcList.GetType().GetProperty("Item").GetValue(srcList, param);
                    if (obj != null && row < srcList.Count)
                        srcList.RemoveAt(row);
                }

                for (int i = 0; i < oldRows.Count; i++)
                {
                    var row = oldRows[i];
                    var item = changedClips[i];
                    if (item != null && row <= destList.Count)
                        destList.Insert(row, item);
                }
            }
            else
            {
                // MoveRange calls this only with more than one state, so states[1] exists.
                holderList = (states[1] as IList);

                foreach (int i in newRows)
                {
                    var param = new object[] { i };
                    var item = holderList.GetType().GetProperty("Item").GetValue(holderList, param);
                    if (item != null)
                        changedClips.Add(item);
                }

                for (int i = (oldRows.Count - 1); i >= 0; i--)
                {
                    var row = oldRows[i];
                    var param = new object[] { row };
                    var obj = destList.GetType().GetProperty("Item").GetValue(destList, param);
                    if (obj != null && row < destList.Count)
                        destList.RemoveAt(row);
                }

                for (int i = 0; i < newRows.Count; i++)
                {
                    var row = newRows[i];
                    var item = changedClips[i];
                    if (item != null && row <= srcList.Count)
                        srcList.Insert(row, item);
                }
            }

            // After undo, srcList's IDs are resynced from newRows[0]; after redo they are copied
            // from the holder list when the lengths match.
            if (isUndo)
            {
                ReSyncClipID(syncPos, srcList as ClipsModel);
                GetItemsForSelection(newRows, _isClipsModel);
            }
            else
            {
                ReAssignClipIDs(srcList as ClipsModel, holderList as ClipsModel);
                SelectandFocusCells(changedClips);
            }
        }

        /// <summary>
        /// Selects one item: the one at rows[0] if it lies before the last index, otherwise the
        /// last item. Example: with 5 items, rows[0] of 2 selects index 2, while 4 or 9 selects
        /// index 4. Nothing is selected when rows or the current model is empty.
        /// </summary>
        void GetItemsForSelection(List<int> rows, bool isClipslist)
        {
            MainWindow _window = Application.Current.MainWindow as MainWindow;
            if (_window == null || rows.Count == 0)
                return;

            ClipsModel clipsModel = null;
            PlaylistModel playListModel = null;
            List<object> selectedcellList = new List<object>();
            if (isClipslist)
            {
                clipsModel = _window.GetCurrentClipsModel();
                if (clipsModel.Count == 0)
                    return;
            }
            else
            {
                playListModel = _window.GetCurrentPlaylistModel();
                if (playListModel.Count == 0)
                    return;
            }

            var startRow = rows[0];
            object obj = null;
            if (isClipslist)
            {
                if (startRow < (clipsModel.Count - 1))
                {
                    obj = clipsModel[startRow];
                    selectedcellList.Add(obj);
                }
                else
                {
                    obj = clipsModel[clipsModel.Count - 1];
                    selectedcellList.Add(obj);
                }
            }
            else
            {
                if (startRow < (playListModel.Count - 1))
                {
                    obj = playListModel[startRow];
                    selectedcellList.Add(obj);
                }
                else
                {
                    obj = playListModel[playListModel.Count - 1];
                    selectedcellList.Add(obj);
                }
            }

            SelectandFocusCells(selectedcellList);
        }

        /// <summary>
        /// Needs the main window to be a MainWindow, a non-empty list and a grid with a valid
        /// current cell. It clears the selection, makes the first item in the current column the
        /// current cell, then has the grid select and focus all listed items as cells.
        /// </summary>
        void SelectandFocusCells(List<object> changedClips)
        {
            if (!((Application.Current.MainWindow is MainWindow)))
                return;

            if (changedClips.Count == 0)
                return;

            ReplayDataGrid dg = _datagrid;
            if (dg == null || !dg.CurrentCell.IsValid)
                return;
            dg.UnselectAllCells();
            var cellInfo = new DataGridCellInfo(changedClips[0], dg.CurrentColumn);
            dg.CurrentCell = cellInfo;
            dg.SelectAndFocusCells<object>(changedClips, true, 0);
        }

        /// <summary>
        /// Same steps as SelectandFocusCells, but the grid selects whole rows.
        /// </summary>
        void SelectAndFocusRows(List<object> selectClips)
        {
            if (!((Application.Current.MainWindow is MainWindow)))
                return;

            if (selectClips.Count == 0)
                return;

            ReplayDataGrid dg = _datagrid;
            if (dg == null || !dg.CurrentCell.IsValid)
                return;
            dg.UnselectAllCells();
            var cellInfo = new DataGridCellInfo(selectClips[0], dg.CurrentColumn);
            dg.CurrentCell = cellInfo;
            dg.SelectAndFocusRows<object>(selectClips, true, 0);
        }

        /// <summary>
        /// Copies IDs from dstList into the clips of srcList at the same positions; if the lengths
        /// differ, nothing changes. Example: srcList IDs 3,4 and dstList IDs 4,3 leave srcList as
        /// 4,3.
        /// </summary>
        void ReAssignClipIDs(ClipsModel srcList, ClipsModel dstList)
        {
            if (srcList.Count != dstList.Count)
                return;

            for (int i = 0; i < srcList.Count; i++)
            {
                Clip tmpClip = srcList[i];
                int oldID = srcList[i].ID;
                int newID = dstList[i].ID;
                if (oldID != newID)
                {
                    tmpClip.ID = newID;
                }
            }
        }

        /// <summary>
        /// Collects the clips from syncPos to the end only to count them, then calls ReSyncID with
        /// syncPos and that count. Example: 10 clips and syncPos 3 give ReSyncID(3, 7); a syncPos
        /// at or past the end gives a count of 0.
        /// </summary>
        void ReSyncClipID(int syncPos, ClipsModel srcClips)
        {
            if (srcClips.Count == 0)
                return;
            List<Clip> tempList = new List<Clip>();
            for (int i = syncPos; i < srcClips.Count; i++)
            {
                Clip tmpClip = srcClips[i];
                tempList.Add(tmpClip);
            }

            srcClips.ReSyncID(syncPos, tempList.Count);
        }

    }
}
