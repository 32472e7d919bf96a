/*
 * Turns each output row's chosen source and signal format into an `<output>` XML element and sends
 * it to the switcher. It also pushes genlock card positions to the session and to the external
 * output settings. ConfigureOutput resolves a source string, may swap in a programmable input
 * column through ApplyProgrammableOutput, and works out resolution and aspect. It then hands these
 * to ConfigVideoOutput, which either stores the element in the shared batch dictionaries under
 * `_batchConfigLock` or sends it at once through SendXML. For outputs that start a four-output
 * group, ConfigureOutput also disables or reconfigures the following rows, depending on whether
 * the signal is UHD.
 */
using Framework.UI.Localization;
using Framework.UI.Video.External;
using Components.UI.AudioMixer;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.IsoMonitors;
using Components.UI.LiveStory;
using Components.UI.Macros;
using Components.UI.Publishing;
using Components.UI.Services.Interfaces;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Components.UI.StreamUpdate;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.WebBrowser;
using Framework.UI;
using FrameWork.Communication3.CLR;
using static Modules.UI.ProgrammableSimInput;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Xml.Linq;
using ToolTip = System.Windows.Controls.ToolTip;
using Buffer = System.Buffer;

namespace Modules.UI
{
    public partial class OutputConfigPanel : Window, INotifyPropertyChanged, IOutputConfigPanel
    {
        private void ConfigureOutput(OutputConfig.OutputConfigRow row)
        {
			// Rows with no output number, disabled rows, or a switcher that is not yet loaded are
			// left untouched, so nothing is sent and no events are raised.
			if (row?.OutputIndex == null || !_switcherLoaded || row.IsDisabled)
                return;
            var source = GetVideoSource(row);

            // The program output string is kept whenever no bus or column source can be resolved.
            var sourceString = PROGRAM_OUTPUT_STRING; // default
            if (source != null && source.Bus != null)
            {
                // The bus branch maps special buses to layout strings: "clean", the program
                // string, the ME preview and follow strings, or the web follow string. Any other
                // bus uses its switcher XML name.
                if (source.Clean)
                {
                    sourceString = "clean";
                }
                else if (source.Bus.Row == Components.UI.Switcher.Rows.Program)
                {
                    if (SupportsProgrammableInputs)
                    {
                        // With programmable inputs, a program bus whose keyers are all off is sent
                        // as the clean feed. Otherwise the program string is sent, and the base
                        // defaults to the program string.
                        if (row.IsPVKeyersAllOff)
                        {
                            sourceString = "clean";
                        }
                        else
                        {
                            sourceString = PROGRAM_OUTPUT_STRING;
                        }

                        if (String.IsNullOrEmpty(row.PVBase))
                        {
                            row.PVBase = PROGRAM_OUTPUT_STRING;
                        }
                    }
                    else
                    {
                        sourceString = PROGRAM_OUTPUT_STRING;
                    }


				}
                else if (source.InternalName == "me_preview")
                {
                    sourceString = IsoMonitorLayout.MePreviewBusString;
                }
                else if (source.InternalName == "me_program")
                {
                    sourceString = IsoMonitorLayout.MeFollowBusString;
                }
                else if (source.InternalName == "web_follow")
                {
                    sourceString = IsoMonitorLayout.WebFollowBusString;
                }
				else
                {
                    sourceString = source.Bus.SwitcherXmlName;
                }
            }
            else if (source != null && source.Column != null)
            {
                Column col = source.Column;

                sourceString = col.SwitcherModuleId;
                if (col.Type == ColumnType.Video)
                {
                    if (SupportsProgrammableInputs)
                    {
                        // MEClean is first brought in line with the keyer state. When it has to
                        // flip, the method returns without configuring anything in this call.
                        if (row.IsPVKeyersAllOff && !row.MEClean)
                        {
                            row.MEClean = true;
							return;
                        }

                        if (!row.IsPVKeyersAllOff && row.MEClean)
                        {
                            row.MEClean = false;
                            return;
                        }

                        if (String.IsNullOrEmpty(row.PVBase))
                        {
                            row.PVBase = sourceString;
                        }
                    }

                    if (row.MEClean)
                    {
                        // Every "v" in the module id is replaced, so an id of "v2" would become
                        // "vc2" when the clean ME variant is wanted.
                        sourceString = sourceString.Replace("v", "vc");
                    }
                }
            }

            // A "preview" string, for example a bus XML name, is swapped for the PREVIEW column's
            // module id and marks the row as preview.
            if (sourceString == "preview")
            {
                row.IsPreview = true;
                sourceString = ColumnList.GetColumnList().GetColumnByName("PREVIEW").SwitcherModuleId;

                if (SupportsProgrammableInputs && String.IsNullOrEmpty(row.PVBase))
                {
                    row.PVBase = sourceString;
                }
            }

            if (sourceString == PROGRAM_OUTPUT_STRING)
            {
                row.IsProgram = true;
            }
            // Both the program string and "clean" count as program output for the row.
            if (sourceString == "clean")
            {
                row.IsProgram = true;
            }

            if (SupportsProgrammableInputs)
            {
                // This may replace sourceString with a programmable input column's module id, so
                // it runs after all the program and preview flags are set from the plain source.
                sourceString = ApplyProgrammableOutput(row, source, sourceString);
            }

            var signal = GetFormat(row);

            // Update the Keep Aspect Menu Item IsEnable bool to depend on the signal type of the Row
            if (row.KeepAspectMenuItem != null)
            {
                row.KeepAspectMenuItem.IsEnabled = row.SignalType != _SESSION_;
            }

            if (HasConfigurableSdiCard == true)
            {
                UpdateOutputFormat(row);
            }

            // Output 3 drives the web preview shortcut state. It is true only when the source is
            // the web follow bus, compared without regard to case.
            if (row.OutputIndex == 3) // web
            {
                Shortcuts shortcuts = Shortcuts.GetShortcuts();
                shortcuts.SetState("is_web_preview_available", String.Equals(sourceString, IsoMonitorLayout.WebFollowBusString, StringComparison.OrdinalIgnoreCase));
            }

            // Without output hardware or a known format, the switcher's own resolution, aspect
            // ratio and interlace settings are used unchanged.
            if (!OutputHardwareExists || !signal.HasValue)
            {
                ConfigVideoOutput(
                    row.OutputIndex.Value, 
                    sourceString,
                    strXRes: SwitcherProperties.XRes.ToString(),
                    strYRes: SwitcherProperties.YRes.ToString(),
                    strAspectRatio: $"{SwitcherProperties.AspectRatioX}:{SwitcherProperties.AspectRatioY}",
                    interlaced:SwitcherProperties.Interlaced,
                    current_xelement: row.OutputXelement,
                    set_xelement: (xelement) => { row.OutputXelement = xelement; },
                    rotation: row.Rotation,
                    overlap: row.Overlap,
                    include_alpha: row.IncludeAlpha
                );
            }
            else if (signal.HasValue && !string.IsNullOrEmpty(row.SignalType))
            {
                ConnectionFormat? temp_con = null;
                var aspectRatio = string.Empty;
                // On the non-SDI path, the space-separated SignalType gives the signal type first
                // and an optional parenthesised aspect second. For example, "1080p (16:9)" gives
                // "1080p" and "16:9".
                var split = row.SignalType.Split(' ');
                string signalType = "p";

                if (HasConfigurableSdiCard == true)
                {
                    aspectRatio = $"{SwitcherProperties.AspectRatioX}:{SwitcherProperties.AspectRatioY}";
                    // On the SDI path, only the part before "/" is kept, followed by "i" when
                    // SignalType ends in "i" and "p" otherwise. For example, "1080/59.94i" becomes
                    // "1080i".
                    var split1 = row.SignalType.Split("/");
                    var signaltypestring = split1[0];
                    if (row.SignalType.EndsWith("i") || signalType == "i")//if the SDI dropdown has an i at the end, that means we need to be interlaced, same with the Inter dropdown
                    {
                        signaltypestring = signaltypestring + "i";
                    }
                    else
                    {
                        signaltypestring = signaltypestring + "p";
                    }
                    try
                    {
                        // Projecting to nullable makes FirstOrDefault return null when no format
                        // matches, not a default struct. Any exception from the lookup leaves
                        // temp_con null.
                        temp_con = _formats.Select(x => x as ConnectionFormat?)
                            .FirstOrDefault(f => f.Value.m_signal_type == signaltypestring);
                    }
                    catch
                    {
                        //Do Nothing
                    }
                }
                else
                {
                    signalType = split[0];
                    aspectRatio = split.Length >= 2 ? split[1].Replace("(", "").Replace(")", "") : $"{SwitcherProperties.AspectRatioX}:{SwitcherProperties.AspectRatioY}";

                    try
                    {
                        temp_con = _formats.Select(x => x as ConnectionFormat?)
                            .FirstOrDefault(f => f.Value.m_signal_type == signalType);
                    }
                    catch
                    {
                        //Do Nothing
                    }
                }

                // When no listed format matches the parsed type, the format returned by GetFormat
                // is used.
                if (temp_con == null)
                    temp_con = signal;

                if (temp_con != null)
                {
                    // The format's own aspect ratio is used when none was parsed, or when
                    // SignalType had no second space-separated token. On the SDI path, this
                    // replaces the switcher aspect set earlier.
                    if (string.IsNullOrEmpty(aspectRatio) || split.Length < 2)
                    {
                        if (!string.IsNullOrEmpty(temp_con.Value.m_aspectratio))
                        {
                            aspectRatio = temp_con.Value.m_aspectratio;
                        }
                    }
                }

                // Only the digits of the signal type are kept, so "1080i" gives 1080 lines.
                string tmp = temp_con != null ? Regex.Replace(temp_con.Value.m_signal_type, @"[^\d]", "") : null;
                var xres = temp_con != null ? Convert.ToInt32(tmp) : SwitcherProperties.YRes;
                var yres = 720;

                // The width is derived from the line count: 2160 or more gives 3840, 1080 gives
                // 1920, 720 gives 1280, and anything lower stays at 720.
                if (xres >= 2160)
                {
                    yres = 3840;
                }
                else if (xres >= 1080)
                {
                    yres = 1920;
                }
                else if (xres >= 720)
                {
                    yres = 1280;
                }

                // KeepAspect orients the aspect ratio to match the switcher. A landscape switcher
                // puts the larger number first. A portrait one puts the smaller first and swaps
                // the two sizes. A square one forces "1:1" and makes both sizes the line count.
                if (row.KeepAspect)
                {
                    var split2 = aspectRatio.Split(':');
                    if (split2.Length == 2)
                    {
                        var valX = ControlsHelper.ToInteger(split2[0]);
                        var valY = ControlsHelper.ToInteger(split2[1]);

                        if (SwitcherProperties.AspectRatioX > SwitcherProperties.AspectRatioY)
                        {
                            aspectRatio = $"{Math.Max(valX, valY)}:{Math.Min(valX, valY)}";
                        }
                        else if (SwitcherProperties.AspectRatioX < SwitcherProperties.AspectRatioY)
                        {
                            // Example: switcher 9:16, aspect "16:9", 1080 lines. The aspect
                            // becomes "9:16", xres becomes 1920 and yres becomes 1080.
                            aspectRatio = $"{Math.Min(valX, valY)}:{Math.Max(valX, valY)}";
                            var temp = xres;
                            xres = yres;
                            yres = temp;
                        }
                        else
                        {
                            aspectRatio = "1:1";
                            yres = xres;
                        }
                    }
                }
                
                // The arguments are positional: yres fills strXRes and xres fills strYRes. So
                // "1080p" without KeepAspect is sent as xres 1920 and yres 1080. isAlpha is false
                // and rendered is true.
                ConfigVideoOutput(
                    row.OutputIndex.Value,
                    sourceString,
                    yres.ToString(),
                    xres.ToString(),
                    aspectRatio,
                    signal != null && signal.Value.m_isInterlaced,
                    false,
                    true,
                    row.OutputXelement,
                    (xelement) => { row.OutputXelement = xelement; },
                    row.Rotation, 
                    row.Overlap, 
                    row.IncludeAlpha
                );
            }

            // The event fires after the output is configured or batched, including when the
            // element was unchanged and nothing was sent.
            if (OutputSourceChanged != null)
                OutputSourceChanged(this, new OutputSourceChangedEventArgs(row));

            if (row.OutputIndex == 1)
            {
                // Output 1 publishes its source name to the shortcut that selects a named input.
                Shortcuts.GetShortcuts().SetState("main_output2_select_named_input", GetSourceName(source));
            }

            // Outputs whose number is a multiple of 4 start a four-output group. The group logic
            // runs only when not every output may carry 4K and Sequential4KMixCount is zero.
            if (row.OutputIndex != null && ((row.OutputIndex % 4) == 0) && !AllowAll4KOutputs && Sequential4KMixCount == 0)
            {
                bool isUHD = IsThisSignalUHDSizeVideo(signal);
                // Candidates are enabled, non-disabled rows numbered 4 or higher, in output order.
                // The list skips as many rows as this row's output number and keeps at most four.
                var rows = Rows.Where(r => 
                    r.VideoSource.Enabled && !r.IsDisabled &&
                    r.OutputIndex >= 4).OrderBy(r => r.OutputIndex).Skip(row.OutputIndex.Value).Take(4).ToArray();

                // The outputs changed below are collected into the batch dictionaries.
                // EndConfigBatch is called in the finally block only when BeginConfigBatch
                // returned false.
                var mutex = BeginConfigBatch();
                try
                {
                // If outputIndex isn't the first output of a UHD group then clear the configuration of this group
                foreach (var drow in rows.Where(r => r.OutputIndex >= 8 || (((r.OutputIndex - 4) % 4) == 0)))
                {
                    // A UHD signal disables the selected rows. Clearing OutputXelement stops
                    // ConfigVideoOutput's no-change check from skipping them later.
                    drow.IsDisabled = isUHD;
                    drow.OutputXelement = null; // Makes it configure
                    
                    if (OutputList.Instance.Count > drow.OutputIndex && drow.OutputIndex != null)
                    {
                        // The event is raised again only when quad linking is switched on for an
                        // output that was not linked. It carries the original row, not drow.
                        bool quadStateChanged = isUHD && !OutputList.Instance[drow.OutputIndex.Value].IsQuadLinked.Equals(isUHD);
                        OutputList.Instance[drow.OutputIndex.Value].IsQuadLinked = isUHD;

                        // SL-524 - If quad linked changed for this output, raise event to re-evaluate sources
                        if (OutputSourceChanged != null && quadStateChanged)
                        {
                            OutputSourceChanged(this, new OutputSourceChangedEventArgs(row));
                        }
                    }

                    if (isUHD)
                    {
                        // A UHD group member gets an element whose source is "disabled". It goes
                        // straight into the batch and is not routed through ConfigVideoOutput.
                        lock (_batchConfigLock)
                        {
                            // The indexer replaces any entry already in the batch for this
                            // output number in this round.
                            _batchConfigOutputRows[drow.OutputIndex.Value] = new XElement("output", new XAttribute("output_number", drow.OutputIndex.Value), new XAttribute("source", "disabled"));
                        }
                    }
                    else
                    {
                        // Members of a group that is not UHD are configured again recursively, and
                        // their output goes into the same open batch.
                        ConfigureOutput(drow);
                    }
                }
                }
                finally
                {
                    if (!mutex)
                        EndConfigBatch();
                }

                // Each group row's Output-bus entry in the source list is enabled or disabled to
                // match the row.
                foreach (var drow in rows)
                {
                    var s = m_sourceList.FirstOrDefault(x => x.Bus.Row == Components.UI.Switcher.Rows.Output && x.Bus.OutputNumber == drow.OutputIndex);
                    if (s != null)
                        s.Enabled = !drow.IsDisabled;
                    
                    // if it's already disabled SL-619
                    if (drow.IsDisabled)
                    {
                        // A disabled row still fed by an external input is moved to the external
                        // source named as the clean source.
                        if (drow.ExtOutVideoTeeController?.CurrentExternalSource is ExternalInputModel extInput)
                        {
                            if (extInput != null)
                            {
                                // setting without triggering "ExternalSourceChanged" in ExternalVideoInfoViewModel
                                ExternalSourceModel extSourceModel = drow.ExtOutVideoTeeController.ExternalOutSources.Where(x => x.Name == Source.CLEAN_SOURCE_NAME).FirstOrDefault();
                                drow.ExtOutVideoTeeController.CurrentExternalSource = extSourceModel;
                            }
                        }
                    }
                }

                // All rows with a video source are re-checked. A row whose source was disabled
                // falls back to the external input source for its own output number.
                rows = Rows.Where(r => r.VideoSource != null).ToArray();

                foreach (var drow in rows)
                {
                    if (drow.VideoSource != null && drow.VideoSource.OutputIndex != null)
                    {
                        if (!drow.VideoSource.Enabled)
                        {
                            var fallbackSource = m_sourceList.FirstOrDefault(x => x.Column.Type == ColumnType.ExternalInput && x.Bus.OutputNumber == drow.OutputIndex);
                            drow.SetVideoSource(fallbackSource);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the format carries 2160 lines or more (the digits of its signal type, as
        /// ConfigureOutput reads them).
        /// </summary>
        private static bool IsThisSignalUHDSizeVideo(ConnectionFormat? signal)
        {
            // A null signal type is read as empty, so TryParse fails and the result is false. For
            // example, "2160p" gives 2160 and returns true, and "1080i" returns false.
            return signal.HasValue && int.TryParse(Regex.Replace(signal.Value.m_signal_type ?? "", @"[^\d]", ""), out var lines) && lines >= 2160;
        }

        /// <summary>
        /// Maps a row onto a programmable input column whose base and four keyer flags match it, or
        /// claims an unused column and rewrites it for the row. It returns that column's module id
        /// in place of sourceString. The row's previous column is always released first, so
        /// `num_inuse` counts rows currently bound to each column.
        /// </summary>
        private static string ApplyProgrammableOutput(OutputConfig.OutputConfigRow row, Source source, string sourceString)
        {
            if (SupportsProgrammableInputs)
            {
                if (row.PVColumn != null)
                {
                    row.PVColumn.ProgSimInpData.num_inuse--;
                    row.PVColumn = null;
                }

                // A column is used only when the source is ready and the keyers are neither all
                // defaults nor all off. Otherwise sourceString passes through unchanged and the
                // row keeps no column.
                if (row.IsSourcePVReady && !row.IsPVKeyersAllDefaults && !row.IsPVKeyersAllOff)
                {
                    List<Column> pvColumns = ColumnList.GetColumnList().GetColumnByType(ColumnType.Programmable_Input);

                    Column pvColumn = pvColumns.FirstOrDefault(pv => ControlsHelper.NotNullAndEmpty(pv.ProgSimInpData) && pv.ProgSimInpData.@base == row.PVBase
                                                             && pv.ProgSimInpData.key_enabled[0] == row.CheckedKeyerOne
                                                             && pv.ProgSimInpData.key_enabled[1] == row.CheckedKeyerTwo
                                                             && pv.ProgSimInpData.key_enabled[2] == row.CheckedKeyerThree
                                                             && pv.ProgSimInpData.key_enabled[3] == row.CheckedKeyerFour);

                    if (pvColumn == null)
                    {
                        // When no column matches, the first column with no users is repurposed. If
                        // every column is in use, the row gets no column and the plain source is
                        // sent.
                        pvColumn = pvColumns.FirstOrDefault(pv => pv.ProgSimInpData.num_inuse == 0);
                        if (pvColumn != null)
                        {
                            pvColumn.ProgSimInpData.@base = row.PVBase;
                            pvColumn.ProgSimInpData.key_enabled = new List<bool>
                            {
                                row.CheckedKeyerOne,
                                row.CheckedKeyerTwo,
                                row.CheckedKeyerThree,
                                row.CheckedKeyerFour
                            };
                        }
                    }

                    if (pvColumn != null)
                    {
                        row.PVColumn = pvColumn;
                        row.PVColumn.ProgSimInpData.num_inuse++;

                        ProgrammableSimulatedInput psi = row.GetProgrammableSimInpByBase(row.PVBase);
                        if (psi != null)
                        {
                            // The row's simulated input entry for this base is pointed at the
                            // column's switcher input number before the input element is sent.
                            psi.simulated_input_number = pvColumn.SwitcherInputNumber.Value;
                        }

                        sourceString = row.PVColumn.SwitcherModuleId;

                        ConfigProgrammableOutput(row);
                    }
                }

                // The source string actually used, plain or programmable, is recorded on the row.
                row.PreviousOutputSourceName = sourceString;
            }

            return sourceString;
        }

        public static void ConfigVideoOutput(int index, string strSource,
            string strXRes = null, string strYRes = null, string strAspectRatio = null,
            bool? interlaced = null, bool? isAlpha = null, bool rendered = true,
            XElement current_xelement = null, Action<XElement> set_xelement = null, RotationType rotation = null, bool overlap = false, bool include_alpha = false)
        {
            // Builds one `<output>` element and keeps it or sends it. Optional attributes are
            // added only when a value is given, so the first path in ConfigureOutput omits the
            // type attribute, and rendered is always present.
            var output = new XElement("output", new XAttribute("output_number", index));

            // column.SwitcherModuleId will include the input monitor index, so match on column.ColumnIndex (which does not contain the index) instead
            var col = ColumnList.GetColumnList().FirstOrDefault((c => c.ColumnIndex.ToString().Equals(strSource)));
            // When strSource is a bare column index, it is replaced by that column's full module
            // id.
            if (col != null)
            {
                strSource = col.SwitcherModuleId;
            }

            output.SetAttributeValue("source", strSource);
            
            if (strXRes != null)
                output.SetAttributeValue("xres", strXRes);
            if (strYRes != null)
                output.SetAttributeValue("yres", strYRes);
            if (strAspectRatio != null)
                output.SetAttributeValue("aspect_ratio", strAspectRatio);
            if (interlaced.HasValue)
                output.SetAttributeValue("interlaced", interlaced.Value ? "true" : "false");

            if (isAlpha.HasValue)
                output.SetAttributeValue("type", isAlpha.Value ? "alpha" : "premultiplied");

            output.SetAttributeValue("rendered", rendered ? "true" : "false");

            // Without a rotation, "rotation_0" is sent. Otherwise the rotation's switcher value is
            // used, with "_overscan" appended only when the rotation supports overlap and overlap
            // is requested.
            if (SupportsRotation)
                output.SetAttributeValue("rotation", rotation == null ? "rotation_0" : $"{rotation.SwitcherValue}{(rotation.SupportsOverlap && overlap ? "_overscan":string.Empty)}");

            if (SupportsOutputAlpha)
                output.SetAttributeValue("alpha", include_alpha ? "true" : "false");

            if (current_xelement != null && current_xelement.ToString() == output.ToString())
                return; // Nothing changed so avoid sending settings to switch driver and relying on it making no change and sending back identical message

            // The lock keeps the row's stored element and the batch entry consistent with
            // concurrent batch begin and end.
            lock (_batchConfigLock)
            {
                if (set_xelement != null)
                    set_xelement(output);

                // While a batch is open, the element is stored by output number, and a later call
                // for the same output overwrites it. Otherwise it is sent immediately.
                if (_batchConfigOutputRows != null)
                {
                    _batchConfigOutputRows[index] = output;
                    return;
                }

                SendXML("outputs", output);
            }
        }

        public static void ConfigProgrammableOutput(OutputConfig.OutputConfigRow ocr)
        {
            // Sends the row's simulated input element, or batches it keyed by its
            // `simulated_input_number` attribute. Rows with no input element are ignored.
            var inElement = ocr.InputXelement;

            if (inElement != null)
            {
                lock (_batchConfigLock)
                {
                    if (_batchConfigInputRows != null)
                    {
                        _batchConfigInputRows[(int)inElement.Attribute("simulated_input_number")] = inElement;
                        return;
                    }

                    SendXML("inputs", inElement);
                }
            }
        }

        public static void SendXML(XName name, params XElement[] items)
        {
            // Wraps the items as `<switcher_update><name>…</name></switcher_update>` and posts the
            // result on "switcher:command". A null or empty item list sends nothing.
            if (items == null || items.Length < 1)
            {
                return;
            }

            const string ROOT_NAME = "switcher_update";

            // The Xml wrapper is disposed right after sending.
            using (var x = new Xml(new XElement(ROOT_NAME, new XElement(name, items)).ToString()))
            {
                x.Send("switcher:command");
            }
        }

        public static void SendXMLToWinDriver(string command)
        {
            // Passes an already-built command string unchanged to "windowsdriver:command". Null or
            // empty strings are ignored.
            if (string.IsNullOrEmpty(command))
                return;

            using (var xmlCommand = new Xml(command))
            {
                xmlCommand.Send("windowsdriver:command");
            }
        }

        private static void UpdateShowGenlockDesyncWarning(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The desync warning is shown only while the external genlock settings are visible and
            // the genlock is not frame locked. Without a synchronization control, the flag is left
            // as it is.
            if (!(sender is OutputConfigPanel panel) || panel.TheSynchronizationControl == null)
                return;

            panel.ShowGenlockDesyncWarning = panel.TheSynchronizationControl.ShowExternalGenlockSettings && !panel.IsGenlockFrameLocked;
        }

        private void OnGenlockEnabledChanged(object sender, EventArgs e)
        {
            // Reuses the dependency property callback, which ignores its event arguments, so a
            // default value is passed.
            UpdateShowGenlockDesyncWarning(this, default(DependencyPropertyChangedEventArgs));
        }

        private static void UpdateCardAPosition(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Stores card A's vertical and horizontal genlock position in the session as a
            // `card_a_genlock` element. It then writes them to the external output settings with
            // genlock on and offset zero.
            if (!(sender is OutputConfigPanel panel))
                return;

            XElement xml = new XElement("card_a_genlock", new[]
            {
                new XAttribute("vert_pos", panel.VerticalPositionCardA.ToString()),
                new XAttribute("horz_pos", panel.HorizontalPositionCardA.ToString()),
            });

            SessionHandler.GetSessionHandler().SetXmlElement(xml);

            // The settings are written again until ChangedAndSync reports true, so this returns
            // only after the sync reports success.
            do
            {
                m_ExtOutputSettings.GenlockType.GenlockEnabled = true;
                m_ExtOutputSettings.GenlockType.GenlockOffset = 0;
                m_ExtOutputSettings.GenlockType.VerticalFrameDelay = panel.VerticalPositionCardA;
                m_ExtOutputSettings.GenlockType.HorizontalFrameDelay = panel.HorizontalPositionCardA;
            } while (!m_ExtOutputSettings.ChangedAndSync());
        }

        private static void UpdateCardBPosition(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Same as card A, except card B uses the `card_b_genlock` element and the second set
            // of frame delay fields.
            if (!(sender is OutputConfigPanel panel))
                return;

            XElement xml = new XElement("card_b_genlock", new[]
            {
                new XAttribute("vert_pos", panel.VerticalPositionCardB.ToString()),
                new XAttribute("horz_pos", panel.HorizontalPositionCardB.ToString()),
            });

            SessionHandler.GetSessionHandler().SetXmlElement(xml);

            // This loop likewise repeats until ChangedAndSync returns true.
            do
            {
                m_ExtOutputSettings.GenlockType.GenlockEnabled = true;
                m_ExtOutputSettings.GenlockType.GenlockOffset = 0;
                m_ExtOutputSettings.GenlockType.VerticalFrameDelay2 = panel.VerticalPositionCardB;
                m_ExtOutputSettings.GenlockType.HorizontalFrameDelay2 = panel.HorizontalPositionCardB;
            } while (!m_ExtOutputSettings.ChangedAndSync());
        }
    }
}
