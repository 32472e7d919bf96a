/*
 * Converts LicenseObject payloads to and from indented XML text. Both directions build an
 * XmlSerializer that knows every concrete LicenseObject type in the assembly. Reading first parses
 * the XML and takes the root's ResolvedType child to choose the class by simple name, so only
 * objects whose ResolvedType was written can be read back.
 */
using System.IO;
using System.Xml; 
using System.Xml.Serialization;	
using System.Xml.Linq;

namespace Framework.Licensing.Data;
internal class XmlUtil {
    private static readonly Type[] _KnownTypes = typeof(Data.LicenseObject).Assembly.GetTypes().Where(x=> x.IsAssignableTo(typeof(Data.LicenseObject)) && !x.IsInterface && !x.IsAbstract).ToArray();

    internal static string Serialize<T>(T obj) where T : Data.LicenseObject {
        XmlSerializer serializer = new(typeof(T), _KnownTypes);
        using StringWriter writer = new();
        XmlTextWriter textWriter = new(writer) { Formatting = Formatting.Indented };
        serializer.Serialize(textWriter, obj);
        
        return writer.ToString();
    }

    internal static bool TryDeserialize(string data, out Data.LicenseObject? licenseObject) {
        licenseObject = null;        
        try {       
            if (!TryGetResolvedType(data, out var type))
                return false;
            XmlSerializer serializer = new(type!, _KnownTypes);
            using StringReader reader = new(data);
            XmlTextReader textReader = new(reader);
            licenseObject = serializer.Deserialize(textReader) as Data.LicenseObject;
            return licenseObject != null;
        }
        catch {
            // XML parse errors from TryGetResolvedType and serializer errors both end here, giving
            // false with licenseObject left null.
            return false;
        }
    }

    private static bool TryGetResolvedType(string xmlStr, out Type? type) {
        XElement xEle = XElement.Parse(xmlStr);
        var element = xEle.Element("ResolvedType");
        type = _KnownTypes.FirstOrDefault(x => x.Name == element?.Value);
        return type != null;
    }
}
