/*
 * Holds seven equalizer band gains, all starting at 0, and an IsEnabled dependency property whose
 * every change raises DataChanged. Any band edit that leaves a nonzero band turns IsEnabled on,
 * and Reset zeroes the bands and turns IsEnabled off while the band handler is held silent.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace TalkShow2
{
    public class AudioEQViewModel : DependencyObject
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(AudioEQViewModel),
            new UIPropertyMetadata(false, new PropertyChangedCallback(OnDataChanged)));

        public EventHandler DataChanged;

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AudioEQViewModel eq = d as AudioEQViewModel;
            // The property callback fires only on a real change, so assigning true when already
            // enabled raises nothing.
            if (eq != null && eq.DataChanged != null)
            {
                eq.DataChanged(eq, EventArgs.Empty);
            }
        }


        private ObservableCollection<float> m_Bands;
        public ObservableCollection<float> Bands => m_Bands;

        public AudioEQViewModel()
        {
            m_Bands = new ObservableCollection<float>();
            for (int i = 0; i < 7; i++)
            {
                m_Bands.Add(0.0f);
            }

            m_Bands.CollectionChanged += OnBandsCollectionChanged;
        }

        private void OnBandsCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            ObservableCollection<float> collection = sender as ObservableCollection<float>;
            if (collection == null)
            {
                return;
            }

            // Reset zeroes bands one at a time, and each assignment fires this handler while later
            // bands may still be nonzero; without this guard IsEnabled would be turned back on
            // partway through the reset.
            if (m_Resetting)
            {
                return;
            }

            // This only ever turns IsEnabled on; bands that are all zero leave it as it is, so
            // turning it off is left to Reset.
            for (int i = 0; i < collection.Count; i++)
            {
                if (collection[i] != 0.0f)
                {
                    IsEnabled = true;
                    return;
                }
            }
        }

        private bool m_Resetting = false;
        //This property is set to true when EQ has all zero bands and "IsEnabled" should be set to false
        public void Reset()
        {
            m_Resetting = true;
            for (int i = 0; i < m_Bands.Count; i++)
            {
                m_Bands[i] = 0.0f;
            }
            IsEnabled = false;
            m_Resetting = false;
        }
    }
}
