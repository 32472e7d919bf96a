/*
 * Watches a DDR's playing preset through WPF bindings and passes its play state and clip progress
 * to two callbacks given at construction. The constructor binds IsDdrPlaying to the inverted
 * IsPaused flag of the playing clip. It binds ClipProgress to current time, clip in and safe clip
 * out, combined by ClipProgressConverter. Each dependency property's change handler then calls its
 * callback with the owning DDR and the new value.
 */
namespace Components.UI.LiveStory
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using Framework.UI.Converters;

    public class DDRInfo : DependencyObject
    {
        /// <summary>
        /// Callbacks given to the constructor, called by the static change handlers with this
        /// instance's DDR.
        /// </summary>
        private Action<DDR.DDR, bool> IsPlayingChanged;
        private Action<DDR.DDR, double> ProgressChanged;

        public static readonly DependencyProperty IsDdrPlayingProperty = DependencyProperty.Register("IsDdrPlaying", typeof(bool), typeof(DDRInfo), new PropertyMetadata(false, IsDdrPlaying_Changed));
        public static readonly DependencyProperty ClipProgressProperty = DependencyProperty.Register("ClipProgress", typeof(double), typeof(DDRInfo), new PropertyMetadata(0.0, ClipProgress_Changed));

        public DDRInfo(DDR.DDR ddr, Action<DDR.DDR, bool> isPlayingChanged, Action<DDR.DDR, double> progressChanged)
        {
            IsPlayingChanged = isPlayingChanged;
            ProgressChanged = progressChanged;
            // The callbacks and DDR are set before the bindings, because setting a binding may
            // raise the change handlers at once.
            DDR = ddr;

            BindingOperations.SetBinding(this, IsDdrPlayingProperty, new Binding("Model.PlayingPreset.PlayingClip.IsPaused")
            {
                Source = ddr,
                Converter = new InvertedBoolConverter()
            });

            MultiBinding multiBinding = new MultiBinding { Converter = new ClipProgressConverter() };
            multiBinding.Bindings.Add(new Binding("Model.PlayingPreset.CurrentTime")
            { Source = ddr, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            multiBinding.Bindings.Add(new Binding("Model.PlayingPreset.PlayingClip.ClipIn")
            { Source = ddr, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            multiBinding.Bindings.Add(new Binding("Model.PlayingPreset.PlayingClip.SafeClipOut")
            { Source = ddr, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            BindingOperations.SetBinding(this, ClipProgressProperty, multiBinding);
        }
        public DDR.DDR DDR { get; private set; }
        public bool IsDdrPlaying
        {
            get => (bool)GetValue(IsDdrPlayingProperty);
            set => SetValue(IsDdrPlayingProperty, value);
        }
        public double ClipProgress
        {
            get => (double)GetValue(ClipProgressProperty);
            set => SetValue(ClipProgressProperty, value);
        }

        /// <summary>
        /// Runs only when the value actually changes, so a repeated pause state does not call the
        /// callback twice.
        /// </summary>
        private static void IsDdrPlaying_Changed(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is not DDRInfo ddrInfo || e.NewValue is not bool)
            {
                return;
            }
            ddrInfo.IsPlayingChanged((ddrInfo).DDR, (bool)e.NewValue);
        }

        private static void ClipProgress_Changed(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is not DDRInfo ddrInfo || e.NewValue is not double)
            {
                return;
            }
            // The new value is narrowed to float precision and widened back before it is passed
            // on.
            ddrInfo.ProgressChanged((ddrInfo).DDR, (double)(float)(double)e.NewValue);
        }
    }
}
