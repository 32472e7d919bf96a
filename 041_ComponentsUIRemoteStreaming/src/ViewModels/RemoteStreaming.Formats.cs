/*
 * View-model for one streaming output format. It extends the base video format with audio,
 * keyframe and encoder selections, each picked from its own fixed collection. Setters notify only
 * when the value differs. The overridden NotifyPropertyChanged turns selection into
 * IsSelectedChanged, and other tracked changes into FormatPropertyChanged events carrying the new
 * value as text. The settings round-trip through an XML "settings" child, and equality compares
 * encoding values rather than identity.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;

using Components.UI.VideoControls;
using Components.UI.VideoControls.ViewModels;
using Components.UI.Controls;

using Framework.UI.Commands;
using Framework.UI.Localization;
using FrameWork.Versions.CLR;

namespace Components.UI.RemoteStreaming.ViewModels
{
    /// <summary>
    /// Remote Streaming Audio order matters!
    /// </summary>
    public sealed partial class AudioBitrates : ReadOnlyCollection<Bitrate>
    {
        /// <summary>
        /// The first entry, 96, becomes the default selection and also the fallback when a loaded
        /// audio rate matches no entry, so reordering changes both.
        /// </summary>
        public AudioBitrates()
            : base(new ObservableCollection<Bitrate>() {
                new Bitrate(96),
                new Bitrate(128),
                new Bitrate(160),
                new Bitrate(192),
                new Bitrate(224),
                new Bitrate(256),
                new Bitrate(320)
            })
        {

        }
    }

    public sealed class StreamingVideoFormat : VideoFormat, IEquatable<StreamingVideoFormat>
    {
        /// <summary>
        /// Each collection is created once in the constructor, and the Selected* properties hold
        /// items drawn from them.
        /// </summary>
        public AudioBitrates AudioBitrateCollection { get; private set; }
        public AudioChannelFormatCollection AudioChannelFormatCollection { get; private set; }
        public AudioSampleRateCollection AudioSampleRateCollection { get; private set; }
        public KeyframeRateCollection KeyframeRateCollection { get; private set; }
        public EncodingModeCollection EncodingModeCollection { get; private set; }

        /// <summary>
        /// A new command is created on every read. Executing it only sets IsSelected to true, so it
        /// cannot deselect.
        /// </summary>
        public ICommand SelectCommand
        {
            get
            {
                return new DelegateCommand(
                    () =>
                    {
                        IsSelected = true;
                    });
            }
        }

        private bool _IsSelected;
        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                // Assigning the same value raises nothing. A real change reaches
                // NotifyPropertyChanged, which raises IsSelectedChanged instead of
                // FormatPropertyChanged.
                if (IsSelected != value)
                {
                    _IsSelected = value;
                    NotifyPropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>
        /// Raised with empty args whenever IsSelected actually changes.
        /// </summary>
        public event EventHandler IsSelectedChanged;

        /// <summary>
        /// Carries the changed property's name and its new value as text, for the tracked encoding
        /// properties only.
        /// </summary>
        public event EventHandler<FormatChangedEventArgs> FormatPropertyChanged;

        /// <summary>
        /// When true, FormatPropertyChanged is suppressed, but base notifications and
        /// IsSelectedChanged still fire.
        /// </summary>
        public bool IgnoreNotificationChanges
        {
            get;
            set;
        }

        /// <summary>
        /// IsDefault and IsHidden notify through the base only, since their names are not among
        /// those turned into FormatPropertyChanged.
        /// </summary>
        private bool _IsDefault;
        public bool IsDefault
        {
            get
            {
                return _IsDefault;
            }
            set
            {
                if (IsDefault != value)
                {
                    _IsDefault = value;
                    NotifyPropertyChanged(nameof(IsDefault));
                }
            }
        }

        private bool _IsHidden;
        public bool IsHidden
        {
            get
            {
                return _IsHidden;
            }
            set
            {
                if (IsHidden != value)
                {
                    _IsHidden = value;
                    NotifyPropertyChanged(nameof(IsHidden));
                }
            }
        }

        private int _VideoBitrate;
        public int VideoBitrate
        {
            get
            {
                return _VideoBitrate;
            }
            set
            {
                if (VideoBitrate != value)
                {
                    _VideoBitrate = value;
                    NotifyPropertyChanged(nameof(VideoBitrate));
                }
            }
        }

        private KeyframeRate _SelectedKeyframeRate;
        public KeyframeRate SelectedKeyframeRate
        {
            get => _SelectedKeyframeRate;
            set
            {
                if (SelectedKeyframeRate != value)
                {
                    _SelectedKeyframeRate = value;
                    NotifyPropertyChanged(nameof(SelectedKeyframeRate));
                }
            }
        }

        private AudioChannelFormat _SelectedAudioChannelFormat;
        public AudioChannelFormat SelectedAudioChannelFormat
        {
            get => _SelectedAudioChannelFormat;
            set
            {
                if (SelectedAudioChannelFormat != value)
                {
                    _SelectedAudioChannelFormat = value;
                    NotifyPropertyChanged(nameof(SelectedAudioChannelFormat));
                }
            }
        }

        private AudioSampleRate _SelectedAudioSampleRate;
        public AudioSampleRate SelectedAudioSampleRate
        {
            get => _SelectedAudioSampleRate;
            set
            {
                if (SelectedAudioSampleRate != value)
                {
                    _SelectedAudioSampleRate = value;
                    NotifyPropertyChanged(nameof(SelectedAudioSampleRate));
                }
            }
        }

        private Bitrate _SelectedAudioBitrate;
        public Bitrate SelectedAudioBitrate
        {
            get
            {
                return _SelectedAudioBitrate;
            }
            set
            {
                if (SelectedAudioBitrate != value)
                {
                    _SelectedAudioBitrate = value;
                    NotifyPropertyChanged(nameof(SelectedAudioBitrate));
                }
            }
        }

        /// <summary>
        /// The backing field is public, so assigning it directly skips both the licence check and
        /// the notification.
        /// </summary>
        public H264Profile _SelectedProfile;
        public H264Profile SelectedProfile
        {
            get
            {
                return _SelectedProfile;
            }
            set
            {
                if (_SelectedProfile != value)
                {
                    // The licence setting is read on every change. Any value other than exactly
                    // "true" maps HevcMain and HevcMain10 to Main and keeps other profiles. The
                    // check above compares the requested value, so without the licence, assigning
                    // HevcMain over a stored Main still notifies again.
                    string data = Access.Setting("/features/hevc_license");

                    if (!data.Equals("true"))
                    {
                        _SelectedProfile = (value == H264Profile.HevcMain || value == H264Profile.HevcMain10) ? H264Profile.Main : value;
                    }
                    else
                    {
                        _SelectedProfile = value;
                    }
                    NotifyPropertyChanged(nameof(SelectedProfile));
                }
            }
        }

        public EncodingMode _SelectedMode;
        public EncodingMode SelectedMode
        {
            get
            {
                return _SelectedMode;
            }
            set
            {
                if (SelectedMode != value)
                {
                    _SelectedMode = value;
                    NotifyPropertyChanged(nameof(SelectedMode));
                }
            }
        }

        /// <summary>
        /// Change is detected by reference, and only the base notification is raised.
        /// </summary>
        private LutViewModel _LutViewModel;
        public LutViewModel LutViewModel
        {
            get
            {
                return _LutViewModel;
            }
            set
            {
                if (_LutViewModel != value)
                {
                    _LutViewModel = value;
                    NotifyPropertyChanged(nameof(LutViewModel));
                }
            }
        }

        /// <summary>
        /// Starts at 0.0; this class neither serializes it nor compares it in Equals.
        /// </summary>
        public double _StreamingQuality = 0.0;
        public double StreamingQuality
        {
            get
            {
                return _StreamingQuality;
            }
            set
            {
                if (_StreamingQuality != value)
                {
                    _StreamingQuality = value;
                    NotifyPropertyChanged(nameof(StreamingQuality));
                }
            }
        }

        public StreamingVideoFormat()
        {
            VideoFramerate f1 = VideoFramerateCollection.NTSC;
            VideoResolution r1 = VideoResolutionCollection.HD;

            // These match the fields' default values, so their setters raise nothing here.
            IsDefault = false;
            IsHidden = false;
            IsSelected = false;

            AudioBitrateCollection = new AudioBitrates();
            AudioChannelFormatCollection = new AudioChannelFormatCollection();
            AudioSampleRateCollection = new AudioSampleRateCollection();
            KeyframeRateCollection = new KeyframeRateCollection();
            EncodingModeCollection = new EncodingModeCollection();

            // Defaults are NTSC at 1280x720 with the first item of each collection. No handler can
            // be attached yet, so no FormatPropertyChanged event escapes the constructor.
            BroadcastFormat = BroadcastFormatType.NTSC;

            // FirstOrDefault leaves a selection null if its collection is empty.
            SelectedMode = EncodingModeCollection.FirstOrDefault();
            SelectedAudioBitrate = AudioBitrateCollection.FirstOrDefault();
            SelectedAudioChannelFormat = AudioChannelFormatCollection.FirstOrDefault();
            SelectedAudioSampleRate = AudioSampleRateCollection.FirstOrDefault();
            SelectedKeyframeRate = KeyframeRateCollection.FirstOrDefault();

            XRes = 1280;
            YRes = 720;
        }

        /// <summary>
        /// The base notification runs first. "IsSelected" raises only IsSelectedChanged and stops
        /// there. Other names raise FormatPropertyChanged only when changes aren't ignored and a
        /// handler exists.
        /// </summary>
        protected override void NotifyPropertyChanged(string propertyName)
        {
            base.NotifyPropertyChanged(propertyName);


            if (string.Compare("IsSelected", propertyName) == 0)
            {
                IsSelectedChanged?.Invoke(this, EventArgs.Empty);
                return;
            }

            if ( !IgnoreNotificationChanges && FormatPropertyChanged != null)
            {
                string value = string.Empty;

                switch (propertyName)
                {
                    case "Framerate":
                        value = Framerate.Numerator.ToString() + ":" + Framerate.Denominator.ToString();
                        break;

                    // Both resolution properties report the pair, so changing XRes to 1920 with
                    // YRes at 720 sends "1920:720".
                    case "XRes":
                        value = XRes + ":" + YRes;
                        break;

                    case "YRes":
                        value = XRes + ":" + YRes;
                        break;

                    case "VideoBitrate":
                        value = VideoBitrate.ToString();
                        break;

                    // Mode and keyframe values go out through ToString on the selected item's
                    // value.
                    case "SelectedMode":
                        value = SelectedMode.Mode.ToString();
                        break;

                    case "SelectedKeyframeRate":
                        value = SelectedKeyframeRate.Keyframes.ToString();
                        break;

                    case "SelectedAudioBitrate":
                        value = SelectedAudioBitrate.Value.ToString();
                        break;

                    case "SelectedAudioChannelFormat":
                        value = SelectedAudioChannelFormat.NumberOfChannels.ToString();
                        break;

                    case "SelectedAudioSampleRate":
                        value = SelectedAudioSampleRate.SampleRate.ToString();
                        break;

                    // The profile goes out as its enum name.
                    case "SelectedProfile":
                        var profile = SelectedProfile;
                        value = profile.ToString();
                        break;

                    default:
                        // No other notification
                        // changes to we care about
                        break;
                }

                // Names not listed in the switch leave value empty and raise nothing.
                if (!String.IsNullOrEmpty(value))
                {
                    FormatChangedEventArgs args = new FormatChangedEventArgs(propertyName, value);
                    // The args pair the property name with its text, e.g. ("VideoBitrate",
                    // "4500").
                    FormatPropertyChanged?.Invoke(this, args);
                }
            }
        }

        /// <summary>
        /// Starts from the current values, so a missing or unparsable attribute leaves that setting
        /// unchanged. Each loaded number picks the matching collection item, else the first one:
        /// audio_rate="150" selects 96. Errors are swallowed, and the base load runs regardless and
        /// supplies the return value.
        /// </summary>
        public override bool TryLoadDataObject(XElement element)
        {
            // These reads happen before the try block, so every selection must already be set.
            int videoBitrate = VideoBitrate;
            int audioRate = SelectedAudioBitrate.Value;
            int audioChannels = SelectedAudioChannelFormat.NumberOfChannels;
            int audioSampleRate = SelectedAudioSampleRate.SampleRate;
            int keyframeRate = SelectedKeyframeRate.Keyframes;
            EncoderMode encoderMode = SelectedMode.Mode;

            try
            {
                var settings = element.Element("settings");

                // Without a settings element, or with one that has no attributes, the current
                // values are written back and, being equal, raise nothing.
                if (settings != null && settings.HasAttributes)
                {
                    if (Int32.TryParse(settings.Attribute("bitrate")?.Value, out int bitrate))
                    {
                        videoBitrate = bitrate;
                    }
                    if (Int32.TryParse(settings.Attribute("audio_rate")?.Value, out int rate))
                    {
                        audioRate = rate;
                    }
                    if (Int32.TryParse(settings.Attribute("audio_channels")?.Value, out int channels))
                    {
                        audioChannels = channels;
                    }
                    if (Int32.TryParse(settings.Attribute("samplerate")?.Value, out int samplerate))
                    {
                        audioSampleRate = samplerate;
                    }
                    if (Int32.TryParse(settings.Attribute("keyframes")?.Value, out int frames))
                    {
                        keyframeRate = frames;
                    }
                    if (Int32.TryParse(settings.Attribute("mode")?.Value, out int mode))
                    {
                        // The integer is cast straight to EncoderMode; a mode matching no
                        // collection item falls back to the first one below.
                        encoderMode = (EncoderMode)mode;
                    }
                }

                // Each assignment that changes a value raises FormatPropertyChanged unless
                // IgnoreNotificationChanges is set.
                VideoBitrate = videoBitrate;

                SelectedAudioBitrate = AudioBitrateCollection.FirstOrDefault(item => item.Value == audioRate)
                    ?? AudioBitrateCollection[0];

                SelectedAudioChannelFormat = AudioChannelFormatCollection.FirstOrDefault(item => item.NumberOfChannels == audioChannels)
                    ?? AudioChannelFormatCollection[0];

                SelectedAudioSampleRate = AudioSampleRateCollection.FirstOrDefault(item => item.SampleRate == audioSampleRate)
                    ?? AudioSampleRateCollection[0];

                SelectedKeyframeRate = KeyframeRateCollection.FirstOrDefault(Items => Items.Keyframes == keyframeRate)
                    ?? KeyframeRateCollection[0];

                SelectedMode = EncodingModeCollection.FirstOrDefault(Items => Items.Mode == encoderMode)
                    ?? EncodingModeCollection[0];
            }
            catch { } // Do nothing with errors

            return base.TryLoadDataObject(element);
        }

        /// <summary>
        /// Returns null for an empty name, otherwise the base element. The settings child is added
        /// only when the base produced an element and the audio bitrate, channel, sample rate and
        /// keyframe selections are all set.
        /// </summary>
        public override XElement SerializeDataObject(string elementName = "video_format")
        {
            if (String.IsNullOrEmpty(elementName))
            {
                return null;
            }
            var format1 = base.SerializeDataObject(elementName);

            if (format1 != null && SelectedAudioBitrate != null && SelectedAudioChannelFormat != null && SelectedAudioSampleRate != null && SelectedKeyframeRate != null)
            {
                // These attribute names are the ones TryLoadDataObject reads back.
                format1.Add(new XElement("settings",
                    new XAttribute("bitrate", VideoBitrate),

                    new XAttribute("audio_rate", SelectedAudioBitrate.Value),
                    new XAttribute("audio_channels", SelectedAudioChannelFormat.NumberOfChannels),
                    new XAttribute("samplerate", SelectedAudioSampleRate.SampleRate),
                    new XAttribute("keyframes", SelectedKeyframeRate.Keyframes),

                    new XAttribute("mode", SelectedMode.Mode))
                );
            }

            return format1;
        }

        /// <summary>
        /// Only an exact StreamingVideoFormat uses the typed comparison; any other type defers to
        /// the base.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool result = false;

            if (obj == null)
            {
                return result;
            }

            if (obj.GetType() == typeof(StreamingVideoFormat))
            {
                result = this.Equals(obj as StreamingVideoFormat);
            }
            else
            {
                result = base.Equals(obj);
            }

            return result;
        }

        /// <summary>
        /// Compares broadcast format, frame rate, interlacing, resolution, video bitrate, the
        /// audio, keyframe and profile selections, and encoder mode. UI state such as IsSelected,
        /// IsDefault, IsHidden, StreamingQuality and LutViewModel is ignored.
        /// </summary>
        public bool Equals(StreamingVideoFormat videoformat)
        {
            bool result = false;

            if (videoformat == null)
            {
                return result;
            }

            result = this.BroadcastFormat == videoformat.BroadcastFormat &&
                this.Framerate.Equals(videoformat.Framerate) &&
                this.IsInterlaced == videoformat.IsInterlaced &&

                this.SelectedAudioBitrate.Equals(videoformat.SelectedAudioBitrate) &&
                this.SelectedAudioChannelFormat.Equals(videoformat.SelectedAudioChannelFormat) &&
                this.SelectedAudioSampleRate.Equals(videoformat.SelectedAudioSampleRate) &&
                this.SelectedProfile == videoformat.SelectedProfile &&
                this.XRes == videoformat.XRes &&
                this.YRes == videoformat.YRes &&
                this.VideoBitrate == videoformat.VideoBitrate &&
                this.SelectedMode == videoformat.SelectedMode &&
                this.SelectedKeyframeRate.Equals(videoformat.SelectedKeyframeRate);

            return result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
