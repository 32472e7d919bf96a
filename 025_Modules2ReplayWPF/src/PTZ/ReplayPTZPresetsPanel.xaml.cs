/*
 * A WPF control panel that drives one PTZ camera from drag spinners, checkboxes, combo boxes and
 * text sliders. While a spinner is dragged, each delta streams speeds or exposure values straight
 * to the bound Camera. When the drag completes, the spinner's YValue is rebound to the model, and
 * the final value is sent through Shortcuts as a macro command prefixed with
 * Camera.ShortcutPrefix. Spinner Y offsets are negated and mapped with (-y/2)+.5, and
 * RangeConverter applies the inverse. The Camera setter uses the shared _isloading flag to keep
 * handlers from echoing UI syncs back to the camera. Two more converters scale values to
 * percentages and detect the "lorvolin" PTZ variant.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Components.UI.Controls;
using Components.UI.PTZ.Constants;
using Components.UI.Shortcuts;
using Components.UI.VideoControls.PresetDock;
using Newtonsoft.Json.Linq;
using static FrameWork.Data.PTZ.config;

namespace Modules2.Replay.WPF.PTZ
{
    /// <summary>
    /// Interaction logic for ReplayPTZPresetsPanel.xaml
    /// </summary>
    public partial class ReplayPTZPresetsPanel : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Bindable from XAML and defaulting to true, so the extra controls are shown unless a host
        /// turns them off.
        /// </summary>
        public static readonly DependencyProperty ShowAdditionalControlsProperty = DependencyProperty.Register("ShowAdditionalControls", typeof(bool), typeof(ReplayPTZPresetsPanel), new PropertyMetadata(true));

        public bool ShowAdditionalControls
        {
            get { return (bool)GetValue(ShowAdditionalControlsProperty); }
            set { SetValue(ShowAdditionalControlsProperty, value); }
        }
        /// <summary>
        /// Row and column counts both default to 4; this class only declares them and does not read
        /// them itself.
        /// </summary>
        public static readonly DependencyProperty NumRowsProperty = DependencyProperty.Register("NumRows", typeof(int), typeof(ReplayPTZPresetsPanel), new PropertyMetadata(4));

        public int NumRows
        {
            get { return (int)GetValue(NumRowsProperty); }
            set { SetValue(NumRowsProperty, value); }
        }
        public static readonly DependencyProperty NumColumnsProperty = DependencyProperty.Register("NumColumns", typeof(int), typeof(ReplayPTZPresetsPanel), new PropertyMetadata(4));

        public int NumColumns
        {
            get { return (int)GetValue(NumColumnsProperty); }
            set { SetValue(NumColumnsProperty, value); }
        }
        private Components.UI.PTZ.Models.Camera _camera;
        /// <summary>
        /// Set when a pan/tilt drag starts and read on every delta of that drag, so the mode cannot
        /// change mid-drag.
        /// </summary>
        private bool _thumb_drag_zoom;
        /// <summary>
        /// True while the Camera setter syncs the UI to a newly assigned camera; handlers that
        /// check it then return without writing to the camera or sending macros.
        /// </summary>
        private bool _isloading;
        private static int counter = 0;

        /// <summary>
        /// Every instance exposes the same shared Config.Singleton, so edits through one panel are
        /// seen by all.
        /// </summary>
        public Components.UI.PTZ.Models.Config Model
        {
            get { return Components.UI.PTZ.Models.Config.Singleton; }
        }

        /// <summary>
        /// Reading this property also increments the static counter shared by all instances.
        /// </summary>
        public Components.UI.PTZ.Models.Camera Camera
        {
            get { counter++; return _camera; }
            set
            {
                // Assigning the same reference returns here, so no PropertyChanged is raised and
                // the UI is not resynced.
                if (value == _camera) return;
                // Keeps AWB_SelectionChanged from writing the combo's new value back to the camera
                // as a user choice.
                _isloading = true;
                _camera = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Camera"));
                // With no camera, the combo falls back to auto white balance.
                AWB.SelectedValue = value == null ? Types.white_balance_enum.auto : value.WhiteBalance;
                _isloading = false;
                // Shows the first entry of the camera's preset dock models, so a non-null camera
                // is expected to hold at least one.
                PresetPanel.Model = value == null ? null : value.MemPresetDockModels[0];

            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public ReplayPTZPresetsPanel()
        {
            this.InitializeComponent();
        }



        #region Zoom Control

        /// <summary>
        /// The negated Y offset goes in MoveSpeed's third slot, which is the zoom speed, despite
        /// the variable's name.
        /// </summary>
        private void Zoom_Thumb_DragDelta(object sender, QuadChangedEventArgs e)
        {

            double? tilt = -ZoomQuadSpinner.YValue;
            MoveSpeed(null, null, tilt, null, null, null, true);
        }

        /// <summary>
        /// Sends a zero zoom speed to stop the motion, then recentres the spinner so the next drag
        /// starts from zero.
        /// </summary>
        private void Zoom_Thumb_DragCompleted(object sender, EventArgs e)
        {

            double? tilt = 0;
            MoveSpeed(null, null, tilt, null, null, null, true);
            ZoomQuadSpinner.YValue = 0;
        }

        #endregion

        #region Iris Control

        private void Iris_DragStarted(object sender, EventArgs e)
        {

        }

        private void Iris_Thumb_DragDelta(object sender, QuadChangedEventArgs e)
        {

        }

        private void Iris_Finished(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Rebinding YValue to Shutter through RangeConverter makes the spinner follow the model
        /// again after the drag. The macro then carries the spinner's final YValue.
        /// </summary>
        private void Shutter_Thumb_DragCompleted(object sender, EventArgs e)
        {
            (sender as FrameworkElement)?.SetBinding(QuadSpinner.YValueProperty, new Binding("Shutter") { Converter = new RangeConverter() });
            if (Camera == null) return;
            QuadSpinner q = sender as QuadSpinner;
            Shortcuts.GetShortcuts().SendShortcutToMacro(Camera.ShortcutPrefix + Commands.SetShutterValue, q.YValue);
        }

        private void Shutter_Thumb_DragDelta(object sender, QuadChangedEventArgs e)
        {
            if (Camera != null)
            {
                // The same mapping as RangeConverter, run backwards: Y -1 gives 1, Y 0 gives 0.5,
                // Y 1 gives 0. The result is the first argument to MoveExposureValues.
                var gain = -ShutterQuadSpinner.YValue;
                gain = (gain / 2) + .5;
                Camera.MoveExposureValues(gain);
            }
        }

        private void Gain_Thumb_DragCompleted(object sender, EventArgs e)
        {
            (sender as FrameworkElement)?.SetBinding(QuadSpinner.YValueProperty, new Binding("IsoGain") { Converter = new RangeConverter() });
            if (Camera == null) return;
            QuadSpinner q = sender as QuadSpinner;
            Shortcuts.GetShortcuts().SendShortcutToMacro(Camera.ShortcutPrefix + Commands.SetIsoGainValue, q.YValue);
        }

        /// <summary>
        /// Works like the shutter drag, but the mapped value goes in MoveExposureValues' second
        /// argument.
        /// </summary>
        private void Gain_Thumb_DragDelta(object sender, QuadChangedEventArgs e)
        {
            if (Camera != null)
            {
                var gain = -GainQuadSpinner.YValue;
                gain = (gain / 2) + .5;
                Camera.MoveExposureValues(null, gain);
            }
        }

        #endregion

        #region Focus Control

        /// <summary>
        /// Turns autofocus off at the start of a manual focus drag, with false as the second
        /// argument. The autofocus checkbox handler passes true there.
        /// </summary>
        private void Focus_DragStarted(object sender, EventArgs e)
        {
            if (Camera == null) return;
            Camera.SetAutoFocus(false, false);
        }

        /// <summary>
        /// Rebinds YValue to Focus through RangeConverter, then sends the final spinner value as
        /// the focus macro.
        /// </summary>
        private void Focus_Finished(object sender, EventArgs e)
        {
            (sender as FrameworkElement)?.SetBinding(QuadSpinner.YValueProperty, new Binding("Focus") { Converter = new RangeConverter() });
            if (Camera == null) return;
            QuadSpinner spinner = sender as QuadSpinner;
            Shortcuts.GetShortcuts().SendShortcutToMacro(Camera.ShortcutPrefix + Commands.SetFocusValue, spinner.YValue);
        }

        /// <summary>
        /// The negated offset is passed as focus_value, which MoveSpeed rescales to 0..1. For
        /// example, Y 0.6 gives -0.6, which becomes 0.2.
        /// </summary>
        private void Focus_Thumb_DragDelta(object sender, QuadChangedEventArgs e)
        {
            double? focus = -FocusQuadSpinner.YValue;
            MoveSpeed(null, null, null, null, focus);
        }

        #endregion

        #region Pan & Tilt Control
        private void Pan_Tilt_DragStarted(object sender, EventArgs e)
        {
            // Holding the right button when the drag starts turns this drag into a zoom drag. While
            // it moves, the X offset is sent as the zoom speed instead of pan and tilt.
            _thumb_drag_zoom = Mouse.RightButton == MouseButtonState.Pressed;
        }

        /// <summary>
        /// In zoom mode, the horizontal offset is the zoom speed. Otherwise X and Y are sent as pan
        /// and tilt speeds.
        /// </summary>
        private void Pan_Tilt_Thumb_DragDelta(object sender, QuadChangedEventArgs e)
        {
            if (_thumb_drag_zoom) MoveSpeed(null, null, PanTiltQuadSpinner.XValue, null);
            else MoveSpeed(PanTiltQuadSpinner.XValue, PanTiltQuadSpinner.YValue, null, null, null, null, true);
        }

        private void Pan_Tilt_Thumb_DragCompleted(object sender, EventArgs e)
        {

            // Completion sends a stop and snaps the thumb back to the centre, so the next drag
            // starts from zero speed.
            MoveSpeed(0, 0, 0);
            // reset the thumb position to the center
            PanTiltQuadSpinner.XValue = 0;
            PanTiltQuadSpinner.YValue = 0;
            PanTiltQuadSpinner.ZValue = 0;
        }

        #endregion

        #region White Balance & RBGains Control

        /// <summary>
        /// The event is marked handled before the guards, so it stops routing even when no camera
        /// is set or the panel is loading.
        /// </summary>
        private void AWBExecute(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (_isloading) return;
            if (Camera == null) return;
            Camera.AWBExecute();
        }
        /// <summary>
        /// Runs only on user changes with a camera set, and only when the selected value is a
        /// white_balance_enum. Any other selection is ignored.
        /// </summary>
        private void AWB_SelectionChanged(object sender, EventArgs e)
        {
            if (_isloading) return;
            if (Camera == null) return;
            if (AWB.SelectedValue is Types.white_balance_enum)
            {
                // The value is stored on the camera model, applied with SetWB, and sent as a
                // macro, all using its integer form.
                Types.white_balance_enum wbe = (Types.white_balance_enum)Convert.ToInt32(AWB.SelectedValue);
                Camera.WhiteBalance = wbe;
                Camera.SetWB((int)wbe);
                Shortcuts.GetShortcuts().SendShortcutToMacro(Camera.ShortcutPrefix + Commands.SetWhiteBalance, (int)wbe);
            }
        }
        /// <summary>
        /// Slider values are divided by 100 before being applied, so 150 on the red slider becomes
        /// a 1.5 red gain.
        /// </summary>
        private void RBGainChanged(object sender, EventArgs e)
        {
            if (Camera == null) return;
            Camera.SetRBGain(RGain.Value / 100, BGain.Value / 100);
        }


        #endregion
        /// <summary>
        /// Returns silently when no camera is set. All nulls pass through unchanged, and every
        /// argument left out is null except log, which defaults to true.
        /// </summary>
        private void MoveSpeed(double? pan = null, double? tilt = null, double? zoom = null,
                              double? focus = null, double? focus_value = null,
                              double? iris_value = null, bool log = true)
        {
            if (Camera == null) return;

            // Only focus_value and iris_value are rescaled from -1..1 to 0..1 with v/2+.5; for
            // example, -1 gives 0 and 1 gives 1. Speeds are forwarded as they are.
            Camera.MoveSpeed(pan, tilt, zoom, focus, focus_value == null ? null : (focus_value.Value / 2) + .5,
                iris_value == null ? null : (iris_value.Value / 2) + .5, log);
        }

        private void bAutoFocus_Checked(object sender, RoutedEventArgs e)
        {
            if (_isloading) return;
            if (Camera == null) return;
            // Nothing is sent when the camera already has this state, so a checkbox that merely
            // mirrors the camera triggers no call or macro. An indeterminate (null) checkbox
            // counts as false.
            if (Camera.AutoFocus == bAutoFocus.IsChecked.GetValueOrDefault()) return;
            Camera.SetAutoFocus(bAutoFocus.IsChecked.GetValueOrDefault(), true);
            Shortcuts.GetShortcuts().SendShortcutToMacro(Camera.ShortcutPrefix + Commands.SetAutoFocus, bAutoFocus.IsChecked.GetValueOrDefault());
        }

        private void bAutoIris_Checked(object sender, RoutedEventArgs e)
        {
            if (_isloading) return;
            if (Camera == null) return;
            if (Camera.AutoIris == bAutoIris.IsChecked.GetValueOrDefault()) return;
            Camera.SetAutoIris(bAutoIris.IsChecked.GetValueOrDefault(), true);
            Shortcuts.GetShortcuts().SendShortcutToMacro(Camera.ShortcutPrefix + Commands.SetAutoIris, bAutoIris.IsChecked.GetValueOrDefault());
        }

        /// <summary>
        /// Only applies the flip to the camera. The macro for flipping is sent from OnFlipClicked.
        /// </summary>
        private void bFlip_Checked(object sender, RoutedEventArgs e)
        {
            if (_isloading) return;
            if (Camera == null) return;
            Camera.SetFlip(bFlip.IsChecked.GetValueOrDefault());
        }

        private void OnFlipClicked(object sender, RoutedEventArgs e)
        {
            //need to listen to event instead of checked / unchecked in order to catch when flipping back and forth from all the time flip to all the time light on
            if (Camera == null) return;
            CheckBox cbFlip = sender as CheckBox;
            Shortcuts.GetShortcuts().SendShortcutToMacro(Camera.ShortcutPrefix + Commands.SetFlipped, cbFlip.IsChecked.GetValueOrDefault());

        }

        /// <summary>
        /// Sends the slider value times 100, truncated to an int, so 0.457 becomes 45.
        /// </summary>
        private void OnPresetSpeedFinishedEditing(object sender, TextSliderFinishedEditingEventArgs e)
        {
            if (Camera == null) return;
            TextSlider ts = sender as TextSlider;
            Shortcuts.GetShortcuts().SendShortcutToMacro(Camera.ShortcutPrefix + Commands.SetPresetSpeed, (int)(ts.Value * 100));
        }

        /// <summary>
        /// The red and blue gain macros use the same times-100 truncation as the preset speed.
        /// </summary>
        private void OnRGainFinishedEditing(object sender, TextSliderFinishedEditingEventArgs e)
        {
            if (Camera == null) return;
            TextSlider ts = sender as TextSlider;
            Shortcuts.GetShortcuts().SendShortcutToMacro(Camera.ShortcutPrefix + Commands.SetWhiteBalanceRGain, (int)(ts.Value * 100));
        }

        private void OnBGainFinishedEditing(object sender, TextSliderFinishedEditingEventArgs e)
        {
            if (Camera == null) return;
            TextSlider ts = sender as TextSlider;
            Shortcuts.GetShortcuts().SendShortcutToMacro(Camera.ShortcutPrefix + Commands.SetWhiteBalanceBGain, (int)(ts.Value * 100));
        }

    }

    /// <summary>
    /// Maps a 0..1 model value to spinner space with (v-.5)*-2, so 0 gives 1, 0.5 gives 0 and 1
    /// gives -1. Any value that cannot be converted to double is returned unchanged.
    /// </summary>
    public class RangeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                return (System.Convert.ToDouble(value) - .5) * -2;
            }
            catch
            {
                return value;
            }
        }
        /// <summary>
        /// One-way only; the spinners' bindings are set in code without a back conversion.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Multiplies by 100 for display and divides by 100 on the way back. For example, 0.25f shows
    /// as 25.
    /// </summary>
    public class FloatToPercentageConverter : IValueConverter
    {
        /// <summary>
        /// Returned in place of 0 when the scaled value is exactly zero; left unset, it is 0.
        /// </summary>
        public double ValueOnZero { get; set; }
        public object Convert(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
        {
            if (value != null)
            {
                // Only boxed float or double is accepted. Any other type, such as a boxed int,
                // makes the double cast throw.
                double d = (value is float) ? (float)value * 100 : (double)value * 100;
                if (d == 0)
                    return ValueOnZero;
                else
                    return Framework.UI.FixedConvert.ToDouble(d);
            }
            return null;
        }
        public object ConvertBack(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
        {
            if (value != null)
            {
                double d = value is float ? (float)value / 100 : (double)value / 100;
                return Framework.UI.FixedConvert.ToDouble(d);
            }
            return null;
        }
    }



    /// <summary>
    /// Reports whether the bound source is the "lorvolin" PTZ variant, and can turn that flag into
    /// a label, a visibility or a white-balance capability through the parameter.
    /// </summary>
    public class IsLorvolinConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The first Protocol and the first IRemoteSource among the bound values are picked
            // out, whatever their position.
            if (values == null) return false;
            Components.UI.PTZ.Models.Protocol protocol = values.FirstOrDefault(x => x is Components.UI.PTZ.Models.Protocol) as Components.UI.PTZ.Models.Protocol;
            Components.UI.Services.Interfaces.Entities.IRemoteSource remoteSource = values.FirstOrDefault(x => x is Components.UI.Services.Interfaces.Entities.IRemoteSource) as Components.UI.Services.Interfaces.Entities.IRemoteSource;

            bool ret = false;
            // A remote source takes precedence: when one is present, its "ntk_ptz_custom" caps
            // alone decide, and the protocol id is not checked.
            if (remoteSource != null)
            {
                ret = remoteSource.GetCaps("ntk_ptz_custom") == "lorvolin";
            }
            else if (protocol != null && protocol.Id == "7EA00BA3-E7CC-4478-B437-1840430B0AA0")
            {
                ret = true;
            }

            // A null parameter returns the bool itself. Each label, visibility and inverted
            // visibility choice depends on the flag. "has_white_balance" is true unless the caps
            // value equals "false" ignoring case, and it needs a remote source.
            if (parameter == null) return ret;
            else if (parameter.Equals("auto_label")) return ret ? "ATW" : "Auto";
            else if (parameter.Equals("indoor_label")) return ret ? Framework.UI.Localization.Strings.P3200K : Framework.UI.Localization.Strings.Indoor;
            else if (parameter.Equals("outdoor_label")) return ret ? Framework.UI.Localization.Strings.P5600K : Framework.UI.Localization.Strings.Outdoor;
            else if (parameter.Equals("visibility")) return ret ? Visibility.Visible : Visibility.Collapsed;
            else if (parameter.Equals("inverted_visibility")) return ret ? Visibility.Collapsed : Visibility.Visible;
            else if (parameter.Equals("has_white_balance") && remoteSource != null) return string.Compare(remoteSource.GetCaps("ntk_white_balance"), "false", true) != 0;

            // Any unrecognised parameter, or "has_white_balance" without a remote source, falls
            // through to the plain bool.
            return ret;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
