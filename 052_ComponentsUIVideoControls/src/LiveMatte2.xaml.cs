/*
 * Provides a WPF editor for a bound Matte keying object, offering plain LiveMatte, ULTRA and
 * luma-key modes according to feature settings. When the bound Matte is replaced, the control
 * resets its value caches, refreshes which fields are visible, and moves its PropertyChanged
 * subscription from the old Matte to the new one. When the Matte's IsUltra flag flips, three
 * shared parameters are swapped with cached values, so the ULTRA and non-ULTRA modes each keep
 * their own settings. Slider, color and mode-selection edits are passed to
 * Shortcuts.GetShortcuts().SendShortcutToMacro under the prefix of the Matte or sub-object they
 * belong to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using Framework.UI;
using Components.UI.Controls;
using FrameWork.Versions.CLR;
using Components.UI.Shortcuts;
using Framework.UI.Video;
using System.Windows.Input;
using Framework.UI.Admin;
using Components.UI.FileBrowsers;

namespace Components.UI.VideoControls
{
    using Shortcuts = Components.UI.Shortcuts.Shortcuts;

    public partial class LiveMatte2 : UserControl, INotifyPropertyChanged
    {
        public EventHandler LiveMatteEnableChanged;

        /// <summary>
        /// Default is null; LiveMatteChanged runs on every assignment, including a change to null.
        /// </summary>
        public static readonly DependencyProperty LiveMatteProperty =
            DependencyProperty.Register("LiveMatte",
               typeof(Matte),
               typeof(LiveMatte2),
              new UIPropertyMetadata(null, LiveMatteChanged));

        /// <summary>
        /// Filled once in the constructor. The plain LiveMatte entry is always first and always
        /// present, which the SelectedMatteMode fallbacks rely on; ULTRA and Luma Keyer are added
        /// only when their settings are "true".
        /// </summary>
        private List<LiveMatteMode> _LiveMatteModes;
        /// <summary>
        /// Set by the first OnLoaded outside the designer. Until then, the color channel handlers
        /// send nothing.
        /// </summary>
        private bool m_SessionLoaded = false;

        public Matte LiveMatte
        {
            get
            {
                return (Matte)GetValue(LiveMatteProperty);
            }
            set
            {
                SetValue(LiveMatteProperty, value);
            }
        }

        public bool SupportReverseKey
        {
            // Reverse Key is only supported as an option through the settings file
            get
            {
                // string.Compare is case-sensitive, so only the exact text "true" enables this;
                // "True" does not.
                return string.Compare(Access.Setting("/features/enable_reverse_keying"), "true") == 0;
            }
        }

        public List<LiveMatteMode> LiveMatteModes
        {
            get
            {
                return _LiveMatteModes;
            }
        }

        /// <summary>
        /// Maps the Matte's two flags to an entry in LiveMatteModes, where IsUltra wins over
        /// IsLuminanceKey. If the matching mode was not added to the list because its feature is
        /// off, or if LiveMatte is null, the plain LiveMatte entry is returned.
        /// </summary>
        public LiveMatteMode SelectedMatteMode
        {
            get
            {
                if (LiveMatte != null)
                {
                    if (LiveMatte.IsUltra)
                    {
                        // Reading the mode while IsUltra is set also clears IsLuminanceKey, so
                        // both flags are never left set together.
                        LiveMatte.IsLuminanceKey = false;
                        return LiveMatteModes.Where(m => m.Mode == LiveMatteModeEnum.LiveMatteUltra).FirstOrDefault()
                            ?? LiveMatteModes.Where(m => m.Mode == LiveMatteModeEnum.LiveMatte).First();
                    }
                    else if (LiveMatte.IsLuminanceKey)
                    {
                        return LiveMatteModes.Where(m => m.Mode == LiveMatteModeEnum.LumaKeyer).FirstOrDefault()
                            ?? LiveMatteModes.Where(m => m.Mode == LiveMatteModeEnum.LiveMatte).First();
                    }

                    return LiveMatteModes.Where(m => m.Mode == LiveMatteModeEnum.LiveMatte).First();
                }

                return LiveMatteModes.Where(m => m.Mode == LiveMatteModeEnum.LiveMatte).First();
            }
            set
            {
                // Writes both flags on every known mode, leaving at most one true. LiveMatte must
                // be non-null here. A mode value not listed below leaves the flags unchanged.
                switch (value.Mode)
                {
                    case LiveMatteModeEnum.LumaKeyer:
                        LiveMatte.IsLuminanceKey = true;
                        LiveMatte.IsUltra = false;
                        break;
                    case LiveMatteModeEnum.LiveMatteUltra:
                        LiveMatte.IsLuminanceKey = false;
                        LiveMatte.IsUltra = true;
                        break;
                    case LiveMatteModeEnum.LiveMatte:
                        LiveMatte.IsLuminanceKey = false;
                        LiveMatte.IsUltra = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Recorded at the end of each combo selection and read by the next one to decide which
        /// flag macro to turn off. It is null before the first selection.
        /// </summary>
        public LiveMatteMode PreviousSelectedMatteMode { get; set; }

        #region Value Cache

        /// <summary>
        /// Two parameter sets share the Matte's ToleranceC, Smoothness and
        /// SpillSuppression.Tolerance. The tolerance, smoothness and spill tolerance caches hold
        /// the non-ULTRA values, and the strength, offset and spill strength caches hold the ULTRA
        /// values. Whichever set is not live is kept here. The starting numbers match
        /// ResetValuesCache.
        /// </summary>
        private float keyToleranceCache = 0.226f;
        private float keyStrengthCache = 0.45f;
        private float keySmoothnessCache = 0.21f;
        private float keyOffsetCache = 0.4f;
        private float spillToleranceCache = 0.269f;
        private float spillStrengthCache = 0.55f;

        #endregion

        /// <summary>
        /// Builds the mode list from settings before InitializeComponent. When both features are
        /// on, the combo order is LiveMatte, LiveMatte ULTRA, Luma Keyer. For a feature that is
        /// off, a matte already reporting that mode is moved back to plain LiveMatte.
        /// </summary>
        public LiveMatte2()
        {
            _LiveMatteModes = new List<LiveMatteMode>();
            _LiveMatteModes.Add(new LiveMatteMode("LiveMatte", LiveMatteModeEnum.LiveMatte));

            if (Access.Setting("/features/livematte_ultra").Equals("true"))
            {
                _LiveMatteModes.Add(new LiveMatteMode("LiveMatte ULTRA", LiveMatteModeEnum.LiveMatteUltra));
            }
            else if (SelectedMatteMode.Mode == LiveMatteModeEnum.LiveMatteUltra)
            {
                SelectedMatteMode = LiveMatteModes.Where(m => m.Mode == LiveMatteModeEnum.LiveMatte).First();
            }

            if (Access.Setting("/features/luma_limit").Equals("true"))
            {
                _LiveMatteModes.Add(new LiveMatteMode("Luma Keyer", LiveMatteModeEnum.LumaKeyer));
            }
            else if (SelectedMatteMode.Mode == LiveMatteModeEnum.LumaKeyer)
            {
                SelectedMatteMode = LiveMatteModes.Where(m => m.Mode == LiveMatteModeEnum.LiveMatte).First();
            }

            // Needed here to flesh out the ModeStack Combobox
            InitializeComponent();
        }

        /// <summary>
        /// Resets both caches, then loads the set that matches the current mode. In ULTRA mode,
        /// ToleranceC becomes 0.45, Smoothness 0.4 and spill tolerance 0.55; otherwise they become
        /// 0.226, 0.21 and 0.269. Because the caches were reset first, a later IsUltra switch also
        /// brings the other mode back to its defaults.
        /// </summary>
        public void RestoreDefaults(object sender, RoutedEventArgs e)
        {
            ResetValuesCache();

            if (LiveMatte.IsUltra)
            {
                LiveMatte.ToleranceC = keyStrengthCache;
                LiveMatte.Smoothness = keyOffsetCache;
                LiveMatte.SpillSuppression.Tolerance = spillStrengthCache;
            }
            else
            {
                LiveMatte.ToleranceC = keyToleranceCache;
                LiveMatte.Smoothness = keySmoothnessCache;
                LiveMatte.SpillSuppression.Tolerance = spillToleranceCache;
            }

            // Clearing IsUiEnabled marks the matte as untouched. The edit handlers below set it
            // back to true on the next user change.
            LiveMatte.IsUiEnabled = false;
            LiveMatte.IsModuleEnabled = false;
            LiveMatte.RestoreDefault("ToleranceY");
            LiveMatte.SpillSuppression.RestoreDefault("Smoothness");
            LiveMatte.Color.RestoreDefaults();
            LiveMatte.GarbageMatte.RestoreDefaults();
        }

        private void OnLoaded(object sender, EventArgs e)
        {
            // Skipped in the designer, so there the flag stays false and color edits are never
            // sent.
            if (DesignerProperties.GetIsInDesignMode(this) == true)
                return;

            if (!m_SessionLoaded)
            {
                m_SessionLoaded = true;
            }
        }

        /// <summary>
        /// The static callback for LiveMatteProperty. Caches are reset so values saved from the
        /// previous Matte do not leak into the new one. ProcessMode returns without effect when the
        /// new value is null.
        /// </summary>
        private static void LiveMatteChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = o as LiveMatte2;

            control.ResetValuesCache();
            control.ProcessMode();

            // The old Matte is unhooked before the new one is hooked. Otherwise a replaced Matte
            // would still trigger mode processing and value swaps on this control.
            if (e.OldValue != null && e.OldValue is Matte)
            {
                (e.OldValue as Matte).PropertyChanged -= control.MattePropertyChanged;
            }

            if (control.LiveMatte != null)
            {
                control.LiveMatte.PropertyChanged += control.MattePropertyChanged;
            }
        }

        /// <summary>
        /// Reacts only to the two mode flags. Other property changes, including the swap writes
        /// made below, pass through without doing anything.
        /// </summary>
        private void MattePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsUltra", StringComparison.OrdinalIgnoreCase) ||
                e.PropertyName.Equals("IsLuminanceKey", StringComparison.OrdinalIgnoreCase))
            {
                // The body sets WPF element visibility and Matte values, and WPF allows element
                // access only on the control's owning thread.
                NetUtilities.InvokeIfNecessary(() =>
                {
                    ProcessMode();

                    // Only IsUltra triggers a swap. A change to IsLuminanceKey only refreshes
                    // visibility, so luma and plain modes share the non-ULTRA set.
                    if (e.PropertyName.Equals("IsUltra", StringComparison.OrdinalIgnoreCase))
                    {
                        // Entering ULTRA saves the current values as the non-ULTRA set and loads
                        // the ULTRA set. For example, starting from defaults, ToleranceC 0.226 is
                        // saved and 0.45 is loaded. If the user then moves it to 0.5 and leaves
                        // ULTRA, 0.5 is stored in keyStrengthCache and ToleranceC returns to
                        // 0.226.
                        if (LiveMatte.IsUltra)
                        {
                            keyToleranceCache = LiveMatte.ToleranceC;
                            keySmoothnessCache = LiveMatte.Smoothness;
                            spillToleranceCache = LiveMatte.SpillSuppression.Tolerance;

                            LiveMatte.ToleranceC = keyStrengthCache;
                            LiveMatte.Smoothness = keyOffsetCache;
                            LiveMatte.SpillSuppression.Tolerance = spillStrengthCache;
                        }
                        else
                        {
                            keyStrengthCache = LiveMatte.ToleranceC;
                            keyOffsetCache = LiveMatte.Smoothness;
                            spillStrengthCache = LiveMatte.SpillSuppression.Tolerance;

                            LiveMatte.ToleranceC = keyToleranceCache;
                            LiveMatte.Smoothness = keySmoothnessCache;
                            LiveMatte.SpillSuppression.Tolerance = spillToleranceCache;
                        }
                    }
                });
            }
        }

        #region ViewModel

        /// <summary>
        /// Raises SelectedMatteMode so the combo rereads the mapped mode. It then shows the spill
        /// section unless luma keying is on. The ULTRA-only strength and offset labels are shown
        /// exactly when the non-ULTRA tolerance, smoothness and luma-limit fields are hidden.
        /// </summary>
        private void ProcessMode()
        {
            if (LiveMatte == null)
                return;

            NotifyPropertyChanged("SelectedMatteMode");

            SpillSuppressionGrid.Visibility = LiveMatte.IsLuminanceKey ? Visibility.Collapsed : Visibility.Visible;
            LumaLimitLabel.Visibility = LiveMatte.IsUltra ? Visibility.Collapsed : Visibility.Visible;
            Lum_Tolerance_value.Visibility = LiveMatte.IsUltra ? Visibility.Collapsed : Visibility.Visible;
            KeyToleranceLabel.Visibility = LiveMatte.IsUltra ? Visibility.Collapsed : Visibility.Visible;
            KeyStrengthLabel.Visibility = LiveMatte.IsUltra ? Visibility.Visible : Visibility.Collapsed;
            KeySmoothnessLabel.Visibility = LiveMatte.IsUltra ? Visibility.Collapsed : Visibility.Visible;
            KeyOffsetLabel.Visibility = LiveMatte.IsUltra ? Visibility.Visible : Visibility.Collapsed;
            SpillToleranceLabel.Visibility = LiveMatte.IsUltra ? Visibility.Collapsed : Visibility.Visible;
            SpillStrengthLabel.Visibility = LiveMatte.IsUltra ? Visibility.Visible : Visibility.Collapsed;
            SpillSmoothnessStack.Visibility = LiveMatte.IsUltra ? Visibility.Collapsed : Visibility.Visible;
        }

        #endregion

        #region UI Events

        /// <summary>
        /// Any user edit marks the matte as UI-enabled. RestoreDefaults is the only place shown
        /// that clears this flag.
        /// </summary>
        private void OnEyeDropperMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!LiveMatte.IsUiEnabled)
            {
                LiveMatte.IsUiEnabled = true;
            }
        }

        private void OnMatteDeltaChanged(object sender, EventArgs e)
        {
            if (!LiveMatte.IsUiEnabled)
            {
                LiveMatte.IsUiEnabled = true;
            }
        }

        private void OnMatteFinishedEditing(object sender, TextSliderFinishedEditingEventArgs e)
        {
            if (e.ValueChanged)
            {
                if (!LiveMatte.IsUiEnabled)
                {
                    LiveMatte.IsUiEnabled = true;
                }
            }
        }

        /// <summary>
        /// Sends macros that turn the previous mode's flag off and the new mode's flag on. For
        /// example, going from ULTRA to Luma Keyer sends _is_ultra false, then _is_lumakey true.
        /// Plain LiveMatte has no flag, so choosing it only turns the previous flag off. On the
        /// first selection nothing is turned off.
        /// </summary>
        private void OnLiveMatteModeSelectionChanged(object sender, SelectionChangedEventArgs e) 
        {

            if (LiveMatte != null)
            {
                var mode = (LiveMatteMode)(sender as ComboBox).SelectedItem;

                switch (mode.Mode)
                {
                    case LiveMatteModeEnum.LumaKeyer:
                        if (PreviousSelectedMatteMode != null && PreviousSelectedMatteMode.Mode == LiveMatteModeEnum.LiveMatteUltra)
                        {
                            Shortcuts.GetShortcuts().SendShortcutToMacro(LiveMatte.ShortcutsPrefix + "_is_ultra", false);
                        }
                        Shortcuts.GetShortcuts().SendShortcutToMacro(LiveMatte.ShortcutsPrefix + "_is_lumakey", true);
                        break;
                    case LiveMatteModeEnum.LiveMatteUltra:
                        if (PreviousSelectedMatteMode != null && PreviousSelectedMatteMode.Mode == LiveMatteModeEnum.LumaKeyer)
                        {
                            Shortcuts.GetShortcuts().SendShortcutToMacro(LiveMatte.ShortcutsPrefix + "_is_lumakey", false);
                        }
                        Shortcuts.GetShortcuts().SendShortcutToMacro(LiveMatte.ShortcutsPrefix + "_is_ultra", true);
                        break;
                    case LiveMatteModeEnum.LiveMatte:
                        if (PreviousSelectedMatteMode != null && PreviousSelectedMatteMode.Mode == LiveMatteModeEnum.LumaKeyer)
                        {
                            Shortcuts.GetShortcuts().SendShortcutToMacro(LiveMatte.ShortcutsPrefix + "_is_lumakey", false);
                        }
                        else if (PreviousSelectedMatteMode != null && PreviousSelectedMatteMode.Mode == LiveMatteModeEnum.LiveMatteUltra)
                        {
                            Shortcuts.GetShortcuts().SendShortcutToMacro(LiveMatte.ShortcutsPrefix + "_is_ultra", false);
                        }
                        break;
                }

                // When ULTRA is entered or left, the three shared parameters are sent again at
                // their current Matte values. Each one is sent only if its two cached values
                // differ; with the defaults, 0.226 and 0.45 differ, so ToleranceC is sent.
                if (mode.Mode == LiveMatteModeEnum.LiveMatteUltra ||
                    (PreviousSelectedMatteMode != null && PreviousSelectedMatteMode.Mode == LiveMatteModeEnum.LiveMatteUltra))
                {
                    if (keyToleranceCache != keyStrengthCache)
                        Shortcuts.GetShortcuts().SendShortcutToMacro(LiveMatte.ShortcutsPrefix + "_tolerance_c", LiveMatte.ToleranceC);
                    if (keySmoothnessCache != keyOffsetCache)
                        Shortcuts.GetShortcuts().SendShortcutToMacro(LiveMatte.ShortcutsPrefix + "_smoothness", LiveMatte.Smoothness);
                    if (spillToleranceCache != spillStrengthCache)
                        Shortcuts.GetShortcuts().SendShortcutToMacro(LiveMatte.SpillSuppression.ShortcutsPrefix + "_spill_tolerance", LiveMatte.SpillSuppression.Tolerance);
                }

                // Stored so that the next selection knows which flag to clear.
                PreviousSelectedMatteMode = mode;
            }
        }

        /// <summary>
        /// Sliders show percentages, and the macro receives a fraction: a slider value of 45 is
        /// sent as 0.45. Nothing is sent unless the edit actually changed the value.
        /// </summary>
        private void OnMatteToleranceFinishedEditing(object sender, TextSliderFinishedEditingEventArgs e)
        {
            if (e.ValueChanged && (LiveMatte != null))
            {
                if (!LiveMatte.IsUiEnabled)
                {
                    LiveMatte.IsUiEnabled = true;
                }

                var txControl = sender as TextSlider;
                Shortcuts.GetShortcuts().SendShortcutToMacro(LiveMatte.ShortcutsPrefix + "_tolerance_c", txControl.Value / 100.0);
            }
        }

        private void OnMatteSmoothnessFinishedEditing(object sender, TextSliderFinishedEditingEventArgs e)
        {
            if (e.ValueChanged && (LiveMatte != null))
            {
                if (!LiveMatte.IsUiEnabled)
                {
                    LiveMatte.IsUiEnabled = true;
                }

                var txControl = sender as TextSlider;
                Shortcuts.GetShortcuts().SendShortcutToMacro(LiveMatte.ShortcutsPrefix + "_smoothness", txControl.Value / 100.0);
            }
        }

        /// <summary>
        /// The luma-limit slider drives the matte's _tolerance_y macro, not _tolerance_c.
        /// </summary>
        private void OnMatteLumaLimitFinishedEditing(object sender, TextSliderFinishedEditingEventArgs e)
        {
            if (e.ValueChanged && (LiveMatte != null))
            {
                if (!LiveMatte.IsUiEnabled)
                {
                    LiveMatte.IsUiEnabled = true;
                }

                var txControl = sender as TextSlider;
                Shortcuts.GetShortcuts().SendShortcutToMacro(LiveMatte.ShortcutsPrefix + "_tolerance_y", txControl.Value / 100.0);
            }
        }

        /// <summary>
        /// Spill macros use the SpillSuppression prefix, so that sub-object must be non-null as
        /// well as the Matte.
        /// </summary>
        private void OnMatteSpillToleranceFinishedEditing(object sender, TextSliderFinishedEditingEventArgs e)
        {
            if (e.ValueChanged && (LiveMatte != null) && (LiveMatte.SpillSuppression != null))
            {
                if (!LiveMatte.IsUiEnabled)
                {
                    LiveMatte.IsUiEnabled = true;
                }

                var txControl = sender as TextSlider;
                Shortcuts.GetShortcuts().SendShortcutToMacro(LiveMatte.SpillSuppression.ShortcutsPrefix + "_spill_tolerance", txControl.Value / 100.0);
            }
        }

        private void OnMatteSpillSmoothnessFinishedEditing(object sender, TextSliderFinishedEditingEventArgs e)
        {
            if (e.ValueChanged && (LiveMatte != null) && (LiveMatte.SpillSuppression != null))
            {
                if (!LiveMatte.IsUiEnabled)
                {
                    LiveMatte.IsUiEnabled = true;
                }

                var txControl = sender as TextSlider;
                Shortcuts.GetShortcuts().SendShortcutToMacro(LiveMatte.SpillSuppression.ShortcutsPrefix + "_spill_smoothness", txControl.Value / 100.0);
            }
        }

        /// <summary>
        /// The color channel handlers send the raw float unscaled. They are gated by
        /// m_SessionLoaded, so changes raised before the first load are dropped.
        /// </summary>
        private void OnColorPickerRedChannelChanged(object sender, float value)
        {
            if (m_SessionLoaded && (LiveMatte != null) && (LiveMatte.Color != null))
            {
                Shortcuts.GetShortcuts().SendShortcutToMacro(LiveMatte.Color.ShortcutsPrefix + "_red", value);
            }
        }

        private void OnColorPickerGreenChannelChanged(object sender, float value)
        {
            if (m_SessionLoaded && (LiveMatte != null) && (LiveMatte.Color != null))
            {
                Shortcuts.GetShortcuts().SendShortcutToMacro(LiveMatte.Color.ShortcutsPrefix + "_green", value);
            }
        }

        private void OnColorPickerBlueChannelChanged(object sender, float value)
        {
            if (m_SessionLoaded && (LiveMatte != null) && (LiveMatte.Color != null))
            {
                Shortcuts.GetShortcuts().SendShortcutToMacro(LiveMatte.Color.ShortcutsPrefix + "_blue", value);
            }
        }

        /// <summary>
        /// Restores one channel on the Color sub-object by name. These handlers do not check
        /// LiveMatte or Color for null.
        /// </summary>
        private void OnLivematteRequestRedDefault(object sender, EventArgs args)
        {
            LiveMatte.Color.RestoreDefault("Red");
        }

        private void OnLivematteRequestGreenDefault(object sender, EventArgs args)
        {
            LiveMatte.Color.RestoreDefault("Green");
        }

        private void OnLivematteRequestBlueDefault(object sender, EventArgs args)
        {
            LiveMatte.Color.RestoreDefault("Blue");
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called only from ProcessMode, to make the combo reread SelectedMatteMode.
        /// </summary>
        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Writes the same starting numbers as the field initializers. It is called from
        /// RestoreDefaults and from LiveMatteChanged.
        /// </summary>
        private void ResetValuesCache()
        {
            keyToleranceCache = 0.226f;
            keyStrengthCache = 0.45f;
            keySmoothnessCache = 0.21f;
            keyOffsetCache = 0.4f;
            spillToleranceCache = 0.269f;
            spillStrengthCache = 0.55f;
        }

        #endregion
    }

    /// <summary>
    /// Pairs a combo display name with its enum value. Both are fixed at construction. Code selects
    /// entries by comparing Mode, not by reference.
    /// </summary>
    public class LiveMatteMode
    {
        public string DisplayName { get; private set; }
        public LiveMatteModeEnum Mode { get; private set; }


        public LiveMatteMode(string displayName, LiveMatteModeEnum mode)
        {
            DisplayName = displayName;
            Mode = mode;
        }
    }
}
