/*
 * Keeps recent entries in a circular array of capacity + 1 slots, with top indexing the newest
 * entry. Once Count reaches capacity, top equals bottom, and a push advances bottom, dropping the
 * oldest entry instead of growing.
 */
using System;

namespace Modules2.Replay.WPF.UndoRedo
{
	[Serializable]
	public class UndoRedoStack<T>
	{
		private int _capacity;
		private T[] _items;
		private int bottom;
		private int top = 1;

		public int Count
		{
			get
			{
				// Negative differences wrap: with capacity 3 (4 slots), top 0 and bottom 1 give 0
				// - 1 - 1 = -2, plus 4 = 2.
				int count = top - bottom - 1;
				if (count < 0)
				{
					count += _items.Length;
				}
				return count;
			}
		}

		public bool IsFull => top == bottom;

		public UndoRedoStack(int capacity)
		{
			this._capacity = capacity;
			this._items = new T[capacity + 1];
		}

		public T Pop()
		{
			if (Count == 0)
			{
				return default(T);
			}
			T result = _items[top];
			_items[top--] = default(T);
			if (top < 0)
			{
				top += _items.Length;
			}
			return result;
		}

		public void Push(T item)
		{
			if (IsFull)
			{
				bottom++;
				if (bottom >= _items.Length)
				{
					bottom -= _items.Length;
				}
			}
			int newTop = top + 1;
			top = newTop;
			if (newTop >= _items.Length)
			{
				top -= _items.Length;
			}
			_items[top] = item;
		}

		public T Peek()
		{
			return _items[top];
		}

		public void Clear()
		{
			if (Count > 0)
			{
				for (int i = 0; i < _items.Length; i++)
				{
					_items[i] = default(T);
				}
				bottom = 0;
				top = 1;
			}
		}
	}
}
