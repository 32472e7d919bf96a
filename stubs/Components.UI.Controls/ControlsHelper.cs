// Replacement for Components.UI.Controls' text and XML helpers (ControlsHelper), written from its callers.
using System;
using System.Text;
using System.Xml.Linq;

namespace Components.UI.Controls
{
    public static partial class ControlsHelper
    {
        /// <summary>
        /// The text without the prefix when it starts with it; otherwise the text as it is.
        /// </summary>
        public static string RemoveStrFromBeginning(string text, string prefix)
        {
            return text != null && prefix != null && text.StartsWith(prefix, StringComparison.Ordinal) ? text.Substring(prefix.Length) : text;
        }

        /// <summary>
        /// The text without the suffix when it ends with it; otherwise the text as it is.
        /// </summary>
        public static string RemoveStrFromEnd(string text, string suffix)
        {
            return text != null && !string.IsNullOrEmpty(suffix) && text.EndsWith(suffix, StringComparison.Ordinal) ? text.Substring(0, text.Length - suffix.Length) : text;
        }

        /// <summary>
        /// An exception's message with those of its inner exceptions, one a line.
        /// </summary>
        public static string FlattenException(Exception exception)
        {
            var text = new StringBuilder();
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                text.AppendLine(e.Message);
            }
            return text.ToString();
        }

        /// <summary>
        /// Cuts the text to at most <paramref name="length"/> UTF-8 bytes, never inside a
        /// character, and pads it with spaces to exactly that many bytes (a null text is empty).
        /// </summary>
        public static string TruncateAndPadRightByteLength(this string source, int length)
        {
            source = source ?? string.Empty;
            int bytes = 0;
            int end = 0;
            while (end < source.Length)
            {
                int chars = char.IsSurrogatePair(source, end) ? 2 : 1;
                int size = Encoding.UTF8.GetByteCount(source.ToCharArray(end, chars));
                if (bytes + size > length)
                {
                    break;
                }
                bytes += size;
                end += chars;
            }
            return source.Substring(0, end) + new string(' ', length - bytes);
        }

        /// <summary>
        /// A main window that knows the handle of the switcher's native window, to own the dialogs
        /// that other parts open over it.
        /// </summary>
        public interface IHasSwitcherHwnd
        {
            System.IntPtr GetSwitcherHandle();
        }

