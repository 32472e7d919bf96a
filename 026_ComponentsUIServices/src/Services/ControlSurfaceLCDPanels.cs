/*
 * Keeps top-line and bottom-line text buffers for each panel of each control-surface strip, fills
 * them from lists of labels or from whole messages, and publishes each panel's combined text as a
 * shortcut state. Init builds the buffers once, for strip keys 1 to 4, with each panel buffer
 * limited to 40 characters. The fill methods rewrite the buffers under the write side of a static
 * reader-writer lock shared by every instance, and the send methods read them under the read side.
 * A list fill packs eight labels per panel, splitting each label into a top part and a bottom part
 * of four characters plus a space, then pads every buffer to full width. Sending joins a panel's
 * top and bottom buffers and names the state from the constructor's format string, using the panel
 * index and the strip's position.
 */
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.Shortcuts;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;


namespace Components.UI.Services.Services
{
    public class ControlSurfaceLCDPanels
    {
        private readonly int NumOfPanels;
        private readonly int NumOfSections = 8;        // see note in Init();

        private readonly int NumOfStrips;              // usually 4
        /// <summary>
        /// Width of one section: four text characters plus one separating space, so eight sections
        /// make the 40-character panel line (8 × 5).
        /// </summary>
        private readonly int NumCharPerSecion = 5;     // must be odd number

        /// <summary>
        /// Characters of a label shown on each line, so up to four go into the top buffer and four
        /// into the bottom.
        /// </summary>
        private readonly int NumCharsAllowedPerSection = 4; // 4 when using top & bottom section squeeze it into an X4
        private readonly SectionType SecType = SectionType.TopAndBottom;

        /// <summary>
        /// Strip keys in display order; a strip's index in this list is the row number placed in
        /// the shortcut state name, and SendLCDStateForAll walks strips in this order.
        /// </summary>
        private List<int> OrderOfStrip;

        /// <summary>
        /// Per strip key, one top-line buffer per panel, indexed by panel number; the bottom-line
        /// dictionary below has the same layout.
        /// </summary>
        private ConcurrentDictionary<int, List<StringBuilder>> PanelsPerStripTopText = new ConcurrentDictionary<int, List<StringBuilder>>();
        private ConcurrentDictionary<int, List<StringBuilder>> PanelsPerStripBotText = new ConcurrentDictionary<int, List<StringBuilder>>();

        /// <summary>
        /// Scratch buffer reused by SendLCDStateForStrip to join a panel's top and bottom text.
        /// </summary>
        private StringBuilder sbLCDText;
        private string ShorcutStateName = string.Empty;
        /// <summary>
        /// Forty spaces, one full panel line, used by BlankAllLCDs.
        /// </summary>
        private StringBuilder sbBlank = new StringBuilder(new string(' ', 40), 40);

        private bool Initialized;

        [Flags]
        public enum SectionType
        {
            /// <summary>
            /// The top section.
            /// </summary>
            Top = 1,
            /// <summary>
            /// The bottom section
            /// </summary>
            Bottom = 2,
            /// <summary>
            /// The bottom and top section
            /// </summary>
            TopAndBottom = Top + Bottom
        }

        /// <summary>
        /// Stores the sizes and the state-name format, then builds the buffers; the format receives
        /// the panel index as {0} and the strip's position in OrderOfStrip as {1}.
        /// </summary>
        public ControlSurfaceLCDPanels(int numOfStrips = 4, int numOfPanels = 3, string StateName = "panel{0}_row{1}_gemini")
        {
            NumOfStrips = numOfStrips;
            NumOfPanels = numOfPanels;
            ShorcutStateName = StateName;

            Init();
        }

