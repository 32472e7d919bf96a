/*
 * A serializable collection of playable items that adds a one-step undo/redo history and a
 * per-output flag telling whether one of its items is on output. Undo pops an operation, runs it
 * and pushes it onto the redo stack, and Redo does the reverse. When an item reports a change of
 * "State", the collection works out which item is on the main window's active output, remembers
 * it, and writes the result into IsOnOutput at that output's index. It then hands the change to
 * the base handler.
 */
using System;

namespace Modules2.Replay.WPF
{
	using System.Linq;
	using UndoRedo;
	using System.Text.Json.Serialization;
    using System.Windows;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;


    /// <summary>
    /// Registers ClipsModel and PlaylistModel as derived types for System.Text.Json polymorphic
    /// serialization.
    /// </summary>
    [JsonDerivedType(typeof(ClipsModel))]
	[JsonDerivedType(typeof(PlaylistModel))]
    [Serializable]
    public class PlayableCollection<T> : SerializableCollection<T> where T : INotifyPropertyChanged
	{
        public ObservableCollectionEx<bool> IsOnOutput
        {
            get 
            {
                return m_IsOnOutput; 
            }
            set 
            {
                if (m_IsOnOutput != value)
                {
                    m_IsOnOutput = value;
                    OnPropertyChanged("IsOnOutput");
                }
            }
        }                

        T m_ItemOnOutput = default(T); // if this has value and is equal to item, then this item is on output
		const int DEFAULTLIMIT = 1;  // limit to just 1 undo/redo operation for now

        /// <summary>
        /// Excluded from [Serializable] serialization, so the undo and redo history is not saved
        /// with the collection.
        /// </summary>
        [NonSerialized]
        UndoRedoStack<IUndoRedo> m_undoStack = new UndoRedoStack<IUndoRedo>(DEFAULTLIMIT);
		
        [NonSerialized]
        UndoRedoStack<IUndoRedo> m_redoStack = new UndoRedoStack<IUndoRedo>(DEFAULTLIMIT);

        ObservableCollectionEx<bool> m_IsOnOutput = new ObservableCollectionEx<bool>();


		public UndoRedoStack<IUndoRedo> UndoStack
		{
			get
			{
				return m_undoStack;
			}
		}
		public UndoRedoStack<IUndoRedo> RedoStack
		{
			get
			{
				return m_redoStack;
			}
		}

		public bool CanUndo
		{
			get
			{
				return this.UndoStack.Count != 0;
			}
		}
		public bool CanRedo
		{
			get
			{
				return this.RedoStack.Count != 0;
			}
		}

		public void Undo()
		{
			if (UndoStack.Count > 0)
			{
				IUndoRedo operation = UndoStack.Pop();

				// The operation is popped before it runs, so if operation.Undo throws, it is not
				// pushed onto the redo stack and is dropped from the history.
				operation.Undo();

				RedoStack.Push(operation);
			}
		}
		public void Redo()
		{
			if (RedoStack.Count > 0)
			{
				IUndoRedo operation = RedoStack.Pop();

				operation.Redo();

				UndoStack.Push(operation);
			}
		}

        #region observablecollectionex members

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
        }


        protected override void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = (T)sender;

            if (item == null)
                return;

            if (e.PropertyName == "State")
            {
                IsCurrentModelOnOutput(item);
            }

            base.OnItemPropertyChanged(sender, e);            
        }

        /// <summary>
        /// Does nothing unless the application's main window is a MainWindow, because the active
        /// output number comes from its model.
        /// </summary>
        void IsCurrentModelOnOutput(T item)
        {
            bool _OnOutput = false;

            var main = Application.Current.MainWindow as MainWindow;

            if (main == null)
                return;

            int i = main.theModel.ActiveOutput;

            if (Count == 0)  // nothing in list
                IsOnOutput[i] = false;

            // An item counts as on output only while it is still in this collection, so a removed
            // item that reports a State change cannot set the flag.
            if (this is ClipsModel)
                _OnOutput = (item as Clip).IsOnOutput(i) && this.Contains(item);
            else if (this is PlaylistModel)
                _OnOutput = (item as PlayListItem).IsOnOutput(i) && this.Contains(item);

            // Only the item currently recorded is cleared when it leaves output, so an unrelated
            // item going off output leaves the flag unchanged. A recorded item that is not on the
            // active output (recorded on another one before the active output changed) is cleared.
            if (_OnOutput)
                m_ItemOnOutput = item;
            else if (m_ItemOnOutput != null && m_ItemOnOutput.Equals(item))
                m_ItemOnOutput = default(T);
            else if (m_ItemOnOutput is Clip clip ? !clip.IsOnOutput(i) : m_ItemOnOutput is PlayListItem playListItem && !playListItem.IsOnOutput(i))
                m_ItemOnOutput = default(T);

            // Example on output 0: clip A goes on output and is recorded, then clip B goes on
            // output and replaces it, so the flag stays true. When A then goes off output, A is
            // not the recorded item and B is still on output, so the flag stays true.
            IsOnOutput[i] = m_ItemOnOutput != null;
        }
        #endregion

    }
}
