/*
 * Bindable keyframe-interval option in seconds. It equals another instance when the interval
 * matches, regardless of display text, and its event fires only when the interval changes.
 */
using System;
using System.ComponentModel;
using Components.UI.Controls;

namespace Components.UI.RemoteStreaming.ViewModels
{
    public sealed class KeyframeRate : DynamicBindableObject, IEquatable<KeyframeRate>
    {
        public event EventHandler KeyframeRateChanged;

        public int Keyframes
        {
            get { return GetPropertyValue<int>(nameof(Keyframes)); }
            set { SetPropertyValue(nameof(Keyframes), value); }
        }

        public string DisplayName
        {
            get { return GetPropertyValue<string>(nameof(DisplayName)); }
            set { SetPropertyValue(nameof(DisplayName), value); }
        }

        /// <summary>
        /// Defaults to 2 seconds, matching Plugin.KeyframeRate and the shared _2S entry, so a
        /// default instance equals that entry.
        /// </summary>
        public KeyframeRate(int rate = 2, string displayName = "2 Seconds")
        {
            this.Keyframes = rate;
            this.DisplayName = displayName;
        }

        public override bool Equals(object obj)
        {
            bool result = false;

            if (obj == null)
                return result;

            // Another KeyframeRate compares by Keyframes, and other objects use the base
            // comparison; null gives false above.
            if (obj.GetType() == typeof(KeyframeRate))
                result = this.Equals(obj as KeyframeRate);
            else
                result = base.Equals(obj);

            return result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public bool Equals(KeyframeRate rateFormat)
        {
            // Null input gives false, because the lifted comparison of a null int? with an int is
            // false.
            return rateFormat?.Keyframes == this.Keyframes;
        }

        protected override void NotifyPropertyChanged(string propertyName)
        {
            base.NotifyPropertyChanged(propertyName);

            // KeyframeRateChanged follows the general notification, and only for Keyframes.
            if (string.Compare(propertyName, nameof(Keyframes)) == 0)
                KeyframeRateChanged?.Invoke(this, EventArgs.Empty);
        }
    }

}
