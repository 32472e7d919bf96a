using System;
using static Modules2.Replay.WPF.PtzController;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Keyframes are equal when they share parent and timecode. GetHashCode stays reference based,
    /// so equal keyframes can hash differently in hash collections.
    /// </summary>
    [Serializable]
    /// <summary>
    /// A class to manage PTZ settings across timecode.
    /// </summary>
    public sealed class PtzKeyframe
    {
        /// <summary>
        /// The angle in which the keyframe occurs.
        /// </summary>
        public int? Angle { get; set; }

        /// <summary>
        /// The pan setting.
        /// </summary>
        public double Pan { get; set; }

        /// <summary>
        /// The zoom setting.
        /// </summary>
        public double Zoom { get; set; }

        /// <summary>
        /// The tilt setting.
        /// </summary>
        public double Tilt { get; set; }

        /// <summary>
        /// The parent model that owns this keyframe.
        /// </summary>
        [field: NonSerialized]
        public object Parent { get; set; }

        /// <summary>
        /// Timecode where the keyframe occurs.
        /// </summary>
        public double Timecode { get; set; }

        /// <summary>
        /// RTC timecode 
        /// </summary>
        public string RealTimecode { get; set; } = PtzController.GetRTC();

        /// <summary>
        /// RTC timecode in format Long
        /// </summary>
        public ulong RealTimecodeLong
        {
            get { return ulong.Parse(RealTimecode); }
        }
        /// <summary>
        /// Is keyframe enabled. If disabled, keyframe will not appear on timeline nor will it
        /// be applied to props during playback.
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Signifies whether this keyframe is a default keyframe, or a custom keyframe provided by the system.
        /// </summary>
        [field: NonSerialized]
        public bool Temp { get; set; } = true;


        public PtzKeyframe()
        {}
        
        public PtzKeyframe(PtzValue value, double timecode, object parent)
        {
            // A null value gives a centered, unzoomed keyframe stamped with the active output's
            // current real timecode.
            if (value == null)
                value = new PtzValue(0.0, 0.0, 0.0, PtzController.GetRTC(), PtzController.GetTC());
            Parent = parent;
            Pan = value.Pan;
            Tilt = value.Tilt;
            Zoom = value.Zoom;
            Timecode = timecode;
            RealTimecode = value.RealTimecode;
        }

        /// <summary>
        /// Copies position and timecodes. IsEnabled and Temp keep their defaults rather than coming
        /// from kf.
        /// </summary>
        public PtzKeyframe(PtzKeyframe kf, object parent)
        {
            CopyFrom(kf);
            Parent = parent;
            Angle = kf.Angle;
        }

        public void CopyFrom(PtzKeyframe keyframe)
        {
            Pan = keyframe.Pan;
            Tilt = keyframe.Tilt;
            Zoom = keyframe.Zoom;
            Timecode = keyframe.Timecode;
            RealTimecode = keyframe.RealTimecode;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is PtzKeyframe))
                return false;

            var other = obj as PtzKeyframe;
            return object.Equals(Parent, other.Parent) && Timecode == other.Timecode;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
