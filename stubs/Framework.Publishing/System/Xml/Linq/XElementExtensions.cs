// Replacement for the framework's XElement helpers, written from their callers.
using System.ComponentModel;

namespace System.Xml.Linq
{
  /// <summary>
  /// Reads attributes and child elements of an XElement. HasAttribute and HasElement are 032's
  /// System.Extensions for every part that references 032; here they serve 065 alone (internal).
  /// </summary>
  public static class XElementExtensions
  {
    internal static bool HasAttribute(this XElement element, string attributeName)
    {
      return element.Attribute(attributeName) != null;
    }

    internal static bool HasElement(this XElement element, string elementName)
    {
      return element.Element(elementName) != null;
    }

    /// <summary>
    /// The attribute's text converted to T (string, bool, number, Guid, enum name), or default(T)
    /// when there is no such attribute. Text that does not convert throws.
    /// </summary>
    public static T GetValueFromAttribute<T>(this XElement element, string attributeName)
    {
      XAttribute attribute = element.Attribute(attributeName);
      if (attribute == null)
      { return default(T); }

      return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(attribute.Value);
    }
  }
}
