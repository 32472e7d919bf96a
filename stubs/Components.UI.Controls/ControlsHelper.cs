// Replacement for Components.UI.Controls' text helper (ControlsHelper), written from its callers.
using System;
using System.Text;

namespace Components.UI.Controls
{
    public static class ControlsHelper
    {
        /// <summary>
        /// A main window that hosts the switcher and gives its window handle, so that dialogs can
        /// be owned by it.
        /// </summary>
        public interface IHasSwitcherHwnd
        {
            IntPtr GetSwitcherHandle();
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
    }
}
