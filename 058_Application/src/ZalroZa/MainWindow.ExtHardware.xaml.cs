/*
 * Keeps source selections on the external capture and output cards consistent whenever an input or
 * output controller picks a new source or a card channel changes format. If a selection does not
 * resolve to an ExternalSourceModel, the override strips a " - 12G" suffix from the display name
 * and looks for a matching source. It then runs the hardware checks before the base handler. A
 * quad-link channel and its member SDI channels are treated as mutually exclusive. On a 12G card,
 * a 2160 format on channel n also claims the channel whose name ends in n+1, and the alpha helper
 * frees the neighbouring channel that a "(video and alpha)" format uses. Channel numbers come from
 * fixed character positions in the names: the last character, or Length - 7, which is the digit
 * just before a six-character " - 12G" suffix.
 */
using Components.UI.Ext;
using Components.UI.RemoteCapture;
using Framework.Licensing;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Video.External;
using Framework.Versions;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace ZalroZa
{
    using Application = System.Windows.Application;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RemoteCaptureWindow
    {
        /// <summary>
        /// Runs when an input controller's video source changes. If the selection is not an
        /// ExternalSourceModel, SMPTE 2110 systems and systems without a 12G card stop here without
        /// calling the base handler. A 12G card gets one attempt to remap the name to a quad-link
        /// source and is forced to black if that fails. Once a model exists, the steps run in this
        /// order: quality, hardware exclusivity, NDI recording, then the base handler. The SMPTE
        /// 2110 output flag and the Tetra SDI check run after the base handler.
        /// </summary>
        protected override void ProcessVideoSourceChanged(ExternalInputSourceController controller)
        {
            // SwitcherIn is read before any remapping. Later it is both the index skipped in the
            // hardware checks and the index into NetworkOutputConfiguration.Outputs.
            var videoInput = controller.SwitcherIn;
            var extSourceModel = controller.CurrentExternalSource as ExternalSourceModel;

            if (extSourceModel == null)
            {
                // Unresolved selections on SMPTE 2110 systems are left as they are, and neither
                // the checks nor the base handler run.
                if (m_App.SupportsSmpte2110)
                {
                    return;
                }
                else if (m_App.HasDeltacast12GCard)
                {
                    // this is probably needed if they set the source to "TRIAX - 12G".
                    controller.SelectedSourceDisplayName = controller.SelectedSourceDisplayName.Replace(" - 12G", "");
                    // Example: "X - 12G" becomes "X" on the controller itself. The candidates are
                    // then every QuadLink video source whose name contains "X" and does not
                    // contain "Quadlink". Replace is case-sensitive and Contains is a substring
                    // test, so several sources can match, and list order decides which one is
                    // used.
                    var matchingSource = controller.ExtInputVM.ExtInSourceList.Where(src => src.IsVideoSource &&
                        src.InputSourceType == InputSourceType.QuadLink &&
                        src.Name.Contains(controller.SelectedSourceDisplayName) &&
                        !src.Name.Contains("Quadlink")).ToList();
                    if (matchingSource.Any())
                    {
                        // Any() was already checked, so the first match is taken in list order.
                        // extSourceModel is read again so the rest of the method sees the remapped
                        // source.
                        controller.CurrentExternalSource = matchingSource.FirstOrDefault();
                        extSourceModel = controller.CurrentExternalSource as ExternalSourceModel;
                    }
                    else
                    {
                        // With no QuadLink match the controller is forced to black, and the rest
                        // of the handler, including the base handler, is skipped.
                        controller.ForceSetToBlack();
                        return;
                    }
                }
                else
                {
                    // Without a 12G card or SMPTE 2110 support an unresolved selection is ignored.
                    return;
                }
            }
            // The flag is an exact type comparison, so a subclass of ExternalInputModel yields
            // false here, unlike an is check.
            AdjustQualityForHardwareInputs(videoInput, extSourceModel.GetType() == typeof(ExternalInputModel));
            // Video is passed as true, so any conflicting input controllers are forced to black
            // before the base handler sees the change.
            OnExtInputHardwareSelection(true, controller);
            // On a 12G card, recording is decided per preview window. The windows examined are the
            // visible InputVideoPreview windows that have an NDI recorder configured and show the
            // same current source as this controller.
            if (m_App.HasDeltacast12GCard)
            {
                foreach (var inputWindow in m_App.InputPreviewWindows)
                {
                    if (inputWindow != null && inputWindow.IsVisible)
                    {
                        var windowInput = inputWindow as InputVideoPreview;
                        if (windowInput != null &&
                            windowInput.NDIRecorderConfig != null &&
                            windowInput.ExtInputVideoSourceController.CurrentExternalSource == controller.CurrentExternalSource)
                        {
                            // CanRecord is switched off when the shared source is the quad-link
                            // type and switched on for any other type.
                            bool isQuadlink = (controller.CurrentExternalSource as ExternalSourceModel).InputSourceType == InputSourceType.Quadlink;
                            windowInput.NDIRecorderConfig.NDIRecordModel.CanRecord = !isQuadlink;
                        }
                    }
                }
            }
            // The base handler runs only after the remap and the exclusivity checks, so it
            // receives the final source.
            base.ProcessVideoSourceChanged(controller);

            // Deltacast SMPTE 2110 card always has True for feed_status even if carrier is not present (NOT LIKE LEGACY)
            // So need to set other NDI outputs to false as we cannot deduce from CarrierPresent
            if (m_App.SupportsSmpte2110)
            {
                // Only switcher inputs below NumNdiOutputs keep an enabled NDI output. For
                // example, if NumNdiOutputs were 4, inputs 0 to 3 would be enabled and input 4
                // disabled. videoInput must be a valid index into Outputs.
                m_App.NetworkOutputConfiguration.Outputs[videoInput].IsEnabled = videoInput < ZalroZaApp.NumNdiOutputs;
            }

            // This runs only after the window is initialised and only for the product named by
            // SELROTO_CONNECT_TETRA. The controller checked is the one at ChannelNum, not
            // necessarily the one that changed.
            if (IsWindowInitialized && m_App.ProductName == SELROTO_CONNECT_TETRA)
            {
                CheckInputSDIViolations(m_App.ExtInputVideoSourceControllerList[ChannelNum]);
            }
        }

        /// <summary>
        /// Audio changes run the same exclusivity and 12G checks with video false, so conflicting
        /// controllers are forced to silence instead of black. Unresolved selections are not
        /// remapped on this path.
        /// </summary>
        protected override void ProcessAudioSourceChanged(ExternalInputSourceController controller)
        {
            OnExtInputHardwareSelection(false, controller);
            base.ProcessAudioSourceChanged(controller);
        }

        /// <summary>
        /// Returns the integer formed by the digits among the first count characters, skipping any
        /// non-digit. Example: ParseInt("q012 - 12G", 4) reads "q012", keeps "012" and returns 12.
        /// It returns -1 for a null or empty string, for a count of zero or less, or when no digit
        /// is found. If the digits exceed the int range, TryParse fails and leaves result at 0, not
        /// -1.
        /// </summary>
        private int ParseInt(string str, int count) {
            int result = -1;
            if (string.IsNullOrEmpty(str) || count <= 0)
            {
                return result;
            }

            StringBuilder sb = new StringBuilder();
            //pull count number chars from string
            for (int i = 0; i < str.Length && i < count; i++) {
                if (char.IsDigit(str[i]))
                {
                    sb.Append(str[i]);
                }
            }
            if (sb.Length > 0)
            {
                // TryParse overwrites result even when it fails, which is why an overflow gives 0.
                int.TryParse(sb.ToString(), out result);
            }
            return result;
        }

        /// <summary>
        /// Runs when an output controller's video source changes. Once the window is initialised,
        /// every other output controller is reset to none and run through the base handler, so only
        /// this output keeps a video selection. After that, an unresolved selection on a non-2110
        /// system is remapped by exact name or cleared. The exclusivity, 12G and alpha checks then
        /// run before this controller's base handler.
        /// </summary>
        protected override void ProcessOutputVideoSourceChanged(ExternalOutputSourceController controller)
        {
            if (IsWindowInitialized)
            {
                // The changing controller is excluded by reference, so it is the only one left
                // untouched.
                var extOutputs = m_App.ExtOutputVideoSourceControllerList.Where(output =>
                    output != controller).ToList();
                for (int i = 0; i < extOutputs.Count; i++)
                {
                    // The list is indexed by InputNum rather than by position in extOutputs, so
                    // each controller's InputNum must equal its position in the list. The base
                    // handler is called directly, not this override, so the remap and hardware
                    // checks do not run again for the cleared controllers.
                    m_App.ExtOutputVideoSourceControllerList[extOutputs[i].InputNum].SetExtSourceToNone();
                    base.ProcessOutputVideoSourceChanged(this.m_App.ExtOutputVideoSourceControllerList[extOutputs[i].InputNum]);
                }
                // Extra pass for the Tetra product type. It applies when the chosen source is an
                // ExternalInputModel whose display name contains "Quadlink" in any letter case.
                if (m_App.LorraVelProductType == LorraVelProductType.Tetra &&
                   controller.CurrentExternalSource is ExternalInputModel &&
                   controller.SelectedSourceDisplayName.Contains("Quadlink", StringComparison.OrdinalIgnoreCase))
                {
                    //clear matrox quadlink inputs
                    var matroxOutputs = m_App.ExtOutputVideoSourceControllerList.Where(output =>
                        output.ToString().Contains("Quadlink", StringComparison.OrdinalIgnoreCase) &&
                        output != controller).ToList();
                    // Every other output whose ToString contains "Quadlink", in any letter case,
                    // is set to none.
                    foreach(var output in matroxOutputs)
                    {
                        output.SetExtSourceToNone();
                    }
                }
            }
  
            // This step runs even before the window is initialised.
            var extmodel = controller.CurrentExternalSource as ExternalSourceModel;
            //eligible sources: deltacast q00x - 12G, quadlink q00x, or just q00x
            //if the q00x is selected, redirect the source to the 12G equivalent
            if (extmodel == null && !m_App.SupportsSmpte2110)
            {
                // Unlike the input path, the lookup is an exact Equals against the name with " -
                // 12G" removed. For example, "X - 12G" looks for a source named exactly "X", and
                // the shortened display name stays on the controller.
                controller.SelectedSourceDisplayName = controller.SelectedSourceDisplayName.Replace(" - 12G", "");
                var matchingSource = controller.ExternalOutSources.Where(src => src.Name.Equals(controller.SelectedSourceDisplayName)).ToList();
                if (matchingSource.Any())
                {
                    // Only one source is chosen: the first exact match in list order.
                    controller.CurrentExternalSource = matchingSource.FirstOrDefault();
                    extmodel = controller.CurrentExternalSource as ExternalSourceModel;
                }
                else
                {
                    // With no match, the output is cleared and the base handler is not called for
                    // it.
                    controller.SetExtSourceToNone();
                    return;
                }
            }
            // On SMPTE 2110 systems an unresolved model reaches this call as null; the method then
            // returns at once and only the base handler acts.
            OnExtOutputHardwareSelection(true, controller);
            base.ProcessOutputVideoSourceChanged(controller);
        }

        /// <summary>
        /// Audio output changes run the same hardware checks over the audio lists. They do not
        /// clear other outputs and do not remap names.
        /// </summary>
        protected override void ProcessOutputAudioSourceChanged(ExternalOutputSourceController controller)
        {
            OnExtOutputHardwareSelection(false, controller);
            base.ProcessOutputAudioSourceChanged(controller);
        }

        //need to reset ExtOutput combo box, but only for lorravel hardware
        //do this when the source name composition changes
        private void OnExtOutputFormatNoChanged(object sender, EventArgs e)
        {
            // Handles a format-number change on an output Input. Nothing happens unless the sender
            // is an Input whose FormatNo is a valid index into FormatNamesList. On non-2110
            // systems it queues a refresh of every input controller's connected state, then
            // applies the alpha rule and the 12G neighbour rule. On 2110 systems only the alpha
            // rule applies.
            var extOutput = sender as Framework.UI.Video.External.Input;
            if (extOutput == null)
            {
                return;
            }
            //if the formatno was in range before, process it
            if (extOutput.FormatNo >= 0 &&
               extOutput.FormatNo < extOutput.FormatNamesList.Count())
            {
                var formatName = extOutput.FormatNamesList[extOutput.FormatNo];
                if (!m_App.SupportsSmpte2110)
                {
                    // The block below is queued with Dispatcher.BeginInvoke, so it runs later on
                    // the UI thread, after this handler has already issued the two clear calls.
                    int active_count = 0;
                    //ext connected control does not update correctly
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        foreach (var input in m_App.ExtInputVideoSourceControllerList)
                        {
                            // Each input controller's connected state is refreshed with false
                            // passed in. Only controllers that return true are matched against the
                            // listed name markers.
                            if (input.UpdateExtInputConnectedState(false))
                            {
                                //if the name contains DV, #bd, DN, NY, BB
                                if (input.ToString().Contains("SDI 9") ||
                                    input.ToString().Contains("SDI 10") ||
                                    input.ToString().Contains(" DV ") ||
                                    input.ToString().Contains(" DN ") ||
                                    input.ToString().Contains(" #2 ") ||
                                    input.ToString().Contains("NEVION NY") ||
                                    input.ToString().Contains("NEVION HL"))
                                {
                                    active_count++;
                                }
                            }
                        }
                    }));
                    // The alpha rule runs before the 12G neighbour rule, and both receive the
                    // Input's own name and its newly selected format name.
                    ClearExtOutputOnAlphaSelection(extOutput.Name, formatName);
                    ClearExtOutput12gNeighbor(extOutput.Name, formatName);
                }
                else
                {
                    // On SMPTE 2110 systems the 12G neighbour rule is not applied to outputs.
                    ClearExtOutputOnAlphaSelection(extOutput.Name, formatName);
                }
            }
        }

        //need to reset QuadLink input and video/silence to none in case the format changed to 2160
        //do this when the source name composition changes
        private void OnExtInputFormatNoChanged(object sender, EventArgs e)
        {
            // Input-side counterpart of the output handler. It acts only when FormatNo is a valid
            // index, and for inputs it applies only the 12G neighbour rule, with no alpha
            // handling.
            var extInput = sender as Framework.UI.Video.External.Input;
            if (extInput == null)
            {
                return;
            }
            //if the formatno was in range before, process it
            if (extInput.FormatNo >= 0 &&
               extInput.FormatNo < extInput.FormatNamesList.Count())
            {
                var formatName = extInput.FormatNamesList[extInput.FormatNo];
                ClearExtInput12gNeighbor(extInput.Name, formatName);
            }
        }

        /// <summary>
        /// Applies the alpha pairing for outputs on a Deltacast or Matrox card, using the ordered
        /// SDIChannelNames of each m_CardOutputChannelInfoList entry. A "(video and alpha)" format
        /// on channel n uses n-1 as its alpha, so an output on n-1 is cleared. Any other format on
        /// n, including a null or empty one, clears an output on n+1 if n+1 is itself in
        /// video-and-alpha mode. Example with names [A, B, C]: video and alpha on B clears A's
        /// output; a plain format on B clears C's output if C uses video and alpha.
        /// </summary>
        private void ClearExtOutputOnAlphaSelection(string extOutput, string formatName)
        {
            //find the alpha/video combos
            if (m_App.HasDeltacastOrMatroxCard)
            {
                //format name contains (video and alpha), clear the alpha channel
                if (!string.IsNullOrEmpty(formatName) &&
                    formatName.Contains("(video and alpha)"))
                {
                    for (int i = 0; i < m_CardOutputChannelInfoList.Count; i++)
                    {
                        //find the sdi channel name index in the structure, its alpha is one index below it
                        var index = m_CardOutputChannelInfoList[i].SDIChannelNames?.IndexOf(extOutput) ?? -1;
                        // A null SDIChannelNames gives -1 through the ?? operator. index > 0 then
                        // rules out both a missing name and the first name, which has no channel
                        // before it.
                        if (index > 0 && index - 1 < m_CardOutputChannelInfoList[i].SDIChannelNames.Count)
                        {
                            string alphaFor = m_CardOutputChannelInfoList[i].SDIChannelNames[index - 1];
                            // Clearing is handed to BeginInvokeIfNecessary. alphaFor is declared
                            // inside the loop, so each queued action keeps its own channel name.
                            NetUtilities.BeginInvokeIfNecessary(() =>
                            {
                                //set alpha to silence
                                for (int j = 0; j < m_App.ExtOutputVideoSourceControllerList.Count; j++)
                                {
                                    var extInput = m_App.ExtOutputVideoSourceControllerList[j].CurrentExternalSource as ExternalInputModel;
                                    // Only controllers whose current source is an
                                    // ExternalInputModel from _CardBrand with exactly the alpha
                                    // channel's name are set to none.
                                    if (extInput != null && extInput.ExtInput.Manufacturer == _CardBrand && extInput.Name == alphaFor)
                                    {
                                        m_App.ExtOutputVideoSourceControllerList[j].SetExtSourceToNone();
                                    }
                                }
                            });
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < m_CardOutputChannelInfoList.Count; i++)
                    {
                        //find the sdi channel name index in the structure, its alpha is one index below it
                        var index = m_CardOutputChannelInfoList[i].SDIChannelNames.IndexOf(extOutput);
                        // index >= 0 allows the first name. index + 1 < Count excludes the last
                        // name, which has no channel after it.
                        if (index >= 0 && index + 1 < m_CardOutputChannelInfoList[i].SDIChannelNames.Count)
                        {
                            string alphaChannel = m_CardOutputChannelInfoList[i].SDIChannelNames[index + 1];
                            // Again, alphaChannel is a per-iteration local, so each queued action
                            // checks its own neighbour.
                            NetUtilities.BeginInvokeIfNecessary(() =>
                            {
                                //set alpha to silence if it contains (video and alpha)
                                for (int j = 0; j < m_App.ExtOutputVideoSourceControllerList.Count; j++)
                                {
                                    var extInput = m_App.ExtOutputVideoSourceControllerList[j].CurrentExternalSource as ExternalInputModel;
                                    if (extInput != null && extInput.ExtInput.Manufacturer == _CardBrand && extInput.Name == alphaChannel)
                                    {
                                        // The neighbour is cleared only if its own Input has a
                                        // valid format containing "(video and alpha)", which means
                                        // it is using this channel as its alpha.
                                        var formatNo = extInput.ExtInput.FormatNo;
                                        if (formatNo >= 0 &&
                                            formatNo < extInput.ExtInput.FormatNamesList.Count())
                                        {
                                            string formatNameSelected = extInput.ExtInput.FormatNamesList[formatNo];
                                            if (!string.IsNullOrEmpty(formatNameSelected) && formatNameSelected.Contains("(video and alpha)"))
                                            {
                                                m_App.ExtOutputVideoSourceControllerList[j].SetExtSourceToNone();
                                            }
                                        }
                                    }
                                }
                            });
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Acts when a 12G card output gets a format containing "2160". The digit at Length - 7 of
        /// the name is the channel, for example 3 from "q003 - 12G". The output whose non-12G
        /// source name ends in channel + 1, here 4, is then set to none. extOutput must be at least
        /// seven characters long for the Substring call.
        /// </summary>
        private void ClearExtOutput12gNeighbor(string extOutput, string formatName)
        {
            if (m_App.HasDeltacast12GCard &&
                !string.IsNullOrEmpty(formatName) &&
                formatName.Contains("2160"))
            {
                //get its other half matching channel
                string channel = extOutput.Substring(extOutput.Length - 7, 1);
                // If the character at that position is not a digit, TryParse fails and nothing is
                // cleared.
                if(int.TryParse(channel, out int channelIdx))
                {
                    NetUtilities.BeginInvokeIfNecessary(() =>
                    {
                        //set the value to none
                        for (int j = 0; j < m_App.ExtOutputVideoSourceControllerList.Count; j++)
                        {
                            var extInput = m_App.ExtOutputVideoSourceControllerList[j].CurrentExternalSource as ExternalInputModel;
                            // Sources whose name contains "12G" are skipped, so the 12G source
                            // itself is never cleared. Only names whose last character is a digit
                            // can match.
                            if (extInput != null && extInput.ExtInput.Manufacturer == _CardBrand && !extInput.Name.Contains("12G"))
                            {
                                channel = extInput.Name.Substring(extInput.Name.Length - 1, 1);
                                // Example: channelIdx 3 matches a name ending in '4', but not one
                                // ending in '3' or '5'.
                                if (int.TryParse(channel, out int val) && val == channelIdx + 1)
                                {
                                    m_App.ExtOutputVideoSourceControllerList[j].SetExtSourceToNone();
                                }
                            }
                        }
                    });
                }
            }
        }

        //format 12g is selected on input # xx
        private void ClearExtInput12gNeighbor(string extInput, string formatName)
        {
            // Input-side 12G neighbour rule. It reads the channel with the same Length - 7 parse
            // as ClearExtOutput12gNeighbor and acts only on a 12G card with a format containing
            // "2160". Example: "q001 - 12G" gives channelIdx 1. With _numDeltacastInputs equal to
            // 1, the output whose name ends in 2 is cleared; otherwise the input whose name ends
            // in 2 is forced to black.
            if (m_App.HasDeltacast12GCard &&
                !string.IsNullOrEmpty(formatName) &&
                formatName.Contains("2160"))
            {
                //get its other half matching channel
                string channel = extInput.Substring(extInput.Length - 7, 1);
                if(int.TryParse(channel, out int channelIdx))
                {
                    // The branch choice and the clearing both run inside the queued action, so
                    // they use the values of _numDeltacastInputs and the controller lists at the
                    // time it runs.
                    NetUtilities.BeginInvokeIfNecessary(() =>
                    {
                        // Input channel 1 with one Deltacast input, or channel 5 with five, pairs
                        // with an output, so the output list is cleared. In every other case the
                        // neighbouring input is forced to black.
                        if (channelIdx == 1 && _numDeltacastInputs == 1 || channelIdx == 5 && _numDeltacastInputs == 5)
                        {
                            //update the ext outputs
                            for (int j = 0; j < m_App.ExtOutputVideoSourceControllerList.Count; j++)
                            {
                                var extInput = m_App.ExtOutputVideoSourceControllerList[j].CurrentExternalSource as ExternalInputModel;
                                if (extInput != null && extInput.ExtInput.Manufacturer == _CardBrand && !extInput.Name.Contains("12G"))
                                {
                                    channel = extInput.Name.Substring(extInput.Name.Length - 1, 1);
                                    if (int.TryParse(channel, out int val) && val == channelIdx + 1)
                                    {
                                        m_App.ExtOutputVideoSourceControllerList[j].SetExtSourceToNone();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Input controllers are forced to black rather than set to none. This
                            // loop has no self-skip, but the 12G source is excluded by the "12G"
                            // name test.
                            for (int j = 0; j < m_App.ExtInputVideoSourceControllerList.Count; j++)
                            {
                                var extInput = m_App.ExtInputVideoSourceControllerList[j].CurrentExternalSource as ExternalInputModel;
                                if (extInput != null && extInput.ExtInput.Manufacturer == _CardBrand && !extInput.Name.Contains("12G"))
                                {
                                    channel = extInput.Name.Substring(extInput.Name.Length - 1, 1);
                                    if (int.TryParse(channel, out int val) && val == channelIdx + 1)
                                    {
                                        m_App.ExtInputVideoSourceControllerList[j].ForceSetToBlack();
                                    }
                                }
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Keeps quad-link and SDI channels exclusive among input controllers. It applies only when
        /// the selected source is a _CardBrand QuadLink-type source and m_CardInputChannelInfoList
        /// exists. Picking a quad-link channel forces every other controller on one of its SDI
        /// channels to black for video or silence for audio. Picking one of its SDI channels does
        /// the same to controllers on that quad-link channel. CheckHardware12GInput then applies
        /// the 12G rules.
        /// </summary>
        private void OnExtInputHardwareSelection(bool video, ExternalInputSourceController controller)
        {
            // SwitcherIn serves as this controller's list index for the j != videoInput skip, so
            // list position must equal SwitcherIn.
            var videoInput = controller.SwitcherIn;
            var extSourceModel = controller.CurrentExternalSource as ExternalSourceModel;
            if (extSourceModel == null)
            {
                return;
            }
            // The video flag chooses between the model's video and audio Input, and between the
            // video and audio controller lists, so one method serves both handlers.
            var input = video ? extSourceModel.CurrentVideoInput as Framework.UI.Video.External.Input : extSourceModel.CurrentAudioInput as Framework.UI.Video.External.Input;
            var sources = video ? m_App.ExtInputVideoSourceControllerList : m_App.ExtInputAudioSourceControllerList;
            //currently only supports external channels
            if (input != null && 
                input.Manufacturer == _CardBrand &&
                extSourceModel.InputSourceType == InputSourceType.QuadLink &&
                m_CardInputChannelInfoList != null)
            {
                //find the quadlink channel, set all attached SDI to silence
                for (int i = 0; i < m_CardInputChannelInfoList.Count; i++)
                {
                    // The name must equal QuadlinkChannelName exactly; the "Quadlink" substring
                    // test only narrows which branch is tried.
                    if (extSourceModel.Name.Contains("Quadlink") && //this could be deltacast or matrox quadlink
                        m_CardInputChannelInfoList[i].QuadlinkChannelName == extSourceModel.Name)
                    {
                        // This returns from the whole method, so CheckHardware12GInput is also
                        // skipped for this selection.
                        if (m_CardInputChannelInfoList[i].SDIChannelNames == null)
                        {
                            return;
                        }
                        for (int j = 0; j < sources.Count; j++)
                        {
                            if (j != videoInput)
                            {
                                var extSource = sources[j].CurrentExternalSource as ExternalInputModel;
                                if (extSource != null && extSource.ExtInput.Manufacturer == _CardBrand &&
                                    m_CardInputChannelInfoList[i].SDIChannelNames.Contains(extSource.Name))
                                {
                                    if (video)
                                    {
                                        sources[j].ForceSetToBlack();
                                    }
                                    else
                                    {
                                        sources[j].ForceSetToSilence(true);
                                    }
                                }
                            }
                        }
                    }
                    else if (extSourceModel.Name.Contains("SDI") && //this could be deltacast or matrox sdi
                             m_CardInputChannelInfoList[i].SDIChannelNames != null &&
                             m_CardInputChannelInfoList[i].SDIChannelNames.Contains(extSourceModel.Name))
                    {
                        // An SDI channel with no quad-link in its entry also returns at once,
                        // skipping the 12G check.
                        if (m_CardInputChannelInfoList[i].QuadlinkChannelName == null)
                        {
                            return;
                        }
                        for (int j = 0; j < sources.Count; j++)
                        {
                            if (j != videoInput)
                            {
                                var extSource = sources[j].CurrentExternalSource as ExternalInputModel;
                                if (extSource != null && extSource.ExtInput.Manufacturer == _CardBrand &&
                                    extSource.Name == m_CardInputChannelInfoList[i].QuadlinkChannelName)
                                {
                                    //set the quad link to none
                                    if (video)
                                    {
                                        sources[j].ForceSetToBlack();
                                    }
                                    else
                                    {
                                        sources[j].ForceSetToSilence(true);
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached only when the gating condition held and no early return occurred.
                CheckHardware12GInput(video, controller);
            }
        }

        /// <summary>
        /// Applies the 12G rules for inputs on a 12G card, with the same gating as
        /// OnExtInputHardwareSelection. For a "12G" source in a 2160 format with channel digit n,
        /// the neighbour n+1 is cleared. That neighbour is an output when n and _numDeltacastInputs
        /// are both 1 or both 5, and another input otherwise. For a plain source ending in 2 or 6,
        /// this controller itself is forced to black or silence if another input holds a 12G source
        /// on n-1 in 2160.
        /// </summary>
        private void CheckHardware12GInput(bool video, ExternalInputSourceController controller)
        {
            if (m_App.HasDeltacast12GCard)
            {
                var videoInput = controller.SwitcherIn;
                var extSourceModel = controller.CurrentExternalSource as ExternalSourceModel;
                if (extSourceModel == null)
                {
                    return;
                }
                var input = video ? extSourceModel.CurrentVideoInput as Framework.UI.Video.External.Input : extSourceModel.CurrentAudioInput as Framework.UI.Video.External.Input;
                var sources = video ? m_App.ExtInputVideoSourceControllerList : m_App.ExtInputAudioSourceControllerList;
                //currently only supports external channels
                if (input != null &&
                    input.Manufacturer == _CardBrand &&
                    extSourceModel.InputSourceType == InputSourceType.QuadLink &&
                    m_CardInputChannelInfoList != null)
                {
                    if (extSourceModel.Name.Contains("12G"))
                    {
                        //NOTE: this is assuming the deltacast channel indexing scheme and that the quadlink channel is (n)
                        int quadlinkIdx;
                        // Example: "q005 - 12G" gives quadlinkIdx 5 from the character at Length -
                        // 7.
                        if (int.TryParse(extSourceModel.Name.Substring(extSourceModel.Name.Length - 7, 1), out quadlinkIdx))
                        {
                            // The format check uses this source's own current Input format; a
                            // FormatNo out of range skips all clearing.
                            if (input.FormatNo >= 0 && input.FormatNo < input.FormatNamesList.Count() &&
                                input.FormatNamesList[input.FormatNo].Contains("2160"))
                            {
                                // && binds tighter than ||, so this is (1 and 1) or (5 and 5).
                                // With five Deltacast inputs, quadlinkIdx 5 clears outputs ending
                                // in 6. quadlinkIdx 1 falls through to the input branch and
                                // affects the input ending in 2.
                                if (quadlinkIdx == 1 && _numDeltacastInputs == 1 ||
                                    quadlinkIdx == 5 && _numDeltacastInputs == 5)
                                {
                                    // The output list follows the video flag. No self-skip is
                                    // needed because this controller is an input.
                                    var outSources = video ? m_App.ExtOutputVideoSourceControllerList : m_App.ExtOutputAudioSourceControllerList;
                                    for(int i = 0; i < outSources.Count; i++)
                                    {
                                        var extOutput = outSources[i].CurrentExternalSource as ExternalInputModel;
                                        // A 12G name ends in 'G', so the last-character parse
                                        // fails for it and it never matches here.
                                        if (extOutput != null &&
                                            extOutput.ExtInput.Manufacturer == _CardBrand &&
                                            int.TryParse(extOutput.Name.Substring(extOutput.Name.Length - 1, 1), out int outputName) &&
                                            outputName == quadlinkIdx + 1)
                                        {
                                            outSources[i].SetExtSourceToNone();
                                        }
                                    }
                                }
                                else
                                {
                                    // Other input controllers whose names end in quadlinkIdx + 1
                                    // are forced to black or silence.
                                    for (int j = 0; j < sources.Count; j++)
                                    {
                                        if (j != videoInput)
                                        {
                                            var extSource = sources[j].CurrentExternalSource as ExternalInputModel;
                                            if (extSource != null && extSource.ExtInput.Manufacturer == _CardBrand &&
                                                int.TryParse(extSource.Name.Substring(extSource.Name.Length - 1, 1), out int val) &&
                                                val == quadlinkIdx + 1)
                                            {
                                                //set the quad link to none
                                                if (video)
                                                {
                                                    sources[j].ForceSetToBlack();
                                                }
                                                else
                                                {
                                                    sources[j].ForceSetToSilence(true);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        //check whether the source is quadlink channel 2 or 6, if so set the 12G input to none
                        //video can never be set to none, so this will never work for q002 or q006 with video
                        int quadlinkIdx;
                        // Example: "q006" gives 6. Names ending in a non-digit are ignored.
                        if (int.TryParse(extSourceModel.Name.Substring(extSourceModel.Name.Length - 1, 1), out quadlinkIdx))
                        {
                            if (quadlinkIdx == 2 || quadlinkIdx == 6)
                            {
                                for (int j = 0; j < sources.Count; j++)
                                {
                                    if (j != videoInput)
                                    {
                                        var extSource = sources[j].CurrentExternalSource as ExternalInputModel;
                                        if (extSource != null && extSource.ExtInput.Manufacturer == _CardBrand)
                                        {
                                            if (extSource.Name.Contains("12G"))
                                            {
                                                var getInput = video ? extSource.CurrentVideoInput as Framework.UI.Video.External.Input : extSource.CurrentAudioInput as Framework.UI.Video.External.Input;
                                                // The other source must be a 12G source whose own
                                                // current format contains "2160" and whose digit at
                                                // Length - 7 is one below this channel, for example
                                                // "q005 - 12G" against "q006".
                                                if (getInput != null && getInput.FormatNo >= 0 && getInput.FormatNo < getInput.FormatNamesList.Count() &&
                                                    getInput.FormatNamesList[getInput.FormatNo].Contains("2160") &&
                                                    int.TryParse(extSource.Name.Substring(extSource.Name.Length - 7, 1), out int val) &&
                                                    val == quadlinkIdx - 1)
                                                {
                                                    //set the quad link to none
                                                    if (video)
                                                    {
                                                        // The newly selected controller is forced to black
                                                        // or silence, not the 12G source.
                                                        controller.ForceSetToBlack();
                                                    }
                                                    else
                                                    {
                                                        controller.ForceSetToSilence(true);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Output counterpart of OnExtInputHardwareSelection, working over
        /// m_CardOutputChannelInfoList. Conflicting outputs are set to none for both video and
        /// audio. After the exclusivity pass, CheckHardware12GOutput runs and then the alpha rule,
        /// using the Input's name and current format.
        /// </summary>
        private void OnExtOutputHardwareSelection(bool video, ExternalOutputSourceController controller)
        {
            // InputNum serves as this controller's list index for the j != outputNum skip.
            var outputNum = controller.InputNum;
            var extSourceModel = controller.CurrentExternalSource as ExternalSourceModel;
            if (extSourceModel == null)
            {
                return;
            }
            var input = video ? extSourceModel.CurrentVideoInput as Framework.UI.Video.External.Input : extSourceModel.CurrentAudioInput as Framework.UI.Video.External.Input;
            var outputSources = video ? m_App.ExtOutputVideoSourceControllerList : m_App.ExtOutputAudioSourceControllerList;
            //currently only supports external channels
            if (input != null &&
                input.Manufacturer == _CardBrand &&
                extSourceModel.InputSourceType == InputSourceType.QuadLink &&
                m_CardOutputChannelInfoList != null)
            {
                //find the quadlink channel, set all attached SDI to silence
                for (int i = 0; i < m_CardOutputChannelInfoList.Count; i++)
                {
                    if (extSourceModel.Name.Contains("Quadlink") && //this could be deltacast or matrox quadlink
                        m_CardOutputChannelInfoList[i].QuadlinkChannelName == extSourceModel.Name)
                    {
                        // A quad-link entry without SDI names returns at once, so the 12G and
                        // alpha checks are skipped too.
                        if (m_CardOutputChannelInfoList[i].SDIChannelNames == null)
                        {
                            return;
                        }
                        for (int j = 0; j < outputSources.Count; j++)
                        {
                            if (j != outputNum)
                            {
                                var extOutput = outputSources[j].CurrentExternalSource as ExternalInputModel;
                                if (extOutput != null && extOutput.ExtInput.Manufacturer == _CardBrand &&
                                    m_CardOutputChannelInfoList[i].SDIChannelNames.Contains(extOutput.Name))
                                {
                                    outputSources[j].SetExtSourceToNone();
                                }
                            }
                        }
                    }
                    else if (extSourceModel.Name.Contains("SDI") && //this could be deltacast or matrox sdi
                             m_CardOutputChannelInfoList[i].SDIChannelNames != null &&
                             m_CardOutputChannelInfoList[i].SDIChannelNames.Contains(extSourceModel.Name))
                    {
                        // An SDI entry with no quad-link also returns at once and skips the later
                        // checks.
                        if(m_CardOutputChannelInfoList[i].QuadlinkChannelName == null)
                        {
                            return;
                        }
                        for (int j = 0; j < outputSources.Count; j++)
                        {
                            if (j != outputNum)
                            {
                                var extOutput = outputSources[j].CurrentExternalSource as ExternalInputModel;
                                if (extOutput != null && extOutput.ExtInput.Manufacturer == _CardBrand &&
                                    extOutput.Name == m_CardOutputChannelInfoList[i].QuadlinkChannelName)
                                {
                                    //set the quad link to none
                                    outputSources[j].SetExtSourceToNone();
                                }
                            }
                        }
                    }
                }
                // The 12G check runs first and the alpha rule second; both run only when the
                // gating condition above held.
                CheckHardware12GOutput(video, controller);
                //ext output could have selected for alpha
                if (input != null &&
                    input.FormatNo >= 0 &&
                    input.FormatNo < input.FormatNamesList.Count())
                {
                    var formatName = input.FormatNamesList[input.FormatNo];
                    // The name passed is the Input's Name, not the model's Name, so that is the
                    // name looked up in SDIChannelNames.
                    ClearExtOutputOnAlphaSelection(input.Name, formatName);
                }
            }
        }

        /// <summary>
        /// Applies the 12G rules for outputs on a 12G card. A "12G" source in 2160 with digit n
        /// clears other outputs whose names end in n+1, whatever the value of _numDeltacastInputs.
        /// For a plain source ending in 2 or 6, this output is set to none if a 12G source on n-1
        /// is in 2160. Inputs are searched when the pair is (2, 1) or (6, 5); other outputs are
        /// searched otherwise.
        /// </summary>
        private void CheckHardware12GOutput(bool video, ExternalOutputSourceController controller)
        {
            if (m_App.HasDeltacast12GCard)
            {
                var outputNum = controller.InputNum;
                var extSourceModel = controller.CurrentExternalSource as ExternalSourceModel;
                if (extSourceModel == null)
                {
                    return;
                }
                var input = video ? extSourceModel.CurrentVideoInput as Framework.UI.Video.External.Input : extSourceModel.CurrentAudioInput as Framework.UI.Video.External.Input;
                var outputSources = video ? m_App.ExtOutputVideoSourceControllerList : m_App.ExtOutputAudioSourceControllerList;
                var inputSources = video ? m_App.ExtInputVideoSourceControllerList : m_App.ExtInputAudioSourceControllerList;
                //currently only supports external channels
                if (input != null &&
                    input.Manufacturer == _CardBrand &&
                    extSourceModel.InputSourceType == InputSourceType.QuadLink &&
                    m_CardOutputChannelInfoList != null)
                {
                    if (extSourceModel.Name.Contains("12G"))
                    {
                        //NOTE: this is assuming the deltacast channel indexing scheme and that the quadlink channel is (n)
                        int quadlinkIdx;
                        // Example: "q001 - 12G" gives quadlinkIdx 1, so outputs ending in 2 are
                        // cleared once the format contains "2160".
                        if (int.TryParse(extSourceModel.Name.Substring(extSourceModel.Name.Length - 7, 1), out quadlinkIdx))
                        {
                            if (input.FormatNo >= 0 && input.FormatNo < input.FormatNamesList.Count() &&
                                input.FormatNamesList[input.FormatNo].Contains("2160"))
                            {
                                for (int j = 0; j < outputSources.Count; j++)
                                {
                                    if (j != outputNum)
                                    {
                                        var extOutput = outputSources[j].CurrentExternalSource as ExternalInputModel;
                                        if (extOutput != null &&
                                            extOutput.ExtInput.Manufacturer == _CardBrand &&
                                            int.TryParse(extOutput.Name.Substring(extOutput.Name.Length - 1, 1), out int val) &&
                                            val == quadlinkIdx + 1)
                                        {
                                            outputSources[j].SetExtSourceToNone();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        //check whether the source is quadlink channel 2 or 6, if so set the 12G input to none
                        //video can never be set to none, so this will never make a change for output q002 or q006 with video
                        int quadlinkIdx;
                        if (int.TryParse(extSourceModel.Name.Substring(extSourceModel.Name.Length - 1, 1), out quadlinkIdx))
                        {
                            if (quadlinkIdx == 2 || quadlinkIdx == 6)
                            {
                                // Example: with one Deltacast input, output channel 2 is checked
                                // against an input holding "q001 - 12G"; with five inputs, channel
                                // 6 is checked against "q005 - 12G".
                                if (quadlinkIdx == 2 && _numDeltacastInputs == 1 ||
                                    quadlinkIdx == 6 && _numDeltacastInputs == 5)
                                {
                                    // The input list is scanned; no self-skip is needed because
                                    // this controller is an output.
                                    for (int i = 0; i < inputSources.Count; i++)
                                    {
                                        var extOutput = inputSources[i].CurrentExternalSource as ExternalInputModel;
                                        if (extOutput != null &&
                                            extOutput.ExtInput.Manufacturer == _CardBrand &&
                                            extOutput.Name.Contains("12G"))
                                        {
                                            var out12G = video ? extOutput.CurrentVideoInput as Framework.UI.Video.External.Input : extOutput.CurrentAudioInput as Framework.UI.Video.External.Input;
                                            if (out12G != null && out12G.FormatNo >= 0 && out12G.FormatNo < out12G.FormatNamesList.Count() &&
                                                out12G.FormatNamesList[out12G.FormatNo].Contains("2160") &&
                                                int.TryParse(extOutput.Name.Substring(extOutput.Name.Length - 7, 1), out int val) &&
                                                val == quadlinkIdx - 1)
                                            {
                                                // This output is the one set to none, not the 12G
                                                // source.
                                                controller.SetExtSourceToNone();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // In the remaining cases the 12G source is looked for among
                                    // the other outputs, skipping this one by InputNum.
                                    for (int j = 0; j < outputSources.Count; j++)
                                    {
                                        if (j != outputNum)
                                        {
                                            var extOutput = outputSources[j].CurrentExternalSource as ExternalInputModel;
                                            if (extOutput != null && extOutput.ExtInput.Manufacturer == _CardBrand &&
                                                extOutput.Name.Contains("12G"))
                                            {
                                                var out12G = video ? extOutput.CurrentVideoInput as Framework.UI.Video.External.Input : extOutput.CurrentAudioInput as Framework.UI.Video.External.Input;
                                                if (out12G != null && out12G.FormatNo >= 0 && out12G.FormatNo < out12G.FormatNamesList.Count() &&
                                                    out12G.FormatNamesList[out12G.FormatNo].Contains("2160") &&
                                                    int.TryParse(extOutput.Name.Substring(extOutput.Name.Length - 7, 1), out int val) &&
                                                    val == quadlinkIdx - 1)
                                                {
                                                    controller.SetExtSourceToNone();
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Combo box handler that runs only for the product named by SELROTO_CONNECT_TETRA. It
        /// re-checks SDI violations only when the selection moves from one item to another, meaning
        /// both AddedItems and RemovedItems are non-empty, so an initial selection or a cleared
        /// selection does not trigger it. The controller checked is the one at ChannelNum.
        /// </summary>
        private void ExtInputVideoFormatComboChanged(object sender, SelectionChangedEventArgs e)
        {
            if(m_App.ProductName == SELROTO_CONNECT_TETRA)
            {
                if (e != null && e.AddedItems.Count > 0 && e.RemovedItems.Count > 0)
                {
                    CheckInputSDIViolations(m_App.ExtInputVideoSourceControllerList[ChannelNum]);
                }
            }
        }
    }
}
