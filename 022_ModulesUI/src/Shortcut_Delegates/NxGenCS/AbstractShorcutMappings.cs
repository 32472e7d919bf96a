/*
 * Base for the shortcut mapping loaders: each subclass names its XML file through
 * XEShortcutMappings, and the parsed shorcut_mappings tree is kept in ShortcutMappings for
 * lookups. Two generic helpers read and write any object as XML with XmlSerializer.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public abstract class AbstractShorcutMappings : IShorcutMappings
    {
        /// <summary>
        /// Values that shorcut_map.GetShortcutType parses from the shortcut_type attribute,
        /// ignoring case; text that does not parse becomes None.
        /// </summary>
        public enum ShortcutType
        {
            None,
            Index,
            Mapping,
            Type,
            Custom,
            Int,
            String,
            Boolean,
            // A shortcut triggered with no value.
            Void,
        }

        abstract public String XEShortcutMappings { get; }

        private shorcut_mappings _xeShortcutMappings;
        public shorcut_mappings ShortcutMappings
        {
            get
            {
                return _xeShortcutMappings;
            }
            set
            {
                _xeShortcutMappings = value;
            }
        }

        public T DeserializeToObject<T>(string filepath) where T : class
        {
            XmlSerializer ser =
                XmlSerializer.FromTypes(new Type[] { typeof(T) })[0];
            using (StreamReader sr = new StreamReader(filepath))
            {
                return (T)ser.Deserialize(sr);
            }

        }

        /// <summary>
        /// The serializer is built from the runtime type, so a derived object writes all of its own
        /// members; an existing file at the path is overwritten, not appended to.
        /// </summary>
        public void SerializeToXml<T>(T anyobject, String xmlFilePath)
        {
            XmlSerializer ser = new XmlSerializer(anyobject.GetType());
            using (StreamWriter sw = new StreamWriter(xmlFilePath))
            {
                ser.Serialize(sw, anyobject);
            }
        }

    }
}
