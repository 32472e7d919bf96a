using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// Base of the replay models that the views bind to: raises PropertyChanged for a named property.
	/// </summary>
	public class ObservableObject : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			ObserverHelpers.VerifyProperty(this, propertyName);
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	/// <summary>
	/// Marks a model property whose value the views read again when the whole model is refreshed.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class RefreshableAttribute : Attribute
	{
	}

	/// <summary>
	/// The observable collection that the replay lists derive from; it also tells its own
	/// properties' changes by name.
	/// </summary>
	[Serializable]
	public class ObservableCollectionEx<T> : ObservableCollection<T>
	{
		protected void OnPropertyChanged(string propertyName)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}
	}
}
