/*
 * Holds one pan, tilt and zoom keyframe with a numeric timecode and its time as text.
 */
using System;
using FrameWork.Communication3.CLR;
using Framework.UI.Localization;

namespace Components.UI.DDR
{
    [Serializable]
    public class PtzValue
    { 
        public double Pan { get; set; }
        public double Tilt { get; set; }
        public double Zoom { get; set; }
        public double Timecode { get; set; }

        public string RealTimecode { get; set; }
    }
}
