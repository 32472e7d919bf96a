using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using Components.UI.Services.Interfaces.Entities;

namespace Components.UI.Services.Services
{
    /// <summary>
    /// What the view-state elements share: one change at a time (the lock), whether the state
    /// changed since it was last saved (the dirty flag), and the requesters' change notifications.
    /// </summary>
    public class ViewStateService
    {
        private readonly object m_sync = new object();
        private bool m_locked;

        /// <summary>
        /// Raised with the requester as sender when one of its elements reports a changed
        /// property.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs> RequesterPropertyChanged;

        public bool IsDirty { get; set; }

        public bool IsLocked
        {
            get
            {
                lock (m_sync)
                {
                    return m_locked;
                }
            }
        }

        /// <summary>
        /// Waits until no change is in progress; with lockForChange the caller's change begins and
        /// holds the lock until EndChanging.
        /// </summary>
        public void WaitForUnlock(bool lockForChange)
        {
            lock (m_sync)
            {
                while (m_locked)
                {
                    Monitor.Wait(m_sync);
                }
                if (lockForChange)
                {
                    m_locked = true;
                }
            }
        }

        public void EndChanging()
        {
            lock (m_sync)
            {
                m_locked = false;
                Monitor.PulseAll(m_sync);
            }
        }

        public void PropertyChanged(IViewStateRequester requester, string propertyName)
        {
            IsDirty = true;
            RequesterPropertyChanged?.Invoke(requester, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Adds the named members of the component to the requester's view state, each as the
        /// attribute prefix + name holding its current value. With mapUnmarkedMembers a member that
        /// already has a saved value is set from it instead.
        /// </summary>
        public void BindDependencyProperties(IViewStateRequester requester, string prefix, object component, bool mapUnmarkedMembers, string[] membersName)
        {
            IViewStateElement element = requester?.ViewState;
            if (element == null || component == null || membersName == null)
            {
                return;
            }

            foreach (string name in membersName)
            {
                string key = (prefix ?? string.Empty) + name;
                PropertyInfo property = component.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                FieldInfo field = property == null ? component.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance) : null;
                Type type = property?.PropertyType ?? field?.FieldType;
                if (type == null)
                {
                    continue;
                }

                object saved = element.GetAttribute(key, type);
                if (mapUnmarkedMembers && saved != null)
                {
                    if (property != null)
                        property.SetValue(component, saved);
                    else
                        field.SetValue(component, saved);
                }
                else
                {
                    element.SetAttribute(key, property != null ? property.GetValue(component) : field.GetValue(component));
                }
            }
        }
    }
}
