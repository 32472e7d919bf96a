/*
 * Bindable bitrate in kbps. It is compared by its number alone, and its display text is derived
 * from that number.
 */
using System;
using Components.UI.Controls;

namespace Components.UI.RemoteStreaming.ViewModels
{
    public sealed class Bitrate : DynamicBindableObject, IEquatable<Bitrate>
    {
        public int Value
        {
            get { return GetPropertyValue<int>(nameof(Value)); }
            set { SetPropertyValue(nameof(Value), value); }
        }

        public string DisplayName
        {
            // Computed, not stored: a Value of 128 gives "128 kbps".
            get { return $"{Value} kbps"; }
        }

        /// <summary>
        /// The default of 96 matches the lowest audio bitrate offered.
        /// </summary>
        public Bitrate(int value = 96)
        {
            this.Value = value;
        }

        public override bool Equals(object obj)
        {
            bool result = false;

            if (obj == null)
                return result;

            // Another Bitrate compares by Value, null gives false, and other types fall back to
            // the base comparison.
            if (obj.GetType() == typeof(Bitrate))
                result = this.Equals(obj as Bitrate);
            else
                result = base.Equals(obj);

            return result;
        }

        public bool Equals(Bitrate bitrate)
        {
            if (bitrate == null)
                return false;

            return bitrate.Value == this.Value;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        protected override void NotifyPropertyChanged(string propertyName)
        {
            base.NotifyPropertyChanged(propertyName);
            // DisplayName is computed from Value, so every notification passing through here is
            // followed by one for DisplayName, and bound text refreshes.
            base.NotifyPropertyChanged(nameof(DisplayName));
        }
    }

}
