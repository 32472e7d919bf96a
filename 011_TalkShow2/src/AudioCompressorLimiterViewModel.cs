using System;
using System.Linq;
using System.Windows;

namespace TalkShow2
{
    /// <summary>
    /// The defaults in the registrations below are repeated literally in Reset and must be kept in
    /// step with them.
    /// </summary>
    public class AudioCompressorLimiterViewModel : DependencyObject
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(AudioCompressorLimiterViewModel),
            new UIPropertyMetadata(false, new PropertyChangedCallback(OnDataChanged)));
        public static readonly DependencyProperty ThresholdProperty = DependencyProperty.Register("Threshold", typeof(float), typeof(AudioCompressorLimiterViewModel),
            new UIPropertyMetadata(-10f, new PropertyChangedCallback(OnDataChanged)));
        public static readonly DependencyProperty RatioProperty = DependencyProperty.Register("Ratio", typeof(float), typeof(AudioCompressorLimiterViewModel),
            new UIPropertyMetadata(4f, new PropertyChangedCallback(OnDataChanged)));
        public static readonly DependencyProperty AttackProperty = DependencyProperty.Register("Attack", typeof(float), typeof(AudioCompressorLimiterViewModel),
            new UIPropertyMetadata(20f, new PropertyChangedCallback(OnDataChanged)));
        public static readonly DependencyProperty ReleaseProperty = DependencyProperty.Register("Release", typeof(float), typeof(AudioCompressorLimiterViewModel),
            new UIPropertyMetadata(0.1f, new PropertyChangedCallback(OnDataChanged)));
        public static readonly DependencyProperty LevelProperty = DependencyProperty.Register("Level", typeof(float), typeof(AudioCompressorLimiterViewModel),
            new UIPropertyMetadata(0f, new PropertyChangedCallback(OnDataChanged)));

        public EventHandler DataChanged;

        //Various things that would like to take advantage of our recording of data being bound to this view model will use this member to refrain from doing so
        private bool m_BlockDataChangedNotification = false;

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        public float Threshold
        {
            get { return (float)GetValue(ThresholdProperty); }
            set { SetValue(ThresholdProperty, value); }
        }

        public float Ratio
        {
            get { return (float)GetValue(RatioProperty); }
            set { SetValue(RatioProperty, value); }
        }

        public float Attack
        {
            get { return (float)GetValue(AttackProperty); }
            set { SetValue(AttackProperty, value); }
        }

        public float Release
        {
            get { return (float)GetValue(ReleaseProperty); }
            set { SetValue(ReleaseProperty, value); }
        }

        public float Level
        {
            get { return (float)GetValue(LevelProperty); }
            set { SetValue(LevelProperty, value); }
        }

        private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AudioCompressorLimiterViewModel cl = d as AudioCompressorLimiterViewModel;
            // While blocked, no DataChanged fires at all, including for the auto-enable below.
            if (cl != null && !cl.m_BlockDataChangedNotification)
            {
                // Editing any parameter turns the compressor on; the blocked set avoids a second
                // nested DataChanged, so listeners see one notification for the edit.
                if (e.Property != IsEnabledProperty && !cl.IsEnabled) //If an non-IsEnabled property is changed, and "Enabled" is false, flip IsEnabled to true
                {
                    cl.m_BlockDataChangedNotification = true;
                    cl.IsEnabled = true;
                    cl.m_BlockDataChangedNotification = false;
                }

                if (cl.DataChanged != null)
                {
                    cl.DataChanged(cl, EventArgs.Empty);
                }
            }
        }

        //When the processing has been deemed ineffectual, "Reset" causes the data backing this view model to be reset to default compressor and limiter settings, then turns the compressor "off"
        public void Reset()
        {
            //We cannot rely on callers of Reset checking to see if anything has changed, so we do a quick check ourselves so as not to notify improperly
            bool enabled = IsEnabled;
            float threshold = Threshold;
            float ratio = Ratio;
            float attack = Attack;
            float release = Release;
            float level = Level;

            // Blocking stops six separate notifications and stops the parameter writes from
            // auto-enabling; IsEnabled is written last so it ends false.
            m_BlockDataChangedNotification = true;
            Threshold = -10f;
            Ratio = 4f;
            Attack = 20f;
            Release = 0.1f;
            Level = 0f;
            IsEnabled = false;
            m_BlockDataChangedNotification = false;

            // A single DataChanged is raised only if something differed from the defaults, so
            // resetting an already-default unit notifies no one.
            if ((enabled != IsEnabled || threshold != Threshold || ratio != Ratio || attack != Attack || release != Release || level != Level) 
                && DataChanged != null)
            {
                DataChanged(this, EventArgs.Empty);
            }
        } //Reset
    } //AudioCompressorLimiterViewModel
}
