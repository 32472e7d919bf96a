// Replacement for Components.UI.Controls' DynamicBindableObject, written from its callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Threading;

namespace Components.UI.Controls
{
    /// <summary>
    /// An object whose properties are kept by name: a subclass's properties read and write them
    /// through GetPropertyValue and SetPropertyValue, and a change raises PropertyChanged.
    /// </summary>
    public class DynamicBindableObject : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        /// <summary>The stored values by name, for subclasses that copy them from one object to another.</summary>
        protected Dictionary<string, object> m_DictonaryValues => m_values;

        /// <summary>Lock object for the fields of subclasses that keep their own values.</summary>
        protected readonly object SyncContext = new object();

        private readonly Thread m_creatorThread = Thread.CurrentThread;

        /// <summary>The dispatcher of the thread that made the object (as a WPF DispatcherObject's).</summary>
        public Dispatcher Dispatcher => Dispatcher.FromThread(m_creatorThread);

        /// <summary>Subclass setters notify even when the value stays the same.</summary>
        public bool ForceNotifications { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The value stored under the name (the calling property's when none is given). When none
        /// is stored, the default of the property of that name: a value-typed property that was
        /// never set reads as 0 or false (its callers cast the result), any other as null.
        /// </summary>
        public object GetPropertyValue([CallerMemberName] string propertyName = null)
        {
            lock (m_values)
            {
                if (m_values.TryGetValue(propertyName, out object value))
                {
                    return value;
                }
            }
            var members = propertyName == null ? Array.Empty<System.Reflection.MemberInfo>() : GetType().GetMember(propertyName, System.Reflection.MemberTypes.Property,
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var property = members.Length > 0 ? (System.Reflection.PropertyInfo)members[0] : null;
            return property != null && property.PropertyType.IsValueType && Nullable.GetUnderlyingType(property.PropertyType) == null
                ? Activator.CreateInstance(property.PropertyType)
                : null;
        }

        /// <summary>The value stored under the name; the type's default when none is.</summary>
        public T GetPropertyValue<T>([CallerMemberName] string propertyName = null)
        {
            object value = GetPropertyValue(propertyName);
            return value is T ? (T)value : default(T);
        }

        /// <summary>Stores the value; a value that differs from the stored one is notified.</summary>
        public void SetPropertyValue(string propertyName, object value)
        {
            lock (m_values)
            {
                if (m_values.TryGetValue(propertyName, out object old) && Equals(old, value))
                {
                    return;
                }
                m_values[propertyName] = value;
            }
            NotifyPropertyChanged(propertyName);
        }

        /// <summary>
        /// Stores the value under the calling property's name. The name is typed object so that a
        /// call with a name and a text value still takes SetPropertyValue(string, object).
        /// </summary>
        protected void SetPropertyValue(object value, [CallerMemberName] object propertyName = null)
        {
            SetPropertyValue((string)propertyName, value);
        }

        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
