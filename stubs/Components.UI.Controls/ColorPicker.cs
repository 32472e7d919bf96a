// Stand-in for Components.UI.Controls' ColorPicker: the product's shared WPF controls are not here.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// The red, green and blue channels of a colour; the stand-in shows nothing and raises nothing.
    /// </summary>
    public class ColorPicker : Control, INotifyPropertyChanged
    {
        public static readonly DependencyProperty ColorDataProperty = DependencyProperty.Register(
            "ColorData", typeof(object), typeof(ColorPicker), new PropertyMetadata(null));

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
    }
}
