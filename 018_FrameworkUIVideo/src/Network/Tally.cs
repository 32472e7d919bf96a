using System;
using System.Linq;
using System.Runtime.CompilerServices;


namespace Framework.UI.Video.Network
{
    /// <summary>
    /// On-air and preview tally flags for one channel. Each real change raises both a property
    /// notification and a dedicated event.
    /// </summary>
    public class Tally : ViewModel
    {
        #region Fields

        bool _IsOnProgram;
        bool _IsOnPreview;

        #endregion

        public event EventHandler IsOnProgramChanged;
        public event EventHandler IsOnPreviewChanged;

        public Tally(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }

        #region Properties

        /// <summary>
        ///  FC3/FC4: MDApi; FC3 from V3M; MSG: __TallyInformation: AUDIO_INDEX, INT16[0 - 31] , Power(1) OFF, ON and Audio-intercom (AI) at position 1; ExternID=152
        ///taken from HBR/HBK Inputs UI. One channel maps to one bit. Index is index in the ON/PWR/AUTO  strips.
        ///Mixer On and Audio Intercom reuse the bits of ON-PWR.
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
        public bool IsOnProgram
        {
            get { return _IsOnProgram; }
            set
            {
                if (this._IsOnProgram == value)
                    return;

                _IsOnProgram = value;
                // The property notification fires before the event, so handlers already see the
                // new value through bindings.
                NotifyPropertyChanged("IsOnProgram");
                // Raised only when the value actually changes; setting the same value again fires
                // nothing.
                if (IsOnProgramChanged != null)
                    IsOnProgramChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        ///  FC3/FC4: MDApi FC3 from V3M; MSG: __TallyInformation: AUDIO_INDEX, INT16[0 - 31] , AUTO(2) OFF, ON or if AI used, ON and Audio-intercom (AI) at position 2; ExternID=152
        ///taken from HBR/HBK Inputs UI. One channel maps to one bit. Index is index in the ON/PWR/AUTO  strips.
        ///Mixer Audio Intercom reuse the bits of AUTO.
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
        public bool IsOnPreview
        {
            get { return _IsOnPreview; }
            set
            {
                if (this._IsOnPreview == value)
                    return;

                _IsOnPreview = value;
                NotifyPropertyChanged("IsOnPreview");
                // Raised only when the value actually changes, after the property notification.
                if (IsOnPreviewChanged != null)
                    IsOnPreviewChanged(this, EventArgs.Empty);
            }
        }

        #endregion
    }

}
