using System.Collections.Generic;

namespace Modules2.Replay.WPF.UndoRedo
{
	/// <summary>
	/// Groups cell edits so that one undo or redo step replays all of them.
	/// </summary>
	public class UndoRedoBatch<T> : IUndoRedo
	{
		private List<UndoRedoProperties<T>> _batchUndoRedo;

		public UndoRedoBatch()
		{
			this._batchUndoRedo = new List<UndoRedoProperties<T>>();
		}

		public void Undo()
		{
			// Both directions replay entries in the order they were added.
			foreach (UndoRedoProperties<T> item in _batchUndoRedo)
			{
				item.Undo();
			}
		}

		public void Redo()
		{
			foreach (UndoRedoProperties<T> item in _batchUndoRedo)
			{
				item.Redo();
			}
		}

		public void Add(UndoRedoProperties<T> undo)
		{
			// Null entries are ignored.
			if (undo != null)
			{
				_batchUndoRedo.Add(undo);
			}
		}
	}
}
