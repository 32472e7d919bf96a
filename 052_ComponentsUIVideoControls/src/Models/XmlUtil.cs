/*
 * Wraps XmlSerializer for type T, passing extra types so the derived classes listed there can be
 * read and written where T's members hold their base type.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using System;

namespace Components.UI.VideoControls.Models;

/// <summary>
///  https://learn.microsoft.com/en-us/dotnet/standard/serialization/system-xml-serialization-xmlserializer#known-input-and-output-types
///  Needed to include types since the reference in the Control project is weird
/// </summary>
internal static class XmlUtil<T> where T : class
{
    public static string Serialize(T obj, Type[] knownTypes)
    {
        // Null entries are dropped and T itself is appended before the serializer is built; a null
        // array throws from Where.
        knownTypes = knownTypes.Where(x => x is not null).ToArray();
        knownTypes = knownTypes.Append(typeof(T)).ToArray();
        var serializer = new XmlSerializer(typeof(T), knownTypes);
        using var w = new StringWriter();
        using var xmlWriter = XmlWriter.Create(w);
        serializer.Serialize(xmlWriter, obj);
        return w.ToString();
    }

    public static T Deserialize(string data, Type[] knownTypes)
    {
        knownTypes = knownTypes.Where(x => x is not null).ToArray();
        knownTypes = knownTypes.Append(typeof(T)).ToArray();
        var bob = new XmlSerializer(typeof(T), knownTypes);
        using var r = new StringReader(data);
        using var xmlReader = XmlReader.Create(r);
        // The as cast yields null when the deserialized object is not a T.
        return bob.Deserialize(xmlReader) as T;
    }
}
