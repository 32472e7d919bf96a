/*
 * Holds two spill-suppression parameters, tolerance and smoothness, as bound floats with shortcut
 * suffixes. Neither setter clamps, and each notifies only when the new value differs from the
 * stored one.
 */
using Components.UI.Shortcuts;
using static FrameWork.Data.Switcher.input_settings_ui.Types;
using FrameWork.Win32Utilities;
using Framework.UI;

namespace Framework.UI.Video {
    public class SpillSuppression : ViewModel {
        float _Tolerance;
        float _Smoothness;

        public SpillSuppression(RootViewModel owner, ViewModel parent) : base(owner, parent) {

        }

        #region Data Bound Properties

        /// <summary>
        /// Uses a custom default of 0.269 instead of the proto default, and any float is accepted.
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0.269f)]
        [ShortcutsSuffix("_spill_tolerance")]
        [ShortcutsStateSuffix("_spill_tolerance")] 
        public float Tolerance
        {
            get
            {
                return _Tolerance;
            }
            set
            {
                if (value != _Tolerance)
                {
                    _Tolerance = value;
                    NotifyPropertyChanged("Tolerance");
                }
            }
        }

        /// <summary>
        /// Defaults to 0.2 in the same way as Tolerance.
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0.2f)]
        [ShortcutsSuffix("_spill_smoothness")]
        [ShortcutsStateSuffix("_spill_smoothness")] 
        public float Smoothness
        {
            get
            {
                return _Smoothness;
            }
            set
            {
                if (value != _Smoothness)
                {
                    _Smoothness = value;
                    NotifyPropertyChanged("Smoothness");
                }
            }
        }

        #endregion
    }
}
