/*
 * Edits one BoxLayer through a WPF user control. SetLayer binds sliders and check boxes to the
 * layer's position, size, rotation, colour and crop values. It also records the layer's starting
 * values as defaults for the reset actions and fills the source, frame and back pickers. Menu
 * handlers then change the layer's video input or proxy, frame and back image, call the layer's
 * ReloadProxy, and raise the host's callback. The size sliders share a stored width-to-height
 * ratio, and an updateson flag stops the lock-aspect logic while code is setting values. SetLayer
 * must run with a non-null layer before any handler, since the handlers use the layer, callback
 * and recent-image list it stores.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Data;
using Framework.UI;
using Framework.UI.Localization;
using Components.LiveSet.Preview.CLR;
using Components.UI.Controls;
using Microsoft.Win32;
using Components.UI.Styles;
using Components.UI.Config;
using Components.UI.FileBrowsers;
using Components.UI.LiveSetControls;
using Components.UI.IsoMonitors;
using FileBrowserHelper = Components.UI.FileBrowsers.FileBrowserHelper;

namespace VSE
{
    /// <summary>
    /// Interaction logic for BoxLayerControl.xaml
    /// </summary>
    public partial class BoxLayerControl : UserControl
    {
        /// <summary>
        /// Attached bool property, default false, with OnLogoExpandCallback registered as its
        /// change callback.
        /// </summary>
        public static readonly DependencyProperty LogoExpandProperty = DependencyProperty.RegisterAttached(
            "LogoExpand",
            typeof (bool),
            typeof (BoxLayerControl),
            new UIPropertyMetadata(false, OnLogoExpandCallback));

        /// <summary>
        /// Attached Thickness used as the tabs' left margin; it starts at zero and the Indent
        /// setter writes it.
        /// </summary>
        public static readonly DependencyProperty TabMarginProperty = DependencyProperty.RegisterAttached(
                "TabMargin",
                typeof(Thickness),
                typeof(BoxLayerControl),
                new UIPropertyMetadata(new Thickness(0,0,0,0)));

        /// <summary>
        /// Nesting level of this layer, stored for Indent to read back and turned into TabMargin
        /// when set.
        /// </summary>
        private int m_indent = 0;
        /// <summary>
        /// The layer being edited; every handler reads or writes it, so SetLayer must assign it
        /// first.
        /// </summary>
        public Components.LiveSet.Preview.CLR.BoxLayer MyLayer;
        /// <summary>
        /// Host callback raised after each change made through the menus or reset actions; it stays
        /// null until SetLayer runs.
        /// </summary>
        RoutedEventHandler parentnotify;
        /// <summary>
        /// While false, SizeSlider_ValueChanged and Lock_Scale_Checked do nothing, so size values
        /// written by code do not drag the other slider or replace the stored ratio.
        /// </summary>
        bool updateson = false;
        /// <summary>
        /// Recent image paths supplied by the host, read each time a recent submenu opens.
        /// </summary>
        ObservableCollection<string> MRUimages;
        /// <summary>
        /// When true, Browse in the source menu uses a Win32 open-file dialog instead of the file
        /// browser controller.
        /// </summary>
        public bool standalone = false;
        /// <summary>
        /// Width divided by height, used to keep the aspect when Lock_Scale is checked; e.g. SizeX
        /// 1.6 and SizeY 0.9 give about 1.78.
        /// </summary>
        private double sizeratio = 1;

        /// <summary>
        /// Frame, back and source names captured in SetLayer and restored by the Default menu
        /// items. DefaultProxy holds either a file name or one of four ###input?### markers that
        /// stand for a live input.
        /// </summary>
        private string DefaultFrame = String.Empty;
        private string DefaultBack = String.Empty;
        private string DefaultProxy = String.Empty;

        /// <summary>
        /// Defaults on the sliders' scale; SetLayer overwrites the position, size and rotation ones
        /// from the layer.
        /// </summary>
        private double defPosX = 100;
        private double defPosY = 100;
        private double defRotX = 0;
        private double defRotY = 0;
        private double defRotZ = 0;
        private double defSizeX = 100;
        private double defSizeY = 100;
        private bool defLockAspect = true;

        /// <summary>
        /// The colour defaults are never read from the layer, so the colour reset always returns to
        /// these fixed values.
        /// </summary>
        private double defContrast = 100;
        private double defSaturation = 100;
        private double defBrightness = 0;
        private double defHue = 0;

        /// <summary>
        /// Starting crop values; SetLayer replaces each with the layer's crop times 100.
        /// </summary>
        private double defCropTop = 100;
        private double defCropLeft = 100;
        private double defCropRight = 100;
        private double defCropBottom = 100;

        /// <summary>
        /// Keyable as it was when SetLayer ran; DefaultMenuClick writes it back.
        /// </summary>
        private bool defKeyable;

        /// <summary>
        /// Number of live inputs offered; a value of 2 hides InputC and InputD, and any other value
        /// shows all four.
        /// </summary>
        int m_maxVideoSources = 4;

        // Default constructor uses 4 sources
        public BoxLayerControl()
        {
            InitializeComponent();
        }

        // The second constructor lets us choose how many sources we want for this layer instance
        public BoxLayerControl(int maxSources)
        {
            m_maxVideoSources = maxSources;
            InitializeComponent();

            // Only exactly 2 hides the extra inputs here; SetLayer applies the same rule again
            // when it binds a layer.
            if (m_maxVideoSources == 2)
            {
                InputC.Visibility = Visibility.Collapsed;
                InputD.Visibility = Visibility.Collapsed;
            }
        }

        public bool LogoExpand
        {
            get { return (bool) GetValue(LogoExpandProperty); }
            set { SetValue(LogoExpandProperty, value); }
        }

        public Thickness TabMargin
        {
            get { return (Thickness) GetValue(TabMarginProperty); }
            set { SetValue(TabMarginProperty, value); }
        }

        /// <summary>
        /// Each indent level moves the tabs 20 units to the right, e.g. Indent 2 gives a left
        /// margin of 40.
        /// </summary>
        public int Indent
        {
            get
            {
                return m_indent;
            }
            set
            {
                m_indent = value;
                TabMargin = new Thickness(20 * FixedConvert.ToDouble(m_indent), 0, 0, 0);
            }
        }

        /// <summary>
        /// Enabled and LayerIndex pass straight through to MyLayer and fail if SetLayer has not
        /// assigned it.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return MyLayer.Enabled;
            }
            set
            {
                MyLayer.Enabled = value;
            }
        }

        public int LayerIndex
        {
            get
            {
                return MyLayer.Index;
            }
            set
            {
                MyLayer.Index = value;
            }
        }

        /// <summary>
        /// Read by SetLayer; setting it later does not re-show or hide menu items already laid out.
        /// </summary>
        public int MaxVideoSources
        {
            get
            {
                return m_maxVideoSources;
            }
            set
            {
                m_maxVideoSources = value;
            }
        }

        private void ToggleRoot()
        {
        }

        /// <summary>
        /// Stores the callback, and the recent list when it is non-null. With a null targetlayer
        /// nothing else changes, so earlier bindings and defaults stay in place. KeyableChanged is
        /// subscribed again on every call with a layer.
        /// </summary>
        public void SetLayer(Components.LiveSet.Preview.CLR.BoxLayer targetlayer, ObservableCollection<string> MRUlist, RoutedEventHandler parentevent)
        {

            // Visibility later applied to InputC and InputD, collapsed only when the control
            // offers two sources.
            Visibility v = Visibility.Visible;
            if (m_maxVideoSources == 2)
            {
                v = Visibility.Collapsed;
            }

            parentnotify = parentevent;

            if (MRUlist != null)
                MRUimages = MRUlist;

            if (targetlayer != null)
            {
                MyLayer = targetlayer;
                // The control hides itself for layers not marked UserVisible.
                if (MyLayer.UserVisible)
                {
                    Visibility = Visibility.Visible;
                }
                else
                {
                    Visibility = Visibility.Collapsed;
                }

                ComboSourceSelected.Header = targetlayer.ProxyName;

                // ToggleButton.IsChecked binds two-way by default, so toggling the box writes
                // Keyable back to the layer. The Checked and Unchecked handlers then reload the
                // proxy.
                var keyProxyBinding = new System.Windows.Data.Binding(nameof(targetlayer.Keyable))
                { Source = targetlayer, NotifyOnSourceUpdated = true, NotifyOnTargetUpdated = true };
                KeyableCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, keyProxyBinding);
                KeyableCheckBox.Checked += KeyableChanged;
                KeyableCheckBox.Unchecked += KeyableChanged;
                defKeyable = MyLayer.Keyable;

                // Layer values are fractions and the converted sliders work in percent, so these
                // defaults are multiplied by 100; e.g. PositionX 0.25 becomes 25. Rotations are
                // kept as they are because their sliders use no converter.
                defPosX = MyLayer.PositionX * 100;
                defPosY = MyLayer.PositionY * 100;
                defSizeX = MyLayer.SizeX * 100;
                defSizeY = MyLayer.SizeY * 100;
                defRotX = MyLayer.RotationX;
                defRotY = MyLayer.RotationY;
                defRotZ = MyLayer.RotationZ;
                defCropTop = MyLayer.CropTop * 100;
                defCropLeft = MyLayer.CropLeft * 100;
                defCropRight = MyLayer.CropRight * 100;
                defCropBottom = MyLayer.CropBottom * 100;

                var binding = new System.Windows.Data.Binding(nameof(targetlayer.PositionX))
                { Source = targetlayer, Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnTargetUpdated = true, NotifyOnSourceUpdated = true };
                binding.Converter = new FloatToPercentageConverter();
                PosXSlider.SetBinding(TextSlider.ValueProperty, binding);
                PosXSlider.ChangeDefault(defPosX);

                var bindingY = new System.Windows.Data.Binding(nameof(targetlayer.PositionY))
                { Source = targetlayer, Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnTargetUpdated = true, NotifyOnSourceUpdated = true };
                bindingY.Converter = new FloatToPercentageConverter();
                PosYSlider.SetBinding(TextSlider.ValueProperty, bindingY);
                PosYSlider.ChangeDefault(defPosY);

                Position_Spinner.ChangeDefault(defPosX, QuadSpinner.XValueProperty);
                Position_Spinner.ChangeDefault(defPosY, QuadSpinner.YValueProperty);

                //makes sure no change to ratio when setting up size sliders
                updateson = false;
                // A zero height is replaced on the layer itself before the division, so the ratio
                // stays finite; e.g. SizeX 1 and SizeY 0 give a ratio of 10000.
                if (targetlayer.SizeY == 0)
                {
                    targetlayer.SizeY = 0.0001;
                }
                sizeratio = targetlayer.SizeX / targetlayer.SizeY;


                // Any value-changed events raised while the size sliders are bound are ignored
                // here, because updateson is still false.
                var scalebindingX = new System.Windows.Data.Binding(nameof(targetlayer.SizeX))
                { Source = targetlayer, Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnTargetUpdated = true, NotifyOnSourceUpdated = true };
                scalebindingX.Converter = new FloatToPercentageConverter();
                SizeXSlider.SetBinding(TextSlider.ValueProperty, scalebindingX);
                SizeXSlider.ChangeDefault(defSizeX);

                var scalebindingY = new System.Windows.Data.Binding(nameof(targetlayer.SizeY))
                { Source = targetlayer, Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnTargetUpdated = true, NotifyOnSourceUpdated = true };
                scalebindingY.Converter = new FloatToPercentageConverter();
                SizeYSlider.SetBinding(TextSlider.ValueProperty, scalebindingY);
                SizeYSlider.ChangeDefault(defSizeY);

                Size_Spinner.ChangeDefault(defSizeX, QuadSpinner.XValueProperty);
                Size_Spinner.ChangeDefault(defSizeY, QuadSpinner.YValueProperty);

                // The lock state is captured for ResetPosition and bound before updateson comes
                // back on, so a Checked event raised by this binding leaves sizeratio as computed
                // above.
                defLockAspect = targetlayer.LockAspect;
                var lockbinding = new System.Windows.Data.Binding(nameof(targetlayer.LockAspect))
                { Source = targetlayer, NotifyOnSourceUpdated = true, NotifyOnTargetUpdated = true };
                Lock_Scale.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, lockbinding);

                // From here on, a user edit to either size slider drives the other one whenever
                // Lock_Scale is checked.
                updateson = true;

                var rotbindingZ = new System.Windows.Data.Binding(nameof(targetlayer.RotationZ))
                { Source = targetlayer, Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnTargetUpdated = true, NotifyOnSourceUpdated = true };
                RotZSlider.SetBinding(TextSlider.ValueProperty, rotbindingZ);
                RotZSlider.ChangeDefault(defRotZ);

                var rotbindingX = new System.Windows.Data.Binding(nameof(targetlayer.RotationX))
                { Source = targetlayer, Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnTargetUpdated = true, NotifyOnSourceUpdated = true };
                RotXSlider.SetBinding(TextSlider.ValueProperty, rotbindingX);
                RotXSlider.ChangeDefault(defRotX);

                var rotbindingY = new System.Windows.Data.Binding(nameof(targetlayer.RotationY))
                { Source = targetlayer, Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnTargetUpdated = true, NotifyOnSourceUpdated = true };
                RotYSlider.SetBinding(TextSlider.ValueProperty, rotbindingY);
                RotYSlider.ChangeDefault(defRotY);

                Rotation_Spinner.ChangeDefault(defRotX, QuadSpinner.XValueProperty);
                Rotation_Spinner.ChangeDefault(defRotY, QuadSpinner.YValueProperty);
                Rotation_Spinner.ChangeDefault(defRotZ, QuadSpinner.ZValueProperty);

                // The colour properties are bound by string name, and Hue has no percentage
                // converter, unlike the other three.
                var binding_Contrast = new System.Windows.Data.Binding("Contrast")
                { Source = targetlayer, Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnTargetUpdated = true, NotifyOnSourceUpdated = true };
                binding_Contrast.Converter = new FloatToPercentageConverter();
                ContrastSlider.SetBinding(TextSlider.ValueProperty, binding_Contrast);
                ContrastSlider.ChangeDefault(defContrast);

                var binding_Hue = new System.Windows.Data.Binding("Hue")
                { Source = targetlayer, Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnTargetUpdated = true, NotifyOnSourceUpdated = true };
                HueSlider.SetBinding(TextSlider.ValueProperty, binding_Hue);
                HueSlider.ChangeDefault(defHue);

                var binding_Brightness = new System.Windows.Data.Binding("Brightness")
                { Source = targetlayer, Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnTargetUpdated = true, NotifyOnSourceUpdated = true };
                binding_Brightness.Converter = new FloatToPercentageConverter();
                BrightnessSlider.SetBinding(TextSlider.ValueProperty, binding_Brightness);
                BrightnessSlider.ChangeDefault(defBrightness);

                var binding_Saturation = new System.Windows.Data.Binding("Saturation")
                { Source = targetlayer, Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnTargetUpdated = true, NotifyOnSourceUpdated = true };
                binding_Saturation.Converter = new FloatToPercentageConverter();
                SaturationSlider.SetBinding(TextSlider.ValueProperty, binding_Saturation);
                SaturationSlider.ChangeDefault(defSaturation);

                var cropTopbinding = new System.Windows.Data.Binding(nameof(targetlayer.CropTop))
                { Source = targetlayer, Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnTargetUpdated = true, NotifyOnSourceUpdated = true };
                cropTopbinding.Converter = new FloatToPercentageConverter();
                CropTopSlider.SetBinding(TextSlider.ValueProperty, cropTopbinding);
                CropTopSlider.ChangeDefault(defCropTop);

                var cropLeftbinding = new System.Windows.Data.Binding(nameof(targetlayer.CropLeft))
                { Source = targetlayer, Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnTargetUpdated = true, NotifyOnSourceUpdated = true };
                cropLeftbinding.Converter = new FloatToPercentageConverter();
                CropLeftSlider.SetBinding(TextSlider.ValueProperty, cropLeftbinding);
                CropLeftSlider.ChangeDefault(defCropLeft);

                var cropBottombinding = new System.Windows.Data.Binding(nameof(targetlayer.CropBottom))
                { Source = targetlayer, Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnTargetUpdated = true, NotifyOnSourceUpdated = true };
                cropBottombinding.Converter = new FloatToPercentageConverter();
                CropBottomSlider.SetBinding(TextSlider.ValueProperty, cropBottombinding);
                CropBottomSlider.ChangeDefault(defCropBottom);

                var cropRightbinding = new System.Windows.Data.Binding(nameof(targetlayer.CropRight))
                { Source = targetlayer, Mode = System.Windows.Data.BindingMode.TwoWay, NotifyOnTargetUpdated = true, NotifyOnSourceUpdated = true };
                cropRightbinding.Converter = new FloatToPercentageConverter();
                CropRightSlider.SetBinding(TextSlider.ValueProperty, cropRightbinding);
                CropRightSlider.ChangeDefault(defCropRight);


                // VideoInput values 0 to 3 select live inputs A to D and set DefaultProxy to the
                // matching marker. Any other value is treated as a file proxy: its name becomes
                // the default and the Keyable box is disabled.
                if (MyLayer.VideoInput == 0)
                {
                    ComboSourceSelected.Header = LocalizedString.GetStringResource("InputA");
                    DefaultProxy = "###inputa###";
                    SourceCombo.Visibility = Visibility.Visible;
                    KeyableCheckBox.IsEnabled = true;
                }
                else if (MyLayer.VideoInput == 1)
                {
                    ComboSourceSelected.Header = LocalizedString.GetStringResource("InputB");
                    DefaultProxy = "###inputb###";
                    SourceCombo.Visibility = Visibility.Visible;
                    KeyableCheckBox.IsEnabled = true;
                }
                else if (MyLayer.VideoInput == 2)
                {
                    // With only two sources, a layer on input C is moved to input B on the layer
                    // itself, and B becomes its default.
                    if (MaxVideoSources > 2)
                    {
                        ComboSourceSelected.Header = LocalizedString.GetStringResource("InputC");
                        DefaultProxy = "###inputc###";
                        SourceCombo.Visibility = Visibility.Visible;
                        KeyableCheckBox.IsEnabled = true;
                    }
                    else
                    {
                        MyLayer.VideoInput = 1;
                        ComboSourceSelected.Header = LocalizedString.GetStringResource("InputB");
                        DefaultProxy = "###inputb###";
                        SourceCombo.Visibility = Visibility.Visible;
                        KeyableCheckBox.IsEnabled = true;
                    }
                }
                else if (MyLayer.VideoInput == 3)
                {
                    // The same fallback to input B applies to input D.
                    if (MaxVideoSources > 2)
                    {
                        ComboSourceSelected.Header = LocalizedString.GetStringResource("InputD");
                        DefaultProxy = "###inputd###";
                        SourceCombo.Visibility = Visibility.Visible;
                        KeyableCheckBox.IsEnabled = true;
                    }
                    else
                    {
                        MyLayer.VideoInput = 1;
                        ComboSourceSelected.Header = LocalizedString.GetStringResource("InputB");
                        DefaultProxy = "###inputb###";
                        SourceCombo.Visibility = Visibility.Visible;
                        KeyableCheckBox.IsEnabled = true;
                    }
                }
                else
                {
                    ComboSourceSelected.Header = MyLayer.ProxyName;
                    DefaultProxy = MyLayer.ProxyName;
                    SourceCombo.Visibility = Visibility.Visible;
                    KeyableCheckBox.IsEnabled = false;

                }

                // Inputs A and B are always offered, while C and D follow the source count.
                InputA.Visibility = Visibility.Visible;
                InputB.Visibility = Visibility.Visible;
                InputC.Visibility = v;
                InputD.Visibility = v;



                // The frame and back defaults are the names the layer had. When a name is empty,
                // the matching Default menu item is disabled because there is nothing to restore.
                ComboFrameSelected.Header = MyLayer.FrameName;
                DefaultFrame = MyLayer.FrameName;
                if (String.IsNullOrEmpty(MyLayer.FrameName))
                {
                    DefaultFrameMenuItem.IsEnabled = false;
                }

                ComboBackSelected.Header = MyLayer.BackName;
                DefaultBack = MyLayer.BackName;
                if (String.IsNullOrEmpty(MyLayer.BackName))
                {
                    DefaultBackMenuItem.IsEnabled = false;
                }



            }
        }
        /// <summary>
        /// Restores the back image captured by SetLayer. It does nothing if the sender is not a
        /// MenuItem or no default was captured, and the header shows only the file-name part.
        /// </summary>
        private void DefaultBackClick(Object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem))
            {
                return;
            }
            if (String.IsNullOrEmpty(DefaultBack))
            {
                return;
            }
            MyLayer.BackName = DefaultBack;
            ComboBackSelected.Header = Path.GetFileName(DefaultBack);
            MyLayer.ReloadProxy();
            parentnotify(this, new RoutedEventArgs());

        }

        /// <summary>
        /// Works the same way as DefaultBackClick, but for the frame image.
        /// </summary>
        private void DefaultFrameClick(Object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem))
            {
                return;
            }
            if (String.IsNullOrEmpty(DefaultFrame))
            {
                return;
            }
            MyLayer.FrameName = DefaultFrame;
            ComboFrameSelected.Header = Path.GetFileName(DefaultFrame);
            MyLayer.ReloadProxy();
            parentnotify(this, new RoutedEventArgs());
        }
        /// <summary>
        /// Reloads the proxy and notifies the host whenever the Keyable box is checked or
        /// unchecked.
        /// </summary>
        private void KeyableChanged(object sender, RoutedEventArgs e)
        {
            MyLayer.ReloadProxy();
            parentnotify(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Restores the source captured by SetLayer. Keyable is restored first, so it is reset even
        /// when there is no default source. Each input marker maps back to its input index and a
        /// fixed graphic name, e.g. the input B marker gives VideoInput 1 and B_Graphic.png. Any
        /// other default is a file path, which sets VideoInput to -1 and disables keying.
        /// </summary>
        private void DefaultMenuClick(Object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem))
            {
                return;
            }
            MyLayer.Keyable = defKeyable;
            if (String.IsNullOrEmpty(DefaultProxy))
            {
                return;
            }
            if (DefaultProxy == "###inputa###")
            {
                ComboSourceSelected.Header = LocalizedString.GetStringResource("InputA");
                MyLayer.ProxyName = "A_Graphic.png";
                MyLayer.VideoInput = 0;
                KeyableCheckBox.IsEnabled = true;
                MyLayer.ReloadProxy();
                parentnotify(this, new RoutedEventArgs());
                return;
            }
            else if (DefaultProxy == "###inputb###")
            {
                ComboSourceSelected.Header = LocalizedString.GetStringResource("InputB");
                MyLayer.ProxyName = "B_Graphic.png";
                MyLayer.VideoInput = 1;
                KeyableCheckBox.IsEnabled = true;
                MyLayer.ReloadProxy();
                parentnotify(this, new RoutedEventArgs());
                return;
            }
            else if (DefaultProxy == "###inputc###")
            {
                ComboSourceSelected.Header = LocalizedString.GetStringResource("InputC");
                MyLayer.ProxyName = "C_Graphic.png";
                MyLayer.VideoInput = 2;
                KeyableCheckBox.IsEnabled = true;
                MyLayer.ReloadProxy();
                parentnotify(this, new RoutedEventArgs());
                return;
            }
            else if (DefaultProxy == "###inputd###")
            {
                ComboSourceSelected.Header = LocalizedString.GetStringResource("InputD");
                MyLayer.ProxyName = "D_Graphic.png";
                MyLayer.VideoInput = 3;
                KeyableCheckBox.IsEnabled = true;
                MyLayer.ReloadProxy();
                parentnotify(this, new RoutedEventArgs());
                return;
            }
            else
            {
                MyLayer.VideoInput = -1;
                MyLayer.ProxyName = DefaultProxy;
                ComboSourceSelected.Header = Path.GetFileName(DefaultProxy);
                KeyableCheckBox.IsEnabled = false;
                MyLayer.ReloadProxy();
                parentnotify(this, new RoutedEventArgs());
                return;

            }







        }

        /// <summary>
        /// Keeps the aspect when Lock_Scale is checked. Moving X sets Y to X divided by sizeratio,
        /// and moving Y sets X to Y times sizeratio. For example, with a ratio of 2, setting SizeX
        /// to 80 sets SizeY to 40.
        /// </summary>
        private void SizeSlider_ValueChanged(object sender, TextSliderValueChangedEventArgs e)
        {
            if (!updateson)
                return;
            var slider = sender as TextSlider;
            if (slider != null)
            {
                if (Lock_Scale.IsChecked == true)
                {
                    // A zero ratio would make the Y update divide by zero, so it is raised to
                    // 0.0001.
                    if (sizeratio == 0)
                    {
                        sizeratio = .0001;
                    }

                    // Any slider other than SizeXSlider is treated as the height slider.
                    if (slider.Name == "SizeXSlider")
                    {
                        SizeYSlider.Value = (SizeXSlider.Value ) / sizeratio;
                    }
                    else
                    {
                        SizeXSlider.Value = (SizeYSlider.Value ) * sizeratio;
                    }

                }







            }
        }
        private static void OnLogoExpandCallback(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void SourceCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Handles the source menu by item name. Inputs A to D set VideoInput 0 to 3, use a fixed
        /// graphic name as proxy and allow keying. Browse picks one image file, sets VideoInput to
        /// -1, uses the file as proxy, disables keying and adds the path to the main window's
        /// recent list.
        /// </summary>
        private void InputClick(Object sender, RoutedEventArgs e)
        {
            var inpt = sender as MenuItem;
            if (inpt == null)
            {
                return;
            }
            if (inpt.Name == "InputA")
            {
                ComboSourceSelected.Header = LocalizedString.GetStringResource("InputA");
                MyLayer.ProxyName = "A_Graphic.png";
                MyLayer.VideoInput = 0;
                KeyableCheckBox.IsEnabled = true;
                MyLayer.ReloadProxy();
                parentnotify(this, new RoutedEventArgs());
                return;
            }
            else if (inpt.Name == "InputB")
            {
                ComboSourceSelected.Header = LocalizedString.GetStringResource("InputB");
                MyLayer.ProxyName = "B_Graphic.png";
                MyLayer.VideoInput = 1;
                KeyableCheckBox.IsEnabled = true;
                MyLayer.ReloadProxy();
                parentnotify(this, new RoutedEventArgs());
                return;
            }
            else if (inpt.Name == "InputC")
            {
                ComboSourceSelected.Header = LocalizedString.GetStringResource("InputC");
                MyLayer.ProxyName = "C_Graphic.png";
                MyLayer.VideoInput = 2;
                KeyableCheckBox.IsEnabled = true;
                MyLayer.ReloadProxy();
                parentnotify(this, new RoutedEventArgs());
                return;
            }
            else if (inpt.Name == "InputD")
            {
                ComboSourceSelected.Header = LocalizedString.GetStringResource("InputD");
                MyLayer.ProxyName = "D_Graphic.png";
                MyLayer.VideoInput = 3;
                KeyableCheckBox.IsEnabled = true;
                MyLayer.ReloadProxy();
                parentnotify(this, new RoutedEventArgs());
                return;
            }
            else if (inpt.Name == "Browse")
            {
                // The Win32 dialog hands its result to a callback, so the cursor override is
                // cleared inside it, whether or not a file was chosen.
                if (standalone)
                {
                    String images = "VSE Images|*.BMP;*.JPG;*.PNG|All Files|*.*";
                    Action<List<string>> callBack = openfiles =>
                    {
                        if (openfiles.Count > 0)
                        {
                            MyLayer.VideoInput = -1;
                            MyLayer.ProxyName = openfiles.First();
                            ComboSourceSelected.Header = Path.GetFileName(openfiles.First());
                            KeyableCheckBox.IsEnabled = false;
                            MyLayer.ReloadProxy();
                            parentnotify(this, new RoutedEventArgs());
                            var mw = Window.GetWindow(this) as MainWindow;
                            if (mw != null)
                            {
                                mw.AddMRUimage(openfiles.First());
                            }
                        }

                        Mouse.OverrideCursor = null;
                    };
                    Win32OpenFileDialogUtil.ShowOpenFileDialog(
                         "Select Image",
                         null,
                         images,
                         false,
                         callBack,
                         null,
                        System.Windows.Application.Current.MainWindow);
                    return;
                }

                // Only the first path from the browser is used and the loop then breaks; an empty
                // result leaves the layer unchanged.
                foreach (var ld in FileBrowserHelper.XDFileBrowserController.StartFileBrowser(
                    this,
                    SelectionMode.Single,
                    DirectoryProperties.ShortcutType.PreviewSource))
                {
                    MyLayer.VideoInput = -1;
                    MyLayer.ProxyName = ld;
                    ComboSourceSelected.Header = Path.GetFileName(ld);
                    KeyableCheckBox.IsEnabled = false;
                    MyLayer.ReloadProxy();
                    parentnotify(this, new RoutedEventArgs());
                    var mw = Window.GetWindow(this) as MainWindow;
                    if (mw != null)
                    {
                        mw.AddMRUimage(ld);
                    }
                    break;
                }
                Mouse.OverrideCursor = null;
            }

        }
        /// <summary>
        /// For a recent source item, the Tag holds the full path while the Header shows only the
        /// file name. Marking the event handled stops the click from routing further up the menu.
        /// The path is passed again to the main window's recent list.
        /// </summary>
        private void RecentMenu_Click(Object sender, RoutedEventArgs e)
        {
            var clicked = e.OriginalSource as MenuItem;
            if (clicked == null || clicked.Header == null)
            {
                return;
            }
            var tag = clicked.Tag as string;
            if (tag == null)
            {
                return;
            }
            e.Handled = true;
            MyLayer.VideoInput = -1;
            MyLayer.ProxyName = tag;
            ComboSourceSelected.Header = Path.GetFileName(tag);
            MyLayer.ReloadProxy();
            parentnotify(this, new RoutedEventArgs());
            var mw = Window.GetWindow(this) as MainWindow;
            if (mw != null)
            {
                mw.AddMRUimage(tag);
            }
        }

        /// <summary>
        /// Same steps as RecentMenu_Click, but it sets the frame image and leaves the video input
        /// and Keyable box alone.
        /// </summary>
        private void FrameRecentMenu_Click(Object sender, RoutedEventArgs e)
        {
            var clicked = e.OriginalSource as MenuItem;
            if (clicked == null || clicked.Header == null)
            {
                return;
            }
            var tag = clicked.Tag as string;
            if (tag == null)
            {
                return;
            }
            e.Handled = true;
            MyLayer.FrameName = tag;
            ComboFrameSelected.Header = Path.GetFileName(tag);
            MyLayer.ReloadProxy();
            parentnotify(this, new RoutedEventArgs());
            var mw = Window.GetWindow(this) as MainWindow;
            if (mw != null)
            {
                mw.AddMRUimage(tag);
            }
        }

        /// <summary>
        /// Same steps as FrameRecentMenu_Click, but for the back image.
        /// </summary>
        private void BackRecentMenu_Click(Object sender, RoutedEventArgs e)
        {
            var clicked = e.OriginalSource as MenuItem;
            if (clicked == null || clicked.Header == null)
            {
                return;
            }
            var tag = clicked.Tag as string;
            if (tag == null)
            {
                return;
            }
            e.Handled = true;
            MyLayer.BackName = tag;
            ComboBackSelected.Header = Path.GetFileName(tag);
            MyLayer.ReloadProxy();
            parentnotify(this, new RoutedEventArgs());
            var mw = Window.GetWindow(this) as MainWindow;
            if (mw != null)
            {
                mw.AddMRUimage(tag);
            }
        }

        /// <summary>
        /// updateson is off while the sliders are reset, so the aspect lock does not rewrite the
        /// second size slider. The ratio is then recomputed from the restored sizes; e.g. defaults
        /// of 100 and 50 give a ratio of 2.
        /// </summary>
        private void ResetPosition()
        {
            updateson = false;
            PosXSlider.Value = defPosX;
            PosYSlider.Value = defPosY;
            RotZSlider.Value = defRotZ;
            RotXSlider.Value = defRotX;
            RotYSlider.Value = defRotY;
            SizeYSlider.Value = defSizeY;
            SizeXSlider.Value = defSizeX;
            Lock_Scale.IsChecked = defLockAspect;
            sizeratio = SizeXSlider.Value / SizeYSlider.Value;
            updateson = true;
            parentnotify(this, new RoutedEventArgs());
        }

        private void OnResetPositionClick(object sender, RoutedEventArgs e)
        {
            ResetPosition();
        }

        /// <summary>
        /// Writes the captured crop defaults back through the bound sliders, so the layer receives
        /// them, then notifies the host.
        /// </summary>
        private void ResetCrop()
        {
            CropLeftSlider.Value = defCropLeft;
            CropTopSlider.Value = defCropTop;
            CropRightSlider.Value = defCropRight;
            CropBottomSlider.Value = defCropBottom;
            parentnotify(this, new RoutedEventArgs());
        }

        private void OnResetCropClick(object sender, RoutedEventArgs e)
        {
            ResetCrop();
        }

        /// <summary>
        /// Resets the colour sliders to the fixed defaults; their bindings carry the values to the
        /// layer.
        /// </summary>
        private void OnResetColorClick(object sender, RoutedEventArgs e)
        {
            ContrastSlider.Value = defContrast;
            BrightnessSlider.Value = defBrightness;
            HueSlider.Value = defHue;
            SaturationSlider.Value = defSaturation;
        }

        /// <summary>
        /// Rebuilds the submenu from MRUimages each time it opens, so the list reflects the latest
        /// paths. An empty list shows one disabled item. Each item's click handler is chosen by the
        /// submenu's name: frame, back, or source for any other name.
        /// </summary>
        private void RecentMenu_SubmenuOpened(Object sender, RoutedEventArgs e)
        {
            var m = sender as MenuItem;
            if (m == null)
            {
                return;
            }
            m.Items.Clear();
            if (MRUimages.Count < 1)
            {
                var mi = new MenuItem();
                mi.Header = LocalizedString.GetStringResource("NoRecentItems");
                mi.IsEnabled = false;
                m.Items.Add(mi);
                return;
            }

            foreach (var mruimage in MRUimages)
            {
                var mi = new MenuItem();
                var tb = new TextBlock();
                tb.Text = Path.GetFileName(mruimage);
                mi.Header = tb;
                mi.Tag = mruimage;
                if (m.Name == "FrameRecentMenu")
                {
                    mi.Click += FrameRecentMenu_Click;
                }
                else if (m.Name == "BackRecentMenu")
                {
                    mi.Click += BackRecentMenu_Click;
                }
                else
                {
                    mi.Click += RecentMenu_Click;
                }
                m.Items.Add(mi);
            }

        }



        /// <summary>
        /// None stores the plain string None as the frame name while the header shows localized
        /// text. FrameBrowse takes only the first chosen path.
        /// </summary>
        private void FrameClick(Object sender, RoutedEventArgs e)
        {
            var inpt = sender as MenuItem;
            if (inpt == null)
            {
                return;
            }
            if (inpt.Name == "NoneFrameItem")
            {
                ComboFrameSelected.Header = LocalizedString.GetStringResource("None");
                MyLayer.FrameName = "None";
                MyLayer.ReloadProxy();
                parentnotify(this, new RoutedEventArgs());
                return;
            }



            else if (inpt.Name == "FrameBrowse")
            {
                foreach (var ld in FileBrowserHelper.XDFileBrowserController.StartFileBrowser(
                    this,
                    SelectionMode.Single,
                    DirectoryProperties.ShortcutType.PreviewSource))
                {
                    MyLayer.FrameName = ld;
                    ComboFrameSelected.Header = Path.GetFileName(ld);
                    MyLayer.ReloadProxy();
                    parentnotify(this, new RoutedEventArgs());
                    var mw = Window.GetWindow(this) as MainWindow;
                    if (mw != null)
                    {
                        mw.AddMRUimage(ld);
                    }
                    break;
                }
            }
        }



        /// <summary>
        /// None and Black store those plain names as the back image while the header shows
        /// localized text. BackBrowse takes the first chosen path.
        /// </summary>
        private void BackClick(Object sender, RoutedEventArgs e)
        {
            var inpt = sender as MenuItem;
            if (inpt == null)
            {
                return;
            }
            if (inpt.Name == "NoneBackItem")
            {
                ComboBackSelected.Header = LocalizedString.GetStringResource("None");
                MyLayer.BackName = "None";
                MyLayer.ReloadProxy();
                parentnotify(this, new RoutedEventArgs());
                return;
            }
            else if (inpt.Name == "BlackBackItem")
            {
                ComboBackSelected.Header = LocalizedString.GetStringResource("Black001");
                MyLayer.BackName = "Black";
                MyLayer.ReloadProxy();
                parentnotify(this, new RoutedEventArgs());
                return;
            }
            else if (inpt.Name == "BackBrowse")
            {
                foreach (var ld in FileBrowserHelper.XDFileBrowserController.StartFileBrowser(
                    this,
                    SelectionMode.Single,
                    DirectoryProperties.ShortcutType.PreviewSource))
                {

                    MyLayer.BackName = ld;
                    ComboBackSelected.Header = Path.GetFileName(ld);
                    MyLayer.ReloadProxy();
                    parentnotify(this, new RoutedEventArgs());
                    var mw = Window.GetWindow(this) as MainWindow;
                    if (mw != null)
                    {
                        mw.AddMRUimage(ld);
                        break;
                    }
                    return;
                }
            }
        }
        /// <summary>
        /// Checking the lock stores the current width-to-height ratio from the sliders, so later
        /// edits keep that shape. While updateson is off, the ratio already set by code is kept.
        /// </summary>
        private void Lock_Scale_Checked(object sender, RoutedEventArgs e)
        {
            if (updateson)
                sizeratio = SizeXSlider.Value / SizeYSlider.Value;
        }
    }
}
