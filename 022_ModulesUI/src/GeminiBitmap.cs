// Stand-in for the Gemini panel's OLED bitmap: the panel's own image format is not here.
using System.Text;

namespace Modules.UI
{
    /// <summary>
    /// The picture of a stripe's OLED for a delegate: the slot (1 or 2), whether several delegates
    /// are shown and the delegate's name, as the hex text that the surface command carries. Equal
    /// input gives equal text, so GeminiSurface still skips an unchanged bitmap.
    /// </summary>
    public class GeminiBitmap
    {
        private readonly string _delegateName;
        private readonly int _slot;
        private readonly bool _isArrayDisplay;

        public GeminiBitmap(string delegateName, int slot, bool isArrayDisplay)
        {
            _delegateName = delegateName ?? string.Empty;
            _slot = slot;
            _isArrayDisplay = isArrayDisplay;
        }

        public string GetBase16()
        {
            var text = new StringBuilder();
            text.Append(_slot.ToString("X2")).Append(_isArrayDisplay ? "01" : "00");
            foreach (byte b in Encoding.UTF8.GetBytes(_delegateName))
                text.Append(b.ToString("X2"));
            return text.ToString();
        }
    }
}
