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
			// Undo replays entries in reverse order; redo replays them in the order they were added.
			for (int i = _batchUndoRedo.Count - 1; i >= 0; i--)
			{
				_batchUndoRedo[i].Undo();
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
