using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Components.UI.Config;

namespace Components.UI.RemoteCapture
{
    /// <summary>
    /// The per-display audio routing masks of RemoteCaptureWindow as the session keeps them: in the
    /// "value" attribute of the window's section, displays separated by '#', each display a list of
    /// 64-bit unsigned numbers separated by '|', most significant bit first. For 8 channels one
    /// number per display, for 16 channels four.
    /// </summary>
    public static class RoutingMaskStore
    {
        private const int ALL_64_BITS = 64;

        /// <summary>
        /// Sets the saved bits in the masks; false when no mask was saved, or when the saved masks
        /// do not fit, and the caller applies its default.
        /// </summary>
        public static bool Load(SessionHandler session, string xmlTag, List<BitArray> _routingMasks)
        {
            ulong num;
            bool foundMask = false;

            // Empty entries are removed, so an empty or missing attribute yields no masks and
            // falls through to the default.
            string[] masksArray = session.GetAttribute("value", xmlTag).Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                for (int ii = 0; ii < masksArray.Length; ii++)
                {
                    string[] segments = masksArray[ii].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                    for (int tt = 0; tt < segments.Length; tt++)
                    {
                        // A segment that does not parse is skipped and its 64 bits stay clear, but
                        // a later segment keeps its own position because the offset comes from the
                        // segment index.
                        if (ulong.TryParse(segments[tt], out num))
                        {
                            foundMask = true;
                            ulong mask = 0x8000000000000000;
                            int startIndex = tt * ALL_64_BITS;                           
                            int endIndex = startIndex + ALL_64_BITS;
                            for (int jj = startIndex; jj < endIndex; ++jj)
                            {
                                if ((num & mask) != 0)
                                {
                                    // More display entries or segments than the masks hold throw
                                    // here, and the caller then applies the default on top of any
                                    // bits already set.
                                    _routingMasks[ii][jj] = true;                                   
                                }                              
                                mask >>= 1;
                            }
                        }
                    }
                }
                return foundMask;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the masks in the form Load reads: each block of 64 bits becomes one decimal
        /// number, blocks joined by '|' and displays by '#'.
        /// </summary>
        public static void Save(SessionHandler session, string xmlTag, List<BitArray> _routingMasks, int channels, int inputs)
        {
            ulong num;
            BitArray bits;
            // Only a capacity hint; the builder grows if the text is longer.
            StringBuilder sb = new StringBuilder(channels == 8 ? 21 * inputs: 84 * inputs);  
             
            for (int ii = 0; ii < _routingMasks.Count; ii++)
            {
                bits = _routingMasks[ii];
                
                ulong mask = 0x8000000000000000;
                num = 0;
                for (int jj = 0; jj < bits.Count; jj++)
                {
                    // The mask is checked before each bit, so a full 64-bit block is written only
                    // once the next bit starts; the last block is written after the loop.
                    if (mask == 0)
                    {
                        sb.Append(num);
                        if (jj + 1 < bits.Count)
                        {
                            sb.Append('|');
                        }
                        mask = 0x8000000000000000;
                        num = 0;
                    }

                    if (bits[jj])
                    {
                        num |= mask;
                    }
                    mask >>= 1;
                }

                sb.Append(num);
                if (ii + 1 < _routingMasks.Count)
                {
                    sb.Append('#');
                }
            }

            string attribute = sb.ToString();
            session.SetAttribute("value", attribute, xmlTag, false);
        }
    }
}
