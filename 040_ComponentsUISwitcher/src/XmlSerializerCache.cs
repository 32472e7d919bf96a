// XML serialization of the simulated-input model with one serializer per type (SimulatedInputData).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Components.UI.Switcher
{
    internal static class XmlSerializerCache
    {
        private static readonly ConcurrentDictionary<Type, XmlSerializer> _serializers = new ConcurrentDictionary<Type, XmlSerializer>();

        /// <summary>
        /// Serializes the object as its runtime type into an element without the XML-schema
        /// namespace declarations; namespaces null means none.
        /// </summary>
        public static XElement Serialize<T>(T value, Type type, XmlSerializerNamespaces namespaces)
        {
            if (value == null)
                return null;
            XmlSerializer serializer = _serializers.GetOrAdd(type ?? value.GetType(), t => new XmlSerializer(t));
            if (namespaces == null)
            {
                namespaces = new XmlSerializerNamespaces();
                namespaces.Add(string.Empty, string.Empty);
            }
            var document = new XDocument();
            using (XmlWriter writer = document.CreateWriter())
            {
                serializer.Serialize(writer, value, namespaces);
            }
            return document.Root;
        }
    }
}
