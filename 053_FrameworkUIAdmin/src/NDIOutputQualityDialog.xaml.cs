/*
 * Code-behind for a control that sets an output quality value with a slider and five preset
 * buttons. Clicking a preset moves the slider, and the slider's change event calls UpdateControls.
 * UpdateControls tints the slider and checks the button of the band the value falls in.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Components.UI.Controls;

namespace Framework.UI.Admin
{
    public partial class NDIOutputQualityUserControl : UserControl
    {
        #region Presets
        /// <summary>
        /// Static fields initialize in textual order, so these must stay above
        /// NDICodecQualityProperty, whose default reads PresetStandard. If they were moved below
        /// it, the default would be 0.
        /// </summary>
        public static double PresetStandard = 100.0;
        public static double Preset125 = 125.0;
        public static double Preset150 = 150.0;
        public static double Preset175 = 175.0;
        public static double Preset200 = 200.0;
        #endregion Presets

        public NDIOutputQualityUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registers NDICodecQuality as a double dependency property so it can take part in WPF
        /// binding and styling.
        /// </summary>
        public static readonly DependencyProperty NDICodecQualityProperty =
            DependencyProperty.Register("NDICodecQuality", typeof(double), typeof(NDIOutputQualityUserControl), new PropertyMetadata(PresetStandard));

        public double NDICodecQuality
        {
            get { return (double)GetValue(NDICodecQualityProperty); }
            set { SetValue(NDICodecQualityProperty, value); }
        }

        /// <summary>
        /// The value is rounded to one decimal and then placed in a band whose lower bound is a
        /// preset. Below 125 is standard, 125 up to but not including 150 is 125, and 200 or more
        /// is 200. For example, 149.96 rounds to 150.0 and falls in the 150 band.
        /// </summary>
        public void UpdateControls()
        {
            double value = NDIOutputQuality_Slider.Value;
            if (System.Math.Round(value, 1) < Preset125)
            {
                // The standard band takes its brush from resources, and FindResource throws if the
                // key is missing. The other bands parse a fixed colour string on each call.
                NDIOutputQuality_Slider.Background = this.FindResource("UIButtonLOBrush") as Brush;
                PresetStandard_Button.IsChecked = true;
            }
            else if (System.Math.Round(value, 1) < Preset150)
            {
                NDIOutputQuality_Slider.Background = (Brush)(new System.Windows.Media.BrushConverter().ConvertFromString("#FF4C3001"));
                Preset125_Button.IsChecked = true;
            }
            else if (System.Math.Round(value, 1) < Preset175)
            {
                NDIOutputQuality_Slider.Background = (Brush)(new System.Windows.Media.BrushConverter().ConvertFromString("#FF002B00"));
                Preset150_Button.IsChecked = true;
            }
            else if (System.Math.Round(value, 1) < Preset200)
            {
                NDIOutputQuality_Slider.Background = (Brush)(new System.Windows.Media.BrushConverter().ConvertFromString("#FF29014C"));
                Preset175_Button.IsChecked = true;
            }
            else
            {
                NDIOutputQuality_Slider.Background = (Brush)(new System.Windows.Media.BrushConverter().ConvertFromString("#FF4d004d"));
                Preset200_Button.IsChecked = true;
            }
        }

        private void QualitySlider_ValueChanged(object sender, TextSliderValueChangedEventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// The preset handlers only set the slider value, and the slider's change event does the
        /// band highlighting.
        /// </summary>
        private void PresetStandard_Button_Click(object sender, RoutedEventArgs e)
        {
            NDIOutputQuality_Slider.Value = PresetStandard;
        }

        private void Preset125_Button_Click(object sender, RoutedEventArgs e)
        {
            NDIOutputQuality_Slider.Value = Preset125;
        }

        private void Preset150_Button_Click(object sender, RoutedEventArgs e)
        {
            NDIOutputQuality_Slider.Value = Preset150;
        }

        private void Preset175_Button_Click(object sender, RoutedEventArgs e)
        {
            NDIOutputQuality_Slider.Value = Preset175;
        }

        private void Preset200_Button_Click(object sender, RoutedEventArgs e)
        {
            NDIOutputQuality_Slider.Value = Preset200;
        }
    }
}
