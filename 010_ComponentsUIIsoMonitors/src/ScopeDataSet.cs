/*
 * Holds one scope's display settings as dependency properties on a DpRecorder built with a save
 * name: a colour, a brightness and a monochrome flag. A change to any of the three raises
 * ScopeDataChanged with the instance as sender. A listener can then rebuild and resend whatever it
 * derives from them.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Components.UI.Shortcuts;

namespace Components.UI.IsoMonitors
{
    public class ScopeDataSet : DpRecorder
    {
        public event EventHandler ScopeDataChanged;

        /// <summary>
        /// Brightness is registered with a default of -1, so a negative value after the base
        /// constructor means none was set. For example, -1 becomes a defaultBrightness of 0.25 for
        /// the waveform, while a stored 0 is kept.
        /// </summary>
        public ScopeDataSet(string saveName, double defaultBrightness) : base(saveName)
        {
            if (this.Brightness < 0)
            {
                this.Brightness = defaultBrightness;
            }
        }

        /// <summary>
        /// This constructor passes no save name and applies no default brightness.
        /// </summary>
        public ScopeDataSet()
        {
        }

        public Color Col
        {
            get
            {
                return (Color)GetValue(ColProperty);
            }
            set
            {
                SetValue(ColProperty, value);
            }
        }
        public double Brightness
        {
            get
            {
                return (double)GetValue(BrightnessProperty);
            }
            set
            {
                SetValue(BrightnessProperty, value);
            }
        }
        public bool IsMonochrome
        {
            get
            {
                return (bool)GetValue(IsMonochromeProperty);
            }
            set
            {
                SetValue(IsMonochromeProperty, value);
            }
        }
        // Using DependencyProperties as the backing store for Col, Brightness and IsMonochrome.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ColProperty = DependencyProperty.Register("Col", typeof(Color), typeof(ScopeDataSet), new UIPropertyMetadata(Brushes.Orange.Color, new PropertyChangedCallback(OnPropertyChanged)));
        /// <summary>
        /// The -1 default is the unset marker that the constructor tests with Brightness &lt; 0.
        /// </summary>
        public static readonly DependencyProperty BrightnessProperty = DependencyProperty.Register("Brightness", typeof(double), typeof(ScopeDataSet), new UIPropertyMetadata(-1.0, new PropertyChangedCallback(OnPropertyChanged)));
        public static readonly DependencyProperty IsMonochromeProperty = DependencyProperty.Register("IsMonochrome", typeof(bool), typeof(ScopeDataSet), new UIPropertyMetadata(false, new PropertyChangedCallback(OnPropertyChanged)));
        /// <summary>
        /// All three properties share this callback. WPF calls it only when a value actually
        /// changes, and it raises nothing when no handler is attached.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ScopeDataSet sd = o as ScopeDataSet;
            if (sd != null)
            { 
                if (sd.ScopeDataChanged != null)
                { 
                    sd.ScopeDataChanged(sd, EventArgs.Empty);
                }
            }
        }
        
    }
}
