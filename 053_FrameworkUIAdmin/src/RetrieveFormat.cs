using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace Framework.UI.Admin
{
    /// <summary>
    /// Finds a session's video format in the format list (XML/XD Formats.xml, as XDFormats reads
    /// it) by the name that the session file keeps.
    /// </summary>
    public static class RetrieveFormat
    {
        /// <summary>
        /// The &lt;format&gt; whose format_name is the name (any case), or null when the list has
        /// none of that name.
        /// </summary>
        public static XElement Retrieve(string formatName)
        {
            using (var reader = new StreamReader(Application.GetResourceStream(new Uri("pack://application:,,,/Framework.UI.Admin;component/XML/XD Formats.xml")).Stream))
            {
                return XElement.Load(reader).Elements("format")
                    .FirstOrDefault(format => string.Equals((string)format.Attribute("format_name"), formatName, StringComparison.OrdinalIgnoreCase));
            }
        }
    }
}