        /// <summary>
        /// The whole number that the text gives, spaces around it allowed; 0 when it gives none.
        /// </summary>
        public static int ToInteger(this string value)
        {
            int.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int result);
            return result;
        }

        public static bool IsNullEmptyEmptySpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>True when the builder holds at least one character.</summary>
        public static bool NotNullAndEmpty(this StringBuilder value)
        {
            return value != null && value.Length > 0;
        }

        public static bool IsNOTNullOrEmptyOrEmptySpace(this string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// Ordinal comparison of two texts, optionally ignoring case; two nulls are equal.
        /// </summary>
        public static bool FastEquals(this string source, string other, bool ignoreCase = false)
        {
            return string.Equals(source, other, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// The text without its white space (spaces, tabs, line breaks), wherever it is.
        /// </summary>
        public static string RemoveWhitespaceFast(this string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return source;
            }
            var result = new System.Text.StringBuilder(source.Length);
            foreach (char c in source)
            {
                if (!char.IsWhiteSpace(c))
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Whether the element has an attribute of that name.
        /// </summary>
        public static bool IsXAttributeExist(this XElement element, string name)
        {
            return element != null && element.Attribute(name) != null;
        }

        /// <summary>
        /// The attribute's value, null when the element or the attribute is missing.
        /// </summary>
        public static string GetAttributeValue(this XElement element, string name)
        {
            return element?.Attribute(name)?.Value;
        }

        /// <summary>
        /// The number the digits of the text make ("2 rows" gives 2); 0 when it has none.
        /// </summary>
        public static int ExtractNumbersAsInt(this string text)
        {
            var digits = new StringBuilder();
            foreach (char c in text ?? string.Empty)
            {
                if (char.IsDigit(c))
                    digits.Append(c);
            }
            int value;
            return int.TryParse(digits.ToString(), out value) ? value : 0;
        }

        /// <summary>
        /// The number that the digits at the end of the text make ("dsk12" gives 12); 0 when it
        /// ends in none.
        /// </summary>
        public static int ExtractNumberAtEnd(this string text)
        {
            int start = (text ?? string.Empty).Length;
            while (start > 0 && char.IsDigit(text[start - 1]))
                start--;
            int value;
            return int.TryParse((text ?? string.Empty).Substring(start), out value) ? value : 0;
        }

        /// <summary>
        /// The text without its white space, as RemoveWhitespaceFast.
        /// </summary>
        public static string RemoveWhitespace(this string source)
        {
            return RemoveWhitespaceFast(source);
        }

        /// <summary>
        /// The text with every run of white space replaced by <paramref name="replacement"/>.
        /// </summary>
        public static string TrimAllWhitespace(string text, string replacement)
        {
            return System.Text.RegularExpressions.Regex.Replace(text ?? string.Empty, @"\s+", replacement ?? string.Empty);
        }

        /// <summary>
        /// The text without the characters that a Windows file name may not hold (control
        /// characters and \ / : * ? " &lt; &gt; |).
        /// </summary>
        public static string RemoveInvalidFilenameCharacters(string text)
        {
            var kept = new StringBuilder();
            foreach (char c in text ?? string.Empty)
            {
                if (c >= 32 && "\\/:*?\"<>|".IndexOf(c) < 0)
                    kept.Append(c);
            }
            return kept.ToString();
        }

        /// <summary>
        /// The text with only the first <paramref name="c"/> kept ("1.2.3" gives "1.23").
        /// </summary>
        public static string RemoveDuplicateChar(string text, char c)
        {
            int first = (text ?? string.Empty).IndexOf(c);
            return first < 0 ? text : text.Substring(0, first + 1) + text.Substring(first + 1).Replace(c.ToString(), string.Empty);
        }

        /// <summary>
        /// The text centred in <paramref name="width"/> characters, the odd space on the right; a
        /// longer text stays as it is.
        /// </summary>
        public static string PadCenter(this string text, int width)
        {
            text = text ?? string.Empty;
            return text.Length >= width ? text : text.PadLeft(text.Length + (width - text.Length) / 2).PadRight(width);
        }

        /// <summary>
        /// The text in pieces of <paramref name="chunkSize"/> characters, in order; the last
        /// piece is shorter unless <paramref name="padLast"/> pads it with spaces.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> SplitIntoChunks(this string text, int chunkSize, bool padLast)
        {
            text = text ?? string.Empty;
            for (int start = 0; chunkSize > 0 && start < text.Length; start += chunkSize)
            {
                string chunk = text.Substring(start, Math.Min(chunkSize, text.Length - start));
                yield return padLast ? chunk.PadRight(chunkSize) : chunk;
            }
        }

        /// <summary>
        /// The text cut, or padded with spaces on the right, to exactly <paramref name="length"/>
        /// characters (none when the length is below 1).
        /// </summary>
        public static string FixedLengthWithPadding(this string text, int length)
        {
            text = text ?? string.Empty;
            length = Math.Max(0, length);
            return text.Length > length ? text.Substring(0, length) : text.PadRight(length);
        }

        /// <summary>
        /// The enum value that the text names exactly; throws when it names none.
        /// </summary>
        public static T ToEnum<T>(string value) where T : struct, Enum
        {
            return Enum.Parse<T>(value);
        }

        /// <summary>
        /// The enum value that the text gives, or <paramref name="defaultValue"/> when it gives none.
        /// </summary>
        public static T ParseWithDefault<T>(string value, T defaultValue) where T : struct, Enum
        {
            return Enum.TryParse(value, out T result) ? result : defaultValue;
        }

        public enum SizeUnits { Byte, KB, MB, GB, TB }

        /// <summary>A time never set: the default DateTime.</summary>
        public static bool IsEmpty(this DateTime value)
        {
            return value == default(DateTime);
        }

        /// <summary>
        /// The byte count in the unit (1 KB is 1024 bytes), in the format given: 4096 in KB with
        /// "0" gives "4".
        /// </summary>
        public static string ToSize(this int value, SizeUnits unit, string format)
        {
            return (value / Math.Pow(1024, (int)unit)).ToString(format, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The text followed by each index from 1 to count ("ptz_input1", "ptz_input2"...).
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> RepeatStringWithIndexAppended(string text, int count)
        {
            for (int index = 1; index <= count; index++)
                yield return text + index;
        }

        /// <summary>
        /// string.Format with the text as the format.
        /// </summary>
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// The bits as a number: bit i (of the first 32) adds 2 to the power i.
        /// </summary>
        public static int ToInt(this System.Collections.BitArray bits)
        {
            int value = 0;
            for (int i = 0; i < bits.Length && i < 32; i++)
            {
                if (bits[i])
                    value |= 1 << i;
            }
            return value;
        }

        /// <summary>
        /// How XElementsEqual compares children: in their order, or sorted by name first.
        /// </summary>
        public enum eCompareXML
        {
            AsIs,
            SortByNodeName
        }

        /// <summary>
        /// Whether two elements hold the same names, attributes (in any order) and values, leaving
        /// out the attributes and child elements named in the two ignore lists and those that the
        /// two filters refuse (null: none is left out); with SortByNodeName the children are
        /// compared sorted by name.
        /// </summary>
        public static bool XElementsEqual(this XElement first, XElement second, System.Collections.Generic.IEnumerable<string> ignoredAttributes, System.Collections.Generic.IEnumerable<string> ignoredElements, Func<XAttribute, bool> attributeFilter, Func<XElement, bool> elementFilter, eCompareXML compare)
        {
            if (first == null || second == null)
                return first == second;
            var attributes = new System.Collections.Generic.HashSet<string>(ignoredAttributes ?? new string[0]);
            var elements = new System.Collections.Generic.HashSet<string>(ignoredElements ?? new string[0]);
            Func<XElement, XElement> normalize = null;
            normalize = element => new XElement(element.Name,
                System.Linq.Enumerable.OrderBy(System.Linq.Enumerable.Where(element.Attributes(), a => !a.IsNamespaceDeclaration && !attributes.Contains(a.Name.LocalName) && (attributeFilter == null || attributeFilter(a))), a => a.Name.ToString(), StringComparer.Ordinal),
                compare == eCompareXML.SortByNodeName
                    ? (object)System.Linq.Enumerable.Select(System.Linq.Enumerable.OrderBy(System.Linq.Enumerable.Where(element.Elements(), e => !elements.Contains(e.Name.LocalName) && (elementFilter == null || elementFilter(e))), e => e.Name.ToString(), StringComparer.Ordinal), normalize)
                    : System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(element.Elements(), e => !elements.Contains(e.Name.LocalName) && (elementFilter == null || elementFilter(e))), normalize),
                element.HasElements ? null : element.Value);
            return XNode.DeepEquals(normalize(first), normalize(second));
        }

        public static bool IsZeroOrNaN(double value)
        {
            return value == 0 || double.IsNaN(value);
        }
    

        /// <summary>
        /// The attribute's value converted to T (invariant culture); false, with the default,
        /// when the attribute is missing or does not convert.
        /// </summary>
        public static bool TryGetValueFromAttribute<T>(this XElement element, string name, out T value)
        {
            value = default(T);
            XAttribute attribute = element == null ? null : element.Attribute(name);
            if (attribute == null)
            {
                return false;
            }
            try
            {
                value = (T)Convert.ChangeType(attribute.Value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
