/*
 * Code-behind for a WPF control that edits one bound object-tracking settings object
 * (TrackerData). It covers the tracker sliders, the scale, rotation and aspect constraints, the
 * crop limits and the colour channels. Most edits first set an IsUiEnabled flag on the affected
 * settings object. They then forward the new value through
 * Shortcuts.GetShortcuts().SendShortcutToMacro, keyed by that object's ShortcutsPrefix plus a
 * fixed suffix. Slider deltas switch a timed preview on, which a dispatcher timer turns off again
 * once editing stops. m_SessionLoaded blocks the checkbox, combo and colour handlers until the
 * control has loaded, and _listenForChanges silences the combo handler while code syncs its
 * selection.
 */
using Components.UI.Macros;
using Components.UI.Shortcuts;
using FrameWork.Data.Switcher;
using Framework.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.VideoControls
{
    public partial class Tracker : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region Members
        public EventHandler TrackerEnableChanged;
        /// <summary>
        /// Order matters: SelectedIndex 2 in the constructor relies on "16:9" being the third
        /// entry. SetAspectCombo also maps a stored ratio back to a position in this list.
        /// </summary>
        List<string> aspect_values;
        /// <summary>
        /// Holds the most recent preview timer so a new slider delta can stop it before replacing
        /// it.
        /// </summary>
        System.Windows.Threading.DispatcherTimer previewTimer = null;
        /// <summary>
        /// Stays false until OnLoaded runs, so selection and check events raised while the control
        /// is being built are not sent to macros.
        /// </summary>
        bool m_SessionLoaded = false;
        /// <summary>
        /// Cleared only while SetAspectCombo changes the combo selection, so that code-driven
        /// selection is not treated as a user edit.
        /// </summary>
        private bool _listenForChanges = true;
        /// <summary>
        /// Set true by a slider delta and false by the finished-editing handlers; the preview timer
        /// reads it to decide whether to stop or wait another interval.
        /// </summary>
        private bool m_IsEditing;
        /// <summary>
        /// When true, stops an aspect selection from setting TrackerData.IsUiEnabled; the ratio is
        /// still stored and sent.
        /// </summary>
        bool m_bNoEnable = false;
        #endregion

        #region Properties
        #region Dependency Properties
        /// <summary>
        /// Replacing the tracking object re-syncs the aspect combo to the new object's stored
        /// ratio.
        /// </summary>
        public static readonly DependencyProperty TrackerDataProperty = DependencyProperty.Register("TrackerData", typeof(Framework.UI.Video.ObjectTracking), typeof(Tracker), new UIPropertyMetadata(OnTrackerDataChanged));
        public static readonly DependencyProperty IsAdjustingTrackingPreperty = DependencyProperty.Register("IsAdjustingTracking", typeof(bool), typeof(Tracker), new UIPropertyMetadata(false));
        /// <summary>
        /// AutoPreview and PreviewMode share one callback, so a change to either one recomputes
        /// TrackerData.Preview.
        /// </summary>
        public static readonly DependencyProperty AutoPreviewProperty = DependencyProperty.Register("AutoPreview", typeof(bool), typeof(Tracker), new UIPropertyMetadata(false, OnPreviewChanged));
        public static readonly DependencyProperty PreviewModeProperty = DependencyProperty.Register("PreviewMode", typeof(string), typeof(Tracker), new UIPropertyMetadata("all", OnPreviewChanged));// "alpha","outline" and "all"

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// The settings object every handler reads and writes; most handlers check it for null
        /// before use.
        /// </summary>
        public Framework.UI.Video.ObjectTracking TrackerData
        {
            get { return (Framework.UI.Video.ObjectTracking)GetValue(TrackerDataProperty); }
            set { SetValue(TrackerDataProperty, value); }
        }

        /// <summary>
        /// True while a timed preview started by TogglePreviewMode is active, and reset by the
        /// timer once editing has stopped.
        /// </summary>
        public bool IsAdjustingTracking
        {
            get { return (bool)GetValue(IsAdjustingTrackingPreperty); }
            set { SetValue(IsAdjustingTrackingPreperty, value); }
        }

        [System.ComponentModel.Category("ZennoNia")]
        [System.ComponentModel.Description("Internal use, enables the preview when changing settings function.")]
        public bool AutoPreview
        {
            get { return (bool)GetValue(AutoPreviewProperty); }
            set { SetValue(AutoPreviewProperty, value); }
        }

        public string PreviewMode
        {
            get { return (string)GetValue(PreviewModeProperty); }
            set { SetValue(PreviewModeProperty, value); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// The design-mode return skips list setup, so a designer instance has an empty combo and
        /// no aspect values.
        /// </summary>
        public Tracker()
        {
            this.InitializeComponent();
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {//inhibit in design mode
                return;
            }
            this.aspect_values = new List<string>();
            this.aspect_values.Add("1:1");
            this.aspect_values.Add("4:3");
            this.aspect_values.Add("16:9");
            this.Aspect_Combo.ItemsSource = aspect_values;
            // This fires SelectionChanged, but OnTrackerAspectChanged ignores it because
            // m_SessionLoaded is still false.
            this.Aspect_Combo.SelectedIndex = 2;
            // TrackerData is normally still null here, so this only has an effect if a value was
            // already assigned.
            this.SetAspectCombo();
        }
        #endregion
        #region UI Callbacks
        /// <summary>
        /// Marks the session as loaded; from then on the gated handlers forward checkbox, combo and
        /// colour changes.
        /// </summary>
        private void OnLoaded(object sender, EventArgs e)
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {//inhibit in design mode
                return;
            }
            if (!m_SessionLoaded)
                m_SessionLoaded = true;
        }
        private static void OnTrackerDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Tracker).SetAspectCombo();
        }
        /// <summary>
        /// Maps PreviewMode to a preview enum and writes it to TrackerData.Preview, but only while
        /// AutoPreview is true; otherwise it writes PREVIEW_OFF.
        /// </summary>
        private static void OnPreviewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            input_settings.Types.physical_input_type.Types.object_tracking_type.Types.preview_enum preview = input_settings.Types.physical_input_type.Types.object_tracking_type.Types.preview_enum.PREVIEW_OFF;
            // Only "alpha" and "outline" are matched exactly, so "all" or any other string gives
            // PREVIEW_ALL. For example, PreviewMode "outline" with AutoPreview false still results
            // in PREVIEW_OFF.
            if ((d as Tracker).PreviewMode == "alpha")
                preview = input_settings.Types.physical_input_type.Types.object_tracking_type.Types.preview_enum.PREVIEW_ALPHA;
            else if ((d as Tracker).PreviewMode == "outline")
                preview = input_settings.Types.physical_input_type.Types.object_tracking_type.Types.preview_enum.PREVIEW_OUTLINE;
            else
                preview = input_settings.Types.physical_input_type.Types.object_tracking_type.Types.preview_enum.PREVIEW_ALL;
            (d as Tracker).TrackerData.Preview = (d as Tracker).AutoPreview ? preview : input_settings.Types.physical_input_type.Types.object_tracking_type.Types.preview_enum.PREVIEW_OFF;
        }
        /// <summary>
        /// Resets the tracker settings through the data object; the bindings then show the restored
        /// values.
        /// </summary>
        private void RestoreTrackerDefaults(object sender, RoutedEventArgs e)
        {
            this.TrackerData.RestoreDefaults(false);
        }
        private void RestoreCropDefaults(object sender, RoutedEventArgs e)
        {
            this.TrackerData.Limit.RestoreDefaults(false);
        }
        /// <summary>
        /// Clicking anywhere on the tracker area enables the tracking settings without sending a
        /// macro.
        /// </summary>
        private void OnTrackerMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.TrackerData.IsUiEnabled = true;
        }
        /// <summary>
        /// Turns the preview on and starts a 1.5 second countdown that turns it off again. Calling
        /// this on every delta restarts the countdown, so the preview ends about 1.5 s after the
        /// last change.
        /// </summary>
        private void TogglePreviewMode()
        {
            AutoPreview = true;
            IsAdjustingTracking = true;
            // A stopped earlier timer keeps its handler but never ticks again, so only the newest
            // timer can end the preview.
            if (previewTimer != null && previewTimer.IsEnabled)
                previewTimer.Stop();
            // Background priority lets the tick wait behind input and rendering work on the
            // dispatcher.
            previewTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Background);
            previewTimer.Interval = TimeSpan.FromSeconds(1.5);
            previewTimer.Tick += (object sndr, EventArgs ee) =>
            {
                // If the user is still editing when the tick comes, the timer is restarted for
                // another full interval. The preview stays on until a finished-editing handler has
                // cleared m_IsEditing.
                if (!m_IsEditing)
                {
                    AutoPreview = false;
                    IsAdjustingTracking = false;
                    (sndr as System.Windows.Threading.DispatcherTimer).Stop();
                }
                else
                {
                    (sndr as System.Windows.Threading.DispatcherTimer).Stop();
                    (sndr as System.Windows.Threading.DispatcherTimer).Start();
                }
            };
            previewTimer.Start();
        }
        /// <summary>
        /// Any tracker slider movement enables the tracker, marks editing in progress and starts or
        /// extends the timed preview.
        /// </summary>
        private void OnTrackerDeltaChanged(object sender, EventArgs e)
        {
            if (!this.TrackerData.IsUiEnabled)
            {
                this.TrackerData.IsUiEnabled = true;
            }
            m_IsEditing = true;
            this.TogglePreviewMode();
        }
        /// <summary>
        /// Ends the editing state for the generic tracker sliders. It enables the tracker only when
        /// the value actually changed and sends no macro.
        /// </summary>
        private void OnTrackerFinishedEditing(object sender, Components.UI.Controls.TextSliderFinishedEditingEventArgs e)
        {
            if (e.ValueChanged && !this.TrackerData.IsUiEnabled)
            {
                this.TrackerData.IsUiEnabled = true;
            }
            m_IsEditing = false;

        }

        /// <summary>
        /// Same as the generic finish handler, but also sends the slider value to the macro key
        /// "&lt;prefix&gt;_tolerance_c".
        /// </summary>
        private void OnTrackerToleranceFinishedEditing(object sender, Components.UI.Controls.TextSliderFinishedEditingEventArgs e)
        {
            if (e.ValueChanged && this.TrackerData != null)
            {
                if (!this.TrackerData.IsUiEnabled)
                {
                    this.TrackerData.IsUiEnabled = true;
                }
                Components.UI.Controls.TextSlider sldr = sender as Components.UI.Controls.TextSlider;
                // The value is sent only once editing has finished with a change, not on each
                // delta.
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.TrackerData.ShortcutsPrefix}_tolerance_c", sldr.Value);
            }
            m_IsEditing = false;

        }
        /// <summary>
        /// Sends the smoothness slider's final value under "&lt;prefix&gt;_smoothness" when editing
        /// ends with a change.
        /// </summary>
        private void OnTrackerSmoothnessFinishedEditing(object sender, Components.UI.Controls.TextSliderFinishedEditingEventArgs e)
        {
            if (e.ValueChanged && this.TrackerData != null)
            {
                if (!this.TrackerData.IsUiEnabled)
                {
                    this.TrackerData.IsUiEnabled = true;
                }
                Components.UI.Controls.TextSlider sldr = sender as Components.UI.Controls.TextSlider;
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.TrackerData.ShortcutsPrefix}_smoothness", sldr.Value);
            }
            m_IsEditing = false;

        }
        /// <summary>
        /// The three constraint checkbox handlers behave alike. Checking enables the tracker and
        /// sends true; unchecking sends false but leaves IsUiEnabled as it was.
        /// </summary>
        private void OnEnableScaleChanged(object sender, RoutedEventArgs e)
        {
            if (m_SessionLoaded && this.TrackerData != null)
            {
                CheckBox chkbx = sender as CheckBox;
                if (!this.TrackerData.IsUiEnabled)
                {
                    if (chkbx.IsChecked.GetValueOrDefault())// force true, no false
                    {
                        this.TrackerData.IsUiEnabled = true;
                    }
                }
                // The key uses the Constraints prefix rather than the tracker's own prefix.
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.TrackerData.Constraints.ShortcutsPrefix}_is_tracking_size", chkbx.IsChecked.GetValueOrDefault());
            }
        }
        private void OnEnableRotationChanged(object sender, RoutedEventArgs e)
        {
            if (m_SessionLoaded && this.TrackerData != null)
            {
                CheckBox chkbx = sender as CheckBox;
                if (!this.TrackerData.IsUiEnabled)
                {
                    if (chkbx.IsChecked.GetValueOrDefault())// force true, no false
                    {
                        this.TrackerData.IsUiEnabled = true;
                    }
                }
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.TrackerData.Constraints.ShortcutsPrefix}_is_tracking_rotation", chkbx.IsChecked.GetValueOrDefault());
            }
        }
        private void OnEnableAspectChanged(object sender, RoutedEventArgs e)
        {
            if (m_SessionLoaded && this.TrackerData != null)
            {
                CheckBox chkbx = sender as CheckBox;
                if (!this.TrackerData.IsUiEnabled)
                {
                    if (chkbx.IsChecked.GetValueOrDefault())// force true, no false
                    {
                        this.TrackerData.IsUiEnabled = true;
                    }
                }
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.TrackerData.Constraints.ShortcutsPrefix}_is_tracking_aspect", chkbx.IsChecked.GetValueOrDefault());
            }
        }
        /// <summary>
        /// Converts the chosen "w:h" entry to a float ratio, stores it on Constraints and forwards
        /// it as "&lt;constraints prefix&gt;_aspect_ratio".
        /// </summary>
        private void OnTrackerAspectChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips selections made before loading, selections made by SetAspectCombo and the case
            // where no tracking data or constraints exist.
            if (m_SessionLoaded && this._listenForChanges && this.TrackerData != null && this.TrackerData.Constraints != null)
            {
                string val = (sender as ComboBox).SelectedItem as string;
                string[] valsplit = val.Split(':');
                if (valsplit.Count() == 2)
                {
                    // For example, "4:3" gives 4 / 3 = 1.3333…, which is stored as the float
                    // 1.333333.
                    this.TrackerData.Constraints.AspectRatio = (float)(FixedConvert.ToDouble(valsplit[0]) / FixedConvert.ToDouble(valsplit[1]));
                    if (!this.TrackerData.IsUiEnabled && !m_bNoEnable)
                    {
                        this.TrackerData.IsUiEnabled = true;
                    }
                    // The stored float is sent, not the text, so the macro receives the converted
                    // ratio.
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.TrackerData.Constraints.ShortcutsPrefix}_aspect_ratio", this.TrackerData.Constraints.AspectRatio);
                }
            }
        }
        /// <summary>
        /// Selects the combo entry whose ratio matches the stored AspectRatio within 0.01. If
        /// nothing matches, the current selection is left unchanged.
        /// </summary>
        private void SetAspectCombo()
        {
            if (this.TrackerData != null)
            {
                foreach (string val in this.aspect_values)
                {
                    string[] valsplit = val.Split(':');
                    if (valsplit.Count() == 2)
                    {
                        // For example, a stored 1.7777778 is within 0.01 of 16 / 9 and selects
                        // index 2, while a stored 1.5 matches no entry.
                        if (Math.Abs(FixedConvert.ToDouble(valsplit[0]) / FixedConvert.ToDouble(valsplit[1]) - this.TrackerData.Constraints.AspectRatio) < 0.01)
                        {
                            // Listening is paused around the assignment so the resulting
                            // SelectionChanged does not send the same ratio back to the macro.
                            this._listenForChanges = false;
                            this.Aspect_Combo.SelectedIndex = this.aspect_values.IndexOf(val);
                            this._listenForChanges = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the crop-enable state under the Limit prefix. Unlike the constraint checkboxes, it
        /// does not touch any IsUiEnabled flag.
        /// </summary>
        private void OnEnableLimitChanged(object sender, RoutedEventArgs e)
        {
            if (m_SessionLoaded && this.TrackerData != null)
            {
                CheckBox chkbx = sender as CheckBox;
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.TrackerData.Limit.ShortcutsPrefix}_is_enabled", chkbx.IsChecked.GetValueOrDefault());
            }
        }

        /// <summary>
        /// The crop delta handlers only enable the Limit settings. Their values go to macros when
        /// the matching finished-editing handler sees a change.
        /// </summary>
        private void OnCropLeftDeltaChanged(object sender, EventArgs e)
        {
            if (this.TrackerData != null && this.TrackerData.Limit != null && !this.TrackerData.Limit.IsUiEnabled)
            {
                this.TrackerData.Limit.IsUiEnabled = true;
            }
        }
        /// <summary>
        /// Enables Limit if needed and sends the left crop value under "&lt;limit prefix&gt;_left";
        /// the right, top and bottom handlers follow the same pattern with their own suffixes.
        /// </summary>
        private void OnCropLeftFinishedEditing(object sender, Components.UI.Controls.TextSliderFinishedEditingEventArgs e)
        {
            if (e.ValueChanged && this.TrackerData != null && this.TrackerData.Limit != null)
            {
                if (!this.TrackerData.Limit.IsUiEnabled)
                {
                    this.TrackerData.Limit.IsUiEnabled = true;
                }
                Components.UI.Controls.TextSlider sldr = sender as Components.UI.Controls.TextSlider;
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.TrackerData.Limit.ShortcutsPrefix}_left", sldr.Value);
            }
        }
        private void OnCropRightDeltaChanged(object sender, EventArgs e)
        {
            if (this.TrackerData != null && this.TrackerData.Limit != null && !this.TrackerData.Limit.IsUiEnabled)
            {
                this.TrackerData.Limit.IsUiEnabled = true;
            }
        }
        private void OnCropRightFinishedEditing(object sender, Components.UI.Controls.TextSliderFinishedEditingEventArgs e)
        {
            if (e.ValueChanged && this.TrackerData != null && this.TrackerData.Limit != null)
            {
                if (!this.TrackerData.Limit.IsUiEnabled)
                {
                    this.TrackerData.Limit.IsUiEnabled = true;
                }
                Components.UI.Controls.TextSlider sldr = sender as Components.UI.Controls.TextSlider;
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.TrackerData.Limit.ShortcutsPrefix}_right", sldr.Value);
            }
        }
        private void OnCropTopDeltaChanged(object sender, EventArgs e)
        {
            if (this.TrackerData != null && this.TrackerData.Limit != null && !this.TrackerData.Limit.IsUiEnabled)
            {
                this.TrackerData.Limit.IsUiEnabled = true;
            }
        }
        private void OnCropTopFinishedEditing(object sender, Components.UI.Controls.TextSliderFinishedEditingEventArgs e)
        {
            if (e.ValueChanged && this.TrackerData != null && this.TrackerData.Limit != null)
            {
                if (!this.TrackerData.Limit.IsUiEnabled)
                {
                    this.TrackerData.Limit.IsUiEnabled = true;
                }
                Components.UI.Controls.TextSlider sldr = sender as Components.UI.Controls.TextSlider;
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.TrackerData.Limit.ShortcutsPrefix}_top", sldr.Value);
            }
        }
        private void OnCropBottomDeltaChanged(object sender, EventArgs e)
        {
            if (this.TrackerData != null && this.TrackerData.Limit != null && !this.TrackerData.Limit.IsUiEnabled)
            {
                this.TrackerData.Limit.IsUiEnabled = true;
            }
        }
        private void OnCropBottomFinishedEditing(object sender, Components.UI.Controls.TextSliderFinishedEditingEventArgs e)
        {
            if (e.ValueChanged && this.TrackerData != null && this.TrackerData.Limit != null)
            {
                if (!this.TrackerData.Limit.IsUiEnabled)
                {
                    this.TrackerData.Limit.IsUiEnabled = true;
                }
                Components.UI.Controls.TextSlider sldr = sender as Components.UI.Controls.TextSlider;
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.TrackerData.Limit.ShortcutsPrefix}_bottom", sldr.Value);
            }
        }
        /// <summary>
        /// Each channel reset passes its channel name to the colour settings' RestoreDefault.
        /// </summary>
        private void OnTrackerRequestRedDefault(object sender, EventArgs args)
        {
            this.TrackerData.Color.RestoreDefault("Red", false);
        }
        private void OnTrackerRequestGreenDefault(object sender, EventArgs args)
        {
            this.TrackerData.Color.RestoreDefault("Green", false);
        }
        private void OnTrackerRequestBlueDefault(object sender, EventArgs args)
        {
            this.TrackerData.Color.RestoreDefault("Blue", false);
        }
        /// <summary>
        /// Colour channel changes are forwarded as "&lt;color prefix&gt;_red", "_green" or "_blue"
        /// once loaded. Unlike the slider handlers, they do not set any IsUiEnabled flag.
        /// </summary>
        private void OnColorPickerRedChannelChanged(object sender, float value)
        {
            if (this.m_SessionLoaded && this.TrackerData != null && this.TrackerData.Color != null)
            {
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.TrackerData.Color.ShortcutsPrefix}_red", value);
            }
        }
        private void OnColorPickerGreenChannelChanged(object sender, float value)
        {
            if (this.m_SessionLoaded && this.TrackerData != null && this.TrackerData.Color != null)
            {
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.TrackerData.Color.ShortcutsPrefix}_green", value);
            }
        }
        private void OnColorPickerBlueChannelChanged(object sender, float value)
        {
            if (this.m_SessionLoaded && this.TrackerData != null && this.TrackerData.Color != null)
            {
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro($"{this.TrackerData.Color.ShortcutsPrefix}_blue", value);
            }
        }
        /// <summary>
        /// Shared crop delta handler with the same enable-only behaviour as the per-edge delta
        /// handlers.
        /// </summary>
        private void OnCropDeltaChanged(object sender, EventArgs e)
        {
            if (this.TrackerData != null && this.TrackerData.Limit != null && !this.TrackerData.Limit.IsUiEnabled)
            {
                this.TrackerData.Limit.IsUiEnabled = true;
            }
        }
        #endregion

        #region Support Functions
        /// <summary>
        /// Raises PropertyChanged for the named property when at least one listener is attached.
        /// </summary>
        private void NotifyPropertyChanged(String property)
        {
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion


    }
}
