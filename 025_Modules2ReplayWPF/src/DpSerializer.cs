using System;
using System.Xml.Linq;
using System.Windows;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;

namespace Components.UI.Config
{
    /// <summary>
    /// Inherit from this class in order to provide easy macro/session serialization for DependencyProperties
    /// </summary>
    public class DpSerializer : DependencyObject
    {
        protected string m_serializationName;
        private string m_initWithName;
        private static readonly CultureInfo m_USCulture = new CultureInfo("en-US", false);

        /// <summary>
        /// Default Constructor
        /// </summary>
        public DpSerializer() { }

        /// <summary>
        /// Constructor, provide saveName as what is saved in the session file.
        /// </summary>
        /// <param name="saveName">Name of which this object will be saved in the session file</param>
        public DpSerializer(string saveName)
        {
            Components.UI.Config.SessionHandler.GetSessionHandler().Initialized += new EventHandler(this.OnSessionInitialized);
            // If the session is not ready yet, the name is kept and OnSessionInitialized retries
            // the load later.
            if (!Initialize(saveName)) m_initWithName = saveName;
        }

        /// <summary>
        /// Gets the save Xml of the dependency properties for serialization
        /// </summary>
        /// <returns>Xml for session file</returns>
        public XElement GetSaveXml()
        {
            if (m_serializationName == null) return null;

            XElement savexml = new XElement(m_serializationName);
            foreach (DependencyProperty property in this.GetDependencyProperties())
            {
                object prop_value = this.GetValue(property);
                // Attribute names are lowercased to match the keys that Initialize and
                // SaveToSession use.
                savexml.SetAttributeValue(property.Name.ToLower(), prop_value);
            }
            return savexml;
        }

        /// <summary>
        /// Clears out all Dependency Properties without setting properties to default - as if object was just created
        /// </summary>
        public void ClearData()
        {
            if (m_serializationName == null) return;
            XElement savexml = new XElement(m_serializationName);
            foreach (DependencyProperty property in this.GetDependencyProperties())
            {
                this.ClearValue(property);
            }
        }

        /// <summary>
        /// Save session, and disconnect event(for GC)
        /// </summary>
        public void Cleanup()
        {
            this.SaveToSession();
            Components.UI.Config.SessionHandler.GetSessionHandler().SaveForExit -= new EventHandler(OnAppExit);
            Components.UI.Config.SessionHandler.GetSessionHandler().Initialized -= new EventHandler(OnSessionInitialized);
        }

