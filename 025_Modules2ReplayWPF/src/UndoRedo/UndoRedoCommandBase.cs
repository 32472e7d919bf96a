/*
 * Provides the Undo and Redo commands for the UI and the helpers that record table edits onto
 * per-model undo stacks. Each AddTo method sets a static flag saying whether the edit was on clip
 * data, builds an undo entry, clears the model's redo stack and pushes the entry. Running a
 * command reads that flag to choose whether the clips or the playlist model acts. The commands are
 * enabled only when either model can act and the search tab for the active output is not checked.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;

namespace Modules2.Replay.WPF.UndoRedo
{
    public class UndoRedoCommandBase
    {
        #region Fields

        private ICommand m_undoCommand;
        private ICommand m_redoCommand;
        private App m_App;

        #endregion

        #region Constructors

        public UndoRedoCommandBase()
        {
            // Null if the current application is not an App, and then both enable checks return
            // false.
            m_App = Application.Current as App;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The undo command
        /// </summary>
        public ICommand UndoCommand
        {
            get
            {
                // Each read of UndoCommand builds a new RelayCommand and overwrites the field.
                return m_undoCommand = new RelayCommand(() =>
                {
                    SetUndoAction();

                },
                    () =>
                    {
                        return IsUndoActionPossible();
                    }
                );
            }
        }

        /// <summary>
        /// The redo command
        /// </summary>
        public ICommand RedoCommand
        {
            get
            {
                return m_redoCommand = new RelayCommand(() =>
                {
                    SetRedoAction();
                },
                    () =>
                    {
                        return IsRedoActionPossible();
                    }
                );
            }
        }

        #endregion

        #region Private methods

        void SetUndoAction()
        {
            // If neither model can undo, the condition below is still true through its second
            // clause, so the clips model's Undo is called.
            MainWindow _window = m_App.Window;
            if (_window != null)
            {
                // Chooses the table from the static flag set when the last undo entry was
                // recorded, not from the table that has focus. Once that table has nothing left to
                // undo, the other table's entries are undone.
                if ((UndoRedoModelBase.IsClipsData && _window.GetCurrentClipsModel().CanUndo) || !_window.GetCurrentPlaylistModel().CanUndo)
                    _window.GetCurrentClipsModel().Undo();
                else
                    _window.GetCurrentPlaylistModel().Undo();
            }
        }

        bool IsUndoActionPossible()
        {

            MainWindow _window = m_App == null ? null : m_App.Window;
            if (_window != null)
            {
                // Undo is disabled while the search tab of the active output is checked, whatever
                // either table holds.
                if (!_window.IsSearchTabChecked[_window.theModel.ActiveOutput])
                {
                    return _window.GetCurrentClipsModel().CanUndo || _window.GetCurrentPlaylistModel().CanUndo;
                }
            }
            return false;
        }

        void SetRedoAction()
        {
            MainWindow _window = m_App.Window;
            if (_window != null)
            {
                // As with undo, the flagged table first, then the other one.
                if ((UndoRedoModelBase.IsClipsData && _window.GetCurrentClipsModel().CanRedo) || !_window.GetCurrentPlaylistModel().CanRedo)
                    _window.GetCurrentClipsModel().Redo();
                else
                    _window.GetCurrentPlaylistModel().Redo();
            }
        }

        bool IsRedoActionPossible()
        {
            MainWindow _window = m_App == null ? null : m_App.Window;
            if (_window != null)
            {
                // Same search-tab rule as undo.
                if (!_window.IsSearchTabChecked[_window.theModel.ActiveOutput])
                {
                    return _window.GetCurrentClipsModel().CanRedo || _window.GetCurrentPlaylistModel().CanRedo;
                }
            }
            return false;
        }

        #endregion
    }

    public class UndoRedoModelBase
    {
        /// <summary>
        /// Row lists that callers fill through UndoRowIndexes and RedoRowIndexes before a move is
        /// recorded.
        /// </summary>
        List<int> _undoRowIndexes = new List<int>();

        List<int> _redoRowIndexes = new List<int>();

        /// <summary>
        /// Static, so the kind of the last recorded change decides which table the shared undo
        /// and redo commands act on first.
        /// </summary>
        public static bool IsClipsData { get; private set; }

        public List<int> UndoRowIndexes
        {
            get { return _undoRowIndexes; }
        }

        public List<int> RedoRowIndexes
        {
            get { return _redoRowIndexes; }
        }

        public void AddToUndoProperties<T>(ReplayDataGrid dg, int rowIndex, string property, object value, int angle, T model, UndoRedoBatch<T> batchUndo)
        {
            // An exact type comparison: only a model whose runtime type is ClipsModel counts as
            // clip data.
            IsClipsData = model.GetType() == typeof(ClipsModel) ? true : false;
            var undoModel = new UndoRedoProperties<T>(dg, rowIndex, property, value, angle, model);
            if (undoModel != null)
            {
                // With a batch, the change joins the batch and the batch itself is pushed as the
                // entry; the single-change entry is not pushed on its own.
                if (batchUndo != null)
                {
                    batchUndo.Add(undoModel);
                    if (IsClipsData)
                    {
                        var clipsModel = model as ClipsModel;
                        clipsModel?.RedoStack.Clear();
                        clipsModel?.UndoStack.Push(batchUndo);
                    }
                    else
                    {
                        var playlistModel = model as PlaylistModel;
                        playlistModel?.RedoStack.Clear();
                        playlistModel?.UndoStack.Push(batchUndo);
                    }
                    return;
                }

                // Each new entry clears the redo stack before it is pushed, so redo works only
                // until the next edit is recorded.
                if (IsClipsData)
                {
                    var clipsModel = model as ClipsModel;
                    clipsModel?.RedoStack.Clear();
                    clipsModel?.UndoStack.Push(undoModel);
                }
                else
                {
                    var playlistModel = model as PlaylistModel;
                    playlistModel?.RedoStack.Clear();
                    playlistModel?.UndoStack.Push(undoModel);
                }
            }
        }

        /// <summary>
        /// The IsPlaylist flag, not the model's type, picks the stack; a model that is not of the
        /// matching type pushes nothing.
        /// </summary>
        public void AddToUndoCollectionDelete<T>(ReplayDataGrid dg, List<T> items, T model, List<int> rows, bool IsPlaylist)
        {
            IsClipsData = IsPlaylist ? false : true;
            var undoModel = new UndoRedoCollection<T>(dg, items, rows, IsClipsData, ActionType.DeleteRange);
            if (undoModel != null)
            {
                if (IsClipsData)
                {
                    var clipsModel = model as ClipsModel;
                    clipsModel?.RedoStack.Clear();
                    clipsModel?.UndoStack.Push(undoModel);
                }
                else
                {
                    var playlistModel = model as PlaylistModel;
                    playlistModel?.RedoStack.Clear();
                    playlistModel?.UndoStack.Push(undoModel);
                }
            }
        }

        /// <summary>
        /// model is expected to be a SerializedClipItemHolder whose ModelObject is the target
        /// model. Any other value leaves both stacks unchanged, although IsClipsData has already
        /// been set.
        /// </summary>
        public void AddToUndoCollectionPaste<T>(ReplayDataGrid dg, List<T> items, T model, List<int> rows, int syncPos, bool IsPlaylist)
        {
            IsClipsData = IsPlaylist ? false : true;
            var undoModel = new UndoRedoCollection<T>(dg, items, rows, syncPos, IsClipsData, ActionType.InsertRange);
            if (IsClipsData)
            {
                var clipsModel = (model as SerializedClipItemHolder)?.ModelObject as ClipsModel;
                clipsModel?.RedoStack.Clear();
                clipsModel?.UndoStack.Push(undoModel);
            }
            else
            {
                var playlistModel = (model as SerializedClipItemHolder)?.ModelObject as PlaylistModel;
                playlistModel?.RedoStack.Clear();
                playlistModel?.UndoStack.Push(undoModel);
            }
        }

        public void AddToUndoCollectionMove<T>(ReplayDataGrid dg, List<T> items, T model, int changeColumn, bool IsPlaylist)
        {
            IsClipsData = IsPlaylist ? false : true;
            // The entry stores these same two list objects, so later changes made through
            // UndoRowIndexes or RedoRowIndexes also change what that entry moves.
            var undoModel = new UndoRedoCollection<T>(dg, items, _undoRowIndexes, _redoRowIndexes, IsClipsData, changeColumn, ActionType.MoveRange);
            if (IsClipsData)
            {
                var clipsModel = model as ClipsModel;
                clipsModel?.RedoStack.Clear();
                clipsModel?.UndoStack.Push(undoModel);
            }
            else
            {
                var playlistModel = model as PlaylistModel;
                playlistModel?.RedoStack.Clear();
                playlistModel?.UndoStack.Push(undoModel);
            }
        }
    }

    /// <summary>
    /// Row and column of a selected grid cell, marked serializable.
    /// </summary>
    [Serializable]
    public struct ClipSelectionInfo
    {
        public int RowIndex { get; set; }

        public int ColumnIndex { get; set; }
    }
}
