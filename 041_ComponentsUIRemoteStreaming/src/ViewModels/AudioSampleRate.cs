/*
 * Bindable sample-rate option. Equality rests only on the numeric rate, and a dedicated event
 * fires when that rate changes, so listeners need not filter property-change names.
 */
using System;
using System.ComponentModel;
using Components.UI.Controls;

namespace Components.UI.RemoteStreaming.ViewModels
{
    public sealed class AudioSampleRate : DynamicBindableObject, IEquatable<AudioSampleRate>
    {
        public event EventHandler SampleRateChanged;

        public int SampleRate
        {
            get { return GetPropertyValue<int>(nameof(SampleRate)); }
            set { SetPropertyValue(nameof(SampleRate), value); }
        }

        public string DisplayName
        {
            get { return GetPropertyValue<string>(nameof(DisplayName)); }
            set { SetPropertyValue(nameof(DisplayName), value); }
        }

        /// <summary>
        /// The defaults give 44100 Hz shown as "44.1k", so a default instance equals the shared
        /// 44.1k entry of the sample-rate collection.
        /// </summary>
        public AudioSampleRate(int rate = 44100, string displayName = "44.1k")
        {
            this.SampleRate = rate;
            this.DisplayName = displayName;
        }

        public override bool Equals(object obj)
        {
            bool result = false;

            if (obj == null)
                return result;

            // Exact type check: another AudioSampleRate is compared by rate, and any other object
            // falls back to the base comparison.
            if (obj.GetType() == typeof(AudioSampleRate))
                result = this.Equals(obj as AudioSampleRate);
            else
                result = base.Equals(obj);

            return result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public bool Equals(AudioSampleRate rateFormat)
        {
            // A null argument gives false, because the lifted comparison of a null int? with the
            // rate is false.
            return rateFormat?.SampleRate == this.SampleRate;
        }

        protected override void NotifyPropertyChanged(string propertyName)
        {
            base.NotifyPropertyChanged(propertyName);

            // Only a SampleRate notification raises SampleRateChanged, after the general
            // notification; DisplayName changes do not.
            if (string.Compare(propertyName, nameof(SampleRate)) == 0)
                SampleRateChanged?.Invoke(this, EventArgs.Empty);
        }
    }

}
