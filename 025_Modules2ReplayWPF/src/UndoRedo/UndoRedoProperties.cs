/*
 * Records one cell edit on a clip or playlist row and swaps it back and forth through reflection.
 * Undo and Redo pick the model kind by exact runtime type, find the row by index and write a
 * stored value into the named property. Before each write the property's current value is captured
 * into the opposite field, so alternating Undo and Redo keeps trading the two values. After the
 * write the row raises its param-set event, playlists also call UpdateEndsAt, and the main
 * window's recorded selection is applied to the grid again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Modules2.Replay.WPF.UndoRedo
{
	public class UndoRedoProperties<T> : IUndoRedo
	{
		private ReplayDataGrid _datagrid;
		private int _rowIndex;
		private string _propertyName;
		private object _oldValue;
		private object _newValue;
		private int _changedAngle;
		private T _model;

		/// <summary>
		/// The given value becomes _oldValue; _newValue stays unset until Undo reads the property's
		/// current value just before overwriting it.
		/// </summary>
		public UndoRedoProperties(ReplayDataGrid dg, int rowIndex, string propertyName, object value, int changedAngle, T model)
		{
			this._datagrid = dg;
			this._rowIndex = rowIndex;
			this._propertyName = propertyName;
			this._oldValue = value;
			this._changedAngle = changedAngle;
			this._model = model;
		}

		public void Undo()
		{
			// The comparison is on the exact type, so any model whose runtime type is not exactly
			// ClipsModel takes the playlist branch.
			bool? isClipsData = new bool?(_model.GetType() == typeof(ClipsModel));
			if (isClipsData.Value)
			{
				ClipsModel clipsModel = _model as ClipsModel;
				// An index outside 0 to Count - 1, or a null row, makes the step a silent no-op
				// and the selection is not refreshed.
				if (_rowIndex < 0 || _rowIndex >= clipsModel.Count)
				{
					return;
				}
				Clip clip = clipsModel[_rowIndex];
				if (clip == null)
				{
					return;
				}
				UndoProperty(clip);
				object oldValue = clip[_propertyName];
				clip.SignalParamSetEvent(_propertyName);
			}
			else
			{
				PlaylistModel playlistModel = _model as PlaylistModel;
				if (_rowIndex < 0 || _rowIndex >= playlistModel.Count)
				{
					return;
				}
				PlayListItem playListItem = playlistModel[_rowIndex];
				if (playListItem == null)
				{
					return;
				}
				UndoProperty(playListItem);
				object oldValue = playListItem[_propertyName];
				// Called after the restored value is written and before the row raises its
				// param-set event.
				playlistModel.UpdateEndsAt(0);
				playListItem.SignalParamSetEvent(_propertyName);
			}
			SelectAndFocusCells(isClipsData);
		}

		public void Redo()
		{
			bool? isClipsData = new bool?(_model.GetType() == typeof(ClipsModel));
			if (isClipsData.Value)
			{
				ClipsModel clipsModel = _model as ClipsModel;
				if (_rowIndex < 0 || _rowIndex >= clipsModel.Count)
				{
					return;
				}
				Clip clip = clipsModel[_rowIndex];
				if (clip == null)
				{
					return;
				}
				RedoProperty(clip);
				object oldValue = clip[_propertyName];
				clip.SignalParamSetEvent(_propertyName);
			}
			else
			{
				PlaylistModel playlistModel = _model as PlaylistModel;
				if (_rowIndex < 0 || _rowIndex >= playlistModel.Count)
				{
					return;
				}
				PlayListItem playListItem = playlistModel[_rowIndex];
				if (playListItem == null)
				{
					return;
				}
				RedoProperty(playListItem);
				object oldValue = playListItem[_propertyName];
				playlistModel.UpdateEndsAt(0);
				playListItem.SignalParamSetEvent(_propertyName);
			}
			SelectAndFocusCells(isClipsData);
		}

		private void UndoProperty(object item)
		{
			object[] indexArgs = null;
			// Names containing "Aliases" address one element of an indexed collection:
			// _changedAngle is the index, and the element type is the first generic argument of
			// the collection's base type, so a base of List<string> gives string.
			if (_propertyName.Contains("Aliases"))
			{
				indexArgs = new object[1] { _changedAngle };
			}
			PropertyInfo property = item.GetType().GetProperty(_propertyName);
			Type targetType = ((indexArgs == null) ? property.PropertyType : property.PropertyType.BaseType.GetGenericArguments()[0]);
			if (property != null)
			{
				// Convert.ChangeType coerces the stored value to the target type, so a boxed int
				// stored for a double property is written as a double.
				object value = Convert.ChangeType(_oldValue, targetType);
				if (indexArgs == null)
				{
					// The value being replaced moves into _newValue so the next Redo can put it
					// back.
					_newValue = item.GetType().GetProperty(_propertyName).GetValue(item);
					item.GetType().GetProperty(_propertyName).SetValue(item, value);
				}
				else
				{
					property.PropertyType.GetProperties().Single((PropertyInfo p) => p.GetIndexParameters().Length != 0);
					object aliases = property.GetValue(item);
					// The indexer is reached through the property named "Item", the name C# gives
					// an indexer by default.
					_newValue = aliases.GetType().GetProperty("Item").GetValue(aliases, indexArgs);
					aliases.GetType().GetProperty("Item").SetValue(aliases, value, indexArgs);
				}
			}
		}

		private void RedoProperty(object item)
		{
			object[] indexArgs = null;
			if (_propertyName.Contains("Aliases"))
			{
				indexArgs = new object[1] { _changedAngle };
			}
			PropertyInfo property = item.GetType().GetProperty(_propertyName);
			Type targetType = ((indexArgs == null) ? property.PropertyType : property.PropertyType.BaseType.GetGenericArguments()[0]);
			if (property != null)
			{
				object value = Convert.ChangeType(_newValue, targetType);
				if (indexArgs == null)
				{
					// Mirror of Undo: the value being replaced moves into _oldValue so a following
					// Undo restores it.
					_oldValue = item.GetType().GetProperty(_propertyName).GetValue(item);
					item.GetType().GetProperty(_propertyName).SetValue(item, value);
				}
				else
				{
					property.PropertyType.GetProperties().Single((PropertyInfo p) => p.GetIndexParameters().Length != 0);
					object aliases = property.GetValue(item);
					_oldValue = aliases.GetType().GetProperty("Item").GetValue(aliases, indexArgs);
					aliases.GetType().GetProperty("Item").SetValue(aliases, value, indexArgs);
				}
			}
		}

		private void SelectAndFocusCells(bool? isClipsData)
		{
			// Returns early when the main window is not a MainWindow, no grid was given, or
			// nothing is recorded as selected.
			MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
			if (mainWindow == null)
			{
				return;
			}
			ReplayDataGrid datagrid = _datagrid;
			if (datagrid == null)
			{
				return;
			}
			List<ClipSelectionInfo> selectionInfoList = mainWindow.SelectionInfoList;
			if (selectionInfoList.Count == 0)
			{
				return;
			}
			if (isClipsData.Value)
			{
				// The selection is applied against the main window's current model rather than the
				// stored _model.
				ClipsModel model = mainWindow.GetCurrentClipsModel();
				datagrid.SelectAndFocusCells<ClipsModel, Clip>(model, selectionInfoList);
				return;
			}
			PlaylistModel playlistModel = mainWindow.GetCurrentPlaylistModel();
			datagrid.SelectAndFocusCells<PlaylistModel, PlayListItem>(playlistModel, selectionInfoList);
		}
	}
}
