/*
 * Bindable encoder-mode choice that pairs an EncoderMode with display text. Two instances are
 * equal when their modes match, whatever their names, and a dedicated event fires when the mode
 * changes.
 */
using System;
using Components.UI.Controls;

namespace Components.UI.RemoteStreaming.ViewModels
{
    public sealed class EncodingMode : DynamicBindableObject, IEquatable<EncodingMode>
    {
        public event EventHandler EncodingModeChanged;

        public EncoderMode Mode
        {
            get { return GetPropertyValue<EncoderMode>(nameof(Mode)); }
            set { SetPropertyValue(nameof(Mode), value); }
        }

        public string DisplayName
        {
            get { return GetPropertyValue<string>(nameof(DisplayName)); }
            set { SetPropertyValue(nameof(DisplayName), value); }
        }

        /// <summary>
        /// Defaults to VBR shown as "VBR", matching the shared _VBR entry and the Plugin default,
        /// so a default instance equals _VBR.
        /// </summary>
        public EncodingMode(EncoderMode mode = EncoderMode.VBR, string displayName = "VBR")
        {
            this.Mode = mode;
            this.DisplayName = displayName;
        }

        public override bool Equals(object obj)
        {
            bool result = false;

            if (obj == null)
                return result;

            // Another EncodingMode compares by Mode, and other objects use the base comparison.
            if (obj.GetType() == typeof(EncodingMode))
                result = this.Equals(obj as EncodingMode);
            else
                result = base.Equals(obj);

            return result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public bool Equals(EncodingMode emode)
        {
            // A null argument yields false, since the lifted comparison of a null with a mode is
            // false.
            return emode?.Mode == this.Mode;
        }

        protected override void NotifyPropertyChanged(string propertyName)
        {
            base.NotifyPropertyChanged(propertyName);

            // Renaming DisplayName leaves EncodingModeChanged silent; only Mode notifications
            // raise it, after the general property notification.
            if (string.Compare(propertyName, nameof(Mode)) == 0)
                EncodingModeChanged?.Invoke(this, EventArgs.Empty);
        }
    }

}
