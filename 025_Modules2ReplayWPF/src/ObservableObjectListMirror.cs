using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System;
using System.ComponentModel;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// Automatically mirrors property change from one item to other items in a collection using Reflection.
	///    
	/// Implementation details: 
	/// 1. The property we want to mirror changes => message via propertychanged => handlers -> our mirror handler looks up the property and writes the new value through to the other items
	/// 2. Property must be public.
	/// </summary>
	public class ObservableObjectListMirror<T> where T : System.ComponentModel.INotifyPropertyChanged
	{
		List<T> m_Items = new List<T>();
		bool m_IsChanging = false;

		/// <summary>
		/// Add item to mirrored property list
		/// </summary>
		public void Add(T item)
		{
			if (item == null) 
                return;
			// Duplicates are skipped so an item is subscribed once and each change is mirrored
			// once.
			if (m_Items.Contains(item))
				return;
			item.PropertyChanged += new PropertyChangedEventHandler(OnItemPropertyChanged);
			m_Items.Add(item);
		}

		public void Add(IEnumerable<T> items)
		{
			if (items == null) 
				return;
			foreach(T item in items)
				Add(item);
		}

		/// <summary>
		/// Remove item from mirrored property list
		/// </summary>
		public void Remove(T item)
		{
			int ix = m_Items.IndexOf(item);
			if (ix < 0) 
                return;

			// Unsubscribes the same handler Add attached; delegates to the same method on this
			// instance compare equal.
			m_Items[ix].PropertyChanged -= new PropertyChangedEventHandler(OnItemPropertyChanged);
			m_Items.RemoveAt(ix);
		}

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Writing to the other items raises their PropertyChanged again; this flag stops that
            // from mirroring back and looping.
            if (m_IsChanging) 
                return;
            // An empty name signals that all properties changed, which names no single property to
            // copy.
            if (string.IsNullOrEmpty(e.PropertyName))
                return;
			// Looked up on T, not on the sender's runtime type, so only properties T declares
			// publicly are mirrored.
			PropertyInfo piThis =  typeof(T).GetProperty(e.PropertyName, BindingFlags.Public | BindingFlags.Instance) ;
            if (piThis == null) 
                return;
            object newValue = piThis.GetValue(sender, null);
            m_IsChanging = true;

			foreach (T item in m_Items)
			{
				// The sender already holds the new value.
				if (sender == (object)item) 
                    continue;
				// If a setter throws, the flag stays true and later changes are no longer
				// mirrored.
				piThis.SetValue(item, newValue, null);
			}
			m_IsChanging = false;
        }

    }
}
