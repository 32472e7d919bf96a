/*
 * Builds, stores and reads back the XML that describes a switcher's saved state. SaveSession
 * either takes a preset element it is given or builds one, then wraps it in an element named after
 * the switcher and passes it to the session handler. SaveNewStateToPreset assembles a fresh preset
 * from the simulated-input overlays and the static default builders for live sets, DSKs and row
 * options. The current DSK state is collected from each DskModel on the UI thread, either
 * synchronously or asynchronously. GetDskPositioningData translates an overlay's snake_case
 * "position" attributes into a DSK "positioning" element.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.FileBrowsers;
using Components.UI.LiveSetControls;
using Components.UI.Services.Interfaces;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Views;
using Components.UI.Switcher.Models;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Interfaces;
using Framework.UI;
using Framework.UI.Video;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Xml.Linq;

namespace Components.UI.Switcher
{
    public sealed partial class SwitcherViewModel : ViewModelBase, ISwitcherViewModel
    {
        /// <summary>
        /// Returns the preset element that was stored, or null if the supplied XML is neither a
        /// "preset" nor has a direct "preset" child. In the null case nothing is passed to the
        /// session handler.
        /// </summary>
        internal XElement SaveSession(IsNewPreset isNewPreset = IsNewPreset.No, SimulatedInputData.SaveSourceAsInputName ssain = SimulatedInputData.SaveSourceAsInputName.Yes, XElement SessionXml = null)
        {
            String StringSessionName = SwitcherName.ToString();
            // With no XML supplied, IsNewPreset chooses between building a default preset and
            // capturing the current state. Supplied XML is used as is when it is already a
            // "preset"; otherwise its first "preset" child is used.
            if (SessionXml == null)
                SessionXml = isNewPreset == IsNewPreset.Yes ? SaveNewStateToPreset(ssain) : SaveCurrentStateToPreset(ssain, true, false);
            else if (!SessionXml.Name.LocalName.Equals("preset"))
            {
                if (SessionXml.Elements().Any(xe => xe.Name.LocalName.Equals("preset")))
                    SessionXml = SessionXml.Element("preset");
                else
                    return null;
            }
            // The preset is wrapped in an element named after SwitcherName, so every switcher gets
            // its own node in the session.
            SessionHandler.GetSessionHandler().SetXmlElement(new XElement(StringSessionName, SessionXml), false);
            if (Switcher.bLoadedAllSwitcherPreset)
            {
                TheSwitcherPaneData.CompDataItems
                .ForEach(cdi =>
                {
                    String tmp = cdi.SavedThumbFilename;
                    tmp = cdi.SavedXmlFilename;
                });
            }
            return SessionXml;
        }

        /// <summary>
        /// Builds a complete default preset: a simulated input, a background layer, one dsk element
        /// per configured DSK up to four, four row options and extra data. When SaveAsInputName is
        /// No, the simulated input is loaded into the output data twice: once right away and again
        /// from the finished preset. Raises OnPresetChanged only once loading has finished.
        /// </summary>
        internal XElement SaveNewStateToPreset(SimulatedInputData.SaveSourceAsInputName SaveAsInputName = SimulatedInputData.SaveSourceAsInputName.No)
        {
            var SimulatedInp = default(XElement);

            // The Main switcher builds its simulated input without a column. An ME switcher builds
            // it from the output column and also grabs the T-bar for the background, the four DSK
            // layers and ftb.
            if (IsMain == true)
            {
                SimulatedInp = SimulatedInputData.CreateSimInpInOutXml(null, SimulatedInputData.SimulatedInputType.Main, SaveAsInputName);
                if (SaveAsInputName == SimulatedInputData.SaveSourceAsInputName.No)
                    TheSwitcherPaneData.OutSimInpData.LoadSimulatedInput(SimulatedInp, false, false);
            }
            else
            {
                SimulatedInp = SimulatedInputData.CreateSimInpInOutXml(TheSwitcherPaneData.OutSimInpData.TheeColumn, SimulatedInputData.SimulatedInputType.ME, SaveAsInputName);
                if (SaveAsInputName == SimulatedInputData.SaveSourceAsInputName.No)
                    TheSwitcherPaneData.OutSimInpData.LoadSimulatedInput(siminpXml: SimulatedInp, false, false);
                GrabTbar(new List<string>() { "background", "dsk1", "dsk2", "dsk3", "dsk4", "ftb", });
            }

            var BackgroundLyrSavedState = default(XElement);

            // The mode is set to Dsk right before the test, so the background layer here comes
            // from CreateDefaultDSK with source -1 and an empty name.
            SwitcherPaneMode = Interfaces.Constants.SwitcherConfigurationMode.Dsk;
            if (SwitcherPaneMode == Interfaces.Constants.SwitcherConfigurationMode.Dsk)
                BackgroundLyrSavedState = CreateDefaultDSK(-1, string.Empty);
            else
                BackgroundLyrSavedState = CreateDefaultLiveSet();

            // Button groups 0 and 1 exist on every switcher. Groups 2 and 3 are refreshed only on
            // an ME switcher.
            UpdateSwitBtnStateAndColorGrp(0);
            UpdateSwitBtnStateAndColorGrp(1);

            if (IsMain == false)
            {
                UpdateSwitBtnStateAndColorGrp(2);
                UpdateSwitBtnStateAndColorGrp(3);
            }

            // The DSK count decides how many overlays are read and how many dsk elements the
            // preset gets. For example, with a count of 2 only dsk1 and dsk2 are written.
            var dsk_num = IsMain == false ? Switcher.iME_num_dsks : Switcher.iMain_num_dsks;
            // Each overlay's source is taken from the overlay whose z_order_position matches that
            // DSK's zero-based slot. Slots at or above dsk_num are not read and stay an empty
            // string.
            var OvrValue1 = SimulatedInp.Elements("overlay").FirstOrDefault(xe => xe.Attribute("z_order_position").Value.Equals("0")).Attribute("source").Value;
            int? OvrValue1_index = null;
            var OvrValue2 = dsk_num > 1 ? SimulatedInp.Elements("overlay").FirstOrDefault(xe => xe.Attribute("z_order_position").Value.Equals("1")).Attribute("source").Value : string.Empty;
            int? OvrValue2_index = null;
            var OvrValue3 = dsk_num > 2 ? SimulatedInp.Elements("overlay").FirstOrDefault(xe => xe.Attribute("z_order_position").Value.Equals("2")).Attribute("source").Value : string.Empty;
            int? OvrValue3_index = null;
            var OvrValue4 = dsk_num > 3 ? SimulatedInp.Elements("overlay").FirstOrDefault(xe => xe.Attribute("z_order_position").Value.Equals("3")).Attribute("source").Value : string.Empty;
            int? OvrValue4_index = null;
            // Only non-blank sources are resolved to a combobox index. Unresolved slots keep a
            // null index, which is written as -1 below.
            if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(OvrValue1))
                OvrValue1_index = GetDSKSource(OvrValue1, OvrValue1_index);
            if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(OvrValue2))
                OvrValue2_index = GetDSKSource(OvrValue2, OvrValue2_index);
            if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(OvrValue3))
                OvrValue3_index = GetDSKSource(OvrValue3, OvrValue3_index);
            if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(OvrValue4))
                OvrValue4_index = GetDSKSource(OvrValue4, OvrValue4_index);

            // The conditional dsk2 to dsk4 entries evaluate to null when the count is too small,
            // and XElement skips null content, so those elements are simply absent. Each dsk
            // element stores the resolved index together with the lowercased default source name
            // for its slot.
            var newsession = new XElement("preset",
                                 new XAttribute("name", "1"),
                                 new XElement("configmode", TheSwitcherPaneData.SwitcherPaneMode.ToString()),
                                 new XElement("bkgd",
                                    new XAttribute("preset_index", "0"), BackgroundLyrSavedState),
                                 new XElement("dsk1",
                                    new XAttribute("preset_index", "0"), CreateDefaultDSK((OvrValue1_index.HasValue ? OvrValue1_index.Value : -1), Switcher.DefOvr1Source.ToLower())),
                                 dsk_num > 1 ? new XElement("dsk2",
                                    new XAttribute("preset_index", "0"), CreateDefaultDSK((OvrValue2_index.HasValue ? OvrValue2_index.Value : -1), Switcher.DefOvr2Source.ToLower())) : null,
                                 dsk_num > 2 ? new XElement("dsk3",
                                    new XAttribute("preset_index", "0"), CreateDefaultDSK((OvrValue3_index.HasValue ? OvrValue3_index.Value : -1), Switcher.DefOvr3Source.ToLower())) : null,
                                 dsk_num > 3 ? new XElement("dsk4",
                                    new XAttribute("preset_index", "0"), CreateDefaultDSK((OvrValue4_index.HasValue ? OvrValue4_index.Value : -1), Switcher.DefOvr4Source.ToLower())) : null,
                                 CreateDefaultRowOptions(),
                                 new XElement("siminp",
                                      SimulatedInp
                                 ));

            if (newsession != null)
            {
                // When a UI extra-info delegate is set, the comp bins are cleared before it runs
                // and its element is appended. Otherwise a bare extra_data element names the
                // background transition delegates as the switcher name plus "_background".
                if (TheSwitcherPaneData.SaveUIExtraInfo != null)
                {
                    ClearTheCompBins();
                    XElement xeExtraPresetData = TheSwitcherPaneData.SaveUIExtraInfo(true);
                    newsession.Add(xeExtraPresetData);
                }
                else if (TheSwitcherPaneData.SaveUIExtraInfo == null)
                {
                    XElement extra_data = new XElement("extra_data");
                    extra_data.Add(new XAttribute("TransDelegates", (SwitcherName.ToString() + "_background")));
                    newsession.Add(extra_data);
                }

                if (SaveAsInputName == SimulatedInputData.SaveSourceAsInputName.No)
                {
                    // UnFluff takes the preset by ref, so the simulated input is read again from
                    // the resulting element before it is loaded into the output data.
                    UnFluff(ref newsession, false);
                    var xeSimInp = newsession.Element("siminp").Element("simulated_input");
                    TheSwitcherPaneData.OutSimInpData.LoadSimulatedInput(xeSimInp, false, false);
                }
            }

            // check if the switcher was fully loaded
            if (Switcher.bFinishedLoading && !IsMETabIndexChanging)
                OnPresetChanged();

            return newsession;
        }
        /// <summary>
        /// Resolves an overlay source string to an index in DskModel.SourceComboboxMapping. It
        /// matches a column by internal module id, then by name, then by treating the string as a
        /// column index. The found column's lowercased Id is then located in the mapping, so a
        /// column missing from the mapping yields -1. If no column matches at all, the result is 0.
        /// For example, a mapping of "a","b" and a column whose Id is "B" gives 1.
        /// </summary>
        private int? GetDSKSource(string SourceDSK1, int? iSourceDSK1)
        {
            Column theCol = _columnList.GetColumnByInternalSwitcherModuleId(SourceDSK1);
            if (theCol != null)
                iSourceDSK1 = DskModel.SourceComboboxMapping.ToList().IndexOf(theCol.Id.ToLower());
            else if ((theCol = _columnList.GetColumnByName(SourceDSK1)) != null)
                iSourceDSK1 = DskModel.SourceComboboxMapping.ToList().IndexOf(theCol.Id.ToLower());
            else if ((theCol = _columnList.GetColumnByInternalSwitcherModuleId(SourceDSK1)) != null)
                iSourceDSK1 = DskModel.SourceComboboxMapping.ToList().IndexOf(theCol.Id.ToLower());
            else if ((theCol = _columnList.GetColumnByColumnIndex(ControlsHelper.ToInteger(SourceDSK1))) != null)
                iSourceDSK1 = DskModel.SourceComboboxMapping.ToList().IndexOf(theCol.Id.ToLower());
            else
                iSourceDSK1 = 0;
            return iSourceDSK1;
        }
        /// <summary>
        /// Copies positioning data into the preset DSK from the overlay whose z_order_position
        /// equals DskIndex. If no overlay has that position, null is passed for the overlay.
        /// </summary>
        private bool SetDSKPosDataFromDskCntrl(XElement xePresetDsk, XElement xeSimInp, int DskIndex)
        {
            bool bReplacedExistingNodes = false;
            SetDskPositioningDataFromDSKControl(xePresetDsk, xeSimInp.Elements("overlay").FirstOrDefault(elem => elem.Attribute("z_order_position") != null && elem.Attribute("z_order_position").Value.Equals(DskIndex.ToString())));
            return bReplacedExistingNodes;
        }

        /// <summary>
        /// Returns a "dsks" element holding one saved-state child per DSK, in the order of
        /// TheSwitcherPaneData.DSKs. Each SaveState call runs through InvokeIfNecessary, so it runs
        /// on the UI thread.
        /// </summary>
        public XElement GetDSKsSavedState(GetDSKStateFrom gdsf = GetDSKStateFrom.Switcher)
        {
            XElement xeDSKs = new XElement("dsks");

            TheSwitcherPaneData.DSKs.ForEach(dsk =>
            {
                NetUtilities.InvokeIfNecessary(() =>
                {
                    // In LiveSet mode a DSK with a Vol transition is saved as the state of the
                    // first live set instead of its own state. This case is identical in
                    // GetSavedStateAsync.
                    if (dsk.TransitionType == eTransitionTypes.Vol && SwitcherPaneMode == Components.UI.Switcher.Interfaces.Constants.SwitcherConfigurationMode.LiveSet)
                    {
                        // new XElement(XElement) makes a copy, so later changes to the source
                        // state do not alter the returned tree.
                        xeDSKs.Add(new XElement(TheSwitcherPaneData.LiveSet.First().SaveState()));
                    }
                    else
                        xeDSKs.Add(new XElement(((IDsk)dsk).SaveState(false)));
                });
            });

            return xeDSKs;
        }

        /// <summary>
        /// Async form of GetDSKsSavedState. The DSKs are handled concurrently under the cts token,
        /// and each one adds its child to the shared xeDSKs element.
        /// </summary>
        internal async Task<XElement> GetDSKsSavedStateAsync(GetDSKStateFrom gdsf = GetDSKStateFrom.Switcher)
        {
            XElement xeDSKs = new XElement("dsks");

            await TheSwitcherPaneData.DSKs.ForEachAsyncConcurrent(async dsk =>
            {
                await GetSavedStateAsync(dsk, xeDSKs).ConfigureAwait(false);
            }, cts, null).ConfigureAwait(false);

            return xeDSKs;
        }

        /// <summary>
        /// Saves one DSK's state into xeDSKs. The Add happens inside the dispatcher callback, so
        /// the shared element is only changed on the UI thread even when several DSKs run at once.
        /// </summary>
        private async Task GetSavedStateAsync(DskModel dsk, XElement xeDSKs)
        {
            // Execute UI-related code on the UI thread
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (dsk.TransitionType == eTransitionTypes.Vol && SwitcherPaneMode == Components.UI.Switcher.Interfaces.Constants.SwitcherConfigurationMode.LiveSet)
                {
                    xeDSKs.Add(new XElement(TheSwitcherPaneData.LiveSet.First().SaveState()));
                }
                else
                    xeDSKs.Add(new XElement(((IDsk)dsk).SaveState(false)));
            });

            // Yield for UI updates to prevent blocking
            await Task.Yield();
        }

        /// <summary>
        /// Default live set node: speed and last_speed both start at 10, last_preset at 0, and
        /// there are nine empty preset slots.
        /// </summary>
        internal static XElement CreateDefaultLiveSet()
        {
            // speed attributes have to here, recall is only good for Switching
            return new XElement("liveset",
                        new XAttribute("speed", "10"),
                        new XAttribute("last_speed", "10"),
                        new XAttribute("last_preset", "0"),
                        new XAttribute("effect_path", ""),
                        new XElement("presets",
                          new XElement("preset"),
                          new XElement("preset"),
                          new XElement("preset"),
                          new XElement("preset"),
                          new XElement("preset"),
                          new XElement("preset"),
                          new XElement("preset"),
                          new XElement("preset"),
                          new XElement("preset")
                        )
                    );
        }

        /// <summary>
        /// Default DSK node with the given source index and name, transition speed 1 and preset
        /// index 0. Positioning is neutral: zero offsets and rotation, unit scale, no crop, with
        /// positioning, crop and tracking all off. Nine empty preset slots are declared by the
        /// count attribute. Other code here passes -1 as the source when none is resolved.
        /// </summary>
        internal static XElement CreateDefaultDSK(int iSource, string SourceName)
        {
            return new XElement("dsk",
                                    new XAttribute("transition_speed", 1),
                                    new XAttribute("selected_source_index", iSource),
                                    new XAttribute("selected_source_name", SourceName),
                                    new XAttribute("selected_preset_index", 0),
                                    new XAttribute("pingpong", "false"),
                                    new XAttribute("reverse", "false"),
                                    new XAttribute("checkerboard", "false"),
                                    new XElement("positioning",
                                        new XAttribute("offsetX", "0"),
                                        new XAttribute("offsetY", "0"),
                                        new XAttribute("rotationX", "0"),
                                        new XAttribute("rotationY", "0"),
                                        new XAttribute("rotationZ", "0"),
                                        new XAttribute("scaleV", "1"),
                                        new XAttribute("scaleH", "1"),
                                        new XAttribute("keepAspectRatio", "true"),
                                        new XAttribute("isPositioningEnabled", "false"),
                                        new XAttribute("cropLeft", "0"),
                                        new XAttribute("cropTop", "0"),
                                        new XAttribute("cropRight", "0"),
                                        new XAttribute("cropBottom", "0"),
                                        new XAttribute("crop_smooth_horizontal", "0"),
                                        new XAttribute("crop_smooth_vertical", "0"),
                                        new XAttribute("isCropEnabled", "false"),
                                        new XAttribute("isTrackingEnabled", "false"),
                                        new XAttribute("trackingSource", "0")
                                    ),
                                    new XElement("presets",
                                      new XAttribute("count", 9),
                                      new XElement("preset"),
                                      new XElement("preset"),
                                      new XElement("preset"),
                                      new XElement("preset"),
                                      new XElement("preset"),
                                      new XElement("preset"),
                                      new XElement("preset"),
                                      new XElement("preset"),
                                      new XElement("preset")
                                    )
                                );
        }

        /// <summary>
        /// Builds the "rowopts" element with four identical default rows. Each row has no selected
        /// row (-1), is inactive, has its border off and carries a neutral position child.
        /// </summary>
        internal static XElement CreateDefaultRowOptions()
        {
            // Use a single lambda for creating the rowopt element.
            Func<XElement> createRowOp = () =>
                new XElement("rowopt",
                    new XAttribute("KeepAspectRatio", "true"),
                    new XAttribute("PositioningEnabled", "false"),
                    new XAttribute("CropEnabled", "false"),
                    new XAttribute("TrackingEnabled", "false"),
                    new XAttribute("SelectedRowIndex", "-1"),
                    new XAttribute("IsActive", "false"),
                    new XAttribute("IsBorderEnabled", false),
                    CreateDefaultRowOptPositioningData()
                );

            // Return an XElement containing four "rowopt" elements.
            return new XElement("rowopts",
                createRowOp(),
                createRowOp(),
                createRowOp(),
                createRowOp()
            );
        }

        /// <summary>
        /// Neutral row position: track_from -1, unit scale, and zero offsets, crop, crop smoothing,
        /// rotation and layer priority.
        /// </summary>
        private static XElement CreateDefaultRowOptPositioningData()
        {
            return new XElement("position",
                new XAttribute("track_from", "-1"),
                new XAttribute("scale_x", "1.0"),
                new XAttribute("scale_y", "1.0"),
                new XAttribute("offset_x", "0.0"),
                new XAttribute("offset_y", "0.0"),
                new XAttribute("crop_left", "0.0"),
                new XAttribute("crop_right", "0.0"),
                new XAttribute("crop_top", "0.0"),
                new XAttribute("crop_smooth_horizontal", "0.0"),
                new XAttribute("crop_smooth_vertical", "0.0"),
                new XAttribute("crop_bottom", "0.0"),
                new XAttribute("rotation_x", "0.0"),
                new XAttribute("rotation_y", "0.0"),
                new XAttribute("rotation_z", "0.0"),
                new XAttribute("layer_priority", "0")
            );
        }

        /// <summary>
        /// Converts an overlay's "position" child into a DSK "positioning" element, using 1 for a
        /// missing scale and 0 for every other missing value. Returns null when the overlay is null
        /// or has no "position" child with attributes. Source scale_x is written as scaleV and
        /// scale_y as scaleH. The result also carries smooth and speed, which CreateDefaultDSK does
        /// not write. For example, a position with only offset_x="0.5" produces offsetX 0.5, scaleV
        /// and scaleH 1, and zeros elsewhere.
        /// </summary>
        private XElement GetDskPositioningData(XElement xeOverlay)
        {
            XElement xePositioning = null;
            if (xeOverlay != null && xeOverlay.Element("position") != null && xeOverlay.Element("position").HasAttributes)
            {
                XElement xePosition = xeOverlay.Element("position");
                xePositioning = new XElement("positioning",
                        new XAttribute("offsetX", xePosition.Attribute("offset_x").GetXAttrValueOrDefault<double>(0)),
                        new XAttribute("offsetY", xePosition.Attribute("offset_y").GetXAttrValueOrDefault<double>(0)),
                        new XAttribute("rotationX", xePosition.Attribute("rotation_x").GetXAttrValueOrDefault<double>(0)),
                        new XAttribute("rotationY", xePosition.Attribute("rotation_y").GetXAttrValueOrDefault<double>(0)),
                        new XAttribute("rotationZ", xePosition.Attribute("rotation_z").GetXAttrValueOrDefault<double>(0)),
                        new XAttribute("scaleV", xePosition.Attribute("scale_x").GetXAttrValueOrDefault<double>(1)),
                        new XAttribute("scaleH", xePosition.Attribute("scale_y").GetXAttrValueOrDefault<double>(1)),
                        new XAttribute("cropLeft", xePosition.Attribute("crop_left").GetXAttrValueOrDefault<double>(0)),
                        new XAttribute("cropTop", xePosition.Attribute("crop_top").GetXAttrValueOrDefault<double>(0)),
                        new XAttribute("cropRight", xePosition.Attribute("crop_right").GetXAttrValueOrDefault<double>(0)),
                        new XAttribute("cropBottom", xePosition.Attribute("crop_bottom").GetXAttrValueOrDefault<double>(0)),
                        new XAttribute("crop_smooth_horizontal", xePosition.Attribute("crop_smooth_horizontal").GetXAttrValueOrDefault<double>(0)),
                        new XAttribute("crop_smooth_vertical", xePosition.Attribute("crop_smooth_vertical").GetXAttrValueOrDefault<double>(0)),
                        new XAttribute("smooth", xePosition.Attribute("smooth").GetXAttrValueOrDefault<double>(0)),
                        new XAttribute("speed", xePosition.Attribute("speed").GetXAttrValueOrDefault<double>(0)));
            }
            return xePositioning;
        }
    }
}
