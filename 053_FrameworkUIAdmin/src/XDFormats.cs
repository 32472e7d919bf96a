/*
 * Loads the video format table from an XML resource into XDFormat objects and builds display
 * labels from those objects. The XDFormats static constructor reads every format element once, on
 * first use of the class, then appends two Auto entries. Each XDFormat parses its attributes up
 * front and later derives its labels from resolution, frame rate and Orientation, which callers
 * may change. Changing Orientation raises no notification, so callers use
 * SendSessionTagNotification to refresh bindings to SessionTag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using Framework.UI.Admin;

namespace Framework.UI.Admin;

public class XDFormat : INotifyPropertyChanged
{
    /// <summary>
    /// A null element gives an instance with every property at its default. String attributes may
    /// be missing and then read as null, but the int and bool casts throw on a missing attribute,
    /// which aborts the whole table load.
    /// </summary>
    public XDFormat(XElement format)
    {
        if (format == null)
        {
            return;
        }
        
        Name = (string)format.Attribute("format_name");
        ShortTag = (string)format.Attribute("short_tag");
        XRes = (int)format.Attribute("xres");
        YRes = (int)format.Attribute("yres");
        Interlaced = (bool)format.Attribute("interlaced");

        AspectRatio = (string)format.Attribute("aspect_ratio");
        // Every format loaded from XML starts in landscape; only the public Orientation setter
        // rotates it.
        Orientation = Framework.UI.Admin.Orientation.Landscape;

        ColorSpace = (string)format.Attribute("color_space");
        IsPsF = string.Equals("true", (string)format.Attribute("is_psf"), StringComparison.OrdinalIgnoreCase);
        FramerateNumerator = (int)format.Attribute("frame_rate_numerator");
        FramerateDenominator = (int)format.Attribute("frame_rate_denominator");
        // Rounds the exact rate up: 30000/1001 is 29.97 and is stored as 30, while 25/1 stays 25.
        Framerate = (int)Math.Ceiling((double)FramerateNumerator / FramerateDenominator);
        
        string encoding_system = (string)format.Attribute("encoding_system");
        // Any other or missing encoding_system leaves Encoding at its default, and IsNTSC then
        // follows from IsPal being false.
        switch (encoding_system)
        {
            case "ntsc":
                Encoding = XDFormatEncoding.NTSC;
                break;
            case "ntsc-j":
                Encoding = XDFormatEncoding.NTSC_J;
                break;
            case "pal":
                Encoding = XDFormatEncoding.PAl;
                break;
            case "ntsc-o":
                Encoding = XDFormatEncoding.NTSC_O;
                break;
        }

        IsPal = Encoding == XDFormatEncoding.PAl;
        IsNTSC = !IsPal;
        IsNTSCO = Encoding == XDFormatEncoding.NTSC_O;

        AudioLatency = (int)format.Attribute("audio_latency");

        // Appends i when the format is not PAL and p when it is, so a 1080-line NTSC format gives
        // 1080i.
        SignalType = string.Format("{0}{1}", YRes, IsNTSC ? "i" : "p");

        // A missing attribute counts as false, and only the text true, in any letter case, sets
        // the flag.
        SupportsBT2020 = string.Equals("true", (string)format.Attribute("supports_bt2020") ?? "false", StringComparison.OrdinalIgnoreCase);
        SupportsBT2100 = string.Equals("true", (string)format.Attribute("supports_bt2100") ?? "false", StringComparison.OrdinalIgnoreCase);


        // HD means at least 720 lines, and SD is always its opposite for formats loaded from XML.
        HD = YRes >= 720;
        SD = !HD;
    }

    /// <summary>
    /// An Auto placeholder with zero resolution and no frame rate, so SessionTag and
    /// SessionFrameRate return empty text. SD and HD both stay false, and Encoding is not set.
    /// </summary>
    public XDFormat(bool isPal)
    {
        Name = "Auto";
        ShortTag = "Auto";
        XRes = 0;
        YRes = 0;
        IsPal = isPal;
        IsNTSC = !isPal;
        AspectRatio = "16:9";
        ColorSpace = "ccir_601";
        IsPsF = false;
    }

    public string SessionTag
    {
        get
        {
            // A missing or zero rate, as in the Auto entries, gives an empty tag instead of a
            // division by zero.
            if (FramerateDenominator <= 0 || FramerateNumerator <= 0)
            {
                return "";
            }

            // Interlaced rates are doubled, so 25/1 interlaced gives 50. The format 0.## keeps at
            // most two decimals, so 30000/1001 progressive gives 29.97.
            double rate = ((double)FramerateNumerator / FramerateDenominator) * (Interlaced ? 2 : 1);
            string descriptor;
            if (IsPsF) descriptor = "PsF";
            else descriptor = Interlaced ? "i" : "p";

            string aspect = "";
            if (SD) //only show aspect for SD
            {
                // Portrait swaps the sides of the ratio, so 4:3 shows as 3:4. A ratio without a
                // colon is shown unchanged.
                if (Orientation == Orientation.Square)
                {
                    aspect = " (1:1)";
                }
                else if ((Orientation == Orientation.Portrait) && AspectRatio.Contains(':'))
                {
                    aspect = " (" + AspectRatio.Split(':')[1] + ":" + AspectRatio.Split(':')[0] + ")";
                }
                else
                {
                    aspect = " (" + AspectRatio + ")";
                }
            }

            // Both flags are false only for landscape 16:9 or 4:3, which then show the line count
            // alone; every other case shows width x height. For example, landscape 1920x1080 16:9
            // at 25/1 interlaced gives 1080/50i, and 3840x2160 at 50/1 progressive gives 4K
            // 2160/50p.
            bool showMultipleResolutions = !(Orientation == Orientation.Landscape && (AspectRatio == "16:9" || AspectRatio == "4:3"));
            bool canRotate = !(Orientation == Orientation.Landscape && !showMultipleResolutions);
            string prefix = YRes == 2160 && XRes == 3840 ? "4K " : "";
            return string.Format("{4}{0}/{1:0.##}{2}{3}", canRotate ? EffectiveXRes + "x" + EffectiveYRes : EffectiveYRes, rate, descriptor, aspect, prefix);
        }
    }
    public string SessionFrameRate
    {
        get
        {
            if (FramerateDenominator <= 0 || FramerateNumerator <= 0)
            {
                return "";
            }
            double rate = ((double)FramerateNumerator / FramerateDenominator) * (Interlaced ? 2 : 1);
            string descriptor;
            if (IsPsF) descriptor = "PsF";
            else descriptor = Interlaced ? "i" : "p";

            return string.Format("{0:0.##}{1}", rate, descriptor);
        }
    }

    /// <summary>
    /// Unlike SessionTag, this always appends the aspect and always shows width x height, so
    /// landscape 1920x1080 16:9 gives 1920x1080 (16:9).
    /// </summary>
    public string SessionFrameSize
    {
        get
        {
            string aspect = "";
            if (Orientation == Orientation.Square)
            {
                aspect = " (1:1)";
            }
            else if ((Orientation == Orientation.Portrait) && AspectRatio.Contains(':'))
            {
                aspect = " (" + AspectRatio.Split(':')[1] + ":" + AspectRatio.Split(':')[0] + ")";
            }
            else
            {
                aspect = " (" + AspectRatio + ")";
            }
            string prefix = YRes == 2160 && XRes == 3840 ? "4K " : "";

            return string.Format("{2}{0}{1}",  EffectiveXRes + "x" + EffectiveYRes, aspect, prefix);
        }
    }

    /// <summary>
    /// Landscape puts the larger side first and Portrait the smaller, whatever order they are
    /// stored in, while Square uses the height for both. For example, stored 1920x1080 in Portrait
    /// gives 1080 wide and 1920 high.
    /// </summary>
    public int EffectiveXRes
    {
        get
        {
            switch (Orientation)
            {
                case Orientation.Landscape:
                    return Math.Max(_xRes, YRes);
                case Orientation.Portrait:
                    return Math.Min(_xRes, YRes);
                case Orientation.Square:
                    return YRes;
                default:
                    return _xRes;
            }
        }
    }

    public int EffectiveYRes
    {
        get
        {
            switch (Orientation)
            {
                case Orientation.Landscape:
                    return Math.Min(XRes, _yRes);
                case Orientation.Portrait:
                    return Math.Max(XRes, _yRes);
                case Orientation.Square:
                    return _yRes;
                default:
                    return _yRes;
            }
        }
    }
    
    public int XRes
    {
        get { return this._xRes; }
        private set { this._xRes = value; }
    }

    public int YRes
    {
        get { return this._yRes; }
        private set { this._yRes = value; }
    }

    public string Name { get; private set; }

    public string ShortTag { get; private set; }

    public bool Interlaced { get; private set; }

    public string AspectRatio { get; private set; }

    public Orientation Orientation { get; set; }

    public string ColorSpace { get; private set; }

    public int FramerateNumerator { get; private set; }

    public int FramerateDenominator { get; private set; }

    public int Framerate { get; set; }

    public bool IsPal { get; private set; }

    public bool IsNTSC { get; private set; }

    public bool IsNTSCO { get; private set; }

    public XDFormatEncoding Encoding { get; private set; }

    public int AudioLatency { get; private set; }

    public string SignalType { get; private set; }

    public bool SD { get; private set; }

    public bool HD { get; private set; }

    public bool SupportsBT2020 { get; private set; }

    public bool SupportsBT2100 { get; private set; }
       
    public bool IsPsF { get; set; }

    private int _xRes;
    private int _yRes;

    public string SdiSessionTag
    {
        get{return "SDI " + SessionTag;}
    }

    public string EffectiveAspectRatio
    {
        get
        {
            if(Orientation == Orientation.Square)
            {
                return "1:1";
            }
            if (Orientation == Orientation.Portrait)
            {
                var split = AspectRatio.Split(':');
                if (split.Count() == 2)
                {
                    return split[1] + ":" + split[0];
                }
                return AspectRatio;
            }
            return AspectRatio;
        }
    }
    public void SendSessionTagNotification()
    {
        NotifyPropertyChanged("SessionTag");
    }

    #region INotifyPropertyChanged implementation

    /// <summary>
    /// Skips empty names and returns when no handler is subscribed. SendSessionTagNotification is
    /// its only caller here.
    /// </summary>
    protected virtual void NotifyPropertyChanged(string propertyName)
    {
        if (string.IsNullOrEmpty(propertyName) || _PropertyChanged == null) return;
        _PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

    }
    #endregion // INotifyPropertyChanged implementation

    #region INotifyPropertyChanged members

    event System.ComponentModel.PropertyChangedEventHandler System.ComponentModel.INotifyPropertyChanged.PropertyChanged
    {
        add { _PropertyChanged += value; }
        remove { _PropertyChanged -= value; }
    }

    protected System.ComponentModel.PropertyChangedEventHandler _PropertyChanged;

    #endregion // INotifyPropertyChanged members
}

public static class XDFormats
{
    static XDFormats()
    {
        try
        {
            List<XDFormat> sortedList;
            // A missing resource or any malformed format element ends up in the catch below, which
            // only writes to the console and leaves Formats null.
            sortedList = XElement.Load(new StreamReader(Application.GetResourceStream(new Uri("pack://application:,,,/Framework.UI.Admin;component/XML/XD Formats.xml"))?.Stream))
                    .Elements("format")
                    .Select(x => new XDFormat(x))                                      
                    .ToList();
            // The Auto entries go last, after the XML formats in file order; nothing here sorts
            // the list.
            sortedList.Add(new XDFormat(false));  // Auto NTSC
            sortedList.Add(new XDFormat(true));  // Auto    PAL
            Formats = sortedList.ToArray();
        }
        catch (Exception exc)
        {
            Console.WriteLine(exc);
        }
    }

    public static XDFormat[] Formats { get; private set; }

}
