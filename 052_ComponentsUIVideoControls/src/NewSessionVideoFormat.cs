/*
 * Holds the video-format choice for a new session and keeps a list of preset formats in step with
 * the broadcast standard (PAL, NTSC or NTSCO), the orientation, the color space and the exclusion
 * flags. ProcessBroadcastFormatChanges looks up each preset slot in a copy of XDFormats.Formats,
 * builds FormatPresets from the slots that are found and not excluded, and re-selects the slot
 * chosen before. Selecting a preset copies its resolution, aspect ratio, interlacing and frame
 * rate into the base fields. Editing those values works the other way: ProcessFormatChange selects
 * whichever preset they match. NotifyPropertyChanged calls keep the radio-style flags and the
 * standard-dependent labels current for a bound view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Framework.UI.Admin;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Adds preset handling on top of VideoFormat; the overridden Process*Changes hooks are where
    /// edits to resolution, frame rate, interlacing or broadcast standard are turned back into a
    /// preset selection.
    /// </summary>
    public class NewSessionVideoFormat : VideoFormat
    {
        /// <summary>
        /// Exclusion bits that apply in every standard; ProcessBroadcastFormatChanges ORs in either
        /// the PAL set or the NTSC set, and that NTSC set is also used when NTSCO is active.
        /// </summary>
        private FormatFlags _ExcludedFormats;
        private FormatFlags _ExcludedPalFormats;
        private FormatFlags _ExcludedNtscFormats;
        /// <summary>
        /// Always null or an element of _FormatPresets, because the setter rejects any other value.
        /// </summary>
        private XDFormat _SelectedFormatPreset;

        /// <summary>
        /// Raised by the SelectedFormatPreset setter after a change has been fully applied,
        /// including a change to null.
        /// </summary>
        public event EventHandler SelectedFormatPresetChanged;

        /// <summary>
        /// Replaced by a new list on every ProcessBroadcastFormatChanges, so holders of an older
        /// reference will not see later rebuilds.
        /// </summary>
        protected List<XDFormat> _FormatPresets = new List<XDFormat>();
        /// <summary>
        /// Every known format. Presets are looked up here, and IsNormalVideoFormat checks against
        /// this list rather than against the presets.
        /// </summary>
        protected List<XDFormat> _Formats = XDFormats.Formats.ToList();

        /// <summary>
        /// Preset slots, each found again for the current standard by
        /// ProcessBroadcastFormatChanges; a slot is null when no format matches, and the
        /// Is*Selected properties compare slots by reference.
        /// </summary>
        protected XDFormat _4kp60;
        protected XDFormat _4kp30;
        protected XDFormat _3840x1080;
        protected XDFormat _1920x2160;
        protected XDFormat _2880p60;
        protected XDFormat _2880p30;
        protected XDFormat _1440p;
        protected XDFormat _1080p60;
        protected XDFormat _1080p;
        protected XDFormat _1080p24;
        protected XDFormat _1080i;
        protected XDFormat _720p;
        protected XDFormat _720p30;
        protected XDFormat _720p24;
        protected XDFormat _Sd43;
        protected XDFormat _Sd;
        protected XDFormat _1080psf30;
        protected XDFormat _1080psf24;

        /// <summary>
        /// When true, SD presets are looked up and applied as progressive with a 60000 numerator
        /// instead of interlaced with 30000.
        /// </summary>
        protected bool _UseProgressiveForSd;

        /// <summary>
        /// The exclusion sets are stored before ProcessBroadcastFormatChanges runs, so the first
        /// preset list already honours them; _Formats is filled by its field initializer before
        /// this body starts.
        /// </summary>
        public NewSessionVideoFormat(FormatFlags excludedFormats, FormatFlags excludedPalFormats = 0, FormatFlags excludedNtscFormats = 0, bool useProgressiveForSd = false)
        {
            ExcludedFormats = excludedFormats;
            ExcludedPalFormats = excludedPalFormats;
            ExcludedNtscFormats = excludedNtscFormats;
            _UseProgressiveForSd = useProgressiveForSd;

            // Default start is 60000/1001 progressive; FirstOrDefault leaves null if
            // SupportedFramerates has no such entry.
            _Framerate = SupportedFramerates.Where(f => f.Numerator == 60000 && f.Denominator == 1001).FirstOrDefault();
            _IsInterlaced = false;

            // This call resolves to the override below, so the preset list is built and a first
            // preset gets selected during construction.
            ProcessBroadcastFormatChanges();
        }

        /// <summary>
        /// Widths below 8 are ignored. Other values are rounded down to a multiple of 8 and capped
        /// at 3840; for example 1925 becomes 1920 and 4000 becomes 3840.
        /// </summary>
        public override int XRes
        {
            get => _XRes;
            set
            {
                if (value >= 8)
                {
                    _XRes = value - value % 8;
                    if (_XRes > 3840)
                    {
                        _XRes = 3840;
                    }
                    // Runs the override, which notifies XRes and YRes and re-matches a preset for
                    // the new size.
                    ProcessResolutionChanges();
                }
            }
        }

        /// <summary>
        /// Same rule as XRes, capped at 2160: 1085 becomes 1080, 5 is ignored, 2200 becomes 2160.
        /// </summary>
        public override int YRes
        {
            get => _YRes;
            set
            {
                if (value >= 8)
                {
                    _YRes = value - value % 8;
                    if (_YRes > 2160)
                    {
                        _YRes = 2160;
                    }
                    ProcessResolutionChanges();
                }
            }
        }

        /// <summary>
        /// Changing any of these three sets does not rebuild FormatPresets by itself; they take
        /// effect on the next ProcessBroadcastFormatChanges.
        /// </summary>
        public FormatFlags ExcludedFormats
        {
            get => _ExcludedFormats;
            set => _ExcludedFormats = value;
        }

        public FormatFlags ExcludedPalFormats
        {
            get => _ExcludedPalFormats;
            set => _ExcludedPalFormats = value;
        }

        public FormatFlags ExcludedNtscFormats
        {
            get => _ExcludedNtscFormats;
            set => _ExcludedNtscFormats = value;
        }

        /// <summary>
        /// Radio-style flag. Assigning true selects NTSC. Assigning false is only acted on while
        /// NTSC is current, so the PAL branch of the ternary is not reached and the standard moves
        /// to NTSCO.
        /// </summary>
        public bool IsNtscSelected
        {
            get => _BroadcastFormat == BroadcastFormatType.NTSC;
            set
            {
                if (value == IsNtscSelected)
                {
                    return;
                }
                BroadcastFormat = value ? BroadcastFormatType.NTSC : _BroadcastFormat == BroadcastFormatType.PAL ? BroadcastFormatType.PAL : BroadcastFormatType.NTSCO;
            }
        }

        /// <summary>
        /// Clearing this flag while NTSCO is current moves the standard to NTSC; assigning true
        /// selects NTSCO.
        /// </summary>
        public bool IsNtscoSelected
        {
            get => _BroadcastFormat == BroadcastFormatType.NTSCO;
            set
            {
                if (value == IsNtscoSelected)
                {
                    return;
                }
                BroadcastFormat = value ? BroadcastFormatType.NTSCO : _BroadcastFormat == BroadcastFormatType.PAL ? BroadcastFormatType.PAL : BroadcastFormatType.NTSC;
            }
        }

        /// <summary>
        /// Clearing this flag while PAL is current sees a standard that is not NTSC, so it moves to
        /// NTSCO rather than NTSC.
        /// </summary>
        public bool IsPalSelected
        {
            get => _BroadcastFormat == BroadcastFormatType.PAL;
            set
            {
                if (value == IsPalSelected)
                {
                    return;
                }
                BroadcastFormat = value ? BroadcastFormatType.PAL : _BroadcastFormat == BroadcastFormatType.NTSC ? BroadcastFormatType.NTSC : BroadcastFormatType.NTSCO;
            }
        }

        /// <summary>
        /// Only an assignment of true does anything; false leaves the orientation unchanged,
        /// because another flag is expected to be set instead.
        /// </summary>
        public bool IsLandscape
        {
            get => _Orientation == Orientation.Landscape;
            set
            {
                if (value == IsLandscape)
                {
                    return;
                }
                if (value)
                {
                    Orientation = Orientation.Landscape;
                }
            }
        }

        public bool IsPortrait
        {
            get => _Orientation == Orientation.Portrait;
            set
            {
                if (value == IsPortrait)
                {
                    return;
                }
                if (value)
                {
                    Orientation = Orientation.Portrait;
                }
            }
        }

        public bool IsSquare
        {
            get => _Orientation == Orientation.Squared;
            set
            {
                if (value == IsSquare)
                {
                    return;
                }
                if (value)
                {
                    Orientation = Orientation.Squared;
                }
            }
        }

        /// <summary>
        /// True when either 4K rate is allowed by the common exclusion set; the PAL- and
        /// NTSC-specific sets are not consulted here.
        /// </summary>
        public bool Is4kSupported
        {
            get
            { 
                return (_ExcludedFormats & FormatFlags.FourKp60) == 0 || (_ExcludedFormats & FormatFlags.FourKp30) == 0;
            }
        }

        /// <summary>
        /// The assigned value is not read; any assignment tries to select _4kp30, which the preset
        /// setter ignores if that slot is not in the list.
        /// </summary>
        public bool Is4kp30Selected
        {
            get => _SelectedFormatPreset == _4kp30;
            set => SelectedFormatPreset = _4kp30;
        }

        /// <summary>
        /// HD stands for 1080i whenever that preset is offered and for 1080p60 otherwise; the
        /// getter and the setter use the same rule so they stay consistent.
        /// </summary>
        public bool IsHdSelected
        {
            get 
            {
                return _FormatPresets.Contains(_1080i) ? _SelectedFormatPreset == _1080i : _SelectedFormatPreset == _1080p60;
            }
            set
            {
                if (_FormatPresets.Contains(_1080i))
                {
                    SelectedFormatPreset = _1080i;
                } else
                {
                    SelectedFormatPreset = _1080p60;
                }
            }
        }

        public bool IsSdSelected
        {
            get => _SelectedFormatPreset == _Sd;
            set => SelectedFormatPreset = _Sd;
        }

        /// <summary>
        /// A null preset makes the ?. comparison null, which is not equal to false, so no preset
        /// means the format is not reported as nonstandard.
        /// </summary>
        public bool IsNonstandard
        {
            get
            {
                // A BT.2020 color space is nonstandard on a preset that lacks BT.2020 support; the
                // BT.2100 HLG and PQ modes are checked the same way against BT.2100 support.
                if (UseColorSpace2020)
                {
                    if (SelectedFormatPreset?.SupportsBT2020 == false)
                    {
                        return true;
                    }
                }
                if (UseColorSpace2100HLG || UseColorSpace2100PQ)
                {
                    if (SelectedFormatPreset?.SupportsBT2100 == false)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Exact match on size, frame-rate fraction, interlacing and PsF against every known
        /// format; aspect ratio and broadcast flags play no part.
        /// </summary>
        public bool IsNormalVideoFormat
        {
            get
            {
                foreach (var format in _Formats)
                {
                    if (format.XRes == XRes && format.YRes == YRes && format.FramerateDenominator == Framerate.Denominator && format.FramerateNumerator == Framerate.Numerator
                         && format.Interlaced == IsInterlaced && format.IsPsF == IsPsf)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public List<XDFormat> FormatPresets => _FormatPresets;

        /// <summary>
        /// Selecting a preset rewrites resolution, aspect ratio, interlacing, PsF and frame rate
        /// from that preset and then refreshes everything.
        /// </summary>
        public XDFormat SelectedFormatPreset
        {
            get => _SelectedFormatPreset;
            set
            {
                // Values outside the current list are dropped silently, so a slot from another
                // standard, or one that is excluded, cannot be selected.
                if (value != null && !_FormatPresets.Contains(value))
                {
                    return;
                }
                // Change is detected by Name, not by reference; an instance that is different but
                // has the same Name counts as no change, and the field keeps the old instance.
                if ((_SelectedFormatPreset == null && value != null) || 
                    (_SelectedFormatPreset != null && value == null) || 
                    (_SelectedFormatPreset != null && value != null && _SelectedFormatPreset.Name != value.Name))
                {
                    _SelectedFormatPreset = value;
                    NotifyPropertyChanged(nameof(SelectedFormatPreset));
                    NotifyPropertyChanged(nameof(Is4kp30Selected));
                    NotifyPropertyChanged(nameof(IsHdSelected));
                    NotifyPropertyChanged(nameof(IsSdSelected));
                    NotifyPropertyChanged(nameof(IsLandscape));
                    NotifyPropertyChanged(nameof(AspectRatio));
                    NotifyPropertyChanged(nameof(AspectRatioString));

                    if (SelectedFormatPreset != null)
                    {
                        // Written to the backing fields directly, so the multiple-of-8 rounding
                        // and the caps in the XRes and YRes setters are skipped.
                        _XRes = SelectedFormatPreset.XRes;
                        _YRes = SelectedFormatPreset.YRes;

                        // Aspect text is mapped to the enum, and any text not listed falls back to
                        // 16:9.
                        if (SelectedFormatPreset.AspectRatio == "16:9")
                        {
                            _AspectRatioType = AspectRatioType.SixteenByNine;
                        } else if (SelectedFormatPreset.AspectRatio == "4:3")
                        {
                            _AspectRatioType = AspectRatioType.FourByThree;
                        } else if (SelectedFormatPreset.AspectRatio == "8:9")
                        {
                            _AspectRatioType = AspectRatioType.EightByNine;
                        } else if (SelectedFormatPreset.AspectRatio == "32:9")
                        {
                            _AspectRatioType = AspectRatioType.ThirtyTwoByNine;
                        } else
                        {
                            _AspectRatioType = AspectRatioType.SixteenByNine;
                        }

                        // SD presets ignore their own Interlaced flag; they follow
                        // _UseProgressiveForSd, so the default setting makes them interlaced.
                        if (SelectedFormatPreset.SD)
                        {
                            _IsInterlaced = !_UseProgressiveForSd;
                        } else
                        {
                            _IsInterlaced = SelectedFormatPreset.Interlaced;
                        }
                        // PsF is kept only for progressive output, so an interlaced result always
                        // clears it.
                        _IsPsf = SelectedFormatPreset.IsPsF && !_IsInterlaced;
                        _Framerate = GetFramerateFromXdFormat(SelectedFormatPreset);
                        
                        // ProcessEverythingChanged ends in ProcessFormatChange, which calls this
                        // setter again; the preset just applied matches the current values, so
                        // that call finds the same Name and stops.
                        ProcessEverythingChanged();
                    }
                    if (SelectedFormatPresetChanged != null)
                    {
                        SelectedFormatPresetChanged.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// NTSC and NTSCO share the 60 Hz family labels; only PAL switches to the 50 Hz family.
        /// </summary>
        public string LabelSd
        {
            get
            {
                return BroadcastFormat == BroadcastFormatType.PAL ? "576i50" : "480i60";
            }
        }

        public string LabelSd43
        {
            get
            {
                return BroadcastFormat == BroadcastFormatType.PAL ? "576i50 4:3" : "480i60 4:3";
            }
        }

        public string Label4kp60
        {
            get
            {
                return BroadcastFormat == BroadcastFormatType.PAL ? "2160p50" : "2160p60";
            }
        }

        public string Label4kp30
        {
            get
            {
                return BroadcastFormat == BroadcastFormatType.PAL ? "2160p25" : "2160p30";
            }
        }

        public string Label1080p60
        {
            get
            {
                return BroadcastFormat == BroadcastFormatType.PAL ? "1080p50" : "1080p60";
            }
        }

        public string Label1080p30
        {
            get
            {
                return BroadcastFormat == BroadcastFormatType.PAL ? "1080p25" : "1080p30";
            }
        }

        public string Label1080i
        {
            get
            {
                return BroadcastFormat == BroadcastFormatType.PAL ? "1080i50" : "1080i60";
            }
        }

        public string Label720p
        {
            get
            {
                return BroadcastFormat == BroadcastFormatType.PAL ? "720p50" : "720p60";
            }
        }

        /// <summary>
        /// Depends only on the 4Kp30 bit of the common exclusion set, unlike Is4kSupported, which
        /// also accepts 4Kp60.
        /// </summary>
        public bool Show4kButton
        {
            get
            {
                return (_ExcludedFormats & FormatFlags.FourKp30) == 0;
            }
        }

        /// <summary>
        /// Visible unless 1080p60 is in the common exclusion set.
        /// </summary>
        public bool Show3GButton
        {
            get
            {
                return (_ExcludedFormats & FormatFlags.Hd1080p60) == 0;
            }
        }

        /// <summary>
        /// Writes the base data object under the element name video_format.
        /// </summary>
        public XElement SaveToXml()
        {
            return SerializeDataObject("video_format");
        }

        /// <summary>
        /// After loading, the selection is first cleared and then matched again from the loaded
        /// values; ProcessEverythingChanged then refreshes every dependent binding.
        /// </summary>
        public void LoadFromXml(XElement videoFormatXml)
        {
            TryLoadDataObject(videoFormatXml);
            ProcessFormatChange(true);
            ProcessEverythingChanged();
        }

        /// <summary>
        /// Writes the backing fields only; a null argument is ignored. No change handler or
        /// notification runs, PsF and aspect ratio are left as they were, and the standard becomes
        /// PAL or NTSC, never NTSCO.
        /// </summary>
        public void LoadFromFormat(XDFormat formatToLoad)
        {
            if (formatToLoad != null)
            {
                _XRes = formatToLoad.XRes;
                _YRes = formatToLoad.YRes;
                _Framerate = GetFramerateFromXdFormat(formatToLoad);
                _IsInterlaced = formatToLoad.Interlaced;
                _BroadcastFormat = formatToLoad.IsPal ? BroadcastFormatType.PAL : BroadcastFormatType.NTSC;
            }
        }

        /// <summary>
        /// Calls the base hooks rather than the overrides. The override of
        /// ProcessBroadcastFormatChanges selects a preset, and that selection calls this method, so
        /// calling the override here would loop; only the final ProcessFormatChange re-matches a
        /// preset.
        /// </summary>
        protected void ProcessEverythingChanged()
        {
            base.ProcessBroadcastFormatChanges();
            NotifyPropertyChanged(nameof(LabelSd));
            NotifyPropertyChanged(nameof(LabelSd43));
            NotifyPropertyChanged(nameof(Label4kp60));
            NotifyPropertyChanged(nameof(Label4kp30));
            NotifyPropertyChanged(nameof(Label1080p60));
            NotifyPropertyChanged(nameof(Label1080p30));
            NotifyPropertyChanged(nameof(Label1080i));
            NotifyPropertyChanged(nameof(Label720p));
            NotifyPropertyChanged(nameof(IsNtscSelected));
            NotifyPropertyChanged(nameof(IsPalSelected));
            NotifyPropertyChanged(nameof(IsLandscape));
            NotifyPropertyChanged(nameof(IsPortrait));
            NotifyPropertyChanged(nameof(IsSquare));
            NotifyPropertyChanged(nameof(AspectRatio));
            NotifyPropertyChanged(nameof(AspectRatioString));
            base.ProcessInterlacedChanges();
            base.ProcessResolutionChanges();
            base.ProcessFramerateChanges();
            ProcessFormatChange();
        }

        /// <summary>
        /// After the base work, _Framerate is replaced with the entry of SupportedFramerates that
        /// has the same fraction, so the field holds that list's instance; if none matches, it is
        /// kept as it is.
        /// </summary>
        protected override void ProcessFramerateChanges()
        {
            base.ProcessFramerateChanges();

            foreach (var framerate in SupportedFramerates)
            {
                if (_Framerate.Denominator == framerate.Denominator && _Framerate.Numerator == framerate.Numerator)
                {
                    _Framerate = framerate;
                    break;
                }
            }

            ProcessFormatChange();
        }

        /// <summary>
        /// Rebuilds every preset slot and the preset list for the current standard, orientation,
        /// color space and exclusions, then restores the previous choice and refreshes the
        /// bindings.
        /// </summary>
        protected override void ProcessBroadcastFormatChanges()
        {
            base.ProcessBroadcastFormatChanges();
            bool isPal = _BroadcastFormat == BroadcastFormatType.PAL;
            bool isNtsco = _BroadcastFormat == BroadcastFormatType.NTSCO;

            // The current orientation is written into every format object before the lookups,
            // which filter on Orientation.
            foreach (var format in _Formats)
            {
                format.Orientation = Orientation;
            }

            // Records which slot was selected, compared by reference, before the slots are
            // replaced. The lambdas read the field when invoked, so they later select the new
            // standard's instance of the same slot.
            Action<XDFormat> lastPresetAction = null;
            if (_SelectedFormatPreset == _4kp60)
            {
                lastPresetAction = (v) => SelectedFormatPreset = _4kp60;
            }
            if (_SelectedFormatPreset == _4kp30)
            {
                lastPresetAction = (v) => SelectedFormatPreset = _4kp30;
            }
            if (_SelectedFormatPreset == _3840x1080)
            {
                lastPresetAction = (v) => SelectedFormatPreset = _3840x1080;
            }
            if (_SelectedFormatPreset == _1920x2160)
            {
                lastPresetAction = (v) => SelectedFormatPreset = _1920x2160;
            }
            if (_SelectedFormatPreset == _2880p60)
            {
                lastPresetAction = (v) => SelectedFormatPreset = _2880p60;
            }
            if (_SelectedFormatPreset == _2880p30)
            {
                lastPresetAction = (v) => SelectedFormatPreset = _2880p30;
            }
            if (_SelectedFormatPreset == _1080p60)
            {
                lastPresetAction = (v) => SelectedFormatPreset = _1080p60;
            }
            if (_SelectedFormatPreset == _1440p)
            {
                lastPresetAction = (v) => SelectedFormatPreset = _1440p;
            }
            if (_SelectedFormatPreset == _1080p)
            {
                lastPresetAction = (v) => SelectedFormatPreset = _1080p;
            }
            if (_SelectedFormatPreset == _1080psf30)
            {
                lastPresetAction = (v) => SelectedFormatPreset = _1080psf30;
            }
            if (_SelectedFormatPreset == _1080p24)
            {
                lastPresetAction = (v) => SelectedFormatPreset = _1080p24;
            }
            if (_SelectedFormatPreset == _1080psf24)
            {
                lastPresetAction = (v) => SelectedFormatPreset = _1080psf24;
            }
            if (_SelectedFormatPreset == _1080i)
            {
                lastPresetAction = (v) => SelectedFormatPreset = _1080i;
            }
            if (_SelectedFormatPreset == _720p)
            {
                lastPresetAction = (v) => SelectedFormatPreset = _720p;
            }
            if (_SelectedFormatPreset == _720p30)
            {
                lastPresetAction = (v) => SelectedFormatPreset = _720p30;
            }
            if (_SelectedFormatPreset == _Sd43)
            {
                lastPresetAction = (v) => SelectedFormatPreset = _Sd43;
            }
            // A selection that matches none of these slots, such as _720p24, which has no entry,
            // leaves the action null; the preset is then not carried over explicitly.
            if (_SelectedFormatPreset == _Sd)
            {
                lastPresetAction = (v) => SelectedFormatPreset = _Sd;
            }

            // Only the frame-rate numerator is compared, not the denominator; the standard is told
            // apart by the IsPal and IsNTSCO flags. FirstOrDefault takes the first match in
            // _Formats order.
            _4kp60 = _Formats.Where(f => f.XRes == 3840 && f.YRes == 2160 && !f.Interlaced && !f.IsPsF && f.FramerateNumerator == 60000 && f.IsPal == isPal && f.IsNTSCO == isNtsco).FirstOrDefault();
            // No width condition here, so the first 2160-line progressive format with a 30000
            // numerator in the standard is used, whatever its width.
            _4kp30 = _Formats.Where(f => f.YRes == 2160 && !f.Interlaced && !f.IsPsF && f.FramerateNumerator == 30000 && f.IsPal == isPal && f.IsNTSCO == isNtsco).FirstOrDefault();

            // The wide, tall and SD slots stay null in Squared orientation because the predicate
            // starts with the orientation check.
            _3840x1080 = _Formats.Where(f => Orientation != Orientation.Squared && f.XRes == 3840
                                                                              && f.YRes == 1080
                                                                              && !f.Interlaced
                                                                              && !f.IsPsF
                                                                              && f.FramerateNumerator == 60000
                                                                              && f.IsPal == isPal
                                                                              && f.IsNTSCO == isNtsco).FirstOrDefault();
            _1920x2160 = _Formats.Where(f => Orientation != Orientation.Squared && f.XRes == 1920 && f.YRes == 2160
                                                                          && !f.Interlaced && !f.IsPsF && f.FramerateNumerator == 60000
                                                                          && f.IsPal == isPal && f.IsNTSCO == isNtsco).FirstOrDefault();
            _1080p60 = _Formats.Where(f => f.XRes == 1920 && f.YRes == 1080
                                                                 && !f.Interlaced && !f.IsPsF && f.FramerateNumerator == 60000
                                                                 && f.IsPal == isPal && f.IsNTSCO == isNtsco).FirstOrDefault();
            _1440p = _Formats.Where(f => f.XRes == 2560 && f.YRes == 1440
                                                        && !f.Interlaced && !f.IsPsF && f.FramerateNumerator == 60000
                                                        && f.IsPal == isPal && f.IsNTSCO == isNtsco).FirstOrDefault();
            _2880p60 = _Formats.Where(f => f.XRes == 3840 && f.YRes == 2880
                                                          && !f.Interlaced && !f.IsPsF && f.FramerateNumerator == 60000
                                                          && f.IsPal == isPal && f.IsNTSCO == isNtsco).FirstOrDefault();
            _2880p30 = _Formats.Where(f => f.XRes == 3840 && f.YRes == 2880
                                                          && !f.Interlaced && !f.IsPsF && f.FramerateNumerator == 30000
                                                          && f.IsPal == isPal && f.IsNTSCO == isNtsco).FirstOrDefault();
            _1080p = _Formats.Where(f => f.XRes == 1920 && f.YRes == 1080
                                                          && !f.Interlaced && !f.IsPsF && f.FramerateNumerator == 30000
                                                          && f.IsPal == isPal && f.IsNTSCO == isNtsco).FirstOrDefault();
            _1080psf30 = _Formats.Where(f => f.XRes == 1920 && f.YRes == 1080
                                                          && !f.Interlaced && f.IsPsF && f.FramerateNumerator == 30000
                                                          && f.IsPal == isPal && f.IsNTSCO == isNtsco).FirstOrDefault();
            _1080p24 = _Formats.Where(f => f.XRes == 1920 && f.YRes == 1080
                                                          && !f.Interlaced && !f.IsPsF && f.FramerateNumerator == 24000
                                                          && f.IsPal == isPal && f.IsNTSCO == isNtsco).FirstOrDefault(); 
            _1080psf24 = _Formats.Where(f => f.XRes == 1920 && f.YRes == 1080
                                                          && !f.Interlaced && f.IsPsF && f.FramerateNumerator == 24000
                                                          && f.IsPal == isPal && f.IsNTSCO == isNtsco).FirstOrDefault(); 
            _1080i = _Formats.Where(f => f.XRes == 1920 && f.YRes == 1080
                                                         && f.Interlaced && f.FramerateNumerator == 30000
                                                         && f.IsPal == isPal && f.IsNTSCO == isNtsco).FirstOrDefault();
            _720p = _Formats.Where(f => f.XRes == 1280 && f.YRes == 720
                                                       && !f.Interlaced && !f.IsPsF && f.FramerateNumerator == 60000
                                                       && f.IsPal == isPal && f.IsNTSCO == isNtsco).FirstOrDefault();
            _720p30 = _Formats.Where(f => f.XRes == 1280 && f.YRes == 720
                                                         && !f.Interlaced && !f.IsPsF && f.FramerateNumerator == 30000
                                                         && f.IsPal == isPal && f.IsNTSCO == isNtsco).FirstOrDefault();
            _720p24 = _Formats.Where(f => f.XRes == 1280 && f.YRes == 720
                                                         && !f.Interlaced && !f.IsPsF && f.FramerateNumerator == 24000
                                                         && f.IsPal == isPal && f.IsNTSCO == isNtsco).FirstOrDefault();
            // SD height is 576 for PAL and 480 otherwise; interlacing and the numerator follow
            // _UseProgressiveForSd, and aspect 4:3 separates this slot from _Sd.
            _Sd43 = _Formats.Where(f => Orientation != Orientation.Squared && f.YRes == (isPal ? 576 : 480) && f.Interlaced == !_UseProgressiveForSd
                                                                      && f.FramerateNumerator == (_UseProgressiveForSd ? 60000 : 30000)
                                                                      && f.AspectRatio == "4:3" && f.IsPal == isPal
                                                                      && f.IsNTSCO == isNtsco).FirstOrDefault();
            _Sd = _Formats.Where(f => Orientation != Orientation.Squared && f.YRes == (isPal ? 576 : 480) && f.Interlaced == !_UseProgressiveForSd
                                                                      && f.FramerateNumerator == (_UseProgressiveForSd ? 60000 : 30000)
                                                                      && f.AspectRatio == "16:9" && f.IsPal == isPal
                                                                      && f.IsNTSCO == isNtsco).FirstOrDefault();
            _FormatPresets = new List<XDFormat>();

            // Example: PAL with Hd1080i in _ExcludedPalFormats drops 1080i only while PAL is
            // active; in NTSC or NTSCO the NTSC-specific set is merged in instead.
            FormatFlags mergedExcludedFormats = _ExcludedFormats | (isPal ? _ExcludedPalFormats : _ExcludedNtscFormats);
            // The list is built in this fixed order, and ProcessFormatChange falls back to element
            // 0, so the first allowed slot here is the default preset.
            if ((mergedExcludedFormats & FormatFlags.FourKp60) == 0 && _4kp60 != null)
            {
                _FormatPresets.Add(_4kp60);
            }
            if ((mergedExcludedFormats & FormatFlags.FourKp30) == 0 && _4kp30 != null)
            {
                _FormatPresets.Add(_4kp30);
            }
            // The non-16:9 UHD slots are offered only when SupportsAdvancedAspectRatio is true.
            if (SupportsAdvancedAspectRatio)
            {
                if ((mergedExcludedFormats & FormatFlags.Uhd3840x1080p) == 0 && _3840x1080 != null)
                {
                    _FormatPresets.Add(_3840x1080);
                }
                if ((mergedExcludedFormats & FormatFlags.Uhd1920x2160p) == 0 && _1920x2160 != null)
                {
                    _FormatPresets.Add(_1920x2160);
                }
                if ((mergedExcludedFormats & FormatFlags.Uhd3840x2880p60) == 0 && _2880p60 != null)
                {
                    _FormatPresets.Add(_2880p60);
                }
                if ((mergedExcludedFormats & FormatFlags.Uhd3840x2880p30) == 0 && _2880p30 != null)
                {
                    _FormatPresets.Add(_2880p30);
                }
            }
            
            // With BT.2020 active, only the 4K and advanced-aspect slots can appear, so 1440p and
            // every HD and SD preset drop out.
            if (!UseColorSpace2020)
            {
                if ((mergedExcludedFormats & FormatFlags.Hd1440p) == 0 && _1440p != null)
                {
                    _FormatPresets.Add(_1440p);
                }

                if ((mergedExcludedFormats & FormatFlags.Hd1080p60) == 0 && _1080p60 != null)
                {
                    _FormatPresets.Add(_1080p60);
                }
                if ((mergedExcludedFormats & FormatFlags.Hd1080p) == 0 && _1080p != null)
                {
                    _FormatPresets.Add(_1080p);
                }
                if ((mergedExcludedFormats & FormatFlags.Hd1080psf30) == 0 && _1080psf30 != null)
                {
                    _FormatPresets.Add(_1080psf30);
                }
                if ((mergedExcludedFormats & FormatFlags.Hd1080p24) == 0 && _1080p24 != null)
                {
                    _FormatPresets.Add(_1080p24);
                }
                if ((mergedExcludedFormats & FormatFlags.Hd1080psf24) == 0 && _1080psf24 != null)
                {
                    _FormatPresets.Add(_1080psf24);
                }
                if ((mergedExcludedFormats & FormatFlags.Hd1080i) == 0 && _1080i != null)
                {
                    _FormatPresets.Add(_1080i);
                }
                if ((mergedExcludedFormats & FormatFlags.Hd720p) == 0 && _720p != null)
                {
                    _FormatPresets.Add(_720p);
                }
                if ((mergedExcludedFormats & FormatFlags.Hd720p30) == 0 && _720p30 != null)
                {
                    _FormatPresets.Add(_720p30);
                }
                if ((mergedExcludedFormats & FormatFlags.Hd720p24) == 0 && _720p24 != null)
                {
                    _FormatPresets.Add(_720p24);
                }
                if ((mergedExcludedFormats & FormatFlags.Sd43) == 0 && _Sd43 != null)
                {
                    _FormatPresets.Add(_Sd43);
                }
                if ((mergedExcludedFormats & FormatFlags.Sd) == 0 && _Sd != null)
                {
                    _FormatPresets.Add(_Sd);
                }
            }
            NotifyPropertyChanged(nameof(FormatPresets));
            NotifyPropertyChanged(nameof(Is4kSupported));

            // Runs after the new list exists, because the setter rejects presets that are not in
            // _FormatPresets; an excluded or missing slot therefore leaves the old selection.
            if (lastPresetAction != null)
            {
                lastPresetAction.Invoke(SelectedFormatPreset);
            }

            NotifyPropertyChanged(nameof(LabelSd));
            NotifyPropertyChanged(nameof(LabelSd43));
            NotifyPropertyChanged(nameof(Label4kp60));
            NotifyPropertyChanged(nameof(Label4kp30));
            NotifyPropertyChanged(nameof(Label1080p60));
            NotifyPropertyChanged(nameof(Label1080p30));
            NotifyPropertyChanged(nameof(Label1080i));
            NotifyPropertyChanged(nameof(Label720p));
            NotifyPropertyChanged(nameof(IsNtscSelected));
            NotifyPropertyChanged(nameof(IsNtscoSelected));
            NotifyPropertyChanged(nameof(IsPalSelected));
            NotifyPropertyChanged(nameof(IsLandscape));
            NotifyPropertyChanged(nameof(IsPortrait));
            NotifyPropertyChanged(nameof(IsSquare));
            NotifyPropertyChanged(nameof(AspectRatio));
            NotifyPropertyChanged(nameof(AspectRatioString));
            // The first two overrides each end in ProcessFormatChange too, so the preset is
            // re-matched against the refreshed values more than once.
            ProcessResolutionChanges();
            ProcessFramerateChanges();
            ProcessFormatChange();

            // Done last so that the call is made on whichever preset is finally selected; nothing
            // is sent when none is.
            SelectedFormatPreset?.SendSessionTagNotification();
        }

        protected override void ProcessInterlacedChanges()
        {
            base.ProcessInterlacedChanges();
            ProcessFormatChange();
        }

        /// <summary>
        /// Notifies the view about XRes and YRes and then re-matches a preset for the new size.
        /// </summary>
        protected override void ProcessResolutionChanges()
        {
            base.ProcessResolutionChanges();
            NotifyPropertyChanged(nameof(XRes));
            NotifyPropertyChanged(nameof(YRes));
            ProcessFormatChange();
        }

        /// <summary>
        /// Scans every preset without stopping at the first hit, so the last preset that matches
        /// size, interlacing, PsF, frame-rate fraction and effective aspect ratio wins.
        /// </summary>
        protected void ProcessFormatChange(bool forceToPreset = false)
        {
            // Captured before the optional reset, so a forced re-match can still fall back to the
            // preset that was selected before it.
            XDFormat lastSelectedPreset = SelectedFormatPreset;

            if (forceToPreset)
            {
                // Forcing clears the selection through the setter, which notifies and raises the
                // event but does not touch resolution or frame rate.
                SelectedFormatPreset = null;
            }
            foreach (var formatPreset in _FormatPresets)
            {
                if (formatPreset.XRes == XRes && formatPreset.YRes == YRes && formatPreset.Interlaced == IsInterlaced && formatPreset.IsPsF == IsPsf &&
                    formatPreset.FramerateNumerator == Framerate.Numerator && formatPreset.FramerateDenominator == Framerate.Denominator 
                    && formatPreset.EffectiveAspectRatio == AspectRatioString)
                {
                    SelectedFormatPreset = formatPreset;
                }
            }
            // Without forcing, a value that matches nothing keeps the current preset. With
            // forcing, the fallback goes through the setter, which overwrites resolution,
            // interlacing and frame rate with that preset's values. An empty list leaves the
            // selection as it is.
            if (SelectedFormatPreset == null && _FormatPresets.Count() > 0)
            {
                if (lastSelectedPreset != null) {
                    SelectedFormatPreset = lastSelectedPreset;
                } else
                {
                    SelectedFormatPreset = _FormatPresets[0];
                }
            }
        }

        /// <summary>
        /// Returns the SupportedFramerates entry with the same numerator and denominator as the
        /// format; if there is none, it returns the 30000/1001 entry, or null when that is missing
        /// as well.
        /// </summary>
        protected VideoFramerate GetFramerateFromXdFormat(XDFormat format)
        {
            var matchingFramerate = SupportedFramerates.Where(f => f.Denominator == format.FramerateDenominator && f.Numerator == format.FramerateNumerator);
            if (matchingFramerate.Count() < 1)
            {
                return SupportedFramerates.Where(f => f.Numerator == 30000 && f.Denominator == 1001).FirstOrDefault();
            }
            return matchingFramerate.First();
        }
    }
}
