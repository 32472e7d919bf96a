/*
 * Holds the processing-amplifier settings for a video input as a view model: contrast, brightness,
 * saturation, hue, U/V offsets and gains, R/G/B offsets and gains, and a white-balance colour.
 * Each setting is published through NotifyPropertyChanged, and most are tagged with a shortcut
 * suffix. Most numeric setters clamp to a fixed range first and notify only when the stored value
 * actually changes. Three flags are coupled: IsUiEnabled holds the user's choice, IsColorPicking
 * forces the module off while it is true, and the bound IsModuleEnabled follows both. Once a
 * shortcut prefix is assigned, an external "_procamp_is_enabled" shortcut can drive IsUiEnabled,
 * and ProcampColor supplies the white-balance colour with channel defaults of 1.0.
 */
using System; 
using Components.UI.Controls;
using Components.UI.Shortcuts;
using static FrameWork.Data.Switcher.input_settings_ui.Types;
using FrameWork.Win32Utilities;
using Framework.UI;

namespace Framework.UI.Video {
    public class Procamp : ViewModel { 
        /// <summary>
        /// Backing fields for the bound properties below. In this class only the property setters
        /// write them, and most setters clamp the value first.
        /// </summary>
        bool  _IsModuleEnabled;
        float _Contrast;
        float _ContrastMid;
        float _Brightness;
        float _Saturation;
        float _Hue;
        float _UOffset;
        float _VOffset;
        float _UGain;
        float _VGain; 
        ProcampColor  _WhiteBalance;
        float _ROffset;
        float _GOffset;
        float _BOffset;
        float _RGain;
        float _GGain;
        float _BGain;
        /// <summary>
        /// _IsUiEnabled keeps the user's on/off choice and _IsColorPicking a temporary override;
        /// together they decide _IsModuleEnabled.
        /// </summary>
        bool _IsUiEnabled;
        bool _IsColorPicking;

        public Procamp(RootViewModel owner, ViewModel parent)
            : base(owner, parent) {

        }

        /// <summary>
        /// True only while RestoreDefaults is running the base reset, so handlers of the change
        /// notifications raised during a reset can tell them apart from ordinary edits.
        /// </summary>
        public bool IsRestoringDefaults {
            get;
            set;
        }

        #region Data Bound Properties

        /// <summary>
        /// Bound under the name "Enabled". Outside colour picking, a new value is copied to
        /// IsUiEnabled, whose setter feeds back here, and the equality checks end the loop. For
        /// example, setting false while IsUiEnabled is true makes IsUiEnabled false; that setter
        /// computes false again and leaves this property alone. During colour picking IsUiEnabled
        /// is not touched, so the user's choice survives the forced off state.
        /// </summary>
        [VmBinding("Enabled")]
        public bool IsModuleEnabled
        {
            get
            {
                return _IsModuleEnabled;
            }
            set
            {
                if (value != _IsModuleEnabled)
                {
                    _IsModuleEnabled = value;
                    NotifyPropertyChanged("IsModuleEnabled");

                    if (!IsColorPicking)
                        IsUiEnabled = IsModuleEnabled;
                }
            }
        }

        /// <summary>
        /// Clamped to 0.25..4 before the comparison, so 5 is stored as 4 and 0.1 as 0.25. A set
        /// that clamps to the current value raises no notification.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_contrast")]
        [ShortcutsStateSuffix("_contrast")]
        public float Contrast
        {
            get
            {
                return _Contrast;
            }
            set
            {
                if (value < 0.25f)
                    value = 0.25f;

                if (value > 4f)
                    value = 4f;

                if (value != _Contrast)
                {
                    _Contrast = value;
                    NotifyPropertyChanged("Contrast");
                }
            }
        }

        /// <summary>
        /// Unlike its neighbours this value is not clamped; any float is stored.
        /// </summary>
        [VmBinding]
        public float ContrastMid
        {
            get
            {
                return _ContrastMid;
            }
            set
            {
                if (value != _ContrastMid)
                {
                    _ContrastMid = value;
                    NotifyPropertyChanged("ContrastMid");
                }
            }
        }

        /// <summary>
        /// Clamped to -0.5..0.5, so 0.8 is stored as 0.5.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_brightness")]
        [ShortcutsStateSuffix("_brightness")]
        public float Brightness
        {
            get
            {
                return _Brightness;
            }
            set
            {
                if (value < -0.5f)
                    value = -0.5f;

                if (value > 0.5f)
                    value = 0.5f;

                if (value != _Brightness)
                {
                    _Brightness = value;
                    NotifyPropertyChanged("Brightness");
                }
            }
        }

        /// <summary>
        /// Clamped to 0..5, so -1 is stored as 0.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_saturation")]
        [ShortcutsStateSuffix("_saturation")]
        public float Saturation
        {
            get
            {
                return _Saturation;
            }
            set
            {
                if (value < 0)
                    value = 0;

                if (value > 5)
                    value = 5;

                if (value != _Saturation)
                {
                    _Saturation = value;
                    NotifyPropertyChanged("Saturation");
                }
            }
        }

