/*
 * A WPF user control that shows one image layer group and edits its colour correction. SetLayer
 * takes the layer, hides the control unless the layer is user-visible, fills the name header, and
 * binds a shadow checkbox and four sliders two-way to the layer, with contrast, brightness and
 * saturation passing through a percentage converter. RootExpand and RootVisibility both show or
 * collapse the AllChildren element. Indent becomes a left margin through TabMargin. Enabled and
 * LayerIndex pass straight through to the layer, so SetLayer must come first.
 */
using Components.LiveSet;
using Components.UI.Holoset;
using Components.UI.Styles;
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.Admin;
using Microsoft.Win32;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using Components.LiveSet.Preview.CLR;
using Components.UI.Controls;
using Components.UI.IsoMonitors;
using System.Windows.Data;

namespace VSE
{
    /// <summary>
    /// Interaction logic for ImageLayerGroupControl.xaml
    /// </summary>
    public partial class ImageLayerGroupControl : UserControl
    {
        public ImageLayerGroupControl()
        {
            InitializeComponent();
        }

        #region Dependency Properties
        /// <summary>
        /// Defaults to false, but the callback runs only on a change, so AllChildren keeps its
        /// markup visibility until RootExpand first changes.
        /// </summary>
        public static readonly DependencyProperty RootExpandProperty =
            DependencyProperty.RegisterAttached("RootExpand",
            typeof(bool),
            typeof(ImageLayerGroupControl),
            new UIPropertyMetadata(false, OnRootExpandCallback));

        public static readonly DependencyProperty RootVisibilityProperty =
        DependencyProperty.RegisterAttached("RootVisibility",
        typeof(bool),
        typeof(ImageLayerGroupControl),
        new UIPropertyMetadata(true, OnRootVisibilityCallback));
        #endregion

        #region Public Properties
        public bool RootExpand
        {
            get { return (bool)GetValue(RootExpandProperty); }
            set { SetValue(RootExpandProperty, value); }
        }

        public bool RootVisibility
        {
            get { return (bool)GetValue(RootVisibilityProperty); }
            set { SetValue(RootVisibilityProperty, value); }
        }
        #endregion

        #region Member Variables Properties
        public ImageLayerGroup MyLayer;
        double defBrightness;
        double defContrast = 100;
        double defHue;
        double defSaturation = 100;
        #endregion

        #region Public Properties

        /// <summary>
        /// Has no change callback; the Indent setter is the only code here that writes it.
        /// </summary>
        public static readonly DependencyProperty TabMarginProperty =
    DependencyProperty.RegisterAttached("TabMargin",
        typeof(Thickness),
        typeof(ImageLayerGroupControl),
        new UIPropertyMetadata(new Thickness(0, 0, 0, 0)));
        public Thickness TabMargin
        {
            // Uses the backing "GetValue / SetValue" dependency property implementation.
            get => (Thickness)GetValue(TabMarginProperty);
            set => SetValue(TabMarginProperty, value);
        }

        int m_indent;

        public int Indent
        {
            get => m_indent; set
            {
                m_indent = value;
                TabMargin = new Thickness(20 * FixedConvert.ToDouble(m_indent), 0, 0, 0);
            }
        }

        public bool Enabled
        {
            // Reads MyLayer directly, so this needs SetLayer to have been given an ImageLayerGroup
            // first.
            get => MyLayer.Enabled;
            set => MyLayer.Enabled = value;
        }

        public int LayerIndex
        {
            get => MyLayer.Index;
            set => MyLayer.Index = value;
        }
        #endregion

        /// <summary>
        /// Shows an image layer group: its name, whether its shadow is on, and its colour
        /// correction (contrast, brightness and saturation in percent, hue as is) bound both ways.
        /// </summary>
        public void SetLayer(object layer)
        {
            // Null or any other type leaves MyLayer null and returns before any header text or
            // binding is set.
            MyLayer = layer as ImageLayerGroup;
            if (MyLayer == null)
                return;
            Visibility = MyLayer.UserVisible ? Visibility.Visible : Visibility.Collapsed;
            NameHeader.Content = MyLayer.DisplayName;
            // Each binding reads MyLayer as its source, so MyLayer must be assigned before these
            // calls.
            BindLayer(ShadowEnabledButton, CheckBox.IsCheckedProperty, "ShadowEnabled", false);
            BindLayer(ContrastSlider, TextSlider.ValueProperty, "Contrast", true);
            BindLayer(BrightnessSlider, TextSlider.ValueProperty, "Brightness", true);
            BindLayer(HueSlider, TextSlider.ValueProperty, "Hue", false);
            BindLayer(SaturationSlider, TextSlider.ValueProperty, "Saturation", true);
            // These pass the field defaults: 100 for contrast and saturation, and 0 for brightness
            // and hue, which are never assigned.
            ContrastSlider.ChangeDefault(defContrast);
            BrightnessSlider.ChangeDefault(defBrightness);
            HueSlider.ChangeDefault(defHue);
            SaturationSlider.ChangeDefault(defSaturation);
        }

        private void BindLayer(FrameworkElement target, DependencyProperty property, string path, bool percent)
        {
            // Source is fixed to MyLayer at the time of the call, so a later SetLayer builds new
            // bindings rather than retargeting old ones.
            var binding = new Binding(path) { Source = MyLayer, Mode = BindingMode.TwoWay, NotifyOnTargetUpdated = true, NotifyOnSourceUpdated = true };
            // True for contrast, brightness and saturation; hue and the shadow flag bind without
            // conversion.
            if (percent)
                binding.Converter = new FloatToPercentageConverter();
            target.SetBinding(property, binding);
        }

        #region Callbacks
        // Careful to not pick the same name as the static dependency property!
        private static void OnRootExpandCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            var groupControl = sender as ImageLayerGroupControl;

            if (groupControl != null)
            {
                // Reads the property rather than e.NewValue; both give the same value inside this
                // callback.
                if (groupControl.RootExpand)
                {
                    groupControl.AllChildren.Visibility = Visibility.Visible;
                }
                else
                {
                    groupControl.AllChildren.Visibility = Visibility.Collapsed;
                }
            }
        }

        private static void OnRootVisibilityCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            var groupControl = sender as ImageLayerGroupControl;

            if (groupControl != null)
            {
                // Responds to a RootVisibility change but decides from RootExpand, so the outcome
                // matches the RootExpand callback and ignores the new RootVisibility value.
                if (groupControl.RootExpand)
                {
                    groupControl.AllChildren.Visibility = Visibility.Visible;
                }
                else
                {
                    groupControl.AllChildren.Visibility = Visibility.Collapsed;
                }
            }
        }

        void OnResetDefaultsClick(object sender, RoutedEventArgs e)
        {
            // Uses the same default fields that SetLayer passed to ChangeDefault, so the reset and
            // the sliders agree on each default.
            ContrastSlider.Value = defContrast;
            BrightnessSlider.Value = defBrightness;
            HueSlider.Value = defHue;
            SaturationSlider.Value = defSaturation;
        }

        #endregion
    }
}
