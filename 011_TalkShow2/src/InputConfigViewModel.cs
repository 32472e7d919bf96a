/*
 * Adds WPF dependency properties to ExtInputConfigViewModel that hold the audio-processing view
 * models for an input and its return path (EQ, compressors, noise gates, gain, VU level) plus a
 * return AGC switch, so XAML bindings can reach them and get change notification. Each property
 * wraps GetValue/SetValue on a static DependencyProperty registered at the bottom of the class.
 * The code here never creates these objects, so every view-model property stays null until
 * something assigns it.
 */
using Components.UI.Ext;
using Framework.UI.Video.AudioMixer;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media.Animation;

namespace TalkShow2
{
    public class InputConfigViewModel : ExtInputConfigViewModel
    {
        /// <summary>
        /// Reads and writes go through the dependency property system, so the getter returns the
        /// effective value (a local set, a binding or style value, or the registered default), and
        /// setting it raises change notification for bound controls.
        /// </summary>
        public AudioEQViewModel InputEQ
        {
            get { return (AudioEQViewModel)GetValue(InputEQProperty); }
            set { SetValue(InputEQProperty, value); }
        }

        public AudioCompressorLimiterViewModel InputCompressor
        {
            get { return (AudioCompressorLimiterViewModel)GetValue(InputCompressorProperty); }
            set { SetValue(InputCompressorProperty, value); }
        }

        public AudioCompressorLimiterViewModel ReturnCompressor
        {
            get { return (AudioCompressorLimiterViewModel)GetValue(ReturnCompressorProperty); }
            set { SetValue(ReturnCompressorProperty, value); }
        }

        public VuLevel ReturnVULevel
        {
            get { return (VuLevel)GetValue(ReturnVULevelProperty); }
            set { SetValue(ReturnVULevelProperty, value); }
        }

        public AudioGainViewModel TSAudioGain
        {
            get { return (AudioGainViewModel)GetValue(TSAudioGainProperty); }
            set { SetValue(TSAudioGainProperty, value); }
        }

        /// <summary>
        /// The backing field is spelled InputNoiceGateProperty, but it is registered under the name
        /// "InputNoiseGate", so the registered name matches this property.
        /// </summary>
        public AudioNoiseGateViewModel InputNoiseGate
        {
            get { return (AudioNoiseGateViewModel)GetValue(InputNoiceGateProperty); }
            set { SetValue(InputNoiceGateProperty, value); }
        }

        public AudioNoiseGateViewModel ReturnNoiseGate
        {
            get { return (AudioNoiseGateViewModel)GetValue(ReturnNoiceGateProperty); }
            set { SetValue(ReturnNoiceGateProperty, value); }
        }

        /// <summary>
        /// This is the only property with a non-null default: it reads true until it is set to
        /// false.
        /// </summary>
        public Boolean ReturnAGCEnabled
        {
            get { return (Boolean)GetValue(ReturnAGCEnabledProperty); }
            set { SetValue(ReturnAGCEnabledProperty, value); }
        }

        /// <summary>
        /// Each registration gives the owning type, the value type and a default of null, so the
        /// getter casts null and returns null until a value is assigned.
        /// </summary>
        public static readonly DependencyProperty InputEQProperty = DependencyProperty.Register("InputEQ", typeof(AudioEQViewModel), typeof(InputConfigViewModel), new UIPropertyMetadata(null));
        public static readonly DependencyProperty InputCompressorProperty = DependencyProperty.Register("InputCompressor", typeof(AudioCompressorLimiterViewModel), typeof(InputConfigViewModel), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ReturnCompressorProperty = DependencyProperty.Register("ReturnCompressor", typeof(AudioCompressorLimiterViewModel), typeof(InputConfigViewModel), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ReturnVULevelProperty = DependencyProperty.Register("ReturnVULevel", typeof(VuLevel), typeof(InputConfigViewModel), new UIPropertyMetadata(null));
        public static readonly DependencyProperty TSAudioGainProperty = DependencyProperty.Register("TSAudioGain", typeof(AudioGainViewModel), typeof(InputConfigViewModel), new UIPropertyMetadata(null));

        public static readonly DependencyProperty InputNoiceGateProperty = DependencyProperty.Register("InputNoiseGate", typeof(AudioNoiseGateViewModel), typeof(InputConfigViewModel), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ReturnNoiceGateProperty = DependencyProperty.Register("ReturnNoiseGate", typeof(AudioNoiseGateViewModel), typeof(InputConfigViewModel), new UIPropertyMetadata(null));

        /// <summary>
        /// The default true is boxed as Boolean to match the registered type, because WPF rejects a
        /// default whose type does not match at registration.
        /// </summary>
        public static readonly DependencyProperty ReturnAGCEnabledProperty = DependencyProperty.Register("ReturnAGCEnabled", typeof(Boolean), typeof(InputConfigViewModel), new UIPropertyMetadata(true));
    }
}