        /// <summary>
        /// Full strip (top & bottom) is 4x(packed 10 screens) with 5 rows x 8 columns
        /// Half strip (top & bottom) is 4x(packed 5 screens) with 5 rows x 8 columns
        /// </summary>
        public void Init()
        {
            // The flag makes repeated calls no-ops, so the constructor's call and any later public
            // call together build the buffers only once.
            if (Initialized)
                return;
            Initialized = true;

            // The strip keys are fixed at 1 to 4 whatever numOfStrips is, so fills and sends for
            // any other strip number find no buffers and do nothing.
            OrderOfStrip = new List<int>() { 1, 2, 3, 4 };

            var Panels = new List<StringBuilder>(NumOfPanels);
            foreach (var Strip in OrderOfStrip)
            {
                // Capacity and MaxCapacity are both 40, so a buffer can never hold more than one
                // panel line, and an append past that throws.
                foreach (var Panel in Enumerable.Range(0, NumOfPanels))
                    Panels.Add(new StringBuilder(NumOfSections * NumCharPerSecion, NumOfSections * NumCharPerSecion));

                // TryAdd fails only if the strip key already exists; that case stops in the
                // debugger instead of replacing the buffers.
                if (!PanelsPerStripTopText.TryAdd(Strip, Panels))
                    Debugger.Break();

                Panels = new List<StringBuilder>(NumOfPanels);
                foreach (var Panel in Enumerable.Range(0, NumOfPanels))
                    Panels.Add(new StringBuilder(NumOfSections * NumCharPerSecion, NumOfSections * NumCharPerSecion));

                if (!PanelsPerStripBotText.TryAdd(Strip, Panels))
                    Debugger.Break();

                Panels = new List<StringBuilder>(NumOfPanels);
            }

            // Room for a joined top and bottom line, 2 × 40 characters.
            sbLCDText = new StringBuilder() { Capacity = 2 * (NumOfSections * NumCharPerSecion) };
        }

        #region Text Section

        /// <summary>
        /// Fill LCD panels from list will fill all
        /// </summary>
        /// <param name="TheList"></param>
        public void FillAllPanelsFromList(List<string> TheList)
        {
            // Every strip is filled from the same list, so all strips show the same labels; strip
            // numbers without a buffer entry are skipped inside FillByStripFromList.
            foreach (var Strip in Enumerable.Range(1, NumOfStrips))
                FillByStripFromList(Strip, TheList);
        }

        object objFillLock = new object();
        /// <summary>
        /// Scratch builders holding one label's top and bottom segment; they are emptied after each
        /// label.
        /// </summary>
        StringBuilder sbTop = new StringBuilder();
        StringBuilder sbBot = new StringBuilder();

        /// <summary>
        /// Fill LCD panels from list with first in position strips only
        /// </summary>
        /// <param name="TheList"></param>
        public void FillByStripFromList(int Strip, List<string> TheList)
        {
            // The write lock keeps SendLCDStateForStrip from reading the buffers while they are
            // cleared and refilled.
            using (rwlock.Write())
            {
                if (PanelsPerStripTopText.TryGetValue(Strip, out var sb) && PanelsPerStripBotText.TryGetValue(Strip, out var sb2))
                {
                    // Every panel of this strip is emptied first, so a panel given fewer than
                    // eight labels keeps no old text.
                    sb.ForEach(sb => sb.Length = 0);
                    sb2.ForEach(sb => sb.Length = 0);

                    if (SecType == SectionType.TopAndBottom)
                    {
                        // Panel n takes labels 8n to 8n+7. For example, with 3 panels and a list
                        // of 10, panel 0 gets eight labels, panel 1 gets two, and panel 2 stays
                        // empty until padding.
                        foreach (int Panel in Enumerable.Range(0, NumOfPanels))
                        {
                            foreach (string evt in TheList.Skip(NumOfSections * Panel).Take(NumOfSections))
                            {
                                string trimmed = evt.TrimStart(' ');
                                // Split at a space only when the label has text, has a space after
                                // its leading spaces, and its first space is not its final
                                // character; otherwise cut by position.
                                if (!string.IsNullOrWhiteSpace(evt) && trimmed.Contains(' ') && evt.IndexOf(' ') < evt.Count() - 1)
                                {
                                    // p is the first inner space, converted back to an index in
                                    // evt; if a second space still lies within the first four
                                    // characters, the split moves there so more words fit on top.
                                    // E.g. "A B C": p=1, d=3 ≤ 4, so top "A B" and bottom "C"; "AB
                                    // CD EF": d=5 > 4, so top "AB" and bottom "CD E" after
                                    // truncation.
                                    int nOffset = evt.Length - trimmed.Length;
                                    int p = trimmed.IndexOf(' ') + nOffset;
                                    int d = trimmed.IndexOf(' ', p + 1 - nOffset);
                                    if (d >= 0 && d + nOffset <= NumCharsAllowedPerSection)
                                        p = d + nOffset;

                                    sbTop
                                        .Append(TruncateAndPadRight(evt.Substring(0, p), NumCharsAllowedPerSection))  // in case it is < NumCharsAllowedPerSection
                                        .Append(' ');
                                    sbBot
                                        .Append(TruncateAndPadRight(evt.Substring(p + 1), NumCharsAllowedPerSection))
                                        .Append(' ');
                                }
                                else
                                {
                                    // With no usable space, the first four characters go on top
                                    // and characters 4 to 7 go on the bottom, e.g. "RECORD" gives
                                    // "RECO" and "RD"; anything past eight characters is dropped.
                                    sbTop
                                        .Append(TruncateAndPadRight(evt, NumCharsAllowedPerSection))
                                        .Append(' ');
                                    sbBot
                                        .Append(TruncateAndPadRight(new string(evt.Skip(NumCharsAllowedPerSection).ToArray()), NumCharsAllowedPerSection))
                                        .Append(' ');
                                }

                                // Appends only while the panel line is not full; an append that
                                // would pass the 40-character MaxCapacity throws and is swallowed
                                // here, so that segment is lost.
                                try
                                {
                                    if (sb.ElementAt(Panel).Length < sb.ElementAt(Panel).MaxCapacity)
                                        sb.ElementAt(Panel).Append(sbTop.ToString());

                                    if (sb2.ElementAt(Panel).Length < sb2.ElementAt(Panel).MaxCapacity)
                                        sb2.ElementAt(Panel).Append(sbBot.ToString());
                                }
                                catch
                                {
                                }
                                sbTop.Length = 0;
                                sbBot.Length = 0;
                            }
                        }
                        // Brings every panel of every strip, not only this one, to the full panel
                        // width.
                        DoFullPadding();
                    }
                }
            }
        }

