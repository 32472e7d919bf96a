namespace Modules.UI
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Xml.Linq;
    using Components.UI.Config;
    using Components.UI.Controls;
    using Components.UI.Ext;
    using Components.UI.Ext.Controls;
    using Components.UI.IsoMonitors;
    using Components.UI.Services.Interfaces.Entities;
    using Components.UI.Shortcuts;
    using Components.UI.Switcher;
    using Components.UI.Switcher.Interfaces.Constants;
    using Components.UI.VideoControls;
    using Components.UI.VideoControls.Interfaces;

    using Framework.UI;
    using Framework.UI.Localization;
    using Framework.UI.Video;
    using Framework.UI.Video.HardwareCodecs.Switcher;
    using Modules.UI.OutputConfig;
    using Microsoft.Win32;
    
    /// <summary>
    /// Produces a configuration dialog box that contains a list of output devices ( isolated
    /// monitor views)
    /// each of which has the ability to configure output audio and output video
    /// </summary>
    public partial class OutputConfigPanel : Window, IOutputConfigPanel
    {
        #region Methods

        private void UpdateVideoSource(OutputConfigRow row)
        {
            if (row != null && row.IsReturnOptions && LCCTeeManager != null)
            {
                // Return-option rows only send the tee mapping and raise the event. They skip the
                // monitor, tee, hardware and stream updates below.
                LCCTeeManager.SetAndSendMapping("video", row.VideoSourceIndex, 0);
                OutputVideoSourceChanged?.Invoke(this, new OutputVideoSourceChanged());
                return;
            }

            if (row?.VideoSource == null)
            {
                return;
            }

            // If this row is a 'Return' row we want to return the real outputs' source not the row's
            // LOC-5566
            var videoSource = GetVideoSource(row, true, out int? followOutput);
            if (videoSource == null)
                return;

            // Update the monitor source
            if (row.CaseDisplayIndex.HasValue && CaseDisplayIso != null)
            {
                // If the row is pointing to a following output, the monitor needs to be set to
                // the clean output of the real phisycal output that the following is defined to follow
                // LOC-5566 
                if (followOutput.HasValue)
                {
                    // LIVEC-2782: if the output port that we're following is defined as a forced "me clean", force that
                    // me clean on here too (solves issue where the output following resulted in a non-me-clean input)
                    var followedOutputRow = Rows.FirstOrDefault(r => r.NetworkOutputIndex == followOutput);
                    // The monitor names outputs from 1, so follow output 0 is shown as "output1".
                    // MEClean is copied from the followed row, or false if no row has that network
                    // index.
                    CaseDisplayIso.SetSource(new Source(null, "output" + (followOutput + 1), followedOutputRow?.MEClean == true));
                }
                else
                {
                    CaseDisplayIso.SetSource(videoSource);
                }
            }

            // Update the Switcher TEEs
            row.IsPreview = false;
            row.IsProgram = false;

            if (row.OutputIndex.HasValue)
            {
                // MEClean is set on the resolved source object, so the row's setting goes with it
                // into ConfigureOutput.
                videoSource.MEClean = row.MEClean;
                ConfigureOutput(row);

                // LOC-3007 IF the row we're changing is the row for the current case monitor, update the case monitor too
                var caseDisplayRow = Rows.FirstOrDefault(r => r.CaseDisplayIndex.HasValue && r.CaseDisplayIso != null);
                if (caseDisplayRow != null)
                {
                    // Called only for its followOutput value. If the case display row follows the
                    // output being changed, it is refreshed so the monitor matches. That recursion
                    // acts on a different row.
                    GetVideoSource(caseDisplayRow, false, out int? unusedOutputIndex);
                    if (unusedOutputIndex == row.OutputIndex)
                        UpdateVideoSource(caseDisplayRow);
                }
            }

            if (row.PhysicalOutputIndex.HasValue)
            {
                ConfigureHardwareOutput(row);
            }

            if (row.StreamingIndex.HasValue)
            {
                ConfigureStreamOutput(row);
            }

            var previewRow = Rows.FirstOrDefault(x => x.OutputIndex.HasValue && x.IsPreview);
            PreviewOutputIndex = previewRow?.OutputIndex;

            var programRow = Rows.FirstOrDefault(x => x.OutputIndex.HasValue && x.IsProgram);
            ProgramOutputIndex = programRow?.OutputIndex;

            OutputVideoSourceChanged?.Invoke(this, new OutputVideoSourceChanged());
        }

        private void ConfigureHardwareOutput(OutputConfigRow row)
        {
            if (row == null || row.IsLoading || !row.PhysicalOutputIndex.HasValue)
            {
                return;
            }

            // part of software setting/hardware capability - if anything is negative, return
            if (!IsHLC)
            {
                if
                (
                    FrameWork.Versions.CLR.Access.Setting("/hardware/hdmi_only").Equals("true",
                        StringComparison.OrdinalIgnoreCase) ||
                    (!FrameWork.Versions.CLR.Access.Setting("/hardware/supports_component_yc")
                        .Equals("true", StringComparison.OrdinalIgnoreCase))
                )
                {
                    return;
                }
            }

            var outputsVideoRoot = new XElement("outputs_video");
            outputsVideoRoot.Add(new XElement("video",
                new XAttribute("number", row.PhysicalOutputIndex.Value.ToString()),
                new XAttribute("autodetect", "true"),
                new XAttribute("connection_type", IsHLC || row.ConnectionTypeIsComponent ? "component" : "yc")
                ));

            using (var xml = new FrameWork.Communication3.CLR.Xml(outputsVideoRoot.ToString()))
            {
                xml.Send("hd_output:command");
            }
        }

        private void ConfigureStreamOutput(OutputConfigRow row)
        {
            if (row == null || (row.IsLoading) || !row.StreamingIndex.HasValue)
            {
                return;
            }

            var model = GetSwitcherRecord();
            // A streaming index past the end of model.Outputs is ignored here. UpdateAudioSource
            // grows the list instead.
            if (model == null || model.Outputs.Count <= row.StreamingIndex.Value)
            {
                return;
            }

            model.Outputs[row.StreamingIndex.Value].VideoOutputIndex = row.VideoSourceIndex;
            model.Outputs[row.StreamingIndex.Value].AudioOutputIndex = row.AudioSourceIndex;
        }

        /// <summary>
        /// LIVEC-1434 - Set the FAILSAFE value and store the new SSN Var
        /// </summary>
        void FailsafeEnabledChanged(object sender, EventArgs e)
        {
            // Store the new var
            SessionHandler.GetSessionHandler().SetAttribute("failsafe_enabled",
                EnableFailsafe_Checkbox.IsChecked.Value.ToString(), false);

            // Failsafe mode 1 means enabled and 0 disabled. The session attribute is stored first
            // as "True" or "False" from bool.ToString.
            string fsType = "<failsafe mode=\"1\" />";

            // Switch FS type
            if (!EnableFailsafe_Checkbox.IsChecked.Value)
                fsType = "<failsafe mode=\"0\" />";

            using var xml = new FrameWork.Communication3.CLR.Xml(fsType.ToString());
            xml.Send("hd_output:command");
        }

        private void UpdateAudioSource(OutputConfigRow row)
        {
            if (row == null || AudioOutputMgr == null || !row.HasAudio)
            {
                return;
            }

            if (row.StreamingIndex.HasValue)
            {
                var model = GetSwitcherRecord();
                if (model == null)
                {
                    return;
                }

                using var change = new RootViewModel.ChangeBlock(model);
                // Default outputs are added until the streaming index is in range, then the audio
                // index is set. The loop repeats until ChangedAndSync reports the change block
                // committed.
                while (true)
                {
                    if (model.Outputs.Count <= row.StreamingIndex.Value)
                    {
                        model.AddDefaultItemToList("Outputs", null);
                        continue;
                    }
                    if (row.StreamingIndex.Value < model.Outputs.Count)
                    {
                        model.Outputs[row.StreamingIndex.Value].AudioOutputIndex = row.AudioSourceIndex;
                    }

                    if (model.ChangedAndSync(change))
                    {
                        break;
                    }
                }
            }

            if (row.NetworkOutputIndex.HasValue)
            {
                int[] networkIndecies;
                // When there are more standard outputs than network outputs, network row 0 sets
                // the audio for every standard output, e.g. 4 standard and 2 network gives
                // output1..output4.
                if (NumStandardOutputs > NumberOfNetworkOutputs && row.NetworkOutputIndex.Value == 0)
                {
                    networkIndecies = Enumerable.Range(0, NumStandardOutputs).ToArray();
                }
                else
                {
                    networkIndecies = new[] { row.NetworkOutputIndex.Value };
                }

                foreach (int networkIndex in networkIndecies)
                {
                    string outputName = "output" + (networkIndex + 1);
                    // Outputs are set only when an audio source is chosen, so the "master"
                    // fallback inside is never used. The change event still fires for each index
                    // either way.
                    if (!string.IsNullOrEmpty(row.AudioSource))
                    {
                        AudioOutputMgr.SetAudioOutputs(new[] { new OutputAudioConfig2(outputName,
                            string.IsNullOrEmpty(row.AudioSource) ? "master" : row.AudioSource, true) });
                    }

                    if (OutputAudioSourceChanged != null)
                    {
                        OutputAudioSourceChanged(this,
                            new OutputAudioSourceEventArgs() { OutputIndex = networkIndex });
                    }
                }
            }

            if (row.IsReturnOptions && !string.IsNullOrEmpty(row.AudioSource))
            {
                // Mix-minus follows the row's MixMinusEnabled, while network outputs always pass
                // true.
                AudioOutputMgr.SetAudioOutputs(new[] { new OutputAudioConfig2("desktop_app_mix_minus",
                    string.IsNullOrEmpty(row.AudioSource) ? "master" : row.AudioSource, row.MixMinusEnabled) });
            }
        }

        private void UpdateRotation(OutputConfigRow row) => ConfigureOutput(row);

        public void UpdateRegionCaptureExtSourceMenus(object sender, ShortcutEventArgs e)
        {
            var menus = WpfUtilities.FindVisualChildren<ExtSourcesMenu>(InputsListItemsControl)?
                .Where(x => x.Parent != null);
            if (menus != null && menus.Any())
            {
                ControlsHelper.ForEach(menus, x => x.UpdateSourceList());
            }
        }

        public void GetOutputVideoSource(int outputIndex, out GrabSourceTypeEnum sourceType, out object sourceData)
        {
            sourceType = GrabSourceTypeEnum.Unknown;
            sourceData = null;

            // Get the output row for the given output number
            var outputRow = Rows.FirstOrDefault(x => x.OutputIndex == outputIndex);
            if (outputRow == null)
            {
                return;
            }

            // Get the source for this output
            var source = GetVideoSource(outputRow, true, out int? unusedFollowOutput);
            if (source == null)
            {
                return;
            }

            // Translate the source into a type of source & included data
            if (source.Bus != null)
            {
                if (source.Bus.SwitcherXmlName == @"preview")
                {
                    sourceType = GrabSourceTypeEnum.Preview;
                }
                else if (source.Bus.SwitcherXmlName == @"output")
                {
                    sourceType = GrabSourceTypeEnum.Output;
                }
                else if (source.Bus.SwitcherXmlName == @"program_clean")
                {
                    sourceType = GrabSourceTypeEnum.ProgramClean;
                }
            }
            else if (source.Column != null)
            {
                sourceType = GrabSourceTypeEnum.Column;
                sourceData = source.Column;
            }
        }

        // <summary>
        // Returns the configured audio source for the specified Iso window
        // </summary>
        // <param name="outputIndex"></param>
        public string GetOutputAudioSource(int outputIndex)
        {
            var outputRow = Rows.FirstOrDefault(r => r.NetworkOutputIndex == outputIndex);
            // Matches by NetworkOutputIndex, not OutputIndex. No matching row gives an empty
            // string, never null.
            return outputRow == null ? string.Empty : outputRow.AudioSource;
        }

        public int? GetOutputIndexByColumn(object column)
        {
            var outputRow = Rows.FirstOrDefault(x => x.OutputIndex.HasValue && column == GetVideoSource(x)?.Column);
            return outputRow?.OutputIndex;
        }

        public int? GetOutputIndexByColumnId(string colId)
        {
            if (Rows == null)
            {
                return null;
            }

            var outputRow =
                Rows.FirstOrDefault(x => x.OutputIndex.HasValue && GetVideoSource(x)?.Column is { } column && column.Id == colId);

            return outputRow?.OutputIndex;
        }

        /// <summary>
        /// Out-of-range indices or a missing row array give null instead of throwing.
        /// </summary>
        public IOutputConfigRow this[int index] => (index < 0 || Rows == null || index >= Rows.Length) ? null : Rows[index];

        #endregion

        #region Private Methods

        private void CreateSourcesList()
        {
            m_sourceList.Clear();

            // These three pseudo sources always sit at the front of the list, before the bus
            // entries.
            m_sourceList.Add(new Source(new Bus("me_preview", string.Empty, Components.UI.Switcher.Rows.Row8,
                string.Empty), "M/E Preview"));
            m_sourceList.Add(new Source(new Bus("me_program", string.Empty, Components.UI.Switcher.Rows.Row8,
                string.Empty), "M/E Program"));
            m_sourceList.Add(new Source(new Bus("web_follow", string.Empty, Components.UI.Switcher.Rows.Row8,
                string.Empty), "Web Follow"));

            var buses = BusList.GetBusList();
            for (var i = 0; i < buses.Count; ++i)
            {
                var bus = buses[i];
                var source = new Source(bus, bus.DisplayName);
                m_sourceList.Add(source);

                // A program-clean entry is added right after each Row1 bus.
                if (bus.Row == Components.UI.Switcher.Rows.Row1)
                {
                    // program_clean is bogus bus that doesn't exist.
                    // It's there so the output port can point somewhere when
                    // it wants no label and no comment to appear.
                    var cleanSource = new Source(new Bus("program_clean", Framework.UI.Localization.Strings.OutputConfigPanel_ProgramClean, Components.UI.Switcher.Rows.Row9,
                            "program_clean"),
                        Framework.UI.Localization.Strings.OutputConfigPanel_ProgramClean, true);
                    m_sourceList.Add(cleanSource);
                }
            }

            var columns = ColumnList.GetColumnList();
            foreach (var column in columns)
            {
                if (column.Type == ColumnType.VideoStores || column.Type == ColumnType.StillStore || column.Type == ColumnType.Recall ||
                    column.Type == ColumnType.StoreAndRecall || column.Type == ColumnType.Keyer || column.Type == ColumnType.MixedEffects)
                {
                    var columnSource = new Source(column, column.CustomLongName);
                    m_sourceList.Add(columnSource);
                }
            }

            // One slot per network output. A slot stays 0 for outputs that are not independent.
            _followSourceIndecies = new int[NumberOfNetworkOutputs];
            var names = new[]
            {
                Framework.UI.Localization.Strings.OutputConfigPanel_Follow1,
                Framework.UI.Localization.Strings.OutputConfigPanel_Follow2,
                Framework.UI.Localization.Strings.OutputConfigPanel_Follow3,
                Framework.UI.Localization.Strings.OutputConfigPanel_Follow4
            };
            for (int i = 0; i < _followSourceIndecies.Length; ++i)
            {
                if (Components.UI.VideoControls.Interfaces.Constants.IsOutputIndependent(i))
                {
                    // Records the list position of this follow source, taken before the Add below.
                    _followSourceIndecies[i] = m_sourceList.Count;
                    OutputList.Instance.GrowToIndex(i); // grows the list if needed as we add network output
                    // Only the first four follow sources have localized names. Later ones are
                    // "Follow 5" and so on, counting from 1.
                    var s = new Source((Bus)null, i < names.Length ? names[i] : "Follow " + (i + 1))
                    {
                        OutputIndex = i
                    };
                    var binding = new Binding
                    {
                        Path = new PropertyPath(@"Item[(0)].DisplayName", i),
                        Source = OutputList.Instance,
                        Mode = BindingMode.OneWay
                    };
                    BindingOperations.SetBinding(s, Source.DisplayNameProperty, binding);
                    m_sourceList.Add(s);
                }
            }

            // Scope and clock sources always come last.
            m_sourceList.Add(new Source("waveform"));
            m_sourceList.Add(new Source("vectorscope"));
            m_sourceList.Add(new Source("clock"));
        }

        private void colorSource_SourceChanged(object sender, EventArgs e)
        {
            if (Rows == null)
            {
                return;
            }

            foreach (var row in Rows)
            {
                if (row.VideoColorSource == sender)
                {
                    UpdateVideoSource(row);
                }
            }
        }

        /// <summary>
        /// Returns the source for the given row, based on video and color source values.
        /// Calls the function that expects a followOutput parameter.
        /// </summary>
        public Source GetVideoSource(OutputConfigRow row)
        {
            return GetVideoSource(row, true, out _);
        }

        /// <summary>
        /// Returns the source for the given row, based on video and color source values
        /// </summary>
        private Source GetVideoSource(OutputConfigRow row, bool referToFollowing, out int? followOutput)
        {
            followOutput = null;
            if (row == null)
            {
                return null;
            }

            // This gets a little complicated because we allow a source in the output
            // list to point to either an actual color bus, a switcher source,
            // or a color generator

            // If there is a color generator, just find the matching source
            if (row.VideoColorSource != null)
            {
                // Can't do it by object instance because the sources are
                // unique per OutputConfigRow
                var colorSource = row.VideoColorSource;
                return m_sourceList.FirstOrDefault(delegate(Source x)
                {
                    return x.Column != null && (string.Compare(x.Column.Id, colorSource.AvailableNamedInput, true) == 0);
                });
            }

            // LOC-5566 - If this is a 'Return' output/port it will return the followForwardSource, we want to always
            // us the row/sources referenced in the Return config
            if (row.FollowSourceIndecies.Select(i => row.SourcesList[i]).ToList().Contains(row.VideoSource))
            {
                // followOutput is the position of the row's video source among its follow sources,
                // not a network output number. With follow indices {5, 7} and the source at
                // SourcesList[7], followOutput is 1.
                followOutput = row.FollowSourceIndecies.Select(i => row.SourcesList[i]).ToList().IndexOf(row.VideoSource);
                if (referToFollowing)
                {
                    // ElementAt counts only rows that have an OutputIndex, so followOutput picks
                    // the n-th output row, not Rows[n]. It throws if there are fewer output rows
                    // than followOutput + 1.
                    return Rows
                        .Where(x => x.OutputIndex.HasValue)
                        .ElementAt(followOutput.Value)
                        .VideoSource;
                }
            }

            // See if sources are programmable yet
            #region EVS Tristate checking

            // With this new switcher model, there is some extra logic here. The issue is that programmable
            // inputs may not get 'reprogrammed' when the switcher comes online. The outputs however can still
            // get set when the row is initialized as we will fake the OutputChanged event knowing that the
            // programmable inputs may not be ready yet.  This causes the row.VideoSource to be set based on
            // what the last black source was.  After the inputs are programmed this VideoSource will not be
            // updated even though the row.IsSourcePVReady is set to true.
            //
            // This change makes it so that we always return the input for an output if we're using a
            // programmable input and the VideoSource is this programmable input.  If we are not using
            // the programmable inputs we'll fall through
            if (SupportsProgrammableInputs && row.IsSourcePVReady)
            {
                // Keyers that are neither all default nor all off: resolve to the keyer column the
                // switcher last reported. Any other column type falls through to row.VideoSource.
                if (!row.IsPVKeyersAllDefaults && !row.IsPVKeyersAllOff)
                {
                    var column = ColumnList.GetColumnList().GetColumnByInternalSwitcherModuleId(row.PreviousOutputSourceName);
                    if (column is { Type: ColumnType.Keyer })
                    {
                        // With referToFollowing false these overrides are skipped, so callers that
                        // only want followOutput get the row's own source back.
                        if (referToFollowing)
                        {
                            return m_sourceList.FirstOrDefault(source => string.Equals(source.InternalName, column.Id, StringComparison.OrdinalIgnoreCase));
                        }
                    }
                }
                else if (row.IsProgram && row.IsPVKeyersAllOff)
                {
                    if (referToFollowing)
                    {
                        return m_sourceList.FirstOrDefault(source => string.Equals(source.InternalName, "program_clean", StringComparison.OrdinalIgnoreCase));
                    }
                }

                #endregion
            }
            // Otherwise, use the source index to look up the source in the list
            return row.VideoSource ?? m_sourceList.Where(source => source.Bus?.Row == Components.UI.Switcher.Rows.Row1 && string.Equals(source.InternalName, "program", StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        /// <summary>
        /// Call this method at the beginning and end of a set of SC Config updates.
        /// This allows updated outputs (switcher inputs and outputs) to be sent as one message to SC.
        /// Because messages cannot be dropped, and we want to beat the dropping of a 'take' message on the floor, we need to
        /// chunk it together.
        /// </summary>
        /// <returns>Returns true if this is a nested call to BeginConfigBatch</returns>
        private static bool BeginConfigBatch()
        {
            lock (_batchConfigLock)
            {
                // Nested begin: the outer batch keeps its buffers. The caller must then skip
                // EndConfigBatch, or the outer batch is flushed early.
                if (_batchConfigOutputRows != null || _batchConfigInputRows != null)
                {
                    return true;
                }

                // A non-null dictionary marks a batch as open. Rows are keyed so a repeated update
                // replaces the earlier one instead of being sent twice.
                _batchConfigOutputRows = [];
                _batchConfigInputRows = [];
                return false;
            }
        }

        /// <summary>
        /// Call this method at the end of a set of SC Config updates.
        /// This allows updated outputs (switcher inputs and outputs) to be sent as one message to SC.
        /// Because messages cannot be dropped, and we want to beat the dropping of a 'take' message on the floor, we need to
        /// chunk it together.
        /// </summary>
        private static void EndConfigBatch()
        {
            // Arrays are taken under the lock but sent after it, so the lock is not held during
            // the send.
            XElement[] outputRsts = null;
            XElement[] inputRsts = null;

            lock (_batchConfigLock)
            {
                // LIVEC-511. Only attempt to send this if _batchConfigOutputRows is != null. Otherwise this might be
                // a second call of the "end" batch operation which results in this resending of a 
                // non-existent _batchConfigOutputRows.. which, then, results in this being sent without an output element.
                if (_batchConfigOutputRows != null)
                {
                    // The buffer is reset even when empty, which closes the batch.
                    if (_batchConfigOutputRows.Count > 0)
                    {
                        outputRsts = _batchConfigOutputRows.Values.ToArray();
                    }

                    _batchConfigOutputRows.Clear();
                    _batchConfigOutputRows = null;
                }

                if (_batchConfigInputRows != null)
                {
                    if (_batchConfigInputRows.Count > 0)
                    {
                        inputRsts = _batchConfigInputRows.Values.ToArray();
                    }

                    _batchConfigInputRows.Clear();
                    _batchConfigInputRows = null;
                }
            }

            if (outputRsts != null)
            {
                SendXML("outputs", outputRsts);
            }

            // Send the Input XML last so that the key updates made in either can take affect together
            if (inputRsts != null)
            {
                SendXML("inputs", inputRsts);
            }
        }

        /*-----------------------Output Config Panel Function for setting output format -------------------------*/

        private string GetSDICardFormatString(ExternalInputModel externalInputModel, int yRes, float rate, bool isPsf) =>
            $"{yRes}/{rate:0.##}{(isPsf ? "PsF" : SwitcherProperties.Interlaced ? "i" : "p")}";

        private void UpdateOutputFormat(OutputConfigRow row)
        {
            string signalType = row.SignalType;
            // A session signal type takes its format from the switcher properties instead of the
            // row's own string.
            if (row.SignalType.Equals(_SESSION_, StringComparison.OrdinalIgnoreCase))
            {
                // Interlaced doubles the rate: 30000/1001 interlaced gives about 59.94.
                var frameRate = SwitcherProperties.FramerateNumerator / (float)SwitcherProperties.FramerateDenominator *
                               (SwitcherProperties.Interlaced ? 2 : 1);
                bool isPsf = SessionHandler.GetSessionHandler().GetSessionTag().Contains("PsF");
                int yRes = SwitcherProperties.YRes;
                // A portrait aspect ratio (below 1) uses XRes as the line count.
                if (SwitcherProperties.AspectRatioDouble < 1)
                {
                    yRes = SwitcherProperties.XRes;
                }

                signalType = GetSDICardFormatString(row.ExtOutVideoTeeController?.CurrentExternalSource as ExternalInputModel,
                    yRes, frameRate, isPsf);
            }

            if (row.ExtOutVideoTeeController != null)
            {
                // If the format name is not accepted, audio is set to None. On success, audio left
                // empty or None switches to follow input.
                bool isMatchSetOk = row.ExtOutVideoTeeController.SetFormatByName(signalType);
                var matchExtOutAudioControllerList =
                    m_ExtOutputAudioTeeControllerList.FirstOrDefault(a => a.InputNum ==
                                                                          row.ExtOutVideoTeeController.InputNum);
                if (matchExtOutAudioControllerList != null)
                {
                    if (isMatchSetOk)
                    {
                        // Audio is only changed from empty or None, so an audio source already
                        // chosen is kept.
                        if (matchExtOutAudioControllerList.CurrentExternalSource == null ||
                            matchExtOutAudioControllerList.CurrentExternalSource.GetType() ==
                            typeof(NoneSourceModel))
                        {
                            var matchExternalOutSources = matchExtOutAudioControllerList.ExternalOutSources
                                .Where(x => x.GetType() == typeof(FollowInputModel)).FirstOrDefault();
                            if (matchExternalOutSources != null)
                            {
                                matchExtOutAudioControllerList.CurrentExternalSource = matchExternalOutSources;
                            }
                        }
                    }
                    else
                    {
                        var matchExternalOutSources = matchExtOutAudioControllerList.ExternalOutSources
                            .Where(x => x.GetType() == typeof(NoneSourceModel)).FirstOrDefault();
                        if (matchExternalOutSources != null)
                        {
                            matchExtOutAudioControllerList.CurrentExternalSource = matchExternalOutSources;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
