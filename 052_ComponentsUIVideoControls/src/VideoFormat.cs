/*
 * Models one video format for the UI: frame size, orientation, aspect ratio, interlacing, frame
 * rate, broadcast standard and one selected colour space. It turns these values into display
 * strings and into an XML element. Most setters store a value and then call one of the
 * Process*Changes helpers, which raise PropertyChanged for the derived strings that depend on it,
 * so bindings refresh without each getter tracking its inputs. The six colour-space flags act as a
 * radio group: each carries a ColorSpaceAttribute tag, and reflection over those tags picks, reads
 * and sets the one active flag. TryLoadDataObject and SerializeDataObject use the same attribute
 * names, and VideoFramerateCollection supplies the standard rates a loaded rate is matched
 * against.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using FrameWork.Versions.CLR;
using Framework.UI.Admin;

namespace Components.UI.VideoControls
{
    public class VideoFormat : INotifyPropertyChanged
    {
        /// <summary>
        /// Guards ProcessColorSpaceChanges against re-entry: its own SetValue calls run the flag
        /// setters, which call it again and must return at once.
        /// </summary>
        private bool _isInUpdate;
        /// <summary>
        /// Exactly one of these six flags is meant to be true; 709 starts as the selected one, so
        /// SelectedColorSpace works on a new instance.
        /// </summary>
        private bool _colorSpace601 = false;
        private bool _colorSpace709 = true;
        private bool _colorSpace709_10Bit = false;
        private bool _colorSpace2100PQ = false;
        private bool _colorSpace2100HLG = false;
        private bool _colorSpace2020 = false;

        /// <summary>
        /// The attribute name is the string written to and read from the color_space XML attribute
        /// and returned by SelectedColorSpace.
        /// </summary>
        [ColorSpace("ccir_601")]
        public bool UseColorSpace601
        {
            get { return _colorSpace601; }
            // Storing the value and then calling ProcessColorSpaceChanges makes this flag the only
            // true one, because the helper receives this property's name through CallerMemberName.
            set { _colorSpace601 = value; ProcessColorSpaceChanges();  }
        }

        [ColorSpace("ccir_709")]
        public bool UseColorSpace709
        {
            get { return _colorSpace709; }
            set { _colorSpace709 = value; ProcessColorSpaceChanges(); }
        }

        [ColorSpace("ccir_709_10bit")]
        public bool UseColorSpace709_10Bit
        {
            get { return _colorSpace709_10Bit; }
            set { _colorSpace709_10Bit = value; ProcessColorSpaceChanges(); }
        }

        [ColorSpace("bt_2100_pq")]
        public bool UseColorSpace2100PQ
        {
            get { return _colorSpace2100PQ; }
            set { _colorSpace2100PQ = value; ProcessColorSpaceChanges(); }
        }

        [ColorSpace("bt_2100_hlg")]
        public bool UseColorSpace2100HLG
        {
            get { return _colorSpace2100HLG; }
            set { _colorSpace2100HLG = value; ProcessColorSpaceChanges(); }
        }

        [ColorSpace("bt_2020")]
        public bool UseColorSpace2020
        {
            get { return _colorSpace2020; }
            // Unlike the other flags, this setter does nothing when the value is unchanged, and
            // after a change it also raises the broadcast-format notifications and events.
            set { if (_colorSpace2020 != value) { _colorSpace2020 = value; ProcessColorSpaceChanges(); ProcessBroadcastFormatChanges(); } }
        }

        /// <summary>
        /// When false, ColorSpace ignores the flags and derives the space from width, and BitDepth
        /// stays at 8.
        /// </summary>
        private bool _SupportsHDROptions = false;
        public bool SupportsHDROptions
        {
            get { return _SupportsHDROptions; }
            set
            {
                _SupportsHDROptions = value;
                NotifyPropertyChanged("SupportsHDROptions");
            }
        }

        public string BitDepth
        {
            get
            {
                // Example: HDR options on with BT.2100 PQ selected gives "16"; the same flag with
                // HDR options off, or 709 or 601 selected, gives "8".
                if (SupportsHDROptions && (UseColorSpace2100HLG || UseColorSpace2100PQ || UseColorSpace2020 || UseColorSpace709_10Bit))
                    return "16";

                return "8";
            }
        }

        public string SelectedColorSpace
        {
            get
            {
                // Reads every tagged flag property and returns the tag of the one that is true;
                // Single throws InvalidOperationException if no flag or more than one flag is
                // true.
                var colorSpace = GetType().GetProperties()
                    .Where(x => x.GetCustomAttributes<ColorSpaceAttribute>().Any()).Single(x => (bool)x.GetValue(this)).GetCustomAttribute<ColorSpaceAttribute>().Name;

                return colorSpace;
            }
        }

        private void SetSelectedColorSpace(string tag)
        {
            // Looks up the flag whose tag equals the given string; an unknown tag makes Single
            // throw, which TryLoadDataObject catches and reports as failure.
            var prop = GetType().GetProperties()
                .Where(x => x.GetCustomAttributes<ColorSpaceAttribute>().Any()).Single(x => x.GetCustomAttribute<ColorSpaceAttribute>().Name.Equals(tag));

            // Assigning true runs that flag's own setter, so ProcessColorSpaceChanges clears the
            // other flags.
            prop.SetValue(this, true);
        }

        /// <summary>
        /// caller holds the name of the flag property whose setter ran, for example
        /// "UseColorSpace2100HLG".
        /// </summary>
        private void ProcessColorSpaceChanges([CallerMemberName] string caller = null)
        {
            if (_isInUpdate)
                return;

            _isInUpdate = true;

            var props = from p in GetType().GetProperties()
                        where p.GetCustomAttributes<ColorSpaceAttribute>().Any()
                        select p;

            // Each tagged flag is set to whether its name matches the caller, which gives
            // radio-button behaviour: after UseColorSpace2020 is assigned, only that flag is true.
            // The setters re-entered here return early because _isInUpdate is set.
            foreach (var prop in props)
            {
                var selected = prop.Name.Equals(caller);
                prop.SetValue(this, selected);

                NotifyPropertyChanged(prop.Name);
            }

            // The verbose tag ends with the short colour-space name, so it is refreshed after any
            // flag change.
            NotifyPropertyChanged("VerboseTagWithCS");

            _isInUpdate = false;
        }


        protected VideoFramerate _Framerate;
        protected string _Name;
        protected bool _IsPsf;
        protected AspectRatioType _AspectRatioType;
        protected Orientation _Orientation;
        protected int _XRes = 1920;
        protected int _YRes = 1080;
        protected bool _IsInterlaced = true;
        protected readonly VideoFramerateCollection _SupportedFramerates = new VideoFramerateCollection();
        /// <summary>
        /// Field initializers run once per instance: when switcher properties are set, only
        /// standard rates whose decimal value does not exceed the configured switcher frame rate
        /// are kept, otherwise all nine. Changing the configuration later does not refilter this
        /// list.
        /// </summary>
        protected readonly VideoFramerateCollection _SessionFramerates = new VideoFramerateCollection(new VideoFramerateCollection().Where(item => Components.UI.Config.SwitcherProperties.PropertiesSet ? item.DecimalValue <= Components.UI.Config.SwitcherProperties.Framerate : true ).ToList());
        /// <summary>
        /// Same filter with a fixed cap of 29.97002997 (30000/1001): NTSC at 29.97 and the slower
        /// rates stay, while Streaming at 30 and every faster rate are dropped. With no switcher
        /// properties set, all nine rates remain.
        /// </summary>
        protected readonly VideoFramerateCollection _HLCSessionFramerates = new VideoFramerateCollection(new VideoFramerateCollection().Where(item => Components.UI.Config.SwitcherProperties.PropertiesSet ? item.DecimalValue <= 29.97002997002997 : true ).ToList());
        protected BroadcastFormatType _BroadcastFormat = BroadcastFormatType.NTSC;
        /// <summary>
        /// Backing delegate for the explicitly implemented PropertyChanged event;
        /// NotifyPropertyChanged invokes it.
        /// </summary>
        protected PropertyChangedEventHandler _PropertyChanged;

        /// <summary>
        /// These events have no access modifier, so they are private; the Process*Changes helpers
        /// raise them only when a handler is attached.
        /// </summary>
        event EventHandler BroadcastFormatChanged;
        event EventHandler OrientationChanged;
        event EventHandler IsInterlacedChanged;
        event EventHandler FramerateChanged;
        event EventHandler ResolutionChanged;

        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }

        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public string ShortTag
        {
            get
            {
                // An unset or non-positive frame rate gives an empty tag rather than a division by
                // zero.
                if (Framerate == null || Framerate.Denominator <= 0 || Framerate.Numerator <= 0)
                    return "";

                // Interlaced formats report the field rate, which is twice the frame rate:
                // 30000/1001 interlaced gives 59.94.
                double fr = ((float)Framerate.Numerator / (float)Framerate.Denominator) * (IsInterlaced ? 2.0 : 1.0);

                // Only a landscape 16:9 or 4:3 frame shows the height alone; portrait orientations
                // and the 8:9 and 32:9 ratios show width x height.
                bool showXRes = ((Orientation != Orientation.Landscape) || (AspectRatioType == AspectRatioType.EightByNine) || (AspectRatioType == AspectRatioType.ThirtyTwoByNine));
                //Figure resultion to display
                var res = showXRes ? EffectiveXRes + "x" + EffectiveYRes : EffectiveYRes.ToString();

                //If this small video format represents a 4K format,
                //Place 4K designation before the framerate.
                string sizeTag = ((YRes == 2160) && (XRes == 3840)) ? "(4K) " : "";

                // Example: 1920x1080 landscape 16:9 interlaced at 30000/1001 gives "1080/59.94i",
                // and 3840x2160 progressive at 60000/1000 gives "(4K) 2160/60p". PsF takes
                // precedence over i and p.
                string result = string.Format("{0}{1}/{2:0.##}{3}",
                    sizeTag,
                    res,
                    fr,
                    IsPsf ? "PsF" : IsInterlaced ? "i" : "p");

                return result;
            }
        }

        public string VerboseTag
        {
            get
            {
                if (Framerate == null || Framerate.Denominator <= 0 || Framerate.Numerator <= 0)
                    return "";

                // Example: the default size in landscape 16:9 NTSC interlaced at 30000/1001 gives
                // "1920 x 1080 Landscape, HD 16:9 NTSC 59.94i". The class label is 4K UHD for YRes
                // 2160 or more, otherwise HD or SD from IsHD.
                string result = string.Format("{0} x {1} {2}, {3} {4} {5} {6}",
                    EffectiveXRes,
                    EffectiveYRes,
                    Orientation.ToString(),
                    YRes >= 2160 ? "4K UHD" : IsHD ? "HD" : "SD",
                    AspectRatioString,
                    BroadcastFormat,
                    FramerateString);

                return result;
            }
        }
        public string VerboseTagWithCS
        {
            get
            {
                if (Framerate == null || Framerate.Denominator <= 0 || Framerate.Numerator <= 0)
                    return "";

                // Same layout as VerboseTag with the short colour-space name appended, for example
                // "... 59.94i SDR".
                string result = string.Format("{0} x {1} {2}, {3} {4} {5} {6} {7}",
                    EffectiveXRes,
                    EffectiveYRes,
                    Orientation.ToString(),
                    YRes >= 2160 ? "4K UHD" : IsHD ? "HD" : "SD",
                    AspectRatioString,
                    BroadcastFormat,
                    FramerateString,
                    ColorSpaceNameShort);

                return result;
            }
        }

        public string FramerateString
        {
            get
            {
                if (Framerate == null || Framerate.Denominator <= 0 || Framerate.Numerator <= 0)
                    return "";

                // Same field-rate rule as ShortTag; 24000/1001 progressive gives "23.98p".
                double fr = ((float)Framerate.Numerator / (float)Framerate.Denominator) * (IsInterlaced ? 2.0 : 1.0);

                string result = string.Format("{0:0.##}{1}",
                    fr,
                    IsPsf ? "PsF" : IsInterlaced ? "i" : "p");

                return result;
            }
        }

        public string FrameSizeString
        {
            get { return string.Format("{0} x {1}", EffectiveXRes, EffectiveYRes); }
        }

        public string ColorSpace
        {
            get
            {
                if (!SupportsHDROptions)
                {
                    // Without HDR options the stored flags are ignored and the colour space
                    // follows resolution alone: wider than 720 is 709, 720 or narrower is 601.
                    return IsHD ? "ccir_709" : "ccir_601";
                }

                // With HDR options the selected flag's tag is returned, so exactly one flag must
                // be true at this point.
                return SelectedColorSpace;
            }
        }

        public string ColorSpaceNameShort
        {
            get
            {
                // Reads the fields directly in priority order HLG, PQ, 2020, 709 10-bit, whatever
                // SupportsHDROptions says; 601 and 709 both fall through to SDR.
                if (_colorSpace2100HLG)
                    return "BT.2100 HLG";
                if (_colorSpace2100PQ)
                    return "BT.2100 PQ";
                if (_colorSpace2020)
                    return "BT.2020";
                if (_colorSpace709_10Bit)
                    return "SDR 10-Bit";

                return "SDR";
            }
        }

        public string ColorSpaceName
        {
            get
            {
                // Same priority order as ColorSpaceNameShort, with the longer labels.
                if (_colorSpace2100HLG)
                    return "Hybrid Log Gamma (BT.2100 HLG)";
                if (_colorSpace2100PQ)
                    return "Perceptual Quantization (BT.2100 PQ)";
                if (_colorSpace2020)
                    return "10-Bit SDR (BT.2020)";
                if (_colorSpace709_10Bit)
                    return "10-Bit SDR (BT.709)";

                return "Standard Dynamic Range (SDR)";
            }
        }

        public string SignalType
        {
            // The scan letter comes from the broadcast standard, not from IsInterlaced: NTSC or
            // NTSCJ at 1080 gives "1080i", and any other standard gives "1080p".
            get { return string.Format("{0}{1}", YRes, IsNTSC ? "i" : "p"); }
        }

        public virtual int XRes
        {
            get { return _XRes; }
            set
            {
                // Only a real change notifies and runs ProcessResolutionChanges, so repeated equal
                // assignments from bindings cause no refresh.
                if (value != _XRes)
                {
                    _XRes = value;
                    NotifyPropertyChanged("XRes");

                    ProcessResolutionChanges();
                }
            }
        }

        public virtual int YRes
        {
            get { return _YRes; }
            set { if (value != _YRes) { _YRes = value; NotifyPropertyChanged("YRes"); ProcessResolutionChanges(); } }
        }

        public virtual int EffectiveXRes
        {
            get
            {
                // Landscape and Portrait reorder the stored pair so the longer side runs
                // horizontally or vertically, whatever order it was stored in: 1080x1920 in
                // Landscape reports 1920 wide. PortraitFliped reports _YRes for both sides, a
                // square frame. LandscapeFliped and any other value use the stored width.
                switch (Orientation)
                {
                    case Orientation.Landscape:
                        return Math.Max(_XRes, _YRes);
                    case Orientation.Portrait:
                        return Math.Min(_XRes, _YRes);
                    case Orientation.PortraitFliped:
                        return _YRes;
                    case Orientation.LandscapeFliped:
                    default:
                        return _XRes;
                }
            }
        }

        public virtual int EffectiveYRes
        {
            get
            {
                // Mirror of EffectiveXRes: Landscape takes the shorter side, Portrait the longer,
                // and the remaining cases the stored height.
                switch (Orientation)
                {
                    case Orientation.Landscape:
                        return Math.Min(_XRes, _YRes);
                    case Orientation.Portrait:
                        return Math.Max(_XRes, _YRes);
                    case Orientation.PortraitFliped:
                        return _YRes;
                    case Orientation.LandscapeFliped:
                    default:
                        return _YRes;
                }
            }
        }

        public int AudioLatency
        {
            // One unit of latency for HD and none for SD; IsHD depends on XRes only.
            get { return IsHD ? 1 : 0; }
        }

        public double AspectRatio
        {
            get
            {
                // Width over height: 4:3 is about 1.333, 16:9 about 1.778, 8:9 about 0.889 and
                // 32:9 about 3.556. Any other type falls back to 16:9, and orientation is not
                // applied.
                switch (_AspectRatioType)
                {
                    case AspectRatioType.FourByThree:
                        return 4.0 / 3.0;
                    case AspectRatioType.SixteenByNine:
                        return 16.0 / 9.0;
                    case AspectRatioType.EightByNine:
                        return 8.0/9.0;
                    case AspectRatioType.ThirtyTwoByNine:
                        return 32 / 9.0;
                    default:
                        return 16.0 / 9.0;
                }
            }
        }

        public string AspectRatioString
        {
            get
            {
                // PortraitFliped always reads 1:1, matching the square frame that EffectiveXRes
                // and EffectiveYRes give it.
                if (_Orientation == Orientation.PortraitFliped) //Square Pixels
                    return "1:1";

                if (_Orientation == Orientation.Portrait)
                {
                    // Portrait swaps the ratio terms for display, with 9:16 as the fallback.
                    switch (_AspectRatioType)
                    {
                        case AspectRatioType.FourByThree:
                            return "3:4";
                        case AspectRatioType.SixteenByNine:
                            return "9:16";
                        case AspectRatioType.EightByNine:
                            return "8:9";
                        case AspectRatioType.ThirtyTwoByNine:
                            return "9:32";
                        default:
                            return "9:16";
                    } 
                }
                
                switch (_AspectRatioType)
                {
                    case AspectRatioType.FourByThree:
                        return "4:3";
                    case AspectRatioType.SixteenByNine:
                        return "16:9";
                    case AspectRatioType.EightByNine:
                        return "9:8";
                    case AspectRatioType.ThirtyTwoByNine:
                        return "32:9";
                    default:
                        return "16:9";
                }
            }
        }

        public bool IsHD
        {
            // HD is decided by width alone, so a portrait 1080x1920 counts as HD while a 720-wide
            // SD frame does not.
            get { return XRes > 720; }
        }

        public bool IsInterlaced
        {
            get { return _IsInterlaced; }
            set
            {
                // There is no equality check: every assignment raises the interlacing
                // notifications and IsInterlacedChanged.
                _IsInterlaced = value;
                ProcessInterlacedChanges();
            }
        }

        public bool IsPsf
        {
            get { return _IsPsf; }
            set
            {
                _IsPsf = value;
                ProcessInterlacedChanges();
            }
        }

        public virtual bool IsPAL
        {
            // Derived only from the BroadcastFormat flags; the setter discards the value.
            get { return BroadcastFormat.HasFlag(BroadcastFormatType.PAL); }
            set { }
        }

        public virtual bool IsNTSC
        {
            get { return BroadcastFormat.HasFlag(BroadcastFormatType.NTSC) || BroadcastFormat.HasFlag(BroadcastFormatType.NTSCJ); }
            set { }
        }

        public VideoFramerate Framerate
        {
            get { return _Framerate; }
            set
            {
                // VideoFramerate compares numerator and denominator, so assigning an equal rate
                // from another instance neither replaces the stored one nor notifies. While no
                // rate is stored, every assignment is accepted.
                if (_Framerate == null || !_Framerate.Equals(value))
                {
                    _Framerate = value;
                    ProcessFramerateChanges();
                }
            }
        }

        public virtual bool TryLoadDataObject(XElement element)
        {
            // Each value starts from the current state, so attributes missing from the element
            // keep what the instance already has, and failed parses keep it too. Results are held
            // in locals and applied together near the end.
            bool willReturn = false;
            // A null element returns false and changes nothing.
            if (element == null)
                return willReturn;

            try
            {
                string name = Name;
                BroadcastFormatType broadcastFormat = BroadcastFormat;
                Orientation orientation = Orientation;
                AspectRatioType aspectRatioType = _AspectRatioType;
                int xRes = XRes;
                int yRes = YRes;
                bool interlaced = IsInterlaced;
                bool is_psf = IsPsf;
                int framerateNumerator = 0;
                int framerateDenominator = 0;
                if (Framerate != null)
                {
                    framerateDenominator = Framerate.Denominator;
                    framerateNumerator = Framerate.Numerator;
                }

                if (element.HasAttribute("name"))
                    name = element.Attribute("name").Value;

                if (element.HasAttribute("broadcast_format"))
                {
                    BroadcastFormatType resultEnum = BroadcastFormatType.NTSC;
                    if (Enum.TryParse<BroadcastFormatType>(element.Attribute("broadcast_format").Value, true, out resultEnum))
                        broadcastFormat = resultEnum;
                }

                // Unlike the other values, orientation does not fall back to the current one:
                // without the attribute it becomes Landscape.
                Orientation parsedOrientation = Orientation.Landscape;
                if (element.HasAttribute("orientation"))
                {
                    Enum.TryParse<Orientation>(element.Attribute("orientation").Value, true, out parsedOrientation);
                }
                orientation = parsedOrientation;

                // Everything except name, broadcast format and orientation is read from the child
                // properties element.
                if (element.HasElements)
                {
                    var properties = element.Element("properties");
                    if (properties != null && properties.HasAttributes)
                    {
                        if (properties.HasAttribute("aspect_ratio_type"))
                        {
                            // Unrecognised text maps to 16:9.
                            switch (properties.Attribute("aspect_ratio_type").Value)
                            {
                                case "16:9":
                                    aspectRatioType = AspectRatioType.SixteenByNine;
                                    break;
                                case "4:3":
                                    aspectRatioType = AspectRatioType.FourByThree;
                                    break;
                                case "8:9":
                                    aspectRatioType = AspectRatioType.EightByNine;
                                    break;
                                case "32:9":
                                    aspectRatioType = AspectRatioType.ThirtyTwoByNine;
                                    break;
                                default:
                                    aspectRatioType = AspectRatioType.SixteenByNine;
                                    break;
                            }
                        }

                        if (properties.HasAttribute("color_space"))
                        {
                            var colorSpace = properties.Attribute("color_space").Value;
                            // Applied at once rather than held in a local. An unknown tag throws
                            // inside Single before anything is set, so the load returns false and
                            // the instance is unchanged.
                            SetSelectedColorSpace(colorSpace);                            
                        }

                        if (properties.HasAttribute("width"))
                        {
                            int result;
                            if (int.TryParse(properties.Attribute("width").Value, out result))
                                xRes = result;
                        }

                        if (properties.HasAttribute("height"))
                        {
                            int result;
                            if (int.TryParse(properties.Attribute("height").Value, out result))
                                yRes = result;
                        }

                        if (properties.HasAttribute("interlaced"))
                        {
                            bool result;
                            if (bool.TryParse(properties.Attribute("interlaced").Value, out result))
                                interlaced = result;
                        }

                        if (properties.HasAttribute("is_psf"))
                        {
                            bool result;
                            if (bool.TryParse(properties.Attribute("is_psf").Value, out result))
                                is_psf = result;
                        }

                        // Numerator and denominator are parsed separately; a missing one keeps the
                        // current rate's value, or 0 when no rate was set.
                        if (properties.HasAttribute("framerate_n"))
                        {
                            int result;
                            if (int.TryParse(properties.Attribute("framerate_n").Value, out result))
                                framerateNumerator = result;
                        }

                        if (properties.HasAttribute("framerate_d"))
                        {
                            int result;
                            if (int.TryParse(properties.Attribute("framerate_d").Value, out result))
                                framerateDenominator = result;
                        }
                    }
                }

                // Name, BroadcastFormat and Orientation go through their setters and notify.
                // Aspect ratio, size and scan flags are written to fields directly and announced
                // together by ProcessResolutionChanges.
                Name = name;
                BroadcastFormat = broadcastFormat;
                // Without advanced aspect-ratio support, the loaded orientation is discarded and
                // Landscape is used.
                Orientation = SupportsAdvancedAspectRatio ? orientation : Orientation.Landscape;
                _AspectRatioType = aspectRatioType;
                _XRes = xRes;
                _YRes = yRes;
                _IsInterlaced = interlaced;
                _IsPsf = is_psf;

                ProcessResolutionChanges();

                VideoFramerateCollection framerates = new VideoFramerateCollection();
                willReturn = false;
                // Prefers the matching entry from a fresh standard collection, so 30000/1001 picks
                // the NTSC entry. A pair outside the list, such as 0/0 when no rate was present,
                // becomes a new VideoFramerate.
                foreach (var fr in framerates)
                {
                    if (fr.Numerator == framerateNumerator && fr.Denominator == framerateDenominator)
                    {
                        Framerate = fr;
                        willReturn = true;
                        break;
                    }
                }

                if (!willReturn)
                    Framerate = new VideoFramerate(framerateNumerator, framerateDenominator);

                // Reaching this line means success, whether or not the rate matched a standard
                // entry. Any exception above skips it and the method returns false, keeping the
                // values already applied.
                willReturn = true;
            }
            catch { }

            return willReturn;
        }

        public virtual XElement SerializeDataObject(String elementName = "video_format")
        {
            // A null or empty element name yields null instead of an element.
            if (String.IsNullOrEmpty(elementName))
                return null;

            var serializedElement = new XElement(elementName);
            if (!String.IsNullOrEmpty(Name))
                serializedElement.Add(new XAttribute("name", Name));

            string aspectRatioType = "square_pixels";
            // Uses the same ratio strings that TryLoadDataObject accepts, so a saved type reloads
            // to itself.
            switch (_AspectRatioType)
            {
                case AspectRatioType.FourByThree:
                    aspectRatioType = "4:3";
                    break;
                case AspectRatioType.SixteenByNine:
                    aspectRatioType = "16:9";
                    break;
                case AspectRatioType.EightByNine:
                    aspectRatioType = "8:9";
                    break;
                case AspectRatioType.ThirtyTwoByNine:
                    aspectRatioType = "32:9";
                    break;
                default:
                    aspectRatioType = "16:9";
                    break;
            }

            serializedElement.Add(new XAttribute("broadcast_format", Enum.GetName(typeof(BroadcastFormatType), BroadcastFormat)));
            serializedElement.Add(new XAttribute("orientation", Enum.GetName(typeof(Orientation), Orientation)));

            var properties = new XElement("properties");
            properties.Add(new XAttribute("aspect_ratio_type", aspectRatioType));
            // Size and scan flags are written only when both dimensions are positive; the booleans
            // are lower-cased, which bool.TryParse accepts on reload.
            if (XRes > 0 && YRes > 0)
            {
                properties.Add(new XAttribute("width", XRes));
                properties.Add(new XAttribute("height", YRes));
                properties.Add(new XAttribute("interlaced", IsInterlaced.ToString().ToLower()));
                properties.Add(new XAttribute("is_psf", IsPsf.ToString().ToLower()));
            }
            // An unset or non-positive rate is omitted, so a reload keeps the target's existing
            // rate.
            if (Framerate != null && Framerate.Numerator > 0 && Framerate.Denominator > 0)
            {
                properties.Add(new XAttribute("framerate_n", Framerate.Numerator));
                properties.Add(new XAttribute("framerate_d", Framerate.Denominator));
            }

            // Writes ColorSpace, not SelectedColorSpace: without HDR options this is ccir_709 or
            // ccir_601 from the width, and a reload selects that flag. With HDR options, exactly
            // one flag must be true.
            properties.Add(new XAttribute("color_space", ColorSpace));

            if (properties.HasAttributes)
                serializedElement.Add(properties);
            
            return serializedElement;
        }

        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            // No name or no subscribers means no event.
            if (String.IsNullOrEmpty(propertyName) || _PropertyChanged == null)
                return;

            _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Called when BroadcastFormat, Orientation, SupportsAdvancedAspectRatio or
        /// UseColorSpace2020 changes; it raises both BroadcastFormatChanged and OrientationChanged,
        /// whichever value actually changed.
        /// </summary>
        protected virtual void ProcessBroadcastFormatChanges()
        {
            NotifyPropertyChanged("BroadcastFormat");
            NotifyPropertyChanged("Orientation");
            NotifyPropertyChanged("IsNTSC");
            NotifyPropertyChanged("IsPAL");
            NotifyPropertyChanged("IsMultiformat");
            NotifyPropertyChanged("SignalType");

            if (BroadcastFormatChanged != null)
                BroadcastFormatChanged(this, EventArgs.Empty);

            if (OrientationChanged != null)
                OrientationChanged(this, EventArgs.Empty);
        }

        protected virtual void ProcessInterlacedChanges()
        {
            NotifyPropertyChanged("IsInterlaced");
            NotifyPropertyChanged("IsPsf");
            NotifyPropertyChanged("ShortTag");

            if (IsInterlacedChanged != null)
                IsInterlacedChanged(this, EventArgs.Empty);
        }

        protected virtual void ProcessResolutionChanges()
        {
            // Lists the derived members that read XRes or YRes; a new getter that depends on size
            // must be added here to refresh after a resize or a load.
            NotifyPropertyChanged("IsHD");
            NotifyPropertyChanged("AspectRatio");
            NotifyPropertyChanged("AspectRatioString");
            NotifyPropertyChanged("ShortTag");
            NotifyPropertyChanged("VerboseTagWithCS");
            NotifyPropertyChanged("AudioLatency");
            NotifyPropertyChanged("ColorSpace");
            NotifyPropertyChanged("SignalType");

            if (ResolutionChanged != null)
                ResolutionChanged(this, EventArgs.Empty);
        }

        protected virtual void ProcessFramerateChanges()
        {
            NotifyPropertyChanged("Framerate");

            if (FramerateChanged != null)
                FramerateChanged(this, EventArgs.Empty);
        }

        public AspectRatioType AspectRatioType
        {
            get { return _AspectRatioType; }
            set 
            { 
                // Always notifies, with no equality check; ShortTag and the verbose tags are not
                // re-announced here.
                _AspectRatioType = value;
                NotifyPropertyChanged("AspectRatioType");
                NotifyPropertyChanged("AspectRatioString");
                NotifyPropertyChanged("AspectRatio");
            }
        }

        public Orientation Orientation
        {
            get { return _Orientation; }
            set
            {
                if (_Orientation != value)
                {
                    _Orientation = value;
                    ProcessBroadcastFormatChanges();
                }
            }
        }

        private bool _SupportsAdvancedAspectRatio = false;
        public bool SupportsAdvancedAspectRatio
        {
            get { return _SupportsAdvancedAspectRatio; }
            set
            {
                if (_SupportsAdvancedAspectRatio != value)
                {
                    _SupportsAdvancedAspectRatio = value;

                    // Turning support off forces Landscape through the Orientation setter, which
                    // notifies on its own if the orientation changed.
                    if (!_SupportsAdvancedAspectRatio)
                        Orientation = Orientation.Landscape;

                    ProcessBroadcastFormatChanges();
                    NotifyPropertyChanged("SupportsAdvancedAspectRatio");
                }
            }
        }

        public BroadcastFormatType BroadcastFormat
        {
            get { return _BroadcastFormat; }
            set
            {
                if (_BroadcastFormat != value)
                {
                    _BroadcastFormat = value;
                    ProcessBroadcastFormatChanges();
                }
            }
        }

        public VideoFramerateCollection SupportedFramerates
        {
            get { return _SupportedFramerates; }
        }

        public VideoFramerateCollection SessionFramerates
        {
            get 
            { 
                // The Core product type gets the list capped at 29.97; other products get the list
                // capped by the switcher frame rate.
                return (Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Core) ? _HLCSessionFramerates : _SessionFramerates;
            }
        }

        /// <summary>
        /// Private tag that marks the six colour-space flags and carries their serialized names;
        /// the reflection lookups find the flags only through it.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        private sealed class ColorSpaceAttribute : Attribute
        {
            public readonly string Name;

            public ColorSpaceAttribute(string name)
            {
                Name = name;
            }
        }
    }

    /// <summary>
    /// A rational frame rate whose parts are set only by the constructor; equality compares
    /// numerator and denominator.
    /// </summary>
    public sealed class VideoFramerate : IEquatable<VideoFramerate>
    {
        public int Numerator { get; private set; }
        public int Denominator { get; private set; }

        public string DisplayName
        {
            get
            {
                // Example: 24000/1001 shows "23.98 fps", and a zero part shows "0.0".
                if (Numerator != 0 && Denominator != 0)
                    return string.Format("{0:0.##} fps", ((float)Numerator / (float)Denominator));

                return "0.0";
            }
        }

        public double DecimalValue
        {
            // Double division means a zero denominator gives infinity, or NaN for 0/0, rather than
            // throwing.
            get { return ((double)Numerator / (double)Denominator); }
        }

        public VideoFramerate(int numerator, int denominator)
        {
            Numerator = numerator;
            Denominator = denominator;
        }

        public override bool Equals(object obj)
        {
            bool willReturn = false;
            if (obj == null)
                return willReturn;

            if (obj is VideoFramerate)
                willReturn = Equals(obj as VideoFramerate);
            else
                willReturn = base.Equals(obj);

            return willReturn;
        }

        public bool Equals(VideoFramerate format)
        {
            // Null is never equal, and fractions are not reduced: 30000/1001 and 60000/2002
            // compare unequal.
            return format != null && (Denominator == format.Denominator) && (Numerator == format.Numerator);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    /// <summary>
    /// Read-only list of the nine standard rates in ascending order from 15 to 60 fps. The static
    /// members build a new instance on every access, so comparisons must use Equals.
    /// </summary>
    public sealed class VideoFramerateCollection : System.Collections.ObjectModel.ReadOnlyCollection<VideoFramerate>
    {
        public static VideoFramerate Streaming15 { get { return new VideoFramerate(15000, 1000); } }
        public static VideoFramerate PAL_FILM { get { return new VideoFramerate(24000, 1000); } }
        public static VideoFramerate NTSC_FILM { get { return new VideoFramerate(24000, 1001); } }
        /// <summary>
        /// 30000/1200 is 25 fps, and PAL50 below, at 60000/1200, is 50 fps.
        /// </summary>
        public static VideoFramerate PAL { get { return new VideoFramerate(30000, 1200); } }
        public static VideoFramerate NTSC { get { return new VideoFramerate(30000, 1001); } }
        public static VideoFramerate Streaming { get { return new VideoFramerate(30000, 1000); } }
        public static VideoFramerate PAL50 { get { return new VideoFramerate(60000, 1200); } }
        public static VideoFramerate NTSC60 { get { return new VideoFramerate(60000, 1001); } }
        public static VideoFramerate Streaming60 { get { return new VideoFramerate(60000, 1000); } }

        public VideoFramerateCollection()
            : base(new System.Collections.Generic.List<VideoFramerate>()
            {
                Streaming15,
                NTSC_FILM,
                PAL_FILM,
                PAL,
                NTSC,
                Streaming,
                PAL50,
                NTSC60,
                Streaming60
            })
        {
        }

        /// <summary>
        /// Wraps a list built by the caller; used for the filtered session lists.
        /// </summary>
        public VideoFramerateCollection(System.Collections.Generic.List<VideoFramerate> list)
            : base(list)
        {
        }
    }
}