        /// <summary>
        /// Fill LCD panels from in position strips only
        /// </summary>
        /// <param name="Strip"></param>
        /// <param name="Panel"></param>
        /// <param name="TxtMsg"></param>
        public void FillByStripAndPanel(int Strip, int Panel, string TxtMsg)
        {
            // Panel numbers at or above NumOfPanels are ignored, which lets BlankAllLCDs name
            // panels 0 to 2 regardless of the configured count.
            if (Panel >= NumOfPanels)
                return;

            using (rwlock.Write())
            {
                string TxtToSend = string.Empty;
                // The message is padded to two panel lines (80 characters): the first 40 go to the
                // top buffer and the next 40 to the bottom, and characters past 80 are not kept.
                // E.g. a 50-character message puts characters 40 to 49 plus 30 spaces on the
                // bottom line.
                if (SecType == SectionType.TopAndBottom)
                    TxtToSend = TxtMsg.PadRight(2 * (NumOfSections * NumCharPerSecion));
                else
                    TxtToSend = TxtMsg.PadRight(NumOfSections * NumCharPerSecion);

                if (PanelsPerStripTopText.TryGetValue(Strip, out var sb) && PanelsPerStripBotText.TryGetValue(Strip, out var sb2))
                {
                    sb.ElementAt(Panel).Length = 0;
                    sb2.ElementAt(Panel).Length = 0;

                    if (SecType == SectionType.TopAndBottom)
                    {
                        sb.ElementAt(Panel).Append(TxtToSend.Substring(0, NumOfSections * NumCharPerSecion));
                        sb2.ElementAt(Panel).Append(TxtToSend.Substring(NumOfSections * NumCharPerSecion, NumOfSections * NumCharPerSecion));
                        sbTop.Length = 0;
                        sbBot.Length = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Pads out LCD Panels to full size - ensures strip text length is always 40 characters
        /// </summary>
        private void DoFullPadding()
        {
            #region PanelsPerStripTopText
            foreach (var sb in PanelsPerStripTopText.Values)
            {
                sb.ForEach(sbList => // per panel
                {
                    // This compares the UTF-8 byte count with 40, not the character count, so a
                    // line holding multi-byte characters is also rewritten through the byte-length
                    // helper.
                    if (Encoding.UTF8.GetByteCount(sbList.ToString()) != NumOfSections * NumCharPerSecion)
                    {
                        var s = sbList.ToString();
                        sbList.Length = 0;
                        sbList.Append(TruncateAndPadRight(s, (NumOfSections * NumCharPerSecion)));
                    }
                });
            }
            #endregion

            #region PanelsPerStripBotText
            foreach (var sb in PanelsPerStripBotText.Values)
            {
                sb.ForEach(sbList => // per panel
                {
                    if (Encoding.UTF8.GetByteCount(sbList.ToString()) != NumOfSections * NumCharPerSecion)
                    {
                        var s = sbList.ToString();
                        sbList.Length = 0;
                        sbList.Append(TruncateAndPadRight(s, (NumOfSections * NumCharPerSecion)));
                    }
                });
            }
            #endregion
        }

        #endregion

        #region Send Section
        public void SendLCDStateForAll()
        {
            if (OrderOfStrip.Count == 0)
                return;

            // Sends strips in OrderOfStrip order, at most NumOfStrips of them.
            foreach (var Strip in OrderOfStrip.Take(NumOfStrips))
                SendLCDStateForStrip(Strip);
        }

        /// <summary>
        /// The lock is static, so every instance shares it: a fill on any instance excludes sends
        /// on all of them, while senders may overlap each other.
        /// </summary>
        private static readonly ReaderWriterLockSlim rwlock = new ReaderWriterLockSlim();
        /// <summary>
        /// Updates the Shortcut State with the state name passed into the constructor
        /// </summary>
        /// <param name="Strip"></param>
        public void SendLCDStateForStrip(int Strip)
        {
            using (rwlock.Read())
            {
                // Strip numbers above NumOfStrips or without buffers send nothing.
                if (Strip <= NumOfStrips && PanelsPerStripTopText.TryGetValue(Strip, out var sbTop) && PanelsPerStripBotText.TryGetValue(Strip, out var sbBot))
                {
                    foreach (int Panel in Enumerable.Range(0, NumOfPanels))
                    {
                        // With the default format, strip 2 panel 1 becomes "panel1_row1_gemini",
                        // because strip 2 sits at index 1 of OrderOfStrip.
                        var ShortCutState = string.Format(ShorcutStateName, Panel, OrderOfStrip.IndexOf(Strip));

                        sbLCDText.Length = 0;
                        // The published text is the panel's top line followed by its bottom line,
                        // 80 characters once padded.
                        sbLCDText.Append(sbTop.ElementAt(Panel)).Append(sbBot.ElementAt(Panel));
                        Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState(ShortCutState, sbLCDText.ToString(), null, true);
                    }
                }
            }
        }
        #endregion

        #region Blank All
        public void BlankAllLCDs()
        {
            // Strips 1 to 4 and panels 0 to 2 are written out by hand; each call pads the 40
            // spaces to 80, blanking both lines before everything is sent.
            FillByStripAndPanel(1, 0, sbBlank.ToString());
            FillByStripAndPanel(1, 1, sbBlank.ToString());
            FillByStripAndPanel(1, 2, sbBlank.ToString());

            FillByStripAndPanel(2, 0, sbBlank.ToString());
            FillByStripAndPanel(2, 1, sbBlank.ToString());
            FillByStripAndPanel(2, 2, sbBlank.ToString());

            FillByStripAndPanel(3, 0, sbBlank.ToString());
            FillByStripAndPanel(3, 1, sbBlank.ToString());
            FillByStripAndPanel(3, 2, sbBlank.ToString());

            FillByStripAndPanel(4, 0, sbBlank.ToString());
            FillByStripAndPanel(4, 1, sbBlank.ToString());
            FillByStripAndPanel(4, 2, sbBlank.ToString());

            SendLCDStateForAll();
        }
        #endregion



        /// <summary>
        /// Delegates to ControlsHelper.TruncateAndPadRightByteLength; DoFullPadding checks the same
        /// limit in UTF-8 bytes.
        /// </summary>
        public string TruncateAndPadRight(string source, int length)
        {
            return ControlsHelper.TruncateAndPadRightByteLength(source, length);
        }

    }
}