        /// <summary>
        /// Clamped, not wrapped: 200 becomes 180 rather than -160.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_hue")]
        [ShortcutsStateSuffix("_hue")]
        public float Hue
        {
            get
            {
                return _Hue;
            }
            set
            {
                if (value < -180)
                    value = -180;

                if (value > 180)
                    value = 180;

                if (value != _Hue)
                {
                    _Hue = value;
                    NotifyPropertyChanged("Hue");
                }
            }
        }

        /// <summary>
        /// Clamped to -1..1, the same range as VOffset.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_uoffset")]
        [ShortcutsStateSuffix("_uoffset")] 
        public float UOffset
        {
            get
            {
                return _UOffset;
            }
            set
            {
                if (value < -1)
                    value = -1;

                if (value > 1)
                    value = 1;

                if (value != _UOffset)
                {
                    _UOffset = value;
                    NotifyPropertyChanged("UOffset");
                }
            }
        }

        /// <summary>
        /// Clamped to -1..1, so -1.5 is stored as -1.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_voffset")]
        [ShortcutsStateSuffix("_voffset")] 
        public float VOffset
        {
            get
            {
                return _VOffset;
            }
            set
            {
                if (value < -1)
                    value = -1;

                if (value > 1)
                    value = 1;

                if (value != _VOffset)
                {
                    _VOffset = value;
                    NotifyPropertyChanged("VOffset");
                }
            }
        }

        /// <summary>
        /// Clamped to 0.25..4, the same range as Contrast and the other gains.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_ugain")]
        [ShortcutsStateSuffix("_ugain")] 
        public float UGain
        {
            get
            {
                return _UGain;
            }
            set
            {
                if (value < 0.25f)
                    value = 0.25f;

                if (value > 4f)
                    value = 4f;

                if (value != _UGain)
                {
                    _UGain = value;
                    NotifyPropertyChanged("UGain");
                }
            }
        }

        [VmBinding]
        [ShortcutsSuffix("_vgain")]
        [ShortcutsStateSuffix("_vgain")] 
        public float VGain
        {
            get
            {
                return _VGain;
            }
            set
            {
                if (value < 0.25f)
                    value = 0.25f;

                if (value > 4f)
                    value = 4f;

                if (value != _VGain)
                {
                    _VGain = value;
                    NotifyPropertyChanged("VGain");
                }
            }
        }

        /// <summary>
        /// Only replacing the colour object passes through this setter; edits to its red, green or
        /// blue channels do not. Tagged with the "_whitebal" prefix modifier instead of a suffix
        /// pair.
        /// </summary>
        [VmBinding]
        [ShortcutPrefixModifier("_whitebal")]
        public ProcampColor WhiteBalance {
            get {
                return _WhiteBalance;
            }
            set {
                if (value != _WhiteBalance) {
                    _WhiteBalance = value;
                    NotifyPropertyChanged("WhiteBalance");
                }
            }
        }

        /// <summary>
        /// Red, green and blue offsets are each clamped to -0.5..0.5, so 0.7 is stored as 0.5.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_roffset")]
        [ShortcutsStateSuffix("_roffset")] 
        public float ROffset
        {
            get
            {
                return _ROffset;
            }
            set
            {
                if (value < -0.5f)
                    value = -0.5f;

                if (value > 0.5f)
                    value = 0.5f;

                if (value != _ROffset)
                {
                    _ROffset = value;
                    NotifyPropertyChanged("ROffset");
                }
            }
        }

        [VmBinding]
        [ShortcutsSuffix("_goffset")]
        [ShortcutsStateSuffix("_goffset")] 
        public float GOffset
        {
            get
            {
                return _GOffset;
            }
            set
            {
                if (value < -0.5f)
                    value = -0.5f;

                if (value > 0.5f)
                    value = 0.5f;

                if (value != _GOffset)
                {
                    _GOffset = value;
                    NotifyPropertyChanged("GOffset");
                }
            }
        }

        [VmBinding]
        [ShortcutsSuffix("_boffset")]
        [ShortcutsStateSuffix("_boffset")] 
        public float BOffset
        {
            get
            {
                return _BOffset;
            }
            set
            {
                if (value < -0.5f)
                    value = -0.5f;

                if (value > 0.5f)
                    value = 0.5f;

                if (value != _BOffset)
                {
                    _BOffset = value;
                    NotifyPropertyChanged("BOffset");
                }
            }
        }

        /// <summary>
        /// Red, green and blue gains are each clamped to 0.25..4, so 0 is stored as 0.25.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_rgain")]
        [ShortcutsStateSuffix("_rgain")] 
        public float RGain
        {
            get
            {
                return _RGain;
            }
            set
            {
                if (value < 0.25f)
                    value = 0.25f;

                if (value > 4f)
                    value = 4f;

                if (value != _RGain)
                {
                    _RGain = value;
                    NotifyPropertyChanged("RGain");
                }
            }
        }

        [VmBinding]
        [ShortcutsSuffix("_ggain")]
        [ShortcutsStateSuffix("_ggain")] 
        public float GGain
        {
            get
            {
                return _GGain;
            }
            set
            {
                if (value < 0.25f)
                    value = 0.25f;

                if (value > 4f)
                    value = 4f;

                if (value != _GGain)
                {
                    _GGain = value;
                    NotifyPropertyChanged("GGain");
                }
            }
        }

