/*
 * Gathers a launcher session's video format: resolution, a nested FrameRate, fielding, aspect
 * ratio, colour space and colour coding, defaulting to 1920x1080, fielded and about 16/9. Every
 * setter returns early on an equal value and otherwise stores it and raises the property notice.
 * Two more events sit on top: ColorCodingChanged, raised by the ColorCoding setter, and
 * FrameRateChanged, which re-raises the nested FrameRate's event once Init has subscribed to it.
 * IVideoSettings sees the same FrameRate object through an explicit interface member.
 */
using System;
using Components.UI.Services.Interfaces.Services.SessionInformation;
using static FrameWork.Data.Launcher.configuration.Types;

namespace Framework.UI.Video.Launcher
{
    public class VideoSettings : ViewModel, IVideoSettings
    {
        // The colour codings under the names 058 gives them (the YCbCr coding and the full-range
        // RGB one, see FrameWork.Data's e_color_coding).
        public const FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding eColorRec709 = FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding.eColor_Rec709;
        public const FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding eColorSMPTE = FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding.eColor_sRGB;

        private int                                    _XRes;
        private int                                    _YRes;
        private FrameRate                              _FrameRate;
        private bool                                   _Fielded;
        private Single                                 _AspectRatio;
        private video_settings_type.Types.e_color_space _ColorSpace;
        private video_settings_type.Types.e_color_coding _ColorCoding;
        
        public event EventHandler FrameRateChanged;
        public event EventHandler ColorCodingChanged;

        public VideoSettings(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }

        public override void Init()
        {
            base.Init();

            // The subscription is made only here, so forwarding needs FrameRate to be assigned
            // before Init runs. The FrameRate setter below neither subscribes a new object nor
            // unsubscribes the old one.
            if (FrameRate != null)
                FrameRate.FrameRateChanged += OnFrameRateChanged;
        }

        /// <summary>
        /// This is bound as Xres while the notice uses XRes; with the 1080 default below, 1920/1080
        /// = 16/9, matching the aspect-ratio default.
        /// </summary>
        [VmBinding("Xres")]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 1920)]
        public int XRes
        {
            get { return _XRes; }
            set
            {
                if (value == _XRes)
                    return;

                _XRes = value;
                NotifyPropertyChanged("XRes");
            }
        }

        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 1080)]
        [VmBinding("Yres")]         
        public int YRes
        {
            get { return _YRes; }
            set
            {
                if (value == _YRes)
                    return;

                _YRes = value;
                NotifyPropertyChanged("YRes");
            }
        }

        [VmBinding]
        public FrameRate FrameRate
        {
            get { return _FrameRate; }
            set
            {
                if (value == _FrameRate)
                    return;

                _FrameRate = value;
                NotifyPropertyChanged("FrameRate");
            }
        }

        IFrameRate IVideoSettings.FrameRate
        {
            get { return FrameRate; }
        }

        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, true)]
        public bool Fielded
        {
            get { return _Fielded; }
            set
            {
                if (value == _Fielded)
                    return;

                _Fielded = value;
                NotifyPropertyChanged("Fielded");
            }
        }

        /// <summary>
        /// 1.77777779f is 16/9 rounded to single precision.
        /// </summary>
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 1.77777779f)]
        [VmBinding]
        public Single AspectRatio
        {
            get { return _AspectRatio; }
            set
            {
                // This is an exact float comparison: a value differing only in its last bit
                // notifies, and NaN never equals itself, so assigning NaN notifies every time.
                if (value == _AspectRatio)
                    return;

                _AspectRatio = value;
                NotifyPropertyChanged("AspectRatio");
            }
        }

        /// <summary>
        /// The default is written as a cast integer, so it follows the enum's numbering rather than
        /// a named member.
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, (FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_space)1)]
        public video_settings_type.Types.e_color_space ColorSpace
        {
            get { return _ColorSpace; }
            set
            {
                if (value == _ColorSpace)
                    return;

                _ColorSpace = value;
                NotifyPropertyChanged("ColorSpace");
            }
        }

        /// <summary>
        /// This default is also a cast integer. The setter raises ColorCodingChanged after the
        /// property notice, so listeners of both see the new value already stored.
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, (FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding)0)]
        public video_settings_type.Types.e_color_coding ColorCoding
        {
            get { return _ColorCoding; }
            set
            {
                if (value == _ColorCoding)
                    return;

                _ColorCoding = value;
                NotifyPropertyChanged("ColorCoding");

                if (ColorCodingChanged != null)
                    ColorCodingChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Re-raises the event with this VideoSettings as the sender rather than the FrameRate, so
        /// listeners get one event for each changed part, N or D.
        /// </summary>
        private void OnFrameRateChanged(object sender, EventArgs e)
        {
            if (FrameRateChanged != null)
                FrameRateChanged(this, EventArgs.Empty);
        }
    }
}
