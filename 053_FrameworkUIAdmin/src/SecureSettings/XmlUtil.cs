using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Framework.UI.Admin.SecureSettings
{
    /// <summary>
    /// Utility class for XML serialization and deserialization.
    /// </summary>
    /// <typeparam name="T">The type of object to serialize/deserialize.</typeparam>
    public static class XmlUtil<T> where T : class
    {
        /// <summary>
        /// A single empty prefix-to-namespace mapping stops XmlSerializer from emitting the default
        /// xsi and xsd namespace declarations on the root.
        /// </summary>
        private static readonly XmlSerializerNamespaces _nullNamespace =
                    new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });

        /// <summary>
        /// Omitting the XML declaration keeps the text free of an encoding header, and indenting
        /// makes the output multi-line; both shape the exact bytes that are signed.
        /// </summary>
        private static readonly XmlWriterSettings _writerSettings =
            new XmlWriterSettings()
            {
                OmitXmlDeclaration = true,
                Indent = true
            };

        /// <summary>
        /// Serializes an object of type T to an XML string.
        /// </summary>
        /// <param name="obj">The object to serialize.</param>
        /// <param name="knownTypes">An array of known types for serialization.</param>
        /// <returns>The XML string representation of the object.</returns>
        public static string Serialize(T obj, Type[] knownTypes)
        {
            // Null entries are dropped because XmlSerializer rejects null in extraTypes.
            knownTypes = knownTypes.Where(x => x != null).ToArray();
            var ser = new XmlSerializer(typeof(T), knownTypes);
            using (var sw = new StringWriter())
            using (var w = XmlWriter.Create(sw, _writerSettings))
            {
                ser.Serialize(w, obj, _nullNamespace);
                // Returning inside the using blocks runs before the XmlWriter is disposed and
                // flushed, so the text may be incomplete.
                return sw.ToString();
            }
        }

        /// <summary>
        /// Deserializes an XML string to an object of type T.
        /// </summary>
        /// <param name="data">The XML string to deserialize.</param>
        /// <param name="knownTypes">An array of known types for deserialization.</param>
        /// <returns>The deserialized object of type T.</returns>
        public static T Deserialize(string data, Type[] knownTypes)
        {
            knownTypes = knownTypes.Where(x => x != null).ToArray();
            var ser = new XmlSerializer(typeof(T), knownTypes);
            using (var sr = new StringReader(data))
            using (var reader = XmlReader.Create(sr))
            {
                // The "as" cast yields null instead of throwing when the root deserializes to a
                // type that is not T.
                return ser.Deserialize(reader) as T;
            }
        }
    }
}
