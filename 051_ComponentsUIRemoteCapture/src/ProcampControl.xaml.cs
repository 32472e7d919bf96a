/*
 * Code-behind for an adjustment panel bound to a Procamp object. Assigning Procamp moves the
 * PropertyChanged subscription from the old object to the new one and clears IsProcampEnabled. The
 * next change notification from the Procamp sets that flag again, and UOffset or VOffset changes
 * also recompute YColor. Slider moves, eyedropper clicks, presses on the WB slider and the reset
 * button each become calls on the current Procamp, and each is guarded against a null Procamp.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FrameWork.Versions.CLR;
using Framework.UI;
using Framework.UI.Video;
using Framework.UI.Video.AutoColor;
using Color = System.Windows.Media.Color;

namespace Components.UI.RemoteCapture
{
    /// <summary>
    /// ProcampControl.xaml 的交互逻辑
    /// </summary>
    public partial class ProcampControl : UserControl
    {
        public static readonly DependencyProperty AutoColorProperty =
            DependencyProperty.Register("AutoColor", typeof(InputAutoColorConfig),
            typeof(ProcampControl),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty ProcampProperty =
            DependencyProperty.Register("Procamp", typeof(Procamp),
            typeof(ProcampControl), new UIPropertyMetadata(null, ProcampChanged));

        /// <summary>
        /// Starts as white and is rewritten by ProcessUVOffset each time a chroma offset changes.
        /// </summary>
        public static readonly DependencyProperty YColorProperty =
            DependencyProperty.Register("YColor", typeof(Color),
            typeof(ProcampControl), new UIPropertyMetadata(Colors.White));

        public InputAutoColorConfig AutoColor
        {
            get { return (InputAutoColorConfig)GetValue(AutoColorProperty); }
            set { SetValue(AutoColorProperty, value); }
        }

        public Procamp Procamp
        {
            get { return (Procamp)GetValue(ProcampProperty); }
            set { SetValue(ProcampProperty, value); }
        }

        public Color YColor
        {
            get { return (Color)GetValue(YColorProperty); }
            set { SetValue(YColorProperty,value); }
        }

        //Event
        public EventHandler ProcampEnableChanged;

        // Property
        public bool IsProcampEnabled {  get;  set; }

        // PropertyChanged event
        public event PropertyChangedEventHandler? PropertyChanged;

        //Check if multicam autocolor is hidden in install config xml
        public Boolean HideMulticamOption
        {
            get
            {
               string str = FrameWork.Versions.CLR.Access.Setting("/features/hide_mutlicam_autocolor");
                // True only when the setting string equals "true" exactly, compared
                // case-sensitively; any other value gives false.
                return (String.Compare(str, "true") ==0) ? true : false;
            }
        }

        public ProcampControl()
        {
            InitializeComponent();


        }


        private void OnLoaded(object sender, EventArgs e)
        {    
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
        }

        void OnTSDeltaChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ProcampSlider slider = sender as ProcampSlider;
            // Slider moves are ignored between a Procamp being assigned and its first
            // PropertyChanged notification, because ProcampChanged clears IsProcampEnabled and
            // only ProcampPropertyChanged sets it.
            if (slider == null || !IsProcampEnabled)
            {
                return;
            }
            if (Procamp != null)
            {
                // The Procamp UI is switched on only when the slider has left its Default. A NaN
                // Default never compares equal, so any move qualifies in that case.
                if((!Procamp.IsUiEnabled) && (slider.Value!=slider.Default))
                {
                    Procamp.IsUiEnabled = true;
                }
            }
        }

        private void OnEyeDropperMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (Procamp != null)
            {
                Procamp.IsUiEnabled = true;
            }
        }

        void OnResetAllButtonClick(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button == null)
            {
                return;
            }
            if (Procamp != null)
            {
                Procamp.RestoreDefaults(false);
            }
        }

        /// <summary>
        /// Derives a luma value from the current YColor and pairs it with chroma taken as 0.502
        /// minus each offset. It converts the result back to RGB, clamps each channel to 0..1 and
        /// stores it in YColor, so each call starts from the previous result. Example: white with
        /// both offsets at 0 gives Y ≈ 0.9217 and neutral chroma. Then r ≈ 0.99999 and g ≈ 0.9998
        /// truncate to 254, while b ≈ 1.0021 clamps to 1 and gives 255.
        /// </summary>
        private void ProcessUVOffset()
        {

            double Yr = (double)YColor.R / 255.0;
            double Yg = (double)YColor.G / 255.0;
            double Yb = (double)YColor.B / 255.0;
            double Y = 0.183 * Yr + 0.614 * Yg + 0.062 * Yb + 0.0627;
            double U = 0.502 - Procamp.UOffset;
            double V = 0.502 - Procamp.VOffset;

            double r = 1.16414 * (Y - 0.0627) - 0.0011 * (U - 0.502) + 1.7923 * (V - 0.502);
            double g = 1.1639 * (Y - 0.0627) - 0.2131 * (U - 0.502) - 0.5342 * (V - 0.502);
            double b = 1.1666 * (Y - 0.0627) + 2.1131 * (U - 0.502) - 0.0001 * (V - 0.502);

            // The clamps keep every channel within 0..1, so the byte casts below stay within
            // 0..255.
            if (r > 1)
            {
                r = 1;
            }
            if (r < 0)
            {
                r = 0;
            }
            if (g > 1)
            {
                g = 1;
            }
            if (g < 0)
            {
                g = 0;
            }
            if (b > 1)
            {
                b = 1;
            }
            if (b < 0)
            {
                b = 0;
            }


            YColor = Color.FromRgb((byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
        }

        private void ProcampPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // PropertyName is matched case-insensitively. Only the two chroma offsets trigger the
            // colour update, but any notification sets IsProcampEnabled.
            if (e.PropertyName.Equals("UOffset", StringComparison.OrdinalIgnoreCase) ||
                e.PropertyName.Equals("VOffset", StringComparison.OrdinalIgnoreCase))
            {
                // The update goes through NetUtilities.InvokeIfNecessary because it writes YColor,
                // a dependency property bound to this control's thread.
                NetUtilities.InvokeIfNecessary(() =>
                {
                    ProcessUVOffset();
                });
            }
            IsProcampEnabled = true;
        }

        private static void ProcampChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ProcampControl control = o as ProcampControl;
            if (control != null)
            {
                control.IsProcampEnabled = false;
            }

            // The handler is removed from the old object before it is added to the new one, so a
            // replaced Procamp no longer drives this control.
            if (e.OldValue != null &&
                e.OldValue is Procamp)
            {
                (e.OldValue as Procamp).PropertyChanged -= control.ProcampPropertyChanged;
            }

            if (control.Procamp != null)
            {
                control.Procamp.PropertyChanged += control.ProcampPropertyChanged;
            }
        }

        void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// A press on this slider enables the Procamp UI at once, before any value changes, in the
        /// same way as the eyedropper handler.
        /// </summary>
        private void OnWBSliderPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Procamp != null)
            {
                Procamp.IsUiEnabled = true;
            }
        }

    }
}
