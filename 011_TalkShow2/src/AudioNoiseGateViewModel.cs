/*
 * Holds the noise gate settings, an on/off flag and a threshold, as WPF dependency properties
 * whose shared change callback raises DataChanged for listeners. Changing the threshold while the
 * gate is off switches the gate on, and a flag suppresses the nested callback so listeners get a
 * single notification. Reset writes the defaults (threshold -50, enabled) under the same flag.
 */
using System;
using System.Linq;
using System.Windows;

namespace TalkShow2
{
    public class AudioNoiseGateViewModel : DependencyObject
    {
        /// <summary>
        /// Event that is raised when any of the properties in this data set changes.
        /// </summary>
        public EventHandler DataChanged;
        /// <summary>
        /// While true, OnDataChanged neither auto-enables the gate nor raises DataChanged; it is
        /// set only around internal writes.
        /// </summary>
        bool m_IgnoreChanges = false;

        #region IsNoiseGateEnabled DependencyProperties

        public static readonly DependencyProperty IsNoiseGateEnabledProperty = DependencyProperty.Register("IsNoiseGateEnabled", typeof(bool), typeof(AudioNoiseGateViewModel),
            new UIPropertyMetadata(true,OnDataChanged));

        public bool IsNoiseGateEnabled
        {
            get { return (bool)GetValue(IsNoiseGateEnabledProperty); }
            set { SetValue(IsNoiseGateEnabledProperty, value); }
        }

        #endregion

        #region NoiseGateThreshold DependencyProperties

        /// <summary>
        /// The default of -50 is the same value that Reset writes back.
        /// </summary>
        public static readonly DependencyProperty NoiseGateThresholdProperty = DependencyProperty.Register("NoiseGateThreshold", typeof(float), typeof(AudioNoiseGateViewModel),
            new UIPropertyMetadata((float)-50.0f, OnDataChanged));

        public float NoiseGateThreshold
        {
            get { return (float)GetValue(NoiseGateThresholdProperty); }
            set { SetValue(NoiseGateThresholdProperty, value); }
        }
        #endregion

        /// <summary>
        /// Runs for both properties. For example, with the gate off and the threshold set to -40,
        /// IsNoiseGateEnabled is set true with the flag on, so the nested call returns early, and
        /// DataChanged is then raised once for the threshold change.
        /// </summary>
        private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AudioNoiseGateViewModel theViewModel = d as AudioNoiseGateViewModel;
            if(theViewModel != null)
            {
                if(! theViewModel.m_IgnoreChanges)
                {
                    // NOTE:
                    //  We are required to enable the noise gate option if we are modifying the noise gate threshold.
                    if ((e.Property != IsNoiseGateEnabledProperty) && !theViewModel.IsNoiseGateEnabled)
                    {
                        theViewModel.m_IgnoreChanges = true;    // Avoid code re-entrancy from the following line
                        theViewModel.IsNoiseGateEnabled = true; // The next line will cause OnDataChange to be called again
                        theViewModel.m_IgnoreChanges = false;
                    }
                
                    if (theViewModel.DataChanged != null)
                    {
                        theViewModel.DataChanged(theViewModel, EventArgs.Empty);
                    }
                }
            }
        }

        public void Reset()
        {
            // Captured before the writes because only a change to the enabled state raises
            // DataChanged after Reset; with the flag on, a threshold change alone raises none.
            bool bEnabledChanged = (IsNoiseGateEnabled != true);
            m_IgnoreChanges = true;
            NoiseGateThreshold = -50.0f;
            IsNoiseGateEnabled = true;
            m_IgnoreChanges = false;
            if (bEnabledChanged)
            {
                if (DataChanged != null)
                {
                    DataChanged(this, EventArgs.Empty);
                }
            }
        }
    }
}
