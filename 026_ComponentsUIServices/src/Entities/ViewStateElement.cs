/*
 * Wraps one XElement of a view-state document as an IViewStateElement, with the owning
 * ViewStateService holding the lock and a dirty flag shared through that service. Child elements
 * are looked up or created on demand and cached as ViewStateElement wrappers. Values and
 * attributes are written to the XML and read back through invariant-culture conversion, and
 * binding and change notifications go to the service with this element's ViewStateRequester.
 * Writes set the service's IsDirty; only creating a child and setting an attribute take the
 * service lock, between WaitForUnlock(true) and EndChanging.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Services;

namespace Components.UI.Services.Entities
{
    internal class ViewStateElement : IViewStateElement
    {
        /// <summary>
        /// Cache of wrappers by element name, so repeated GetChild calls return the same object;
        /// only the first XML element with a given name is reachable.
        /// </summary>
        private readonly Dictionary<string, ViewStateElement> _children;

        public ViewStateElement()
        {
            _children = new Dictionary<string, ViewStateElement>();
        }

        public ViewStateElement(ViewStateService service, XElement element)
            : this()
        {
            this.Service = service;
            this.XElement = element;
        }

        #region Properties

        public ViewStateService Service
        {
            get;
            private set;
        }

        public IViewStateRequester ViewStateRequester
        {
            get;
            internal set;
        }

        public XElement XElement
        {
            get;
            protected set;
        }

        public string Value
        {
            get
            {
                return XElement.Value;
            }
            set
            {
                XElement.Value = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// With create false, a missing element yields null and nothing is cached; with create
        /// true, the new empty element is appended under the service lock and the document is
        /// marked dirty.
        /// </summary>
        public IViewStateElement GetChild(string name, bool create)
        {
            if (_children.ContainsKey(name))
                return _children[name];

            XElement node = XElement.Element(name);
            if (node == null && create)
            {
                node = new XElement(name);
                Service.WaitForUnlock(true);
                try
                {
                    XElement.Add(node);
                    IsDirty = true;
                }
                finally
                {
                    Service.EndChanging();
                }
            }

            if (node == null)
                return null;

            ViewStateElement result = new ViewStateElement(Service, node);
            _children.Add(name, result);
            return result;
        }

        public string this[string attribute]
        {
            get
            {
                var attr = XElement.Attribute(attribute);
                return attr != null ? attr.Value : null;
            }
            // Like SetAttribute, this setter takes the lock and marks the state dirty.
            set
            {
                SetAttribute(attribute, value);
            }
        }

        public bool IsLoading
        {
            get;
            set;
        }

        public bool IsDirty
        {
            get
            {
                return Service.IsDirty;
            }
            protected set
            {
                Service.IsDirty = true;
            }
        }

        public bool IsLocked
        {
            get
            {
                return Service.IsLocked;
            }
        }

        #endregion

        public void SetValue(object value)
        {
            // An XElement value replaces any previous value child, so SetValue(new XElement("a"))
            // leaves <value><a/></value> and GetValue(typeof(XElement)) later returns that <a/>;
            // other values replace the element's whole content with their text form.
            if (value is XElement)
            {
                XElement.Elements("value").Remove();
                XElement.Add(new XElement("value", value));
            }
            else
                XElement.SetValue(value);
            IsDirty = true;
        }

        public object GetValue(Type valueType)
        {
            if (valueType == typeof(XElement))
            {
                XElement element = XElement.Element("value");
                return element != null ? element.FirstNode : null;
            }

            // For other types, the element's text, including the text of any descendants, is
            // converted; for example, text "42" with typeof(int) gives 42.
            return Convert(XElement.Value, valueType);
        }

        public T GetValue<T>()
        {
            return (T)GetValue(typeof(T));
        }

        public void SetAttribute(string attribute, object value)
        {
            Service.WaitForUnlock(true);
            try
            {
                XElement.SetAttributeValue(attribute, value);
                IsDirty = true;
            }
            finally
            {
                Service.EndChanging();
            }
        }

        public object GetAttribute(string attribute, Type valueType)
        {
            XAttribute attr = XElement.Attribute(attribute);
            if (attr == null)
            {
                return null;
            }

            return Convert(attr.Value, valueType);
        }

        /// <summary>
        /// Enum names are parsed before the try block, so an unknown name throws ArgumentException,
        /// while any other conversion failure returns null; InvariantCulture makes "1.5" read as
        /// 1.5 whatever the machine culture is.
        /// </summary>
        public object Convert(string value, Type valueType)
        {
            if (valueType.IsEnum)
                return Enum.Parse(valueType, value);

            try
            {
                return System.Convert.ChangeType(value, valueType, CultureInfo.InvariantCulture);
            }
            catch
            {
                return null;
            }

        }

        public T GetAttribute<T>(string attribute)
        {
            return (T)GetAttribute(attribute, typeof(T));
        }

        public void PropertyChanged(string properyName)
        {
            Service.PropertyChanged(ViewStateRequester, properyName);
        }

        public void AddObject(object component, bool mapUnmarkedMembers, params string[] membersName)
        {
            AddObject(null, component, mapUnmarkedMembers, membersName);
        }

        public void AddObject(string prefix, object component, bool mapUnmarkedMembers, params string[] membersName)
        {
            Service.BindDependencyProperties(ViewStateRequester, prefix, component, mapUnmarkedMembers, membersName);
        }

        /// <summary>
        /// Removes attributes, child nodes and text, while ClearChildren below keeps attributes but
        /// also drops the text value; both empty the wrapper cache so stale wrappers are not
        /// returned.
        /// </summary>
        public void Clear()
        {
            _children.Clear();
            XElement.RemoveAll();
            IsDirty = true;
        }

        public void ClearChildren()
        {
            _children.Clear();
            XElement.RemoveNodes();
            IsDirty = true;
        }

        public void ClearAttributes()
        {
            XElement.RemoveAttributes();
            IsDirty = true;
        }

        public void Delete()
        {
            this.XElement.Remove();
            IsDirty = true;
        }
    }
}
