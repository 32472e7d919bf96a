/*
 * In-memory IViewStateElement kept in plain dictionaries, with no XML document or shared service
 * behind it. Values and attributes are stored as given and handed back with a cast, children are
 * created on demand, and the binding and notification members do nothing.
 */
using System;
using System.Collections.Generic;
using Components.UI.Services.Interfaces.Entities;

namespace Components.UI.Services.Entities
{
    /// <summary>
    /// Replacement MockStates for debugging
    /// </summary>
    public class MocViewState : IViewStateElement
    {
        /// <summary>
        /// Holds whatever SetValue last stored; it is separate from the Value string property,
        /// which has its own backing field.
        /// </summary>
        object _value;
        Dictionary<string, object> _attributes;
        Dictionary<string, IViewStateElement> _children;

        public bool IsLoading
        {
            get;
            set;
        }

        public bool IsDirty
        {
            get;
            set;
        }

        public string Value
        {
            get;
            set;
        }

        public MocViewState()
        {
            _attributes = new Dictionary<string, object>();
            _children = new Dictionary<string, IViewStateElement>();
        }

        /// <summary>
        /// A missing child is made and stored whatever create is, so the result is never null, and
        /// a second call with the same name returns the same object.
        /// </summary>
        public IViewStateElement GetChild(string name, bool create)
        {
            IViewStateElement result = null;
            if (!_children.ContainsKey(name))
            {
                result = new MocViewState();
                _children.Add(name, result);
            }
            else
            {
                result = _children[name];
            }

            return result;
        }

        /// <summary>
        /// The getter casts the stored attribute to string, so an attribute set to a non-string
        /// object throws InvalidCastException, and a missing one reads as null.
        /// </summary>
        public string this[string attribute]
        {
            get
            {
                return GetAttribute<string>(attribute);
            }
            set
            {
                SetAttribute(attribute, value);
            }
        }

        public void SetValue(object value)
        {
            _value = value;
        }

        /// <summary>
        /// Returns the stored object as is, with no conversion to valueType.
        /// </summary>
        public object GetValue(Type valueType)
        {
            return _value;
        }

        public T GetValue<T>()
        {
            return (T)_value;
        }

        public void SetAttribute(string attribute, object value)
        {
            _attributes[attribute] = value;
        }

        public object GetAttribute(string attribute, Type valueType)
        {
            if (!_attributes.ContainsKey(attribute))
                return null;

            return _attributes[attribute];
        }

        public T GetAttribute<T>(string attribute)
        {
            return (T)GetAttribute(attribute, typeof(T));
        }

        public void PropertyChanged(string properyName)
        {

        }

        public void AddObject(object component, bool mapUnmarkedMembers, params string[] membersName)
        {
        }

        public void AddObject(string prefix, object component, bool mapUnmarkedMembers, params string[] membersName)
        {
        }

        /// <summary>
        /// Resets the object value, attributes and children but leaves Value, IsLoading and IsDirty
        /// as they are.
        /// </summary>
        public void Clear()
        {
            _value = null;
            ClearAttributes();
            ClearChildren();
        }

        public void ClearChildren()
        {
            _children.Clear();
        }

        public void ClearAttributes()
        {
            _attributes.Clear();
        }

        public void Delete()
        {
        }
    }

}
