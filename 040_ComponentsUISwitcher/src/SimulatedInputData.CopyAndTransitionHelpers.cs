/*
 * Copies switcher input state into this object: the background effect, sources A to D with their
 * transforms, overlay (DSK) settings and T-bar values. The state can come from an XML element, a
 * deserialized object, or another SimulatedInputData. CopySimulatedInputData is the XML entry
 * point: it wraps its writes between BeginChanges and FinishChanges and hands each source and
 * overlay to the CopySourceABCDPositionData, CopyDskPositionData and CopyDskTBarData helpers,
 * which turn crop fractions into percent before calling the class's setters. The remaining members
 * read T-bar smooth, barrier and update-with-transition values from DynSimInp, map source indexes
 * 0 to 3 onto sources A to D, and hold the per-overlay composite transition flags that decide
 * whether an overlay transition behind the background is active.
 */
using Components.UI.Controls;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.VideoControls;
using FrameWork.Data.CLR;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace Components.UI.Switcher
{
    public partial class SimulatedInputData
    {
        #region DSK Transition With BG Helpers

        /// <summary>
        /// Reads an input description from XML and writes it through this object's setters. An
        /// attribute or element that is missing leaves the current value alone. When
        /// IgnoreCertainData is true, the effect, the main and preview sources, the source names of
        /// A to D, and each overlay's source and effect are skipped. The default effect, preload
        /// flag, positions and all T-bar data are still copied.
        /// </summary>
        private void CopySimulatedInputData(XElement xeSimInpSource, bool IgnoreCertainData = false)
        {
            // Opens the batch that FinishChanges closes on the last line of this method, so every
            // setter call below runs inside it.
            this.BeginChanges();

            if (!IgnoreCertainData && xeSimInpSource.Attribute("effect") != null)
            {
                this.SetBCKDEffect((String)xeSimInpSource.Attribute("effect"));
            }

            if (xeSimInpSource.Attribute("default_effect") != null)
            {
                this.SetBCKDDefaultEffect((String)xeSimInpSource.Attribute("default_effect"));
            }

            if (xeSimInpSource.Attribute("preload") != null)
            {
                // The explicit Boolean cast on an XAttribute parses the text with XmlConvert. Text
                // that is not a valid boolean, such as "yes", throws a FormatException here.
                this.SetPreLoad((Boolean)xeSimInpSource.Attribute("preload"));
            }

            // main_source sets source A, but a source_a element with a source attribute overrides
            // it further down, because that block runs later. The same holds for preview_source
            // and source_b.
            if (!IgnoreCertainData && xeSimInpSource.Attribute("main_source") != null)
            {
                this.SourceASource = (String)xeSimInpSource.Attribute("main_source");
            }

            if (!IgnoreCertainData && xeSimInpSource.Attribute("preview_source") != null)
            {
                this.SourceBSource = (String)xeSimInpSource.Attribute("preview_source");
            }

            // The element and its source attribute must both be present. Without the attribute,
            // the position child of source_a is not copied either, even when it exists.
            if (xeSimInpSource.Element("source_a") != null && xeSimInpSource.Element("source_a").Attribute("source") != null)
            {
                // Sources are numbered 1 to 4 here (A=1 … D=4), while GetSourceByIndex below
                // numbers them 0 to 3.
                int sourceABCDIndex = 1;
                if (!IgnoreCertainData)
                {
                    this.SourceASource = (String)xeSimInpSource.Element("source_a").Attribute("source");
                }

                // Element("position") may be null, and in that case the helper changes nothing.
                this.CopySourceABCDPositionData(xeSimInpSource.Element("source_a").Element("position"), sourceABCDIndex);
            }

            if (xeSimInpSource.Element("source_b") != null && xeSimInpSource.Element("source_b").Attribute("source") != null)
            {
                int sourceABCDIndex = 2;
                if (!IgnoreCertainData)
                {
                    this.SourceBSource = (String)xeSimInpSource.Element("source_b").Attribute("source");
                }

                this.CopySourceABCDPositionData(xeSimInpSource.Element("source_b").Element("position"), sourceABCDIndex);
            }

            if (xeSimInpSource.Element("source_c") != null && xeSimInpSource.Element("source_c").Attribute("source") != null)
            {
                int sourceABCDIndex = 3;
                if (!IgnoreCertainData)
                {
                    this.SourceCSource = (String)xeSimInpSource.Element("source_c").Attribute("source");
                }

                this.CopySourceABCDPositionData(xeSimInpSource.Element("source_c").Element("position"), sourceABCDIndex);
            }

            if (xeSimInpSource.Element("source_d") != null && xeSimInpSource.Element("source_d").Attribute("source") != null)
            {
                int sourceABCDIndex = 4;
                if (!IgnoreCertainData)
                {
                    this.SourceDSource = (String)xeSimInpSource.Element("source_d").Attribute("source");
                }
                this.CopySourceABCDPositionData(xeSimInpSource.Element("source_d").Element("position"), sourceABCDIndex);
            }

            // Each overlay's z_order_position is zero-based, and adding 1 gives the DSK index the
            // setters use. For example, z_order_position 0 addresses DSK 1 and 3 addresses DSK 4.
            xeSimInpSource.Elements("overlay").ForEach(xeOverlay =>
                {
                    if (!IgnoreCertainData && xeOverlay.Attribute("source") != null)
                    {
                        // Casting a missing z_order_position to Int32 throws an
                        // ArgumentNullException. The position copy at the end of this lambda casts
                        // it unconditionally, so every overlay element needs that attribute.
                        this.SetDSKSourceByIndex((Int32)xeOverlay.Attribute("z_order_position") + 1, (String)xeOverlay.Attribute("source"));
                    }

                    if (!IgnoreCertainData && xeOverlay.Attribute("effect") != null)
                    {
                        this.SetDSKEffectByIndex((Int32)xeOverlay.Attribute("z_order_position") + 1, (String)xeOverlay.Attribute("effect"));
                    }

                    // The overlay T-bar is copied even when IgnoreCertainData is set.
                    if (xeOverlay.Element("tbar") != null)
                    {
                        XElement xeOverlayTBar = xeOverlay.Element("tbar");
                        this.CopyDskTBarData(((Int32)xeOverlay.Attribute("z_order_position") + 1), xeOverlayTBar);
                    }

                    // The XML overload of CopyDskPositionData ignores a null position element and
                    // any index greater than iDSKCount. A surplus overlay in the XML is therefore
                    // dropped silently.
                    this.CopyDskPositionData(xeOverlay.Element("position"), ((Int32)xeOverlay.Attribute("z_order_position") + 1));
                });

            // Background T-bar settings. Position and speed may be a single number or a
            // comma-separated string, and the form decides which property receives the value.
            if (xeSimInpSource.Element("tbar") != null)
            {
                if (xeSimInpSource.Element("tbar").Attribute("position") != null)
                {
                    // A value with a comma, such as "0.2,0.8", is stored verbatim in the string
                    // property. Plain "0.5" is parsed and stored as 0.5 in the double property.
                    if (((String)xeSimInpSource.Element("tbar").Attribute("position")).Contains(','))
                    {
                        this.BKGDTBarPositionStr = (String)xeSimInpSource.Element("tbar").Attribute("position");
                    }
                    else
                    {
                        // The Double cast uses XmlConvert, which is culture-invariant. A decimal
                        // comma therefore never reaches this branch; it takes the string branch
                        // above instead.
                        this.BKGDTBarPositionDbl = (Double)xeSimInpSource.Element("tbar").Attribute("position");
                    }
                }

                if (xeSimInpSource.Element("tbar").Attribute("speed") != null)
                {
                    if (((String)xeSimInpSource.Element("tbar").Attribute("speed")).Contains(','))
                    {
                        this.BKGDTBarSpeedStr = (String)xeSimInpSource.Element("tbar").Attribute("speed");
                    }
                    else
                    {
                        this.BKGDTBarSpeedDbl = (Double)xeSimInpSource.Element("tbar").Attribute("speed");
                    }
                }
                else if (this.SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
                {
                    // When speed is missing, only Dsk pane mode resets the background speed to
                    // 0.0. In every other mode the previous speed is kept.
                    this.BKGDTBarSpeedDbl = 0.0;
                }

                if (xeSimInpSource.Element("tbar").Attribute("reverse") != null)
                {
                    this.BKGDTBarReverse = (Boolean)xeSimInpSource.Element("tbar").Attribute("reverse");
                }

                if (xeSimInpSource.Element("tbar").Attribute("barrier") != null)
                {
                    // barrier and smooth are stored as raw strings without the comma test used for
                    // position and speed.
                    this.BKGDTBarBarrierStr = (String)xeSimInpSource.Element("tbar").Attribute("barrier");
                }

                if (xeSimInpSource.Element("tbar").Attribute("smooth") != null)
                {
                    this.BKGDTBarSmoothStr = (String)xeSimInpSource.Element("tbar").Attribute("smooth");
                }

                if (xeSimInpSource.Element("tbar").Attribute("swap_at_end") != null)
                {
                    this.BKGDTBarSwapAtEnd = (Boolean)xeSimInpSource.Element("tbar").Attribute("swap_at_end");
                }

                if (xeSimInpSource.Element("tbar").Attribute("auto_dirn") != null)
                {
                    this.BKGDTBarAutoDirn = (Boolean)xeSimInpSource.Element("tbar").Attribute("auto_dirn");
                }
            }

            this.FinishChanges();
        }

        /// <summary>
        /// Copies one overlay's T-bar into DSK slot DskIndex. Here position, speed, barrier and
        /// smooth are all parsed as doubles, so a comma-separated value throws a FormatException,
        /// unlike the background T-bar.
        /// </summary>
        private void CopyDskTBarData(Int32 DskIndex, XElement xeOverlayTBar)
        {
            if (xeOverlayTBar.Attribute("position") != null)
            {
                this.SetDSKTBarPositionByIndex(DskIndex, (Double)xeOverlayTBar.Attribute("position"));
            }

            if (xeOverlayTBar.Attribute("speed") != null)
            {
                this.SetDSKTBarSpeedByIndex(DskIndex, (Double)xeOverlayTBar.Attribute("speed"));
            }
            else
            {
                // A missing speed resets the overlay speed to 0.0, while a missing position,
                // barrier or smooth leaves the old value in place.
                this.SetDSKTBarSpeedByIndex(DskIndex, 0.0);
            }

            if (xeOverlayTBar.Attribute("barrier") != null)
            {
                this.SetDskTBarBarrier(DskIndex, (Double)xeOverlayTBar.Attribute("barrier"));
            }

            if (xeOverlayTBar.Attribute("smooth") != null)
            {
                this.SetDskTBarSmooth(DskIndex, (Double)xeOverlayTBar.Attribute("smooth"));
            }
        }

        /// <summary>
        /// Copies a source's transform from a deserialized SourceABCD object. Crop values are
        /// scaled from 0..1 to percent, as in the XML overload. A null SrcABCD
        /// changes nothing.
        /// </summary>
        internal void CopySourceABCDPositionData(Int32 sourceABCDIndex, Components.UI.Switcher.SimulatedInputNS.SourceABCD SrcABCD, Boolean IgnoreBorder = false, Boolean IsLoadingCompBin = false)
        {
            // The index is 1 to 4 (A to D), matching the XML overload.
            if (SrcABCD != null)
            {
                Double scale_x = SrcABCD.position.scale_x;
                Double scale_y = SrcABCD.position.scale_y;
                this.SetSourceABCDScaleByIndex(sourceABCDIndex, scale_x, scale_y);

                Double offset_x = SrcABCD.position.offset_x;
                Double offset_y = SrcABCD.position.offset_y;
                this.SetSourceABCDPositionByIndex(sourceABCDIndex, offset_x, offset_y);

                // The crop fields are treated as fractions and scaled to percent before the setter
                // call. For example, crop_left 0.25 becomes 25.0, and crop_smooth_horizontal 0.1
                // becomes 10.0.
                Double crop_left = 100.0 * SrcABCD.position.crop_left;
                Double crop_right = 100.0 * SrcABCD.position.crop_right;
                Double crop_top = 100.0 * SrcABCD.position.crop_top;
                Double crop_bottom = 100.0 * SrcABCD.position.crop_bottom;
                Double crop_smooth_horizontal = 100.0 * SrcABCD.position.crop_smooth_horizontal;
                Double crop_smooth_vertical = SrcABCD.position.crop_smooth_vertical;
                this.SetSourceABCDCropByIndex(sourceABCDIndex, crop_top, crop_left, crop_bottom, crop_right, crop_smooth_horizontal);

                Double rotation_x = SrcABCD.position.rotation_x;
                Double rotation_y = SrcABCD.position.rotation_y;
                Double rotation_z = SrcABCD.position.rotation_z;
                this.SetSourceABCDRotationByIndex(sourceABCDIndex, rotation_x, rotation_y, rotation_z);

                // We need to do this to prevent us going into an infinite loop here.
                if (!IgnoreBorder)
                {
                    String border_name = SrcABCD.position.border_name;
                    this.SetSourceABCDBorderByIndex(sourceABCDIndex, border_name);
                }

                // Smoothness, speed and tracking are copied as stored, with no fallback defaults.
                // The XML overload substitutes -1, 1000 and tracking-off when the attributes are
                // missing.
                Double smooth = SrcABCD.position.smooth;
                this.SetSourceABCDAnimPosSmoothnessByIndex(sourceABCDIndex, smooth);

                Double speed = SrcABCD.position.speed;
                this.SetSourceABCDAnimPosSpeedByIndex(sourceABCDIndex, speed);

                Int32 track_from = SrcABCD.position.track_from;
                // Tracking is always switched on here, with whatever track_from value the object
                // holds.
                this.SetTrackingSourceForSourceABCDByIndex(sourceABCDIndex, true, track_from);
            }
        }

        /// <summary>
        /// Scale, offset, crop and rotation attributes are cast straight to Double, so a missing
        /// one throws an ArgumentNullException. Only smooth, speed and track_from are optional, and
        /// each has the fallback set in its else branch.
        /// </summary>
        internal void CopySourceABCDPositionData(XElement xeSourceABCDPositioning, Int32 sourceABCDIndex, Boolean IgnoreBorder = false)
        {
            if (xeSourceABCDPositioning != null)
            {
                Double scale_x = (Double)xeSourceABCDPositioning.Attribute("scale_x");
                Double scale_y = (Double)xeSourceABCDPositioning.Attribute("scale_y");
                this.SetSourceABCDScaleByIndex(sourceABCDIndex, scale_x, scale_y);

                Double offset_x = (Double)xeSourceABCDPositioning.Attribute("offset_x");
                Double offset_y = (Double)xeSourceABCDPositioning.Attribute("offset_y");
                this.SetSourceABCDPositionByIndex(sourceABCDIndex, offset_x, offset_y);

                // Each crop fraction is multiplied by 100, so crop_top="0.5" is passed to the
                // setter as 50.0.
                Double crop_left = 100.0 * (Double)xeSourceABCDPositioning.Attribute("crop_left");
                Double crop_right = 100.0 * (Double)xeSourceABCDPositioning.Attribute("crop_right");
                Double crop_top = 100.0 * (Double)xeSourceABCDPositioning.Attribute("crop_top");
                Double crop_bottom = 100.0 * (Double)xeSourceABCDPositioning.Attribute("crop_bottom");
                Double crop_smooth_horizontal = 100.0 * (Double)xeSourceABCDPositioning.Attribute("crop_smooth_horizontal");
                Double crop_smooth_vertical = (Double)xeSourceABCDPositioning.Attribute("crop_smooth_vertical");
                this.SetSourceABCDCropByIndex(sourceABCDIndex, crop_top, crop_left, crop_bottom, crop_right, crop_smooth_horizontal);

                Double rotation_x = (Double)xeSourceABCDPositioning.Attribute("rotation_x");
                Double rotation_y = (Double)xeSourceABCDPositioning.Attribute("rotation_y");
                Double rotation_z = (Double)xeSourceABCDPositioning.Attribute("rotation_z");
                this.SetSourceABCDRotationByIndex(sourceABCDIndex, rotation_x, rotation_y, rotation_z);

                // We need to do this to prevent us going into an infinite loop here.
                if (!IgnoreBorder)
                {
                    // A missing border_name casts to null, and that null is passed to the setter
                    // as is.
                    String border_name = (String)xeSourceABCDPositioning.Attribute("border_name");
                    this.SetSourceABCDBorderByIndex(sourceABCDIndex, border_name);
                }

                if (Components.UI.Controls.ControlsHelper.IsXAttributeExistAndNotNull(xeSourceABCDPositioning, "smooth"))
                {
                    Double smooth = (Double)xeSourceABCDPositioning.Attribute("smooth");
                    this.SetSourceABCDAnimPosSmoothnessByIndex(sourceABCDIndex, smooth);
                }
                else
                {
                    // When smooth is absent, -1 is written rather than keeping the previous
                    // smoothness, so reloading XML without the attribute overwrites it.
                    SetSourceABCDAnimPosSmoothnessByIndex(sourceABCDIndex, -1);
                }
                if (Components.UI.Controls.ControlsHelper.IsXAttributeExistAndNotNull(xeSourceABCDPositioning, "speed"))
                {
                    Double speed = (Double)xeSourceABCDPositioning.Attribute("speed");
                    this.SetSourceABCDAnimPosSpeedByIndex(sourceABCDIndex, speed);
                }
                else
                {
                    // When speed is absent, 1000 is written in place of the previous speed.
                    SetSourceABCDAnimPosSpeedByIndex(sourceABCDIndex, 1000);
                }
                if (Components.UI.Controls.ControlsHelper.IsXAttributeExistAndNotNull(xeSourceABCDPositioning, "track_from"))
                {
                    Int32 track_from = (Int32)xeSourceABCDPositioning.Attribute("track_from");
                    this.SetTrackingSourceForSourceABCDByIndex(sourceABCDIndex, true, track_from);
                }
                else
                {
                    // Without track_from, tracking is switched off and the source index is set to
                    // -1.
                    SetTrackingSourceForSourceABCDByIndex(sourceABCDIndex, false, -1);
                }
            }
        }

        /// <summary>
        /// Copies an overlay transform from a deserialized Position into DSK slot DskIndex. Unlike
        /// the XML overload, it has no check of DskIndex against iDSKCount.
        /// </summary>
        internal void CopyDskPositionData(Int32 DskIndex, Components.UI.Switcher.SimulatedInputNS.Position eoDskPosition, Boolean IgnoreBorder = false, Boolean IsLoadingCompBin = false)
        {
            if (eoDskPosition != null)
            {
                Double scale_x = eoDskPosition.scale_x;
                Double scale_y = eoDskPosition.scale_y;
                this.SetDskScaleByIndex(DskIndex, scale_x, scale_y);

                Double offset_x = eoDskPosition.offset_x;
                Double offset_y = eoDskPosition.offset_y;
                this.SetDskPositionByIndex(DskIndex, offset_x, offset_y);

                // Each crop fraction is scaled to percent, so 0.1 becomes 10.0, as in the other
                // overloads.
                Double crop_left = 100.0 * eoDskPosition.crop_left;
                Double crop_right = 100.0 * eoDskPosition.crop_right;
                Double crop_top = 100.0 * eoDskPosition.crop_top;
                Double crop_bottom = 100.0 * eoDskPosition.crop_bottom;
                Double crop_smooth_horizontal = 100.0 * eoDskPosition.crop_smooth_horizontal;
                Double crop_smooth_vertical = eoDskPosition.crop_smooth_vertical;
                this.SetDskCropXYZByIndex(DskIndex, crop_top, crop_left, crop_bottom, crop_right, crop_smooth_horizontal);

                Double rotation_x = eoDskPosition.rotation_x;
                Double rotation_y = eoDskPosition.rotation_y;
                Double rotation_z = eoDskPosition.rotation_z;
                this.SetDskRotationByIndex(DskIndex, rotation_x, rotation_y, rotation_z);

                // We need to do this to prevent us going into an infinite loop here.
                if (!IgnoreBorder)
                {
                    String border_name = eoDskPosition.border_name;
                    this.SetDskBorderByIndex(DskIndex, border_name);
                }

                // Smoothness and speed are copied without fallback values.
                Double smooth = eoDskPosition.smooth;
                this.SetDSKAnimPosSmoothnessByIndex(DskIndex, smooth);

                Double speed = (Double) eoDskPosition.speed;
                this.SetDSKAnimPosSpeedByIndex(DskIndex, speed);

                // We don't copy over track from in simulated input mode.
                if (!IsLoadingCompBin)
                {
                    // Tracking is enabled unconditionally, using the object's track_from.
                    Int32 track_from = eoDskPosition.track_from;
                    this.SetDskTrackingSourceByIndex(DskIndex, true, track_from);

                    Boolean track_me_position_enabled = eoDskPosition.track_me_position_enabled;
                    this.SetDskTrackMEPosEnableByIndex(DskIndex, track_me_position_enabled);

                    Double track_me_position_parallax = (Double) eoDskPosition.track_me_position_parallax;
                    this.SetDskTrackMEPosParallaxByIndex(DskIndex, track_me_position_parallax);
                }

                // Sort layer adjust value to account for positive simulated input and negative preview layer and vice versa.
                Int32 iLayerPriority = eoDskPosition.layer_priority;
                // Priorities from 90 to 110 move down by 100 and those from -110 to -90 move up by
                // 100, so both bands land in -10 to 10. For example, 105 becomes 5, -95 becomes 5,
                // and 50 or -20 pass through unchanged.
                if (iLayerPriority >= 90 && iLayerPriority <= 110)
                {
                    iLayerPriority -= 100;
                }
                else if (iLayerPriority >= -110 && iLayerPriority <= -90)
                {
                    iLayerPriority += 100;
                }
                else if (iLayerPriority < -10)
                {
                    // don't adjust.
                }

                // Copy this data, layer priority.
                this.SetDskLayerPriorityByIndex(DskIndex, iLayerPriority);
            }
        }

        /// <summary>
        /// Copies one DSK slot from another SimulatedInputData into the same slot here, reading
        /// each value through the source's getters. The zero initialisers below are overwritten by
        /// the out parameters.
        /// </summary>
        internal void CopyDskPositionData(Components.UI.Switcher.SimulatedInputData siminpdatSrc, Int32 DskIndex, Boolean IgnoreBorder = false, Boolean IsLoadingCompBin = false)
        {
            // Duplicate Dsk Scale data over.
            if (siminpdatSrc != null)
            {
                Double scale_x = 0, scale_y = 0;
                siminpdatSrc.GetDskScaleByIndex(DskIndex, out scale_x, out scale_y);
                this.SetDskScaleByIndex(DskIndex, scale_x, scale_y);

                // Duplicate Dsk Position data over.
                Double offset_x = 0, offset_y = 0;
                siminpdatSrc.GetDskPositionByIndex(DskIndex, out offset_x, out offset_y);
                this.SetDskPositionByIndex(DskIndex, offset_x, offset_y);

                // Duplicate Dsk Crop data over.
                Double crop_left = 0, crop_right = 0, crop_top = 0, crop_bottom = 0, crop_smooth_horizontal;
                siminpdatSrc.GetCropXYZForDSKsByIndex(DskIndex, out crop_top, out crop_left, out crop_bottom, out crop_right, out crop_smooth_horizontal);
                // The crop values read back are multiplied by 100 before being set, the same
                // scaling the other overloads apply to fractions from XML or Position.
                this.SetDskCropXYZByIndex(DskIndex, 100.0 * crop_top, 100.0 * crop_left, 100.0 * crop_bottom, 100.0 * crop_right, 100.0 * crop_smooth_horizontal);

                // Duplicate Dsk Rotation Data over.
                Double rotation_x = 0.0, rotation_y = 0.0, rotation_z = 0.0;
                siminpdatSrc.GetDskRotationByIndex(DskIndex, out rotation_x, out rotation_y, out rotation_z);
                this.SetDskRotationByIndex(DskIndex, rotation_x, rotation_y, rotation_z);

                // Duplicate Dsk Border Data
                if (!IgnoreBorder)
                {
                    // The border is copied unless IgnoreBorder is set. Unlike the XML overload,
                    // IsLoadingCompBin does not suppress it.
                    String border_name = String.Empty;
                    siminpdatSrc.GetDskBorderByIndex(DskIndex, out border_name);
                    this.SetDskBorderByIndex(DskIndex, border_name);
                }

                Double smooth = 0.0;
                siminpdatSrc.GetDSKAnimPosSmoothnessByIndex(DskIndex, out smooth);
                this.SetDSKAnimPosSmoothnessByIndex(DskIndex, smooth);

                Double speed = 0.0;
                siminpdatSrc.GetDSKAnimPosSpeedByIndex(DskIndex, out speed);
                this.SetDSKAnimPosSpeedByIndex(DskIndex, speed);

                // When IsLoadingCompBin is true, the tracking source, ME position enable and
                // parallax here keep their current values.
                if (!IsLoadingCompBin)
                {
                    Int32 track_from = 0;
                    siminpdatSrc.GetTrackingSourceForDSKsByIndex(DskIndex, out track_from);
                    this.SetDskTrackingSourceByIndex(DskIndex, true, track_from);

                    Boolean track_me_position_enabled = false;
                    siminpdatSrc.GetDskTrackMEPosEnableByIndex(DskIndex, out track_me_position_enabled);
                    this.SetDskTrackMEPosEnableByIndex(DskIndex, track_me_position_enabled);

                    Double track_me_position_parallax = 0.0;
                    siminpdatSrc.GetDskTrackMEPosParallaxByIndex(DskIndex, out track_me_position_parallax);
                    this.SetDskTrackMEPosParallaxByIndex(DskIndex, track_me_position_parallax);
                }

                // Layer Priority ** No need to adjust this here, as the actual iLayerPriority being copied 
                // however, should only be copied across from Simulated to Simulated!!
                Int32 iLayerPriority = 0;
                siminpdatSrc.GetDskLayerPriorityByIndex(DskIndex, out iLayerPriority);
                this.SetDskLayerPriorityByIndex(DskIndex, iLayerPriority);
            }
        }

        /// <summary>
        /// Copies an overlay transform from an XML position element. The slot is skipped when
        /// DskIndex exceeds iDSKCount; for example, with iDSKCount 2, an overlay with
        /// z_order_position 2 (index 3) is ignored.
        /// </summary>
        internal void CopyDskPositionData(XElement xeOverlayPosition, Int32 DskIndex, Boolean IgnoreBorder = false, Boolean IsLoadingCompBin = false)
        {

            if (xeOverlayPosition != null && DskIndex <= this.iDSKCount)
            {
                Double scale_x = (Double)xeOverlayPosition.Attribute("scale_x");
                Double scale_y = (Double)xeOverlayPosition.Attribute("scale_y");
                this.SetDskScaleByIndex(DskIndex, scale_x, scale_y);

                Double offset_x = (Double)xeOverlayPosition.Attribute("offset_x");
                Double offset_y = (Double)xeOverlayPosition.Attribute("offset_y");
                this.SetDskPositionByIndex(DskIndex, offset_x, offset_y);

                // Crop attributes are fractions scaled to percent, so crop_bottom="0.05" becomes
                // 5.0.
                Double crop_left = 100.0 * (Double)xeOverlayPosition.Attribute("crop_left");
                Double crop_right = 100.0 * (Double)xeOverlayPosition.Attribute("crop_right");
                Double crop_top = 100.0 * (Double)xeOverlayPosition.Attribute("crop_top");
                Double crop_bottom = 100.0 * (Double)xeOverlayPosition.Attribute("crop_bottom");
                Double crop_smooth_horizontal = 100.0 * (Double)xeOverlayPosition.Attribute("crop_smooth_horizontal");
                Double crop_smooth_vertical = (Double)xeOverlayPosition.Attribute("crop_smooth_vertical");
                this.SetDskCropXYZByIndex(DskIndex, crop_top, crop_left, crop_bottom, crop_right, crop_smooth_horizontal);

                Double rotation_x = (Double)xeOverlayPosition.Attribute("rotation_x");
                Double rotation_y = (Double)xeOverlayPosition.Attribute("rotation_y");
                Double rotation_z = (Double)xeOverlayPosition.Attribute("rotation_z");
                this.SetDskRotationByIndex(DskIndex, rotation_x, rotation_y, rotation_z);

                // We need to do this to prevent us going into an infinite loop here.
                String border_name = (String)xeOverlayPosition.Attribute("border_name");
                // border_name is read whether or not it is applied. It is applied only when
                // neither IgnoreBorder nor IsLoadingCompBin is set.
                if (!IgnoreBorder && !IsLoadingCompBin)
                {
                    this.SetDskBorderByIndex(DskIndex, border_name);
                }

                if (Components.UI.Controls.ControlsHelper.IsXAttributeExistAndNotNull(xeOverlayPosition, "smooth"))
                {
                    Double smooth = (Double)xeOverlayPosition.Attribute("smooth");
                    this.SetDSKAnimPosSmoothnessByIndex(DskIndex, smooth);
                }
                else
                {
                    // A missing smooth writes -1 and a missing speed writes 1000, the same
                    // fallbacks used for sources A to D.
                    SetDSKAnimPosSmoothnessByIndex(DskIndex, -1);
                }
                if (Components.UI.Controls.ControlsHelper.IsXAttributeExistAndNotNull(xeOverlayPosition, "speed"))
                {
                    Double speed = (Double)xeOverlayPosition.Attribute("speed");
                    this.SetDSKAnimPosSpeedByIndex(DskIndex, speed);
                }
                else
                {
                    SetDSKAnimPosSpeedByIndex(DskIndex, 1000);
                }

                // We don't copy over track from in simulated input mode.
                if (!IsLoadingCompBin)
                {
                    // The casts to Int32, Boolean and Double throw when track_from,
                    // track_me_position_enabled or track_me_position_parallax is missing. Outside
                    // IsLoadingCompBin mode all three attributes are therefore required.
                    Int32 track_from = (Int32)xeOverlayPosition.Attribute("track_from");
                    this.SetDskTrackingSourceByIndex(DskIndex, true, track_from);

                    Boolean track_me_position_enabled = (Boolean)xeOverlayPosition.Attribute("track_me_position_enabled");
                    this.SetDskTrackMEPosEnableByIndex(DskIndex, track_me_position_enabled);

                    Double track_me_position_parallax = (Double)xeOverlayPosition.Attribute("track_me_position_parallax");
                    this.SetDskTrackMEPosParallaxByIndex(DskIndex, track_me_position_parallax);
                }

                // Sort layer adjust value to account for positive simulated input and negative preview layer and vice versa.
                Int32 iLayerPriority = (Int32)xeOverlayPosition.Attribute("layer_priority");
                // The same ±100 banding as in the Position overload. layer_priority="-100" becomes
                // 0 and "92" becomes -8.
                if (iLayerPriority >= 90 && iLayerPriority <= 110)
                {
                    iLayerPriority -= 100;
                }
                else if (iLayerPriority >= -110 && iLayerPriority <= -90)
                {
                    iLayerPriority += 100;
                }
                else if (iLayerPriority < -10)
                {
                    // don't adjust.
                }
                // Copy this data, layer priority.
                this.SetDskLayerPriorityByIndex(DskIndex, iLayerPriority);
            }
        }

        /// <summary>
        /// An empty string is ignored, so the current source A stays in place. Any other value,
        /// including null, goes to SetSourceForABCD together with the Silent flag.
        /// </summary>
        private void SetSourceASource(String source, Boolean Silent = false)
        {
            if (source != String.Empty)
            {
                SetSourceForABCD(eElements.source_a, source, Silent);
            }
        }

        private void SetSourceBSource(String source, Boolean Silent = false)
        {
            if (source != String.Empty)
            {
                SetSourceForABCD(eElements.source_b, source, Silent);
            }
        }

        /// <summary>
        /// The C and D setters take no Silent flag and use SetSourceForABCD's own default.
        /// </summary>
        private void SetSourceCSource(String source)
        {
            if (source != String.Empty)
            {
                SetSourceForABCD(eElements.source_c, source);
            }
        }

        private void SetSourceDSource(String source)
        {
            if (source != String.Empty)
            {
                SetSourceForABCD(eElements.source_d, source);
            }
        }

        /// <summary>
        /// Index 0 maps to A, 1 to B, 2 to C and 3 to D. Any other index returns String.Empty. This
        /// numbering is zero-based, unlike the 1 to 4 indexes used by the copy helpers above.
        /// </summary>
        public String GetSourceByIndex(int index)
        {
            switch (index)
            {
                case 0: return this.GetSourceASource();
                case 1: return this.GetSourceBSource();
                case 2: return this.GetSourceCSource();
                case 3: return this.GetSourceDSource();
            }
            return String.Empty;
        }

        private String GetSourceASource()
        {
            return GetSourceForABCD(eElements.source_a);
        }

        private String GetSourceBSource()
        {
            return GetSourceForABCD(eElements.source_b);
        }

        private String GetSourceCSource()
        {
            return GetSourceForABCD(eElements.source_c);
        }

        private String GetSourceDSource()
        {
            return GetSourceForABCD(eElements.source_d);
        }

        /// <summary>
        /// Returns the T-bar smoothness as a number and passes its text form out through TBarValue.
        /// For overlays 1 to 4 the value comes from DynSimInp.overlay[N-1], which requires at least
        /// N overlays to exist.
        /// </summary>
        private Double GetTBarSmooth(eElements TBarName, out String TBarValue)
        {
            // default to 0.0
            TBarValue = String.Empty;

            if (TBarName.Equals(eElements.bkgd))
            {
                TBarValue = this.DynSimInp.tbar.smooth;
                if (!TBarValue.Contains(','))
                {
                    return Convert.ToDouble(TBarValue);
                }
                else
                {
                    return Convert.ToDouble(TBarValue.Split(',')[0]);
                }
            }
            else if (TBarName.Equals(eElements.dsk1) && this.DynSimInp.overlay.Count > 0)
            {
                // Overlay smoothness is already a double, so the string out value is produced with
                // ToString.
                Double dTBarValue = this.DynSimInp.overlay[0].tbar.smooth;
                TBarValue = dTBarValue.ToString();
                return dTBarValue;
            }
            else if (TBarName.Equals(eElements.dsk2) && this.DynSimInp.overlay.Count > 1)
            {
                Double dTBarValue = this.DynSimInp.overlay[1].tbar.smooth;
                TBarValue = dTBarValue.ToString();
                return dTBarValue;
            }
            else if (TBarName.Equals(eElements.dsk3) && this.DynSimInp.overlay.Count > 2)
            {
                Double dTBarValue = this.DynSimInp.overlay[2].tbar.smooth;
                TBarValue = dTBarValue.ToString();
                return dTBarValue;
            }
            else if (TBarName.Equals(eElements.dsk4) && this.DynSimInp.overlay.Count > 3)
            {
                Double dTBarValue = this.DynSimInp.overlay[3].tbar.smooth;
                TBarValue = dTBarValue.ToString();
                return dTBarValue;
            }
            // Reached for an unmatched name, or when the overlay list is too short. It breaks into
            // the debugger and returns 0.0 with TBarValue left empty.
            Switcher.DebuggerBreak();
            return 0.0;
        }

        /// <summary>
        /// Same structure as GetTBarSmooth, but the background barrier is turned into text first
        /// and only split when that text contains a comma.
        /// </summary>
        private Double GetTBarBarrier(eElements TBarName, out String TBarValue)
        {
            // default to 0.0
            TBarValue = String.Empty;

            if (TBarName.Equals(eElements.bkgd))
            {
                TBarValue = this.DynSimInp.tbar.barrier.ToString();
                if (!TBarValue.Contains(','))
                {
                    // Without a comma, the barrier value itself is converted rather than the text
                    // built from it.
                    return Convert.ToDouble(this.DynSimInp.tbar.barrier);
                }
                else
                {
                    return Convert.ToDouble(TBarValue.Split(',')[0]);
                }
            }
            else if (TBarName.Equals(eElements.dsk1) && this.DynSimInp.overlay.Count > 0)
            {
                Double dTBarValue = this.DynSimInp.overlay[0].tbar.barrier;
                TBarValue = dTBarValue.ToString();
                return dTBarValue;
            }
            else if (TBarName.Equals(eElements.dsk2) && this.DynSimInp.overlay.Count > 1)
            {
                Double dTBarValue = this.DynSimInp.overlay[1].tbar.barrier;
                TBarValue = dTBarValue.ToString();
                return dTBarValue;
            }
            else if (TBarName.Equals(eElements.dsk3) && this.DynSimInp.overlay.Count > 2)
            {
                Double dTBarValue = this.DynSimInp.overlay[2].tbar.barrier;
                TBarValue = dTBarValue.ToString();
                return dTBarValue;
            }
            else if (TBarName.Equals(eElements.dsk4) && this.DynSimInp.overlay.Count > 3)
            {
                Double dTBarValue = this.DynSimInp.overlay[3].tbar.barrier;
                TBarValue = dTBarValue.ToString();
                return dTBarValue;
            }
            // An unmatched name or a too-short overlay list breaks into the debugger and yields
            // 0.0 with an empty TBarValue.
            Switcher.DebuggerBreak();
            return 0.0;
        }


        /// <summary>
        /// Setter for TBar Transition Helpers.
        /// </summary>
        /// <param name="dskkeyIndex"></param>
        /// <param name="IsEnabled"></param>
        public void SetIsDskKeyCompositeTransitionEnabled(int dskkeyIndex, Boolean IsEnabled)
        {
            // Indexes 1 to 4 set the matching flag, and any other index is ignored without error.
            if (dskkeyIndex == 1)
            {
                this.IsDsk1CompositeTransitionEnabled = IsEnabled;
            }
            if (dskkeyIndex == 2)
            {
                this.IsDsk2CompositeTransitionEnabled = IsEnabled;
            }
            if (dskkeyIndex == 3)
            {
                this.IsDsk3CompositeTransitionEnabled = IsEnabled;
            }
            if (dskkeyIndex == 4)
            {
                this.IsDsk4CompositeTransitionEnabled = IsEnabled;
            }
        }
        /// <summary>
        /// Getter for is dsk transition enabled, by index.
        /// </summary>
        /// <param name="dskkeyIndex"></param>
        /// <returns></returns>
        public Boolean IsDskTransitionWithBackgroundEnabled(int dskkeyIndex)
        {
            // Any index outside 1 to 4 returns false.
            Boolean bRetVal = false;
            if (dskkeyIndex == 1)
            {
                bRetVal = this.IsDsk1CompositeTransitionEnabled;
            }
            if (dskkeyIndex == 2)
            {
                bRetVal = this.IsDsk2CompositeTransitionEnabled;
            }
            if (dskkeyIndex == 3)
            {
                bRetVal = this.IsDsk3CompositeTransitionEnabled;
            }
            if (dskkeyIndex == 4)
            {
                bRetVal = this.IsDsk4CompositeTransitionEnabled;
            }
            return bRetVal;
        }

        /// <summary>
        /// Is DSK Transition With Background Active?
        /// Based on this dsk event, already being processed plus not user made dsk key selection indicated.
        /// If the tbar is transitioned forth down the last click, special mapped "channel levels" to rvee are applied.
        /// If the tbar is reset next, down the very next (but one) tbar press, things need to be reset back to default mapping using real layer priority underlyingly.
        /// </summary>
        /// <param name="iDskKey"></param>
        /// <param name="IgnoreDelegateCheck">Force it to return active, if it's enabled for "with transition bgkd" - ignoring if the delegate has just come across, such as is the case with the ChannelUpdater, with it's dsk standard integration version, need to supply the "lower 1-3" levels down dsk 1-3 posn.</param>
        /// <returns></returns>
        private Boolean IsDskTransitionWithBackgroundActive(int iDskKey, Boolean IgnoreDelegateCheck = false)
        {
            // NOT versioned, no override, delegate not raised, no animpos changes, is still higher in priority than the background above, false.
            if (!Components.UI.Switcher.Entities.Versioning.TransitionWithBGKD)
            {
                // The whole feature is gated by Versioning.TransitionWithBGKD. When that is off,
                // no overlay reports an active background transition.
                return false;
            }
            else
            {
                // Supports this dsk key?
                if (!this.IsDskTransitionWithBackgroundEnabled(iDskKey))
                {
                    return false;
                }
                // DSK change raised?
                else
                {
                    // The 1-based key is used directly as the ElementAt position. ListOfDelegates
                    // therefore needs at least iDskKey+1 entries, or Enumerable.ElementAt throws
                    // an ArgumentOutOfRangeException. Passing IgnoreDelegateCheck skips this
                    // lookup entirely.
                    if (!IgnoreDelegateCheck && this.ListOfDelegates.ElementAt(iDskKey) == false)
                    {
                        return false;
                    }
                }

                // Check if we are indeed transitioning behind or in front
                Int32 iLayerPriorityThisDskKey = 0;
                // Only a negative layer priority counts as active: -5 returns true, while 0 or 3
                // returns false.
                this.GetDskLayerPriorityByIndex(iDskKey, out iLayerPriorityThisDskKey);

                // Behind the main switcher.
                if (iLayerPriorityThisDskKey < 0)
                {
                    return true;
                }

                // front not relevant.
            }
            return false;
        }

        /// <summary>
        /// Returns the overlay T-bar's update_with_transition value, or 0 when the feature is off
        /// or the name is bkgd. Overlay N reads overlay[N-1], so the list must hold at least N
        /// entries.
        /// </summary>
        private Int16 GetTBarUpdateWithTransition(eElements TBarName)
        {
            if (!Components.UI.Switcher.Entities.Versioning.TransitionWithBGKD)
            {
                return 0;
            }

            if (TBarName.Equals(eElements.bkgd))
            {
                // NOT RELEVANT
                return 0;
            }
            else if (TBarName.Equals(eElements.dsk1) && this.DynSimInp.overlay.Count > 0)
            {
                return this.DynSimInp.overlay[0].tbar.update_with_transition;
            }
            else if (TBarName.Equals(eElements.dsk2) && this.DynSimInp.overlay.Count > 1)
            {
                return this.DynSimInp.overlay[1].tbar.update_with_transition;
            }
            else if (TBarName.Equals(eElements.dsk3) && this.DynSimInp.overlay.Count > 2)
            {
                return this.DynSimInp.overlay[2].tbar.update_with_transition;
            }
            else if (TBarName.Equals(eElements.dsk4) && this.DynSimInp.overlay.Count > 3)
            {
                return this.DynSimInp.overlay[3].tbar.update_with_transition;
            }
            // An unmatched name or a too-short overlay list breaks into the debugger and returns
            // 0.
            Switcher.DebuggerBreak();
            return 0;
        }

        #endregion DSK Transition With BG Helpers
    }
}
