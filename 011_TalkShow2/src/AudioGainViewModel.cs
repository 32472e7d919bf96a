/*
 * Holds a caller level, default 1.0, as a dependency property whose every change raises
 * DataChanged, next to two lists of return levels and mutes.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace TalkShow2
{
    public class AudioGainViewModel : DependencyObject
    {
        public static readonly DependencyProperty CallerLevelProperty = DependencyProperty.Register("CallerLevel", typeof(double), typeof(AudioGainViewModel),
            new UIPropertyMetadata(1.0, new PropertyChangedCallback(OnDataChanged)));

        public EventHandler DataChanged;

        public double CallerLevel
        {
            get { return (double)GetValue(CallerLevelProperty); }
            set { SetValue(CallerLevelProperty, value); }
        }

        private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AudioGainViewModel cl = d as AudioGainViewModel;
            if (cl != null && cl.DataChanged != null)
            {
                cl.DataChanged(cl, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Both lists start null, since nothing here assigns them, and editing them raises no
        /// DataChanged.
        /// </summary>
        public ObservableCollection<double> ReturnLevel { get; set; }
        public ObservableCollection<bool> ReturnMute { get; set; }
    }
}
