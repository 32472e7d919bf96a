/*
 * Holds the display options of one preview window for one switcher id, which is fixed at
 * construction. Each settable property raises PropertyChanged only when its value differs, and all
 * except SwitcherId carry the Refreshable attribute. PreviewWindowHandler reads the overlay flags,
 * LiveOn, AreVuMetersVisible and HorizontalOrientation when it fills the switcher display
 * settings. By default the HUD and VU meters are shown, 16:9 is selected, and overlays and live
 * indicators are off.
 */
using Framework.UI.Video;

namespace Modules2.Replay.WPF
{
    public class PreviewWindowModel : ObservableObject
    {
        private string _name = string.Empty;
        /// <summary>
        /// SwitcherId has no setter. The handler uses it to look up preview names and output
        /// numbers, and to keep one main preview per switcher.
        /// </summary>
        public PreviewWindowModel(string switcherId)
        {
            _switcherId = switcherId;
        }

        private string _switcherId = string.Empty;
        private bool _isHudVisible = true;
        private bool _isLive = false;
        private bool _isTitleSafeAreaVisible = false;
        private bool _is43SafeAreaVisible = false;
        private bool _isCenterCrossVisible = false;
        private bool _areVuMetersVisible = true;
        /// <summary>
        /// Backs AreVuMetersEnabled, a flag separate from _areVuMetersVisible; the handler's audio
        /// routing reads only the visible one.
        /// </summary>
        public bool _AreVuMetersEnabled = true;
        private bool _isCheckerBoardVisible = false;
        private bool _is169 = true;
        private PreviewWindowHorizontalOrientation _horizontalOrientation = PreviewWindowHorizontalOrientation.Normal;

        [Refreshable]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name == value)
                    return;
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        [Refreshable]
        public bool AreVuMetersEnabled
        {
            get
            {
                return _AreVuMetersEnabled;
            }
            set
            {
                if (_AreVuMetersEnabled == value)
                    return;
                _AreVuMetersEnabled = value;
                OnPropertyChanged("AreVuMetersEnabled");
            }
        }


        public string SwitcherId
        {
            get
            {
                return _switcherId;
            }
        }

        [Refreshable]
        public bool IsHudVisible
        {
            get
            {
                return _isHudVisible;
            }
            set
            {
                if (_isHudVisible == value)
                    return;
                _isHudVisible = value;
                OnPropertyChanged("IsHudVisible");
            }
        }

        [Refreshable]
        public bool IsLive
        {
            get
            {
                return _isLive;
            }
            set
            {
                if (_isLive == value)
                    return;
                _isLive = value;
                OnPropertyChanged("IsLive");
            }
        }

        /// <summary>
        /// Stored as an int cast from PreviewWindowLiveIndicators. The handler turns Program,
        /// Preview and Both into its Program and Preview flags, and None sets neither.
        /// </summary>
        private int _liveOn = (int)PreviewWindowLiveIndicators.None;
        [Refreshable]
        public int LiveOn
        {
            get
            {
                return _liveOn;
            }
            set
            {
                if (_liveOn == value)
                    return;
                _liveOn = value;
                OnPropertyChanged("LiveOn");
            }
        }

        [Refreshable]
        public bool IsTitleSafeAreaVisible
        {
            get
            {
                return _isTitleSafeAreaVisible;
            }
            set
            {
                if (_isTitleSafeAreaVisible == value)
                    return;
                _isTitleSafeAreaVisible = value;
                OnPropertyChanged("IsTitleSafeAreaVisible");
            }
        }

        [Refreshable]
        public bool Is43SafeAreaVisible
        {
            get
            {
                return _is43SafeAreaVisible;
            }
            set
            {
                if (_is43SafeAreaVisible == value)
                    return;
                _is43SafeAreaVisible = value;
                OnPropertyChanged("Is43SafeAreaVisible");
            }
        }

        [Refreshable]
        public bool IsCenterCrossVisible
        {
            get
            {
                return _isCenterCrossVisible;
            }
            set
            {
                if (_isCenterCrossVisible == value)
                    return;
                _isCenterCrossVisible = value;
                OnPropertyChanged("IsCenterCrossVisible");
            }
        }

        /// <summary>
        /// When true, the handler routes meter audio from the switcher output or aux output for
        /// this preview. When false, output previews select audio_input.
        /// </summary>
        [Refreshable]
        public bool AreVuMetersVisible
        {
            get
            {
                return _areVuMetersVisible;
            }
            set
            {
                if (_areVuMetersVisible == value)
                    return;
                _areVuMetersVisible = value;
                OnPropertyChanged("AreVuMetersVisible");
            }
        }

        [Refreshable]
        public bool IsCheckerBoardVisible
        {
            get
            {
                return _isCheckerBoardVisible;
            }
            set
            {
                if (_isCheckerBoardVisible == value)
                    return;
                _isCheckerBoardVisible = value;
                OnPropertyChanged("IsCheckerBoardVisible");
            }
        }

        [Refreshable]
        public bool Is169
        {
            get
            {
                return _is169;
            }
            set
            {
                if (_is169 == value)
                    return;
                _is169 = value;
                OnPropertyChanged("Is169");
            }
        }

        /// <summary>
        /// Flipped sets FlipLeftRight in the display settings; any other value clears it.
        /// </summary>
        [Refreshable]
        public PreviewWindowHorizontalOrientation HorizontalOrientation
        {
            get
            {
                return _horizontalOrientation;
            }
            set
            {
                if (_horizontalOrientation == value)
                    return;
                _horizontalOrientation = value;
                OnPropertyChanged("HorizontalOrientation");
            }
        }
    }
}
