/*
 * An observable collection that keeps a Modified flag. It subscribes to each item's
 * PropertyChanged when the item is inserted or set, and unsubscribes when the item is removed,
 * replaced or cleared, so edits to held items mark the collection modified. Changes to properties
 * marked NonSerializedProperty are ignored. Collection-level notifications set Modified unless
 * they are refresh notifications.
 */
namespace Modules2.Replay.WPF
{
	using System;
	using System.ComponentModel;
	using System.Reflection;

	/// <summary>
	/// Marks an item property whose changes do not set the owning collection's Modified flag.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class NonSerializedProperty : Attribute
	{
	}

	[Serializable]
	public class SerializableCollection<T> : ObservableCollectionEx<T>
	{
		private bool m_Modified;

		public bool Modified
		{
			get { return m_Modified; }
			set
			{
				m_Modified = value;
			}
		}

		protected override void ClearItems()
		{
			foreach (T item in this)
			{
				ReleaseRef(item);
			}
			base.ClearItems();
		}

		protected override void InsertItem(int index, T item)
		{
			AddRef(item);
			base.InsertItem(index, item);
		}
		protected override void RemoveItem(int index)
		{
			ReleaseRef(this[index]);
			base.RemoveItem(index);
		}
		protected override void SetItem(int index, T item)
		{
			if (!ReferenceEquals(this[index], item))
			{
				if (this[index] != null)
					ReleaseRef(this[index]);
				if (item != null)
					AddRef(item);
			}
			base.SetItem(index, item);
		}
		
		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (!(Modified == false  && ObserverHelpers.IsRefreshPropertyChange(e)))
				Modified = true;
			base.OnPropertyChanged(e);
		}

		protected virtual void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// If the reflection lookup throws, for example AmbiguousMatchException for overloaded
			// names, the exception is swallowed and the change still sets Modified.
			try
			{
				if (!string.IsNullOrEmpty(e.PropertyName))
				{
					PropertyInfo info = typeof(T).GetProperty(e.PropertyName);
					if (info != null && Attribute.IsDefined(info, typeof(NonSerializedProperty)))
					{
						return;
					}
				}
			}
			catch { }
			Modified = true;
		}
		protected virtual void AddRef(T item)
		{
			INotifyPropertyChanged subObject = item as INotifyPropertyChanged;
			if (subObject != null)
			{
				subObject.PropertyChanged += OnItemPropertyChanged;
			}
		}
		protected virtual void ReleaseRef(T item)
		{
			INotifyPropertyChanged subObject = item as INotifyPropertyChanged;
			if (subObject != null)
			{
				subObject.PropertyChanged -= OnItemPropertyChanged;
			}
		}

	}
}
