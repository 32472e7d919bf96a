/*
 * Bindable state for one numbered CG preset slot, exposing the bin-item and thumbnail contracts
 * used by the file browser. The constructor fixes the index and shortcut prefix, and together
 * these determine a thumbnail path under the session directory's presets folder. Setting Filename
 * empties Layers. Clear resets the file, layers, icon, tooltip and alias, deletes any existing
 * thumbnail and queues this item with the thumbnail generator. Layers is registered for
 * cross-thread collection synchronization under a private lock object.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Data;
using System.Windows.Media;
using Components.UI.Config;
using Framework.UI;
using ThumbnailGenerator = Components.UI.FileBrowsers.ThumbnailGenerator;

namespace Components.UI.VideoControls.CG;

public class CgState : IBinDataItem, IThumbnail, INotifyPropertyChanged
{
	private int _index;

	private int _bufferNumber;

	private bool _hasClear;

	private ImageSource _iconImageSource;

	private FBBinDataItem _parent;

	private readonly object _layersCollectionLock = new object();

	private string _alias = string.Empty;

	private string _thumbnailFile = string.Empty;

	private string _filename = string.Empty;

	private string _toolTipText = string.Empty;

	private string _shortcutsPrefix = string.Empty;

	private ObservableCollection<CgLayer> _layers = new ObservableCollection<CgLayer>();

	/// <summary>
	/// Fixed at construction, because the setter discards every assigned value. The thumbnail path
	/// depends on this index.
	/// </summary>
	public int Index
	{
		get
		{
			return _index;
		}
		set
		{
		}
	}

	public string Alias
	{
		get
		{
			return _alias;
		}
		set
		{
			if (value != _alias)
			{
				_alias = value;
				NotifyPropertyChanged("Alias");
			}
		}
	}

	public string Filename
	{
		get
		{
			return _filename;
		}
		set
		{
			if (value != _filename)
			{
				_filename = value;
				// Layers are emptied whenever the filename changes, including when it is set to
				// empty. Subscribers therefore see an empty layer list by the time the Filename
				// notification fires.
				Layers.Clear();
				NotifyPropertyChanged("Filename");
			}
		}
	}

	/// <summary>
	/// Computed once in the constructor, and the setter ignores assignments.
	/// </summary>
	public string ThumbnailFile
	{
		get
		{
			return _thumbnailFile;
		}
		set
		{
		}
	}

	public bool CacheThumbnails => false;

	public string ToolTipText
	{
		get
		{
			return _toolTipText;
		}
		set
		{
			if (value != _toolTipText)
			{
				_toolTipText = value;
				NotifyPropertyChanged("ToolTipText");
			}
		}
	}

	public ImageSource IconImageSource
	{
		get
		{
			return _iconImageSource;
		}
		set
		{
			if (value != _iconImageSource)
			{
				_iconImageSource = value;
				NotifyPropertyChanged("IconImageSource");
			}
		}
	}

	public bool HasConfigure
	{
		get
		{
			return false;
		}
		set
		{
		}
	}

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

	public bool HasClear
	{
		get
		{
			return _hasClear;
		}
		set
		{
			if (value != _hasClear)
			{
				_hasClear = value;
				NotifyPropertyChanged("HasClear");
			}
		}
	}

	public bool NeedsTranscode
	{
		get
		{
			return false;
		}
		set
		{
		}
	}

	public bool IsTranscoding
	{
		get
		{
			return false;
		}
		set
		{
		}
	}

	public bool HasCustomRender => false;

	public string ShortcutsPrefix => _shortcutsPrefix;

	public ObservableCollection<CgLayer> Layers
	{
		get
		{
			return _layers;
		}
		set
		{
			if (value != _layers)
			{
				_layers = value;
				NotifyPropertyChanged("Layers");
			}
		}
	}

	public int BufferNumber
	{
		get
		{
			return _bufferNumber;
		}
		set
		{
			_bufferNumber = value;
		}
	}

	public CgState(string scutsPrefix, int index, FBBinDataItem parent)
	{
		// Lets WPF bindings observe Layers when it is modified on threads other than the UI
		// thread, as long as those modifications take _layersCollectionLock.
		BindingOperations.EnableCollectionSynchronization(_layers, _layersCollectionLock);
		_parent = parent;
		_shortcutsPrefix = scutsPrefix;
		_index = index;
		// Example: prefix A and index 3 give the session directory followed by
		// presets\A\anim_preset_3.png. The directory string is concatenated directly, so it must
		// already end with a separator.
		_thumbnailFile = SessionHandler.GetSessionHandler().GetDirectory() + "presets\\" + ShortcutsPrefix + "\\anim_preset_" + Index.ToString() + ".png";
	}

	public void Clear()
	{
		Filename = string.Empty;
		Layers.Clear();
		IconImageSource = null;
		ToolTipText = string.Empty;
		Alias = string.Empty;
		// The thumbnail is deleted and regenerated only when one exists. Failures from deleting or
		// queueing are swallowed, and HasClear still becomes false afterwards.
		if (File.Exists(ThumbnailFile))
		{
			try
			{
				File.Delete(ThumbnailFile);
				ThumbnailGenerator.Add(this);
			}
			catch
			{
			}
		}
		HasClear = false;
	}

	public bool CustomRender(int xres, int yres)
	{
		return false;
	}

	public event PropertyChangedEventHandler PropertyChanged;

	private void NotifyPropertyChanged(string info)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
	}
}
