/*
 * Bindable description of one CG layer: name, visibility and icon. Each property raises
 * PropertyChanged only when it receives a value different from the stored one.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace Components.UI.VideoControls.CG;

public class CgLayer : INotifyPropertyChanged
{
	private string _name;

	private bool _isVisible;

	private ImageSource _iconImageSource;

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

	public bool IsVisible
	{
		get
		{
			return _isVisible;
		}
		set
		{
			if (value != _isVisible)
			{
				_isVisible = value;
				NotifyPropertyChanged("IsVisible");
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

	public CgLayer()
	{
	}

	/// <summary>
	/// Copies only Name and IsVisible. The copy's IconImageSource stays null until it is set
	/// separately.
	/// </summary>
	public CgLayer(CgLayer srcLayer)
	{
		Name = srcLayer.Name;
		IsVisible = srcLayer.IsVisible;
	}

	public event PropertyChangedEventHandler PropertyChanged;

	private void NotifyPropertyChanged(string info)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
	}
}
