using Components.UI.Controls;
using FrameWork.Data.LCD;
using Framework.UI;
using Framework.UI.Video.Launcher;

namespace Framework.UI.Video
{
    /// <summary>
    /// Class defines the view model for an LCD (Liquid Crystal Display) item.
    /// </summary>
    public class Lcd : RootViewModel<configuration.Builder>
    {
        private VideoSettings _VideoFormat;
        private configuration.Types.e_rotation _Rotation;
        private TallyOverlayType _TallyOverlay;

        private bool _IsPal;
        /// <summary>
        /// Gets or sets a value indicating whether PAL systems have been chosen
        /// for operation.  Setting this property will also set 
        /// the VideoFormat property to the proper value for PAL/NTSC.
        /// </summary>
        public bool IsPal {
            get {
                return _IsPal;
            }

            set {
                // Only a real change rewrites VideoFormat, so setting the same system twice sends
                // nothing.
                if (_IsPal != value) {
                    _IsPal = value;
                    PopulateVideoFormat();
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Lcd"/> class.
        /// </summary>
        /// <param name="isPal">If set to <c>true</c> if PAL systems are needed, otherwise NTSC.</param>
        public Lcd(bool isPal) : base("LCD.configuration")
        {
            // The field is set directly so the setter's equality check cannot skip the initial
            // population.
            _IsPal = isPal;
            PopulateVideoFormat();
        }

        /// <summary>
        /// Rewrites the fixed SD format on every PAL/NTSC change. Width is always 720. Height is
        /// 576 for PAL and 480 for NTSC. The rate is 30000/1200 = 25 fps for PAL and 30000/1001 ≈
        /// 29.97 fps for NTSC, fielded at 4:3.
        /// </summary>
        private void PopulateVideoFormat()
        {
            // While this block is registered, OnDataChanged ignores incoming data. Passing the
            // block to ChangedAndSync keeps it from counting as another pending block.
            using (ChangeBlock b = new ChangeBlock(this))
            {
                // Repeats the writes until ChangedAndSync returns true, meaning no state data had
                // to be resynchronised over them.
                do {
                    VideoFormat.XRes = 720;
                    VideoFormat.YRes = _IsPal ? 576 : 480;
                    VideoFormat.FrameRate.N = 30000;
                    VideoFormat.FrameRate.D = _IsPal ? 1200 : 1001;
                    VideoFormat.Fielded = true;
                    VideoFormat.AspectRatio = 4f / 3f;
                } while (!Owner.ChangedAndSync(b));
            }
        }

        /// <summary>
        /// Gets or sets the settings for displaying the video signal on an LCD.
        /// </summary>
        [VmBinding]
        public VideoSettings VideoFormat {
            get {
                return _VideoFormat;
            }
            set {
                if (value != _VideoFormat) {
                    _VideoFormat = value;
                    NotifyPropertyChanged("VideoFormat");
                }
            }
        }

        /// <summary>
        /// Gets or sets the rotation to apply to the LCD.
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, (configuration.Types.e_rotation)(-270))]
        public configuration.Types.e_rotation Rotation {
            get {
                return _Rotation;
            }
            set {
                if (value != _Rotation) {
                    _Rotation = value;
                    NotifyPropertyChanged("Rotation");
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of the tally overlay.
        /// </summary>
        [VmBinding]
        public TallyOverlayType TallyOverlay {
            get {
                return _TallyOverlay;
            }
            set {
                if (value != _TallyOverlay) {
                    _TallyOverlay = value;
                    NotifyPropertyChanged("TallyOverlay");
                }
            }
        }
    }
}
