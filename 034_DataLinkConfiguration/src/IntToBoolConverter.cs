using System.Globalization;
using System.Windows.Data;

namespace DataLinkConfiguration;

/// <summary>
/// Old style HMI scripting UI tries to bind to an enabled property that is really an attribute.
/// That means the attribute value, which is actually just the InnerText of the XmlElement is
/// a string that is really an int. The checkbox UI is bool, so we need a conveter to convert
/// between the bool representation, and the int being represented by the string.
/// </summary>
public sealed class IntToBoolConverter : IValueConverter
{
    /// <summary>
    /// Any non-positive or non-numeric value reads as unchecked. For example, "1" gives true, while
    /// "0", "-3", "abc" and null give false.
    /// </summary>
    public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null) return false;

        // Handle native int
        if (value is int) 
        { 
            return (int)value > 0;
        }

        // Handle string holding an int
        if (value is string)
        {
            int result = 0;
            // TryParse uses the current culture. A parse failure yields false rather than an
            // error.
            return int.TryParse((string)value, out result) && result > 0;
        }

        return false;
    }

    /// <summary>
    /// Writes back "1" or "0" as text, because the bound target is an XML element's inner text, not
    /// a number.
    /// </summary>
    public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool && (bool)value)
            return "1";

        return "0";
    }
}
