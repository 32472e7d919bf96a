/*
 * Bindable video resolution whose width and height are stored through the base class's named
 * property values. Each property change notification is followed by one for DisplayName and by
 * ResolutionChanged, so the "WxH" label and listeners stay in step. Two resolutions are equal when
 * width and height match, whatever their flags.
 */
using System;

using Components.UI.Controls;

namespace Components.UI.RemoteStreaming.ViewModels
{
    public sealed class VideoResolution : DynamicBindableObject, IEquatable<VideoResolution>
    {
        public event EventHandler ResolutionChanged;

        public int Width
        {
            get => GetPropertyValue<int>(nameof(Width));
            set => SetPropertyValue(nameof(Width), value);
        }

        public int Height
        {
            get => GetPropertyValue<int>(nameof(Height));
            set => SetPropertyValue(nameof(Height), value);
        }

        /// <summary>
        /// IsEnabled and the PAL/NTSC flags are plain auto-properties and raise no notification.
        /// </summary>
        public bool IsEnabled { get; set; }
        public bool SupportsPAL { get; set; }
        public bool SupportsNTSC { get; set; }

        public string DisplayName
        {
            get
            {
                // For a width of 1920 and a height of 1080 this yields "1920x1080".
                return string.Format("{0}x{1}", this.Width, this.Height);
            }
        }

        /// <summary>
        /// The defaults give 720x576, enabled and usable for both PAL and NTSC.
        /// </summary>
        public VideoResolution(int width = 720, int height = 576, bool isEnabled = true, bool supportsPAL = true, bool supportsNTSC = true)
        {
            Width = width;
            Height = height;
            IsEnabled = isEnabled;
            SupportsPAL = supportsPAL;
            SupportsNTSC = supportsNTSC;
        }

        public override bool Equals(object obj)
        {
            var result = false;
            if (obj == null)
            {
                return result;
            }

            if (obj.GetType() == typeof(VideoResolution))
            {
                result = this.Equals(obj as VideoResolution);
            }
            else
            {
                result = base.Equals(obj);
            }

            return result;
        }

        public bool Equals(VideoResolution resolution)
        {
            if (resolution == null) { return false; }
            return resolution.Width == this.Width && resolution.Height == this.Height;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        protected override void NotifyPropertyChanged(string propertyName)
        {
            base.NotifyPropertyChanged(propertyName);
            base.NotifyPropertyChanged(nameof(DisplayName));
            // Raised with null event args, so handlers must not rely on them.
            this.ResolutionChanged?.Invoke(this, null);
        }
    }
}
