/*
 * Builds the tee routing once at construction and then keeps the Tcpip preview output routed. The
 * constructor creates a DDR transition tee sized from the DDR column count and two feature
 * settings. It maps every DDR side to its passthrough outputs, maps each DDR's active side to its
 * switch outputs, and remaps those outputs whenever that side changes. It then sets main-tee
 * mappings for main outputs, fixed passthroughs and audio, and sends them together. Afterwards,
 * SetOutputSource and the PreviewRow setter both rerun ProcessTcpipPreview.
 */
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Modules.UI
{
    /// <summary>
    /// This class manages the main input, output, and ddr teeing matrixes for IxteZo.
    /// </summary>
    public class IxteZoTeeConfiguration
    {
        /// <summary>
        /// Public count of sides. In this class it only bounds the audio switch loop, whose second
        /// pass (n = 1) runs only when audio_inputs_out_to_ext is on.
        /// </summary>
        public const int NumberOfSides = 2;

        /// <summary>
        /// Column index last assigned through PreviewRow; it is -1 until then.
        /// </summary>
        private int m_PreviewRow = -1;
        /// <summary>
        /// Latest Source per switcher output number. Each SetOutputSource call replaces the entry,
        /// and ProcessTcpipPreview scans the map for a source on the preview bus.
        /// </summary>
        private Dictionary<int, Source> m_IxteZoOutputSources = new Dictionary<int, Source>();

        /// <summary>
        /// Tee owned by this class for DDR transitions, separate from the main TeeManager singleton
        /// returned by MainTeeMgr.
        /// </summary>
        private TeeManager m_ddrTransTeeManager;
        private Components.UI.Switcher.ColumnList m_Columns;
        private Boolean m_ddrsAsNdiSources;

        public IxteZoTeeConfiguration()
        {
            // Compared case-sensitively with "true", unlike audio_inputs_out_to_ext below, which
            // ignores case.
            m_ddrsAsNdiSources = FrameWork.Versions.CLR.Access.Setting("/features/ddrs_as_ndi_sources").Equals("true");

            var numberOfVideoPassthroughs = 2;
            // With the setting on, each DDR side also gets one audio passthrough block and each
            // DDR one audio switch destination. With it off, the audio group gets no DDR outputs
            // at all.
            var numberOfAudioPassthroughs = m_ddrsAsNdiSources ? 1 : 0;

            var numberOfVideoSwitchDestinations = m_ddrsAsNdiSources ? 2 : 1;
            var numberOfAudioSwitchDestinations = m_ddrsAsNdiSources ? 1 : 0;

            m_Columns = Components.UI.Switcher.ColumnList.GetColumnList();

            // each DDR channel has two passthroughs before any switch destinations

            int numDdrs = m_Columns.CountOfType(Components.UI.Switcher.Interfaces.Constants.ColumnType.DDR);
            var ddrTransColumns = m_Columns.Where(col => col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.DDR).ToList();

            // Layout: one block of numDdrs*2 side outputs per passthrough, then numDdrs outputs
            // per switch destination. With 2 DDRs and the setting on, video is 2*2*2 + 2*2 = 12
            // and audio is 2*2*1 + 2*1 = 6. With it off, video is 8 + 2 = 10 and audio is 0.
            int numVideoDests = (numDdrs * 2 * numberOfVideoPassthroughs) + (numDdrs * numberOfVideoSwitchDestinations);
            int numAudioDests = (numDdrs * 2 * numberOfAudioPassthroughs) + (numDdrs * numberOfAudioSwitchDestinations);

            var audioInputsOutToExt = string.Equals(FrameWork.Versions.CLR.Access.Setting("/features/audio_inputs_out_to_ext"), "true", StringComparison.OrdinalIgnoreCase);

            // When audio_inputs_out_to_ext is on, audio gets numDdrs extra outputs per switch
            // destination, e.g. 6 + 2 = 8 for 2 DDRs. These are the n = 1 outputs in the switch
            // loops below.
            m_ddrTransTeeManager = new TeeManager("ddr_transition_tee:command", "ddr_transition_tee:response", new TeeGroupDefinition[] { new TeeGroupDefinition("video", numVideoDests, true), new TeeGroupDefinition("audio", numAudioDests + (audioInputsOutToExt ? numDdrs * numberOfAudioSwitchDestinations : 0), true) });

            // set passthrough outputs

            ddrTransColumns.ForEach(col =>
            {
                // Each DDR owns two consecutive inputs, one per side, so DDR index 1 uses inputs 2
                // and 3.
                int idx = ddrTransColumns.IndexOf(col) * 2;
                for (int n = 0; n < numberOfVideoPassthroughs; n++)
                {
                    // Each passthrough block repeats the side layout numDdrs*2 outputs further on.
                    // With 2 DDRs, inputs 2 and 3 go to outputs 2, 3 and then 6, 7.
                    m_ddrTransTeeManager.SetAndSendMapping("video", idx, idx + (numDdrs * 2 * n));
                    m_ddrTransTeeManager.SetAndSendMapping("video", idx + 1, idx + 1 + (numDdrs * 2 * n));
                }

                for (int n = 0; n < numberOfAudioPassthroughs; n++)
                {
                    m_ddrTransTeeManager.SetAndSendMapping("audio", idx, idx + (numDdrs * 2 * n));
                    m_ddrTransTeeManager.SetAndSendMapping("audio", idx + 1, idx + 1 + (numDdrs * 2 * n));
                }
            });

            // set switch outputs

            var totalNumVideoPassthroughsSkipped = numDdrs * 2 * numberOfVideoPassthroughs;
            // Switch outputs start after all passthrough blocks, so these offsets skip them.
            var totalNumAudioPassthroughsSkipped = numDdrs * 2 * numberOfAudioPassthroughs;

            ddrTransColumns.ForEach(col =>
            {
                var ddrIndex = ddrTransColumns.IndexOf(col);
                // Only the active side feeds the switch outputs: side 1 when Source2 is active,
                // otherwise side 0.
                var ddrSideIdx = ddrIndex * 2 + (col.DdrActiveSource == Column.ActiveSource.Source2 ? 1 : 0);

                for (int n = 0; n < numberOfVideoSwitchDestinations; n++)
                {
                    // One output per DDR per destination. With 2 DDRs, 8 outputs skipped and the
                    // setting on, DDR 1 on Source2 maps input 3 to outputs 9 and 11.
                    m_ddrTransTeeManager.SetAndSendMapping("video", ddrSideIdx, ddrIndex + (totalNumVideoPassthroughsSkipped) + (n * numDdrs));
                }

                for (int n = 0; n < NumberOfSides; n++)
                {
                    for (var numSwitchDest = 0; numSwitchDest < numberOfAudioSwitchDestinations; numSwitchDest++)
                    {
                        // Pass n = 0 always maps. Pass n = 1 adds a block numDdrs further on only
                        // when audio_inputs_out_to_ext is on. For example, DDR 1 of 2 maps to
                        // audio outputs 5 and 7.
                        if (n == 0 || audioInputsOutToExt)
                        {
                            m_ddrTransTeeManager.SetAndSendMapping("audio", ddrSideIdx, ddrIndex + (totalNumAudioPassthroughsSkipped) + (numSwitchDest * numDdrs) + (n * numDdrs));
                        }
                    }
                }

                // Reapplies the switch mapping above each time this DDR's active source changes,
                // writing the recomputed index and side into the captured variables. Passthrough
                // outputs are not touched, and both copies of this logic must stay in step.
                col.DdrActiveSourceChanged += (object sender, EventArgs args) =>
                {
                    ddrIndex = ddrTransColumns.IndexOf(col);
                    ddrSideIdx = ddrIndex * 2 + (col.DdrActiveSource == Column.ActiveSource.Source2 ? 1 : 0);

                    for (int n = 0; n < numberOfVideoSwitchDestinations; n++)
                    {
                        m_ddrTransTeeManager.SetAndSendMapping("video", ddrSideIdx, ddrIndex + (totalNumVideoPassthroughsSkipped) + (n * numDdrs));
                    }

                    for (int n = 0; n < NumberOfSides; n++)
                    {
                        for (var numSwitchDest = 0; numSwitchDest < numberOfAudioSwitchDestinations; numSwitchDest++)
                        {
                            if (n == 0 || audioInputsOutToExt)
                            {
                                m_ddrTransTeeManager.SetAndSendMapping("audio", ddrSideIdx, ddrIndex + (totalNumAudioPassthroughsSkipped) + (numSwitchDest * numDdrs) + (n * numDdrs));
                            }
                        }
                    }
                };
            });

            // Next TcpipOutput index to fill. It only advances when a matching output is found, so
            // once no TcpipOutput has this index, the remaining inputs stay unmapped.
            int outIndex = 0;

            // cam and ext sources go to tcpip main out video
            for (int n = 0; n < TeeManager.InputVideoElements.Count(); n++)
            {
                if (TeeManager.InputVideoElements[n].SourceType == TeeSourceType.ExtInput ||
                    TeeManager.InputVideoElements[n].SourceType == TeeSourceType.DdrOutput ||
                    TeeManager.InputVideoElements[n].SourceType == TeeSourceType.LSCamInput)
                {
                    for (int x = 0; x < TeeManager.OutputVideoElements.Count(); x++)
                    {
                        if (TeeManager.OutputVideoElements[x].SourceType == TeeSourceType.TcpipOutput && TeeManager.OutputVideoElements[x].Index == outIndex)
                        {
                            // Here SetMapping is used, unlike SetAndSendMapping on the DDR tee.
                            // The mappings set this way are followed by a single SendXml at the
                            // end of the constructor.
                            TeeManager.SingletonInstance.SetMapping("video", new TeeSource(TeeManager.InputVideoElements[n].SourceType, TeeManager.InputVideoElements[n].Index), new TeeSource(TeeManager.OutputVideoElements[x].SourceType, TeeManager.OutputVideoElements[x].Index));
                            outIndex++;
                            break;
                        }
                    }
                }
            }

            // passthroughs and own array (stills, dsks and vms) musn't change, there's enough of outputs for them
            foreach (var passthroughType in new TeeSourceType[] { TeeSourceType.ExtInput, TeeSourceType.DdrOutput, TeeSourceType.LSCamInput  })
            {
                int numElements = TeeManager.GetElements(TeeElementType.Passthrough, passthroughType).Length;
                // Limited to the shorter of the passthrough input and output lists so that index n
                // exists on both ends. Each element maps to the output of the same type and index.
                numElements = Math.Min(numElements, TeeManager.GetElements(TeeElementType.PassthroughOutput, passthroughType).Length);
                if (numElements >= 1)
                {
                    for (int n = 0; n < numElements; n++)
                    {
                        TeeManager.SingletonInstance.SetMapping("video", new TeeSource(passthroughType, n), new TeeSource(passthroughType, n));
                    }
                }
            }

            // audio going in is hard wired to go out.
            var numAudioElements = TeeManager.GetElements(TeeElementType.AudioPassthrough, TeeSourceType.CamInput).Length;
            // Same shorter-list limit for audio: CamInput n feeds Microphone n.
            numAudioElements = Math.Min(numAudioElements, TeeManager.GetElements(TeeElementType.AudioTeeHardware, TeeSourceType.Microphone).Length);
            for (int n = 0; n < numAudioElements; n++)
            {
                TeeManager.SingletonInstance.SetMapping("audio", new TeeSource(TeeSourceType.CamInput, n), new TeeSource(TeeSourceType.Microphone, n));
            }

            TeeManager.SingletonInstance.ClearResend();
            TeeManager.SingletonInstance.SendXml(true);
        }

        /// <summary>
        /// Returns the shared TeeManager singleton, not the DDR transition tee built in the
        /// constructor.
        /// </summary>
        public TeeManager MainTeeMgr { get { return TeeManager.SingletonInstance; } }

        /// <summary>
        /// Allows outside code to set the tee passthrough sources based on the source for the corresponding
        /// switcher outputs.
        /// </summary>
        /// <param name="outputNum">Switcher output number, 1 based</param>
        /// <param name="src">Source object representing the source of that output</param>
        public void SetOutputSource(int outputNum, Source src)
        {
            // Setting the same output again replaces its source; the preview routing is recomputed
            // every time.
            m_IxteZoOutputSources[outputNum] = src;
            ProcessTcpipPreview();
        }

        public int PreviewRow
        {
            set
            {
                m_PreviewRow = value;
                ProcessTcpipPreview();
            }
        }

        /// <summary>
        /// Sends one mapping to the first TcpipPreview output, trying in order the preview-bus
        /// passthrough, then the PreviewRow column's input element, then Content 0.
        /// </summary>
        private void ProcessTcpipPreview()
        {
            var tcpipPreview = TeeManager
                .OutputVideoElements
                .Where(teeElement => teeElement.SourceType == TeeSourceType.TcpipPreview)
                .FirstOrDefault();
            if (tcpipPreview == null)
            {
                return;
            }

            int previewOutputNum = -1;
            // If several outputs carry the preview bus, the last one enumerated wins. Entries with
            // a null source, bus or name are skipped.
            foreach (var kvp in m_IxteZoOutputSources)
            {
                if (kvp.Value != null && kvp.Value.Bus != null && kvp.Value.Bus.SwitcherXmlName != null && kvp.Value.Bus.SwitcherXmlName.Equals("preview", StringComparison.OrdinalIgnoreCase))
                {
                    previewOutputNum = kvp.Key;
                }
            }

            bool connected = false;

            if (previewOutputNum >= 0)
            {
                // The output number is used directly as the PvwPassthrough index. It is only used
                // when more PvwPassthrough elements exist than its value, e.g. output 2 needs at
                // least 3.
                if (TeeManager.InputVideoElements.Where(element => element.SourceType == TeeSourceType.PvwPassthrough).Count() > previewOutputNum)
                {
                    TeeManager.SingletonInstance
                        .SetAndSendMapping(
                            "video",
                            new TeeSource(TeeSourceType.PvwPassthrough, previewOutputNum),
                            new TeeSource(tcpipPreview.SourceType, tcpipPreview.Index)
                        );
                    connected = true;
                }
            }

            if (!connected)
            {
                var column = m_Columns.GetColumn(m_PreviewRow);
                if (column != null)
                {
                    Components.UI.Switcher.Interfaces.Constants.ColumnType type = column.Type;
                    // Position of the column among columns of its own type. It picks the matching
                    // input element by order, e.g. the third DDR column picks the third DdrOutput
                    // element.
                    int offset = ColumnList.GetColumnList(type).IndexOf(column);
                    TeeSourceType row = TeeSourceType.None;

                    switch (type)
                    {
                        // Program is excluded, so no reason to...
                        case Components.UI.Switcher.Interfaces.Constants.ColumnType.Source: row = TeeSourceType.CamInput; break;
                        case Components.UI.Switcher.Interfaces.Constants.ColumnType.Dsk: row = TeeSourceType.ExtInput; break;
                        case Components.UI.Switcher.Interfaces.Constants.ColumnType.DDR: row = TeeSourceType.DdrOutput; break;
                        case Components.UI.Switcher.Interfaces.Constants.ColumnType.Effects: row = TeeSourceType.LSCamInput; break;
                    }

                    int used = 0;
                    for (int n = 0; n < TeeManager.InputVideoElements.Count(); n++)
                    {
                        if (TeeManager.InputVideoElements[n].SourceType == row)
                        {
                            if (used == offset)
                            {
                                TeeManager.SingletonInstance
                                    .SetAndSendMapping(
                                        "video",
                                        new TeeSource(TeeManager.InputVideoElements[n].SourceType, TeeManager.InputVideoElements[n].Index),
                                        new TeeSource(tcpipPreview.SourceType, tcpipPreview.Index)
                                    );
                                connected = true;
                                break;
                            }
                            ++used;
                        }
                    }
                }
            }

            // Last resort when neither the preview bus nor the column gave a routable element, so
            // an existing preview output always receives some source.
            if (!connected)
            {
                TeeManager.SingletonInstance
                    .SetAndSendMapping(
                        "video",
                        new TeeSource(TeeSourceType.Content, 0),
                        new TeeSource(tcpipPreview.SourceType, tcpipPreview.Index)
                    );
            }
        }
    }
}
