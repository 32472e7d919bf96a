/*
 * Scales the brightness of hex colour strings according to a selected level, using one factor per
 * level that shortcut events can change at run time. The constructor stores the level and
 * subscribes a single handler to four shortcut names. That handler checks each payload and stores
 * it into the matching factor property. GetBtnBrightnessColour skips the key's first two
 * characters and reverses the byte pairs of the rest. It then parses the result as an HTML colour,
 * applies the level's factor, reverses the pairs back and prefixes "0x", all under a lock that
 * guards a shared StringBuilder.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using System.Text;
using Components.UI.Shortcuts;

namespace Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro
{
    public class ButtonBrightness
    {
        public ButtonBrightness(BtnBrightnessEnum bbe = BtnBrightnessEnum.Med)
        {
            BtnBrightness = bbe;
            Shortcuts.GetShortcuts().AttachToShortcut("flex_lower_led_brightness", HandleFlexBrightness);
            Shortcuts.GetShortcuts().AttachToShortcut("flex_middle_led_brightness", HandleFlexBrightness);
            Shortcuts.GetShortcuts().AttachToShortcut("flex_raise_led_brightness", HandleFlexBrightness);
            Shortcuts.GetShortcuts().AttachToShortcut("flex_use_new_brightness", HandleFlexBrightness);
        }


        /// <summary>
        /// Picks a branch by shortcut name; the payload is stored only if it is a double inside
        /// that branch's range, otherwise the current factor is left unchanged.
        /// </summary>
        private void HandleFlexBrightness(object obj, ShortcutEventArgs e)
        {
            if (e.ShortcutName.FastEquals("flex_lower_led_brightness"))
            {
                object value = e.Value;
                if (value is double)
                {
                    double lowerFactor = (double)value;
                    // Lower accepts 0 up to but not including 1, so 0.7 is stored and 1.0 is
                    // ignored.
                    if (lowerFactor >= 0.0 && lowerFactor < 1.0)
                    {
                        ColourLowerDefault = lowerFactor;
                        return;
                    }
                }
            }
            else if (e.ShortcutName.FastEquals("flex_middle_led_brightness"))
            {
                object value = e.Value;
                if (value is double)
                {
                    double middleFactor = (double)value;
                    if (middleFactor >= 0.0 && middleFactor <= 1.0)
                    {
                        ColourMiddleDefault = middleFactor;
                        return;
                    }
                }
            }
            else if (e.ShortcutName.FastEquals("flex_raise_led_brightness"))
            {
                object value = e.Value;
                if (value is double)
                {
                    double raiseFactor = (double)value;
                    // Raise accepts above 1 up to 2, so 1.0 is ignored and 2.0 is stored.
                    if (raiseFactor > 1.0 && raiseFactor <= 2.0)
                    {
                        ColourRaiseDefault = raiseFactor;
                    }
                }
            }
        }


        public double ColourLowerDefault { get; set; } = .5;
        public double ColourMiddleDefault { get; set; } = 1;
        public double ColourRaiseDefault { get; set; } = 1.5;


        public BtnBrightnessEnum BtnBrightness { get; set; }


        /// <summary>
        /// One builder is reused by every call, so the lock keeps concurrent calls from mixing
        /// their text.
        /// </summary>
        private StringBuilder sbColourON = new StringBuilder();
        private object lockMe = new object();

        public string GetBtnBrightnessColour(string key)
        {
            lock (lockMe)
            {
                // The builder is seeded with the input, so any path that does not produce a new
                // colour returns the key unchanged.
                sbColourON.Length = 0;
                sbColourON.Append(key);
                // This runs before the try block, so an odd-length remainder throws
                // ArgumentException to the caller instead of falling back to the key.
                var s = ReverseHexStringBytes(key.Substring(2));

                try
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        Color c = ColorTranslator.FromHtml("#" + s);
                        Color nC = new Color();
                        // Low uses the lower factor, Med the middle one and Hgh the raise one.
                        if (BtnBrightness == BtnBrightnessEnum.Low)
                        {
                            nC = RGBHSL.ModifyBrightness(c, ColourLowerDefault);
                        }
                        else if (BtnBrightness == BtnBrightnessEnum.Med)
                        {
                            nC = RGBHSL.ModifyBrightness(c, ColourMiddleDefault);
                        }
                        else if (BtnBrightness == BtnBrightnessEnum.Hgh)
                        {
                            nC = RGBHSL.ModifyBrightness(c, ColourRaiseDefault);
                        }

                        sbColourON.Length = 0;
                        sbColourON.Append("0x").Append(ReverseHexStringBytes(ColorTranslator.ToHtml(nC).Replace("#", "")));
                        return sbColourON.ToString();
                    }
                }
                catch { }
                return sbColourON.ToString();
            }
        }


        public string ReverseHexStringBytes(string hex)
        {
            if (hex.Length % 2 != 0)
                throw new ArgumentException("Hex string must have an even length.");

            // Splits the string into two-character pairs and joins them in reverse order, so
            // "A1B2C3" becomes "C3B2A1".
            return string.Join("", Enumerable.Range(0, hex.Length / 2)
                                              .Select(i => hex.Substring(i * 2, 2))
                                              .Reverse());
        }

        /// <summary>
        /// Reversing the array makes the result independent of machine endianness, so 0x11223344
        /// becomes 0x44332211.
        /// </summary>
        public static uint ReverseBytes(uint value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            return BitConverter.ToUInt32(bytes, 0);
        }



        /// <summary>
        /// Swaps the bytes with shifts and masks and gives the same result as ReverseBytes, for
        /// example 0x11223344 becomes 0x44332211.
        /// </summary>
        public static UInt64 ReverseHex(uint n)
        {
            return ((n >> 24) & 0xFF) | // Move byte 3 to byte 0
                   ((n << 8) & 0xFF0000) | // Move byte 1 to byte 2
                   ((n >> 8) & 0xFF00) | // Move byte 2 to byte 1
                   ((n << 24) & 0xFF000000); // Move byte 0 to byte 3
        }



        [Flags]
        public enum BtnBrightnessEnum
        {
            Low = 1,
            Med = 2,
            Hgh = 3
        }

        public enum BtnOnOffState
        {
            On = 0,
            Off = 1,
            None = 2
        }
    }
}
