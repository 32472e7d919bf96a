// Components.UI.Controls' ColorPicker, the product's own control, written from its callers.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Components.UI.Controls
{
    /// <summary>
    /// The red, green and blue channels (0 to 1) of a colour, one slider each (PART_Red, PART_Green,
    /// PART_Blue). The channels are bound both ways to ColorData's Red, Green and Blue; a channel the
    /// user moves raises its ChannelChanged event with the new value, and a double click on a channel
    /// asks for its default (RequestRedDefault...).
    /// </summary>
    public class ColorPicker : Control, INotifyPropertyChanged
    {
        static ColorPicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPicker), new FrameworkPropertyMetadata(typeof(ColorPicker)));
        }

        public static readonly DependencyProperty ColorDataProperty = DependencyProperty.Register(
            "ColorData", typeof(object), typeof(ColorPicker), new PropertyMetadata(null, OnColorDataChanged));

        public static readonly DependencyProperty EyeDropColorRProperty = RegisterChannel("EyeDropColorR");

        public static readonly DependencyProperty EyeDropColorGProperty = RegisterChannel("EyeDropColorG");

        public static readonly DependencyProperty EyeDropColorBProperty = RegisterChannel("EyeDropColorB");

        private Slider m_Red;
        private Slider m_Green;
        private Slider m_Blue;
        private bool m_Showing;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<float> RedChannelChanged;

        public event EventHandler<float> GreenChannelChanged;

        public event EventHandler<float> BlueChannelChanged;

        public event EventHandler RequestRedDefault;

        public event EventHandler RequestGreenDefault;

        public event EventHandler RequestBlueDefault;

        public object ColorData
        {
            get { return GetValue(ColorDataProperty); }
            set { SetValue(ColorDataProperty, value); }
        }

        /// <summary>The red channel shown.</summary>
        public float EyeDropColorR
        {
            get { return (float)GetValue(EyeDropColorRProperty); }
            set { SetValue(EyeDropColorRProperty, value); }
        }

        public float EyeDropColorG
        {
            get { return (float)GetValue(EyeDropColorGProperty); }
            set { SetValue(EyeDropColorGProperty, value); }
        }

        public float EyeDropColorB
        {
            get { return (float)GetValue(EyeDropColorBProperty); }
            set { SetValue(EyeDropColorBProperty, value); }
        }

        private static DependencyProperty RegisterChannel(string name)
        {
            return DependencyProperty.Register(name, typeof(float), typeof(ColorPicker),
                new PropertyMetadata(0f, (d, e) => ((ColorPicker)d).OnChannelChanged(e.Property.Name)));
        }

        private static void OnColorDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker)d;
            foreach (var channel in new[] { (EyeDropColorRProperty, "Red"), (EyeDropColorGProperty, "Green"), (EyeDropColorBProperty, "Blue") })
            {
                if (e.NewValue == null)
                    BindingOperations.ClearBinding(picker, channel.Item1);
                else
                    picker.SetBinding(channel.Item1, new Binding(channel.Item2) { Source = e.NewValue, Mode = BindingMode.TwoWay });
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            m_Red = HookChannel("PART_Red", EyeDropColorRProperty, v => RedChannelChanged?.Invoke(this, v), () => RequestRedDefault?.Invoke(this, EventArgs.Empty));
            m_Green = HookChannel("PART_Green", EyeDropColorGProperty, v => GreenChannelChanged?.Invoke(this, v), () => RequestGreenDefault?.Invoke(this, EventArgs.Empty));
            m_Blue = HookChannel("PART_Blue", EyeDropColorBProperty, v => BlueChannelChanged?.Invoke(this, v), () => RequestBlueDefault?.Invoke(this, EventArgs.Empty));
            ShowChannels();
        }

        private Slider HookChannel(string part, DependencyProperty channel, Action<float> changed, Action requestDefault)
        {
            var slider = GetTemplateChild(part) as Slider;
            if (slider == null)
                return null;
            slider.ValueChanged += (s, e) =>
            {
                if (m_Showing)
                    return;
                SetCurrentValue(channel, (float)e.NewValue);
                changed((float)e.NewValue);
            };
            slider.MouseDoubleClick += (s, e) => requestDefault();
            return slider;
        }

        private void OnChannelChanged(string name)
        {
            ShowChannels();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void ShowChannels()
        {
            m_Showing = true;
            if (m_Red != null)
                m_Red.Value = EyeDropColorR;
            if (m_Green != null)
                m_Green.Value = EyeDropColorG;
            if (m_Blue != null)
                m_Blue.Value = EyeDropColorB;
            m_Showing = false;
        }
    }
}