        /// <summary>
        /// If not called on construction, this can be called when ready to use the object(before the session settings are unloaded).
        /// </summary>
        /// <returns>Indicates if it was initialized properly</returns>
        public virtual bool Initialize(string saveName)
        {
            // Returns false only when there is no name or the session is not yet initialized.
            // Individual values that fail to parse are skipped silently.
            if (saveName == null) return false;
            if (Components.UI.Config.SessionHandler.GetSessionHandler().IsInitialized())
            {
                // Names are lowercased, so "Foo" and "foo" share one session section.
                this.m_serializationName = saveName.ToLower();
                Components.UI.Config.SessionHandler.GetSessionHandler().SaveForExit += new EventHandler(OnAppExit);
                foreach (DependencyProperty property in this.GetDependencyProperties())
                {
                    string temp;
                    temp = Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute(property.Name.ToLower(), this.m_serializationName);
                    if (string.IsNullOrEmpty(temp) == false)
                    {
                        if (property.PropertyType == typeof(System.Windows.Media.Color))
                        {
                            this.SetValue(property, System.Windows.Media.ColorConverter.ConvertFromString(temp));
                        }
                        else if (property.PropertyType.BaseType == typeof(System.Enum))
                        {
                            try
                            {
                                this.SetValue(property, Enum.Parse(property.PropertyType, temp));
                            }
                            catch { }
                        }
                        else if (string.IsNullOrEmpty(temp) == false)
                        {
                            try
                            {
                                // The fixed en-US culture keeps decimal separators stable in the
                                // session file across different machine locales.
                                this.SetValue(property, Convert.ChangeType(temp, property.PropertyType, m_USCulture));
                            }
                            catch { }
                        }
                    }
                }
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Saves data to session as savename given, enabling session management of class.
        /// </summary>
        public void SaveToSession()
        {
            // Throws on an uninitialized object. Cleanup calls this, so Cleanup also throws before
            // Initialize has succeeded.
            if (m_serializationName == null) throw new Exception("Tried to serialize uninitialized " + this.GetType().ToString() + " .  Use DpSerializer.Initialize(String saveName).");
            foreach (DependencyProperty property in this.GetDependencyProperties())
            {
                object prop_value = this.GetValue(property);
                // Null values are not written, so a value cleared to null keeps whatever was saved
                // in the session before.
                if (prop_value != null)
                {
                    Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute(property.Name.ToLower(), Convert.ToString(prop_value, m_USCulture), this.m_serializationName, false);
                }
            }
        }

        /// <summary>
        /// Restores all dependency properties to defaults.
        /// </summary>
        public void RestoreDefaults()
        {
            foreach (DependencyProperty property in this.GetDependencyProperties())
            {
                this.ClearValue(property);
            }
        }

        /// <summary>
        /// Gets a list of DependencyProperties for this class.
        /// </summary>
        /// <returns>List of Dependency Properties</returns>
        protected List<DependencyProperty> GetDependencyProperties()
        {
            List<DependencyProperty> properties = new List<DependencyProperty>();

            // Finds only public fields, which includes public static DependencyProperty fields.
            // Properties with generic types are skipped because they cannot round-trip through a
            // string.
            foreach (FieldInfo field in this.GetType().GetFields())
            {
                if (field.GetValue(this) != null && field.GetValue(this).GetType() == typeof(DependencyProperty))
                {
                    if (!((DependencyProperty)field.GetValue(this)).PropertyType.IsGenericType) properties.Add((DependencyProperty)field.GetValue(this));
                }
            }
            return properties;
        }
        protected List<DependencyProperty> GetDependencyPropertiesExcluding(Type attributeType)
        {
            List<DependencyProperty> properties = new List<DependencyProperty>();

            foreach (FieldInfo field in this.GetType().GetFields())
            {
                if (field.GetValue(this) != null && field.GetValue(this).GetType() == typeof(DependencyProperty))
                {
                    if (!((DependencyProperty)field.GetValue(this)).PropertyType.IsGenericType && !Attribute.IsDefined(field, attributeType))
                        properties.Add((DependencyProperty)field.GetValue(this));
                }
            }
            return properties;
        }

        protected List<DependencyProperty> GetDependencyPropertiesRequiring(Type attributeType)
        {
            List<DependencyProperty> properties = new List<DependencyProperty>();

            foreach (FieldInfo field in this.GetType().GetFields())
            {
                if (field.GetValue(this) != null && field.GetValue(this).GetType() == typeof(DependencyProperty))
                {
                    if (!((DependencyProperty)field.GetValue(this)).PropertyType.IsGenericType && Attribute.IsDefined(field, attributeType))
                        properties.Add((DependencyProperty)field.GetValue(this));
                }
            }
            return properties;
        }

        /// <summary>
        /// Called on app exit to save all settings in session.  
        /// </summary>
        private void OnAppExit(object sender, EventArgs e)
        {
            this.SaveToSession();
        }

        /// <summary>
        /// Called when the Session is initialized.  Used when Initialize is called before Session Initialization, since we need to load or save our session value.
        /// </summary>
        private void OnSessionInitialized(object sender, EventArgs e)
        {
            // The session event may be raised on another thread, so initialization is marshalled
            // to the object's dispatcher. The stored name is kept for another retry if Initialize
            // fails again.
            if (m_initWithName != null) base.Dispatcher.Invoke(new Action(() => { if(this.Initialize(m_initWithName)) m_initWithName = null; }));
        }
    }
}
