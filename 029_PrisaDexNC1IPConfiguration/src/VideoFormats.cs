/*
 * Loads the list of video formats once from an XML resource inside the application and exposes it
 * as an array of VideoSettings. The static constructor runs on first use of VideoFormats, reads
 * each "format" element under the root, and builds one VideoSettings per element from its
 * attributes. If loading fails, the error goes to the console and Formats stays null.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace PrisaDex.NC1IPConfiguration
{
    public static class VideoFormats
    {
        static VideoFormats()
        {
            try
            {
                // Pack URI naming VideoFormats.xml as a resource of the
                // Application.NC1IPConfiguration assembly; renaming the assembly or the resource
                // breaks this path.
                var uri = new System.Uri("pack://application:,,,/Application.NC1IPConfiguration;component/VideoFormats.xml");
                using (var stream = new System.IO.StreamReader(System.Windows.Application.GetResourceStream(uri).Stream))
                {
                    var xdocument = XElement.Load(stream);
                    if (xdocument != null)
                    {
                        // Only direct children named "format" are read, in document order.
                        Formats = xdocument.Elements("format").Select(x => new VideoSettings(x)).ToList().ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed here, a bad attribute in any single format included, so
                // one unreadable entry leaves the whole array null.
                Console.WriteLine(ex);
            }
        }

        public static VideoSettings[] Formats { get; private set; }
    }

    public class VideoSettings : INotifyPropertyChanged
    {
        private string _FormatName = default;

        public VideoSettings(XElement format)
        {
            // A null element leaves every property at its default, so IsHD then throws because
            // XRes is null.
            if (format == null)
            {
                return;
            }
            this.FormatName = (string)format.Attribute("format_name");
            this.SessionTag = (string)format.Attribute("session_tag");
            // The nullable bool cast gives null for a missing attribute, which becomes false; text
            // that is not a boolean throws.
            this.IsInterlaced = (bool?)format.Attribute("interlaced") ?? false;
            this.ColorSpace = (string)format.Attribute("color_space");
            // Fixed for every format; no attribute is read for it.
            this.AspectRatioString = "16:9";
            this.XRes = (string)format.Attribute("xres");
            this.YRes = (string)format.Attribute("yres");
            this.FrameRateN = (string)format.Attribute("frame_rate_numerator");
            this.FrameRateD = (string)format.Attribute("frame_rate_denominator");
            this.Framerate = (string)format.Attribute("frame_rate_family");
            this.Frametype = (string)format.Attribute("frame_type");
            this.IsPsf = (bool?)format.Attribute("is_psf") ?? false;
            var encodingSystem = (string)format.Attribute("encoding_system");
            // Only the exact string "ntsc" sets NTSC; a missing or differently cased value makes
            // the format PAL.
            this.IsNTSC = (encodingSystem == "ntsc") ? true : false;
            this.IsPal = !this.IsNTSC;
        }

        public string FormatName
        {
            get
            {
                return _FormatName;
            }
            set
            {
                if (_FormatName == value)
                {
                    return;
                }

                _FormatName = value;
                NotifyPropertyChanged("FormatName");
            }
        }

        /// <summary>
        /// Set only by the constructor; a missing attribute leaves the string null.
        /// </summary>
        public string XRes { get; private set; }
        public string YRes { get; private set; }
        public string Frametype { get; private set; }
        public string Framerate { get; private set; }
        public bool IsPal { get; private set; }
        public bool IsNTSC { get; private set; }
        public string SessionTag { get; private set; }
        public bool IsInterlaced { get; private set; }
        public string AspectRatioString { get; private set; }
        public string ColorSpace { get; private set; }
        public string FrameRateN { get; private set; }
        public string FrameRateD { get; private set; }
        public bool IsPsf { get; private set; }
        /// <summary>
        /// XRes is parsed on every read. For example, "1280" gives HD and an AudioLatency of 1,
        /// while "720" gives standard definition. A missing or non-numeric xres throws.
        /// </summary>
        public bool IsHD => int.Parse(this.XRes) > 720;
        public int AudioLatency => (this.IsHD == true) ? 1 : 0;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
