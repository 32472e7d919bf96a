/*
 * Clears conflicting hardware routes when an external SDI input or output controller picks a
 * source on the card whose manufacturer equals _CardBrand, and keeps genlock settings. Input
 * selections go through OnExtInputHardwareSelection and then CheckHardware12GInput. Output
 * selections go through OnExtOutputHardwareSelection, then CheckHardware12GOutput, then
 * ClearExtOutputOnAlphaSelection. These handlers compare controller names with the card's
 * channel-info lists and blacken, silence or set to None any neighbour that shares a physical
 * channel. Channel numbers come from digits in the names: the last character for plain channels,
 * or the seventh character from the end for 12G names. The genlock properties push their values to
 * m_App.ExtOutputSettings and persist them in the session handler's GenlockSettings section, and
 * LoadGenlockSettings restores them through those same setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Components.UI.RemoteCapture;

namespace LorraVel
{
    public partial class MainWindow : RemoteCaptureWindow
    {
        /// <summary>
        /// Genlock on/off flag. The setter returns early on an equal value, so pushing to the
        /// output settings, persisting and notifying only happen on a real change.
        /// </summary>
        public bool GenlockEnabled
        {
            get
            {
                return _GenlockEnabled;
            }

            set
            {
                // Because of this early return, LoadGenlockSettings can assign the value it has
                // just read without the session attribute being written back again.
                if (_GenlockEnabled == value) return;
                // The field has to be stored first, because SetExtOutputGenlockSettings copies the
                // backing fields, not an argument, into the output settings.
                _GenlockEnabled = value;
                this.SetExtOutputGenlockSettings();
                // The value is persisted as bool.ToString text, True or False, under attribute
                // Enabled of section GenlockSettings. LoadGenlockSettings reads it back with
                // bool.Parse, which accepts that form.
                Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("Enabled", this.GenlockEnabled.ToString(), "GenlockSettings", true);
                // Notification is raised last, so listeners reading the property see the new value
                // with the output settings and session already updated.
                NotifyPropertyChanged("GenlockEnabled");
            }
        }

        /// <summary>
        /// Genlock offset as an unsigned 64-bit value. Its setter runs the same sequence as
        /// GenlockEnabled: check for a change, push to the output settings, persist, then notify.
        /// </summary>
        public ulong GenlockOffset
        {
            get
            {
                return _GenlockOffset;
            }

            set
            {
                if (_GenlockOffset == value) return;
                // Stored before the push, for the same reason as in GenlockEnabled:
                // SetExtOutputGenlockSettings reads the fields.
                _GenlockOffset = value;
                this.SetExtOutputGenlockSettings();
                // The offset is stored as decimal text under Offset in GenlockSettings.
                // LoadGenlockSettings converts it back with Convert.ToUInt64, but only while
                // genlock is enabled.
                Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("Offset", this.GenlockOffset.ToString(), "GenlockSettings", true);
                NotifyPropertyChanged("GenlockOffset");
            }
        }

        /// <summary>
        /// Title text for binding. It only raises change notification and touches neither hardware
        /// nor session.
        /// </summary>
        public string WindowTitle
        {
            get
            {
                return _WindowTitle;
            }

            set
            {
                // String == compares by value, so assigning an equal but different string instance
                // raises no notification.
                if (_WindowTitle == value) return;
                _WindowTitle = value;
                NotifyPropertyChanged("WindowTitle");
            }
        }

        /// <summary>
        /// This runs only with a 12G card and a format name containing 2160. It reads the channel
        /// digit from extInput and clears the channel just above it. With channel 1 and an input
        /// count of 1, or channel 5 and an input count of 5, matching outputs are set to None. In
        /// every other case, matching inputs are forced to black.
        /// </summary>
        private void ClearExtInput12gNeighbor(string extInput, string formatName)
        {
            // SDIUK-6433 : if 12G input card, clear its 1G neighbor
            if (!m_App.HasDeltacast12GCard)
            {
                // Without a 12G card nothing is cleared, whatever the format name.
                return;
            }

            // A null or empty format name skips all clearing.
            if (!String.IsNullOrEmpty(formatName))
            {
                // Only a format name containing the substring 2160 leads on. A name with only 1080
                // in it, for example, leaves every neighbour untouched.
                if (formatName.Contains("2160"))
                {
                    // The channel digit is the seventh character from the end of extInput, so
                    // extInput must be at least seven characters long. A non-digit at that spot
                    // makes TryParse fail, and nothing is cleared.
                    string channel = extInput.Substring(extInput.Length - 7, 1);
                    int channelIdx;
                    if (int.TryParse(channel, out channelIdx))
                    {
                        // The clearing is handed to BeginInvokeIfNecessary as a delegate, so it
                        // may run after this method returns. channelIdx is captured by the
                        // closure, and the controller lists are read only when the delegate runs.
                        Framework.UI.NetUtilities.BeginInvokeIfNecessary(() => {

                            // SDIUK-5356: Single link Route A is on 2Link input. Route B 2160p output must not be sent to the input.
                            // DualDeltacastChannels = EXTERNAL_VIDEO_INPUTS - EXTERNAL_VIDEO_OUTPUTS

                            if ((channelIdx == 1) && (_numDeltacastInputs == 1) || (channelIdx == 5) && (_numDeltacastInputs == 5))
                            {
                                // Inputs channels 1 to 4 not used, clear any 2160p outputs    
                                for (int i = 0; i < m_App.ExtOutputVideoSourceControllerList.Count; i++)
                                {
                                    // Only channel 1 with an input count of 1, or channel 5 with
                                    // an input count of 5, clears outputs here, as in
                                    // CheckHardware12GInput.
                                    Components.UI.Ext.ExternalInputModel outputController = m_App.ExtOutputVideoSourceControllerList[i].CurrentExternalSource as Components.UI.Ext.ExternalInputModel;
                                    // The test above reads as (channel 1 and count 1) or (channel
                                    // 5 and count 5), because && binds tighter than ||. So channel
                                    // 1 with a count of 5 takes the input branch instead. Output
                                    // entries whose source is not an ExternalInputModel are
                                    // skipped.
                                    if (outputController != null)
                                    {
                                        // Entries from another manufacturer, and entries whose
                                        // name contains 12G, are left alone, so only plain
                                        // channels are candidates.
                                        if ((outputController.ExtInput.Manufacturer == _CardBrand) && !outputController.Name.Contains("12G"))        // SDIUK-5932: exclude 12G neighbours
                                        {
                                            // For these plain names the channel number is the last
                                            // character. Channel 1 matches an output whose name
                                            // ends in 2, and channel 5 one ending in 6.
                                            string outputChannel = outputController.Name.Substring(outputController.Name.Length - 1, 1);
                                            int outputChannelIdx;
                                            if (int.TryParse(outputChannel, out outputChannelIdx))
                                            {
                                                if (outputChannelIdx == (channelIdx + 1))
                                                {
                                                    // Clear output at this index
                                                    m_App.ExtOutputVideoSourceControllerList[i].SetExtSourceToNone();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // No position is skipped here, unlike in the selection handlers.
                                // The manufacturer, 12G and digit tests alone decide which inputs
                                // are forced to black.
                                for (int i = 0; i < m_App.ExtInputVideoSourceControllerList.Count; i++)
                                {
                                    Components.UI.Ext.ExternalInputModel controller = m_App.ExtInputVideoSourceControllerList[i].CurrentExternalSource as Components.UI.Ext.ExternalInputModel;
                                    if (controller != null)
                                    {
                                        if ((controller.ExtInput.Manufacturer == _CardBrand) && !controller.Name.Contains("12G"))        // SDIUK-5932: exclude 12G neighbours
                                        {
                                            // The input branch uses the same last-character rule.
                                            // Channel 3 with a count of 1, for example, forces
                                            // black on an input whose name ends in 4.
                                            string neighbourChannel = controller.Name.Substring(controller.Name.Length - 1, 1);
                                            int neighbourChannelIdx;
                                            if (int.TryParse(neighbourChannel, out neighbourChannelIdx))
                                            {
                                                if (neighbourChannelIdx == (channelIdx + 1))
                                                {
                                                    // Clear neighbour at this index
                                                    m_App.ExtInputVideoSourceControllerList[i].ForceSetToBlack();
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        });
                    }
                }
            }
        }

        /// <summary>
        /// Runs after an input controller picks a source, for video or audio according to the flag.
        /// A Quadlink channel and the SDI channels listed with it in m_CardInputChannelInfoList
        /// exclude one another, so other controllers holding the counterpart are cleared: video to
        /// black, audio to silence. After that, CheckHardware12GInput applies the 12G rules.
        /// </summary>
        private void OnExtInputHardwareSelection(bool video, Components.UI.Ext.ExternalInputSourceController controller)
        {
            // SwitcherIn is compared with positions in controllerList below. It must equal this
            // controller's index in that list for the controller to skip itself.
            int index = controller.SwitcherIn;
            Components.UI.Ext.ExternalSourceModel model = controller.CurrentExternalSource as Components.UI.Ext.ExternalSourceModel;
            // A source that is not an ExternalSourceModel ends the method with no clearing and no
            // 12G check.
            if (model == null)
            {
                return;
            }

            // The flag picks both the model's video or audio input and the matching controller
            // list, so a video selection never touches audio controllers, and the reverse.
            Framework.UI.Video.External.Input extInput = video ? (model.CurrentVideoInput as Framework.UI.Video.External.Input) : (model.CurrentAudioInput as Framework.UI.Video.External.Input);

            List<Components.UI.Ext.ExternalInputSourceController> controllerList = video ? m_App.ExtInputVideoSourceControllerList : m_App.ExtInputAudioSourceControllerList;
            // A missing input, another manufacturer, a non-SDI source or a null channel-info list
            // each end the method without clearing and without the 12G check.
            if (extInput != null)
            {
                if (extInput.Manufacturer == _CardBrand)		    // Inferior to check SDI hardware tag see .log for details, but does not appear to be in use by LorraVel Framework
                {
                    if (model.InputSourceType == Components.UI.Ext.InputSourceType.SDI)
                    {
                        if (m_CardInputChannelInfoList != null)
                        {
                            // Every channel-info entry is visited, and a match does not stop the
                            // loop, so one selection can clear neighbours named in several
                            // entries.
                            for (int i = 0; i < m_CardInputChannelInfoList.Count; i++)
                            {
                                // Quadlink case: the chosen name contains Quadlink and equals this
                                // entry's Quadlink name. Every other controller now showing one of
                                // the entry's SDI channel names is cleared.
                                if (model.Name.Contains("Quadlink") && m_CardInputChannelInfoList[i].QuadlinkChannelName == model.Name)
                                {
                                    if (m_CardInputChannelInfoList[i].SDIChannelNames == null)
                                    {
                                        // This return leaves the whole method. Later entries and
                                        // CheckHardware12GInput are skipped when a matched
                                        // Quadlink entry has no SDI names.
                                        return;
                                    }

                                    for (int j = 0; j < controllerList.Count; j++)
                                    {
                                        // The chosen controller is skipped by its SwitcherIn
                                        // position, so it never clears itself.
                                        if (j != index)
                                        {
                                            Components.UI.Ext.ExternalInputModel nextController = controllerList[j].CurrentExternalSource as Components.UI.Ext.ExternalInputModel;
                                            // Only controllers whose source is an
                                            // ExternalInputModel from the same manufacturer can be
                                            // cleared. Other sources stay as they are.
                                            if ((nextController != null) && (nextController.ExtInput.Manufacturer == _CardBrand))
                                            {
                                                if (m_CardInputChannelInfoList[i].SDIChannelNames.Contains(nextController.Name))
                                                {
                                                    // set neighbor channel controller to black (or silence)
                                                    if (video)
                                                    {
                                                        controllerList[j].ForceSetToBlack();
                                                    }
                                                    else
                                                    {
                                                        controllerList[j].ForceSetToSilence(true);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                                else if (model.Name.Contains("SDI") && (m_CardInputChannelInfoList[i].SDIChannelNames != null) && m_CardInputChannelInfoList[i].SDIChannelNames.Contains(model.Name))
                                {
                                    // Reverse case, reached when the chosen name contains SDI and
                                    // is listed in this entry's SDI names. A null Quadlink name
                                    // returns from the whole method and skips
                                    // CheckHardware12GInput as well.
                                    if (m_CardInputChannelInfoList[i].QuadlinkChannelName == null)
                                    {
                                        return;
                                    }

                                    for (int j = 0; j < controllerList.Count; j++)
                                    {
                                        if (j != index)
                                        {
                                            Components.UI.Ext.ExternalInputModel nextController = controllerList[j].CurrentExternalSource as Components.UI.Ext.ExternalInputModel;
                                            if ((nextController != null) && (nextController.ExtInput.Manufacturer == _CardBrand))
                                            {
                                                // An exact name match against the Quadlink name.
                                                // Choosing one of an entry's SDI channels clears
                                                // whichever other controller holds that entry's
                                                // Quadlink channel, while the entry's other SDI
                                                // channels stay.
                                                if (nextController.Name == m_CardInputChannelInfoList[i].QuadlinkChannelName)
                                                {
                                                    // set neighbor channel controller to black (or silence)
                                                    if (video)
                                                    {
                                                        controllerList[j].ForceSetToBlack();
                                                    }
                                                    else
                                                    {
                                                        controllerList[j].ForceSetToSilence(true);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Reached only for SDI sources of the card brand when no early return
                        // fired, so the 12G rules always run after the Quadlink and SDI clearing.
                        CheckHardware12GInput(video, controller);
                    }
                }
            }
        }

        // SDIUK-5356: 12G
        private void CheckHardware12GInput(bool video, Components.UI.Ext.ExternalInputSourceController controller)
        {                      
            // Without a 12G card nothing changes. The model, input, manufacturer, SDI and
            // channel-info checks repeat those of OnExtInputHardwareSelection because this method
            // reads its own values from the controller.
            if (!m_App.HasDeltacast12GCard)
            {
                return;
            }

            // Position of the chosen controller, used to skip it in the input-list scan.
            int index = controller.SwitcherIn;
            Components.UI.Ext.ExternalSourceModel model = controller.CurrentExternalSource as Components.UI.Ext.ExternalSourceModel;
            if (model == null)
            {
                return;
            }

            Framework.UI.Video.External.Input extInput = video ? (model.CurrentVideoInput as Framework.UI.Video.External.Input) : (model.CurrentAudioInput as Framework.UI.Video.External.Input);

            List<Components.UI.Ext.ExternalInputSourceController> controllerList = video ? m_App.ExtInputVideoSourceControllerList : m_App.ExtInputAudioSourceControllerList;
            if (extInput != null)
            {
                if (extInput.Manufacturer == _CardBrand)		    // Inferior to check SDI hardware tag see .log for details, but does not appear to be in use by LorraVel Framework
                {
                    if (model.InputSourceType == Components.UI.Ext.InputSourceType.SDI)
                    {
                        if (m_CardInputChannelInfoList != null)
                        {
                            // Two cases follow. Either the chosen source is itself a 12G channel,
                            // or it is a plain channel that may sit next to a 12G channel running
                            // 2160.
                            if (model.Name.Contains("12G"))
                            {
                                // 12G names carry their channel digit seven characters from the
                                // end, not at the end, so the name must be at least seven
                                // characters long.
                                string channel = model.Name.Substring(model.Name.Length - 7, 1);
                                int channelIdx;
                                if (int.TryParse(channel, out channelIdx))
                                {
                                    // An unset or out-of-range FormatNo skips the 2160 step.
                                    if (extInput.FormatNo >= 0 && extInput.FormatNo < extInput.FormatNamesList.Count() && extInput.FormatNamesList[extInput.FormatNo].Contains("2160"))
                                    {
                                        // SDIUK-5356: Single link Route A is on 2Link input. Route B 2160p output must not be sent to the input.
                                        // DualDeltacastChannels = EXTERNAL_VIDEO_INPUTS - EXTERNAL_VIDEO_OUTPUTS
                                       
                                        if ((channelIdx == 1) && (_numDeltacastInputs == 1) || (channelIdx == 5) && (_numDeltacastInputs == 5)) 
                                        {
                                            // Inputs channels 1 to 4 not used, clear any 2160p outputs    

                                            List<Components.UI.Ext.ExternalOutputSourceController> outControllerList = video ? m_App.ExtOutputVideoSourceControllerList : m_App.ExtOutputAudioSourceControllerList;
                                            // Output branch, taken for channel 1 with an input
                                            // count of 1 or channel 5 with a count of 5. Outputs
                                            // from the video or audio list, chosen by the flag,
                                            // whose name ends in channelIdx + 1 are set to None.
                                            // Unlike in ClearExtInput12gNeighbor, names containing
                                            // 12G are not excluded here.
                                            for (int i = 0; i < outControllerList.Count; i++)
                                            {
                                                Components.UI.Ext.ExternalInputModel outputController = outControllerList[i].CurrentExternalSource as Components.UI.Ext.ExternalInputModel;
                                                if (outputController != null)
                                                {
                                                    if (outputController.ExtInput.Manufacturer == _CardBrand)
                                                    {
                                                        // The last character is the output's channel. A 12G
                                                        // input on channel 5 with a count of 5, for example,
                                                        // clears outputs whose name ends in 6.
                                                        string neighbourChannel = outputController.Name.Substring(outputController.Name.Length - 1, 1);
                                                        int neighbourChannelIdx;
                                                        if (int.TryParse(neighbourChannel, out neighbourChannelIdx))
                                                        {
                                                            if (neighbourChannelIdx == (channelIdx + 1))
                                                            {
                                                                // Clear neighbour at this index
                                                                outControllerList[i].SetExtSourceToNone();
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Input branch for every other channel and count.
                                            // Other inputs whose name ends in channelIdx + 1 get
                                            // black for video or silence for audio. Channel 1 with
                                            // a count of 3, for example, clears an input ending in
                                            // 2.
                                            for (int i = 0; i < controllerList.Count; i++)
                                            {
                                                if (i != index)
                                                {
                                                    Components.UI.Ext.ExternalInputModel inputController = controllerList[i].CurrentExternalSource as Components.UI.Ext.ExternalInputModel;
                                                    if (inputController != null)
                                                    {
                                                        if (inputController.ExtInput.Manufacturer == _CardBrand)
                                                        {
                                                            string neighbourChannel = inputController.Name.Substring(inputController.Name.Length - 1, 1);
                                                            int neighbourChannelIdx;
                                                            if (int.TryParse(neighbourChannel, out neighbourChannelIdx))
                                                            {
                                                                if (neighbourChannelIdx == (channelIdx + 1))
                                                                {
                                                                    // Clear neighbour at this index
                                                                    if (video)
                                                                    {
                                                                        controllerList[i].ForceSetToBlack();
                                                                    }
                                                                    else
                                                                    {
                                                                        controllerList[i].ForceSetToSilence(true);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Returns once a 2160 format has been handled. Any other
                                        // format, or an unparsable digit, falls through and
                                        // changes nothing.
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                // Plain channel case: the last character is the digit. Only 2 and
                                // 6 are checked, the channels directly after the 12G digits 1 and
                                // 5.
                                int channelIdx;
                                if (int.TryParse(model.Name.Substring(model.Name.Length - 1, 1), out channelIdx))
                                {
                                    if ((channelIdx == 2) || (channelIdx == 6)) 
                                    {
                                        // 12G 2160p channels, do not allow select 1080p (Route A) to share a route with this one (Route B)
                                        for (int i = 0; i < controllerList.Count; i++)
                                        {
                                            // The chosen controller is skipped. Every other input
                                            // whose source is a 12G channel of the same
                                            // manufacturer is examined.
                                            if (i != index)
                                            {
                                                Components.UI.Ext.ExternalInputModel inputController = controllerList[i].CurrentExternalSource as Components.UI.Ext.ExternalInputModel;
                                                if (inputController != null)
                                                {
                                                    if (inputController.ExtInput.Manufacturer == _CardBrand)
                                                    {
                                                        if (inputController.Name.Contains("12G"))
                                                        {
                                                            // Reads the other controller's own video or audio
                                                            // input, according to the flag, to learn its current
                                                            // format.
                                                            Framework.UI.Video.External.Input inputExt = video ? (inputController.CurrentVideoInput as Framework.UI.Video.External.Input) : (inputController.CurrentAudioInput as Framework.UI.Video.External.Input);
                                                            if (inputExt != null)
                                                            {
                                                                // An unset or out-of-range FormatNo of the other
                                                                // controller counts as no 2160 format.
                                                                if (inputExt.FormatNo >= 0 && inputExt.FormatNo < inputExt.FormatNamesList.Count() && inputExt.FormatNamesList[inputExt.FormatNo].Contains("2160"))
                                                                {
                                                                    // If that 12G controller runs a 2160 format and its
                                                                    // digit is channelIdx - 1 (1 for channel 2, 5 for
                                                                    // channel 6), the newly chosen controller is cleared
                                                                    // and the 12G selection stays.
                                                                    string neighbourChannel = inputController.Name.Substring(inputController.Name.Length - 7, 1);
                                                                    int neighbourChannelIdx;
                                                                    if (int.TryParse(neighbourChannel, out neighbourChannelIdx))
                                                                    {
                                                                        if (neighbourChannelIdx == (channelIdx - 1))
                                                                        {
                                                                            // Clear neighbour at this index
                                                                            if (video)
                                                                            {
                                                                                // This acts on the controller passed in, not on the
                                                                                // list entry, so several matches call it again on
                                                                                // the same controller.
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
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Output counterpart of OnExtInputHardwareSelection. It applies the same Quadlink and SDI
        /// exclusion over m_CardOutputChannelInfoList, but conflicting outputs are set to None for
        /// both video and audio. After that it runs CheckHardware12GOutput and, when the format
        /// index is valid, passes the input name and format text to ClearExtOutputOnAlphaSelection.
        /// </summary>
        private void OnExtOutputHardwareSelection(bool video, Components.UI.Ext.ExternalOutputSourceController controller)
        {
            // InputNum plays the part SwitcherIn plays for inputs. It must equal the controller's
            // position in controllerList for the self-skip below to work.
            int index = controller.InputNum;
            Components.UI.Ext.ExternalSourceModel model = controller.CurrentExternalSource as Components.UI.Ext.ExternalSourceModel;  
            if (model == null)
            {
                return;
            }

            Framework.UI.Video.External.Input extInput = video ? (model.CurrentVideoInput as Framework.UI.Video.External.Input) : (model.CurrentAudioInput as Framework.UI.Video.External.Input);
            
            // The output list matches the media type chosen by the flag, so video and audio
            // outputs are handled separately.
            List<Components.UI.Ext.ExternalOutputSourceController> controllerList = video ? m_App.ExtOutputVideoSourceControllerList : m_App.ExtOutputAudioSourceControllerList;
            if (extInput != null)
            {
                // When any of these checks fails, the method ends with no clearing, no 12G check
                // and no alpha step.
                if (extInput.Manufacturer == _CardBrand)		// Inferior to check SDI hardware tag see .log for details, but does not appear to be in use by LorraVel Framework
                {
                    if (model.InputSourceType == Components.UI.Ext.InputSourceType.SDI)
                    {
                        if (m_CardOutputChannelInfoList != null)
                        {
                            // All entries are visited, and a match does not end the loop.
                            for (int i = 0; i < m_CardOutputChannelInfoList.Count; i++)
                            {
                                if (model.Name.Contains("Quadlink") && m_CardOutputChannelInfoList[i].QuadlinkChannelName == model.Name)
                                {
                                    // SDIUK-5191: 
                                    if (m_CardOutputChannelInfoList[i].SDIChannelNames == null)
                                    {
                                        // A matched Quadlink entry with no SDI names returns from
                                        // the whole method, so CheckHardware12GOutput and the
                                        // alpha step are skipped too.
                                        return;
                                    }

                                    for (int j = 0; j < controllerList.Count; j++)
                                    {
                                        if (j != index)
                                        {
                                            Components.UI.Ext.ExternalInputModel nextController = controllerList[j].CurrentExternalSource as Components.UI.Ext.ExternalInputModel;
                                            // Outputs whose source is not an ExternalInputModel,
                                            // or that come from another manufacturer, are never
                                            // cleared.
                                            if (nextController != null)
                                            {
                                                if (nextController.ExtInput.Manufacturer == _CardBrand)
                                                {
                                                    if (m_CardOutputChannelInfoList[i].SDIChannelNames.Contains(nextController.Name))
                                                    {
                                                        // set neighbour channel controller to None
                                                        controllerList[j].SetExtSourceToNone();
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                                else if (model.Name.Contains("SDI") && (m_CardOutputChannelInfoList[i].SDIChannelNames != null) && m_CardOutputChannelInfoList[i].SDIChannelNames.Contains(model.Name))
                                {
                                    // A chosen SDI output listed in this entry returns early when
                                    // the entry has no Quadlink name. Otherwise the one other
                                    // output holding the Quadlink name is set to None.
                                    if (m_CardOutputChannelInfoList[i].QuadlinkChannelName == null)
                                    {
                                        return;
                                    }

                                    for (int j = 0; j < controllerList.Count; j++)
                                    {
                                        if (j != index)
                                        {
                                            Components.UI.Ext.ExternalInputModel nextController = controllerList[j].CurrentExternalSource as Components.UI.Ext.ExternalInputModel;
                                            if (nextController != null)
                                            {
                                                if (nextController.ExtInput.Manufacturer == _CardBrand)
                                                {
                                                    if (nextController.Name == m_CardOutputChannelInfoList[i].QuadlinkChannelName)
                                                    {
                                                        // set neighbour channel controller to None
                                                        controllerList[j].SetExtSourceToNone();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Runs before the alpha step, so outputs it sets to None are already
                        // cleared when ClearExtOutputOnAlphaSelection runs. Its own early returns
                        // only leave CheckHardware12GOutput and do not stop the alpha step.
                        CheckHardware12GOutput(video, controller);
                        
                        // SDIUK-6405: clear alpha input if primary output set to non-HD

                        if (extInput != null && extInput.FormatNo >= 0 && extInput.FormatNo < extInput.FormatNamesList.Count())
                        {
                            // Format text is looked up only when FormatNo indexes FormatNamesList.
                            // FormatNo 0 with a two-entry list passes the first name, while
                            // FormatNo -1 skips the alpha step.
                            string outFormat = extInput.FormatNamesList[extInput.FormatNo];
                            ClearExtOutputOnAlphaSelection(extInput.Name, outFormat);
                        }				 
                    }
                }
            }
        }

        // SDIUK-5356: 12G
        private void CheckHardware12GOutput(bool video, Components.UI.Ext.ExternalOutputSourceController controller)
        {
            // Without a 12G card nothing changes. The method reads both the output and the input
            // list for the chosen media type, because plain output channels 2 and 6 are checked
            // against 12G inputs or 12G outputs, depending on the input count.
            if (!m_App.HasDeltacast12GCard)
            {
                return;
            }

            // Position of the chosen controller in the output list, used to skip it in output
            // scans only.
            int index = controller.InputNum;
            Components.UI.Ext.ExternalSourceModel model = controller.CurrentExternalSource as Components.UI.Ext.ExternalSourceModel;
            if (model == null)
            {
                return;
            }

            Framework.UI.Video.External.Input extInput = video ? (model.CurrentVideoInput as Framework.UI.Video.External.Input) : (model.CurrentAudioInput as Framework.UI.Video.External.Input);

            List<Components.UI.Ext.ExternalOutputSourceController> controllerList = video ? m_App.ExtOutputVideoSourceControllerList : m_App.ExtOutputAudioSourceControllerList;
            List<Components.UI.Ext.ExternalInputSourceController> inputControllerList = video ? m_App.ExtInputVideoSourceControllerList : m_App.ExtInputAudioSourceControllerList;
            if (extInput != null)
            {
                if (extInput.Manufacturer == _CardBrand)		    // Inferior to check SDI hardware tag see .log for details, but does not appear to be in use by LorraVel Framework
                {
                    if (model.InputSourceType == Components.UI.Ext.InputSourceType.SDI)
                    {
                        if (m_CardOutputChannelInfoList != null)
                        {
                            // The method splits into a 12G output case and a plain output case, as
                            // on the input side.
                            if (model.Name.Contains("12G"))
                            {
                                // 12G names carry their digit seven characters from the end, so
                                // the name must be at least seven characters long.
                                string channel = model.Name.Substring(model.Name.Length - 7, 1);
                                int channelIdx;
                                if (int.TryParse(channel, out channelIdx))
                                {
                                    // FormatNo is range-checked here, because this method runs
                                    // before the range check in OnExtOutputHardwareSelection. An
                                    // out-of-range value skips the 2160 step.
                                    if (extInput.FormatNo >= 0 && extInput.FormatNo < extInput.FormatNamesList.Count() && extInput.FormatNamesList[extInput.FormatNo].Contains("2160"))
                                    {
                                        // Deltacast does not have ref timing capacity for 2 x 2160p outputs CODEC-7
                                        // This setting thus causes GalvavikWall to restart with "invalid HW configuration (DELTACAST_CARD_INVALID_REF)"
                                        // SDIUK-5356: Single link Route A is on 2Link input. Route B 2160p output must not be sent to the input.
                                        // Output set to left of input column and up to DELTACAST_CHANNELS = EXTERNAL_VIDEO_INPUTS

                                        for (int i = 0; i < controllerList.Count; i++)
                                        {
                                            // For a 2160 format, every other output whose name
                                            // ends in channelIdx + 1 is set to None, with no
                                            // input-count condition. A 12G output on channel 1,
                                            // for example, clears an output ending in 2.
                                            if (i != index)
                                            {
                                                Components.UI.Ext.ExternalInputModel outputController = controllerList[i].CurrentExternalSource as Components.UI.Ext.ExternalInputModel;
                                                if (outputController != null)
                                                {
                                                    if (outputController.ExtInput.Manufacturer == _CardBrand)
                                                    {
                                                        string neighbourChannel = outputController.Name.Substring(outputController.Name.Length - 1, 1);
                                                        int neighbourChannelIdx;
                                                        if (int.TryParse(neighbourChannel, out neighbourChannelIdx))
                                                        {
                                                            if (neighbourChannelIdx == (channelIdx + 1))
                                                            {
                                                                // Clear neighbour at this index
                                                                controllerList[i].SetExtSourceToNone();
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Returns after the 2160 case. Other formats change
                                        // nothing.
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                // Plain output: the last character is the digit, and only 2 and 6
                                // are checked.
                                int channelIdx;
                                if (int.TryParse(model.Name.Substring(model.Name.Length - 1, 1), out channelIdx))
                                {
                                    if ((channelIdx == 2) || (channelIdx == 6))
                                    {
                                        // 12G 2160p channels, do not allow select 1080p (Route A) to share a route with this one (Route B)
                                        // SDIUK-5356: Single link Route A is on 2Link input. Route B 2160p output must not be sent to the input.
                                        // DualDeltacastChannels is set to GlobalConfig.EXTERNAL_VIDEO_INPUTS - GlobalConfig.EXTERNAL_VIDEO_OUTPUTS

                                        if ((channelIdx == 2) && (_numDeltacastInputs == 1) || (channelIdx == 6) && (_numDeltacastInputs == 5))   
                                        {
                                            // Inputs channels 1 to 4 not used, clear any 2160p outputs 
                                            for (int i = 0; i < inputControllerList.Count; i++)
                                            {
                                                // Taken for channel 2 with an input count of 1 or
                                                // channel 6 with a count of 5. Every input is
                                                // scanned with no self-skip, because index is an
                                                // output position. A 12G input of the brand that
                                                // runs 2160 with digit channelIdx - 1 sends this
                                                // output to None.
                                                Components.UI.Ext.ExternalInputModel inputController = inputControllerList[i].CurrentExternalSource as Components.UI.Ext.ExternalInputModel;
                                                if (inputController != null)
                                                {
                                                    if (inputController.ExtInput.Manufacturer == _CardBrand)
                                                    {
                                                        if (inputController.Name.Contains("12G"))
                                                        {
                                                            // The input's own video or audio side is read,
                                                            // according to the flag, so its format is the one
                                                            // that matters for this media type.
                                                            Framework.UI.Video.External.Input extInput2 = video ? (inputController.CurrentVideoInput as Framework.UI.Video.External.Input) : (inputController.CurrentAudioInput as Framework.UI.Video.External.Input);
                                                            if (extInput2 != null)
                                                            {
                                                                if (extInput2.FormatNo >= 0 && extInput2.FormatNo < extInput2.FormatNamesList.Count() && extInput2.FormatNamesList[extInput2.FormatNo].Contains("2160"))
                                                                {
                                                                    string neighbourChannel = inputController.Name.Substring(inputController.Name.Length - 7, 1);
                                                                    int neighbourChannelIdx;
                                                                    if (int.TryParse(neighbourChannel, out neighbourChannelIdx))
                                                                    {
                                                                        if (neighbourChannelIdx == (channelIdx - 1))
                                                                        {
                                                                            // Clear neighbour at this index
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
                                        else 
                                        {
                                            // Any other channel and count combination, such as
                                            // channel 2 with a count of 5, checks the other
                                            // outputs instead. A 12G output in a 2160 format whose
                                            // digit is channelIdx - 1 sets the chosen output to
                                            // None.
                                            for (int i = 0; i < controllerList.Count; i++)
                                            {
                                                if (i != index)
                                                {
                                                    Components.UI.Ext.ExternalInputModel outputController = controllerList[i].CurrentExternalSource as Components.UI.Ext.ExternalInputModel;
                                                    if (outputController != null)
                                                    {
                                                        if (outputController.ExtInput.Manufacturer == _CardBrand)
                                                        {
                                                            if (outputController.Name.Contains("12G"))
                                                            {
                                                                Framework.UI.Video.External.Input extInput2 = video ? (outputController.CurrentVideoInput as Framework.UI.Video.External.Input) : (outputController.CurrentAudioInput as Framework.UI.Video.External.Input);
                                                                if (extInput2 != null)
                                                                {
                                                                    if (extInput2.FormatNo >= 0 && extInput2.FormatNo < extInput2.FormatNamesList.Count() && extInput2.FormatNamesList[extInput2.FormatNo].Contains("2160"))
                                                                    {
                                                                        string neighbourChannel = outputController.Name.Substring(outputController.Name.Length - 7, 1);
                                                                        int neighbourChannelIdx;
                                                                        if (int.TryParse(neighbourChannel, out neighbourChannelIdx))
                                                                        {
                                                                            if (neighbourChannelIdx == (channelIdx - 1))
                                                                            {
                                                                                // Clear neighbour at this index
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
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restores genlock state from the session's GenlockSettings section and subscribes to
        /// genlock type events. Values are assigned through the properties, so the push and persist
        /// steps of their setters run whenever a value changes.
        /// </summary>
        private void LoadGenlockSettings()
        {
            string enabled = Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute("Enabled", "GenlockSettings");
            // A missing or empty Enabled attribute keeps the current value. A present one must
            // parse as a bool: True or False in any case, otherwise bool.Parse throws
            // FormatException.
            if(!String.IsNullOrEmpty(enabled))
            {
                GenlockEnabled = bool.Parse(enabled);
            }
            // When genlock ends up disabled, the offset is not read and no handlers are attached,
            // so GenlockOffset keeps its current value.
            if(!GenlockEnabled)
            {
                return;
            }

            string val = Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute("Offset", "GenlockSettings");
            if (!String.IsNullOrEmpty(val))
            {
                // Convert.ToUInt64 throws for text that is negative, not a number, or above
                // ulong.MaxValue. An empty attribute keeps the current offset.
                GenlockOffset = Convert.ToUInt64(val);
            }

            // Each call adds the handlers again, so calling this method more than once while
            // enabled attaches each handler more than once.
            if (m_App.ExtOutputSettings != null && m_App.ExtOutputSettings.GenlockType != null)
            {    
                m_App.ExtOutputSettings.GenlockType.GenlockStatusChanged += OnGenlockTypeGenlockStatusChanged;
            }
            if (m_App.ExtOutputSettings != null && m_App.ExtOutputSettings.GenlockType != null)
            {    
                // The timeout event is hooked to OnGenlockTypeGenlockWaitChanged under the same
                // null checks, and only while genlock is enabled.
                m_App.ExtOutputSettings.GenlockType.GenlockTimoutChanged += OnGenlockTypeGenlockWaitChanged;
            }
        }

        /// <summary>
        /// Copies the two backing fields into m_App.ExtOutputSettings.GenlockType. A null
        /// ExtOutputSettings makes this a no-op. GenlockType has no null check of its own here, so
        /// it must be set whenever ExtOutputSettings is.
        /// </summary>
        private void SetExtOutputGenlockSettings()
        {
            if (m_App.ExtOutputSettings != null)
            {
                m_App.ExtOutputSettings.GenlockType.GenlockEnabled = this._GenlockEnabled;
                m_App.ExtOutputSettings.GenlockType.GenlockOffset = this._GenlockOffset;
            }
        }

        /// <summary>
        /// Build mark text for binding. Like WindowTitle, it only raises change notification when
        /// the value changes.
        /// </summary>
        public string BuildMark
        {
            get
            {
                return _BuildMark;
            }

            set
            {
                if (_BuildMark == value) return;
                _BuildMark = value;
                NotifyPropertyChanged("BuildMark");
            }
        }
    }
}
