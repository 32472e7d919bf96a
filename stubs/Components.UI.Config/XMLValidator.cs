// Replacement for Components.UI.Config's XML text helper (XMLValidator), written from its callers.
using System.Security;

namespace Components.UI.Config
{
    public static class XMLValidator
    {
        /// <summary>
        /// The text with the XML special characters (&amp; &lt; &gt; &quot; &apos;) written as
        /// entities, so it can stand in an XML message; null gives an empty text.
        /// </summary>
        public static string EncodeXML(string text)
        {
            return text == null ? string.Empty : SecurityElement.Escape(text);
        }
    }
}
