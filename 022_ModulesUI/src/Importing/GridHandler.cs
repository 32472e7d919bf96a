/*
 * Keeps three column widths in static fields, so every GridHandler instance shares the same
 * values. Each instance registers itself in a static list when constructed. Setting a width on any
 * instance stores it and raises the change notification on every registered instance, so all bound
 * grids update together. CleanupInstance removes an instance from that list.
 */
namespace Modules.UI.Importing
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using Components.UI.Controls;
	
	public sealed class GridHandler : DynamicBindableObject
	{
		/// <summary>
		/// Default widths apply to every instance because the fields are static.
		/// </summary>
		static GridHandler()
		{
			_DurationCellWidth = 12;
			_TitleCellWidth = 96;
			_CommentCellWidth = 300;
			_GridHandlerCollection = new List<GridHandler>();
		}

		public GridHandler()
		{
			_GridHandlerCollection.Add(this);
		}

		public double DurationCellWidth
		{
			get
			{
				double value = 0;
				lock (SyncContext)
				{
					value = _DurationCellWidth;
				}
				return value;
			}
			set
			{
				// The old value is read through the getter so the check below can skip notifying.
				// For example, setting 12 over an unchanged 12 raises nothing unless
				// ForceNotifications is set.
				double before = DurationCellWidth;
				lock (SyncContext)
				{
					_DurationCellWidth = value;
				}
				if (ForceNotifications || (DurationCellWidth != before))
				{
					TriggerPropertyChangedNotification("DurationCellWidth");
				}
			}
		}

		public double TitleCellWidth
		{
			get
			{
				double value = 0;
				lock (SyncContext)
				{
					value = _TitleCellWidth;
				}
				return value;
			}
			set
			{
				double before = TitleCellWidth;
				lock (SyncContext)
				{
					_TitleCellWidth = value;
				}
				if (ForceNotifications || (TitleCellWidth != before))
				{
					TriggerPropertyChangedNotification("TitleCellWidth");
				}
			}
		}

		public double CommentCellWidth
		{
			get
			{
				double value = 0;
				lock (SyncContext)
				{
					value = _CommentCellWidth;
				}
				return value;
			}
			set
			{
				double before = CommentCellWidth;
				lock (SyncContext)
				{
					_CommentCellWidth = value;
				}
				if (ForceNotifications || (CommentCellWidth != before))
				{
					TriggerPropertyChangedNotification("CommentCellWidth");
				}
			}
		}

		// API Methods
		public void AddInstance()
		{
			// The constructor already adds the instance. Without this check, a second entry would
			// make the instance receive each notification twice.
			if (!_GridHandlerCollection.Contains(this))
			{
				_GridHandlerCollection.Add(this);
			}
		}

		public void CleanupInstance()
		{
			_GridHandlerCollection.Remove(this);
		}

		// Private Methods
		private void TriggerPropertyChangedNotification(string propertyName)
		{
			// Every registered instance is notified, not only the one whose setter ran, because
			// the width is shared.
			foreach (GridHandler handler in _GridHandlerCollection)
			{
				handler.NotifyPropertyChanged(propertyName);
			}
		}

		// Private Fields
		private static double _TitleCellWidth;
		private static double _CommentCellWidth;
		private static double _DurationCellWidth;
		private static List<GridHandler> _GridHandlerCollection;
	}
}