        [VmBinding]
        [ShortcutsSuffix("_bgain")]
        [ShortcutsStateSuffix("_bgain")] 
        public float BGain
        {
            get
            {
                return _BGain;
            }
            set
            {
                if (value < 0.25f)
                    value = 0.25f;

                if (value > 4f)
                    value = 4f;

                if (value != _BGain)
                {
                    _BGain = value;
                    NotifyPropertyChanged("BGain");
                }
            }
        }

        /// <summary>
        /// Recomputes the module state as IsUiEnabled &amp;&amp; !IsColorPicking. For example,
        /// setting true while picking gives false, so the module stays off until picking ends. It
        /// also sets SpoofChangesAsShortcuts to the inverse of IsColorPicking and pushes the new
        /// value to the prefix + "_toggle_procamp" shortcut state.
        /// </summary>
        public bool IsUiEnabled
        {
            get
            {
                return _IsUiEnabled;
            }
            set
            {
                if (value != _IsUiEnabled)
                {
                    _IsUiEnabled = value;
                    NotifyPropertyChanged("IsUiEnabled");

                    bool isEnabled = IsUiEnabled && !IsColorPicking;
                    if (IsModuleEnabled != isEnabled)
                        IsModuleEnabled = isEnabled;

                    SpoofChangesAsShortcuts = !IsColorPicking;
                    // Runs on every change, including one that arrived through the
                    // "_procamp_is_enabled" shortcut handler.
                    Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_toggle_procamp", IsUiEnabled, string.Empty, true);
                }
            }
        }

        /// <summary>
        /// Entering colour picking forces IsModuleEnabled off without touching IsUiEnabled, and
        /// leaving it restores IsModuleEnabled from IsUiEnabled. For example, with IsUiEnabled
        /// true, picking start gives module false and picking end gives module true.
        /// IsColorPickingChanged listeners are called only after these updates.
        /// </summary>
        public bool IsColorPicking
        {
            get
            {
                return _IsColorPicking;
            }
            set
            {
                if (value != _IsColorPicking)
                {
                    _IsColorPicking = value;
                    NotifyPropertyChanged("IsColorPicking");

                    bool isEnabled = IsUiEnabled && !IsColorPicking;
                    if (IsModuleEnabled != isEnabled)
                        IsModuleEnabled = isEnabled;

                    SpoofChangesAsShortcuts = !IsColorPicking;
                    if (IsColorPickingChanged != null) 
                        IsColorPickingChanged(this, EventArgs.Empty);
                }
            }
        }
        #endregion

        /// <summary>
        /// When true, ProcessShortcutsPrefixChanged returns before calling the base, so nothing is
        /// registered for this instance.
        /// </summary>
        public bool ExcludeFromShortcutRegistration
        {
            get;
            set;
        }

        /// <summary>
        /// Registers a bool shortcut named prefix + "_procamp_is_enabled" and a handler that writes
        /// IsUiEnabled. A bool is used as is, and a string counts as true only when it equals
        /// "true" ignoring case ("TRUE" gives true, "yes" gives false). Any other value type is
        /// ignored, and nothing is registered when the resulting prefix is null.
        /// </summary>
        protected override void ProcessShortcutsPrefixChanged(string newValue, string oldValue)
        {
            if (ExcludeFromShortcutRegistration)
                return;

            base.ProcessShortcutsPrefixChanged(newValue, oldValue);

            if (ShortcutsPrefix != null)
            {
                Shortcuts.GetShortcuts().AddShortcut(ShortcutsPrefix + "_procamp_is_enabled", typeof(bool), typeof(bool));
                Shortcuts.GetShortcuts().AttachToShortcut(ShortcutsPrefix + "_procamp_is_enabled", (s, args) => {
                    if (args.Value is bool)
                        IsUiEnabled = (bool)args.Value;
                    else if (args.Value is string)
                        IsUiEnabled = "true".Equals((string)args.Value, StringComparison.OrdinalIgnoreCase);
                });
            }
        }

        /// <summary>
        /// Wraps the base reset so that IsRestoringDefaults reads true while defaults are applied
        /// and false afterwards.
        /// </summary>
        public override void  RestoreDefaults(bool isNewViewModel = false)
        {
 	         IsRestoringDefaults = true;
            base.RestoreDefaults(isNewViewModel);
            IsRestoringDefaults = false;
        }

        public event EventHandler IsColorPickingChanged;
    }

    /// <summary>
    /// White-balance colour for Procamp. Init runs the base initialisation first and only then sets
    /// the red, green and blue defaults to 1.0f.
    /// </summary>
    public class ProcampColor : Color {
        public ProcampColor(RootViewModel owner, ViewModel parent) : base(owner, parent) {
        }

        public override void Init() {
 	         base.Init();
            SetDefault("Red", 1.0f);
            SetDefault("Green", 1.0f);
            SetDefault("Blue", 1.0f);
        }
    }
}
