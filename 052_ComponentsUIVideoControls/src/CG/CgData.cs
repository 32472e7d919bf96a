/*
 * Bindable record for one CG slot. Name and Index raise PropertyChanged only when the new value
 * differs from the current one. TextData, ImageData and ShortcutsPrefix are replaced without any
 * notification. The constructor sets Index through its setter, so a nonzero index takes the notify
 * path, although no handler can be attached at that point.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Components.UI.VideoControls.CG;

public class CgData : INotifyPropertyChanged
{
	private int _index;

	private string _name = string.Empty;

	private List<string> _textData = new List<string>();

	private List<string> _imageData = new List<string>();

	public string Name
	{
		get
		{
			return _name;
		}
		set
		{
			if (value != _name)
			{
				_name = value;
				NotifyPropertyChanged("Name");
			}
		}
	}

	public bool IsUserGivenName { get; set; }

	public int Index
	{
		get
		{
			return _index;
		}
		set
		{
			if (value != _index)
			{
				_index = value;
				NotifyPropertyChanged("Index");
			}
		}
	}

	public List<string> TextData
	{
		get
		{
			return _textData;
		}
		set
		{
			// Swaps in the new list reference without notifying bindings, so a view bound to the
			// old list keeps showing it.
			_textData = value;
		}
	}

	public List<string> ImageData
	{
		get
		{
			return _imageData;
		}
		set
		{
			_imageData = value;
		}
	}

	/// <summary>
	/// Always reports true, and any assigned value is discarded.
	/// </summary>
	public bool HasAdd
	{
		get
		{
			return true;
		}
		set
		{
		}
	}

	public string ShortcutsPrefix { get; set; }

	public CgData(string scutsPrefix, int index)
	{
		ShortcutsPrefix = scutsPrefix;
		Index = index;
	}

	public event PropertyChangedEventHandler PropertyChanged;

	private void NotifyPropertyChanged(string info)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
	}
}
