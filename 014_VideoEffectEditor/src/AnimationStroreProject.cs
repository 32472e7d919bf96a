using System;
using System.Xml.Serialization;
using Utilities.VideoEffect.Compiler.CLR;

namespace Video_Effect_Editor
{
    /// <summary>
    /// An instance of one of the Transition Object
    /// </summary>
    [Serializable]
    public class AnimationStroreProject
    {
        /// <summary>
        /// The render quality of the transition
        /// </summary>
        [XmlAttribute]
        public int Quality = 1;
        /// <summary>
        /// The frame rate of the transition
        /// </summary>
        [XmlAttribute]
        public double FrameRate = 29.97;
        /// <summary>
        /// The plauback mode of the transition
        /// </summary>
        [XmlAttribute]
        public PreviewDevice.e_playback_type PlayMode = PreviewDevice.e_playback_type.e_playback_type_playback_in_and_out;
        /// <summary>
        /// Is the transition previewed on top of another clip (exported as overlay)
        /// </summary>
        [XmlAttribute]
        public bool PreviewAsOverlay;
        /// <summary>
        /// Is the transition interlaced
        /// </summary>
        [XmlAttribute]
        public bool Interlaced;
        /// <summary>
        /// Path to the overlay sequence
        /// </summary>
        public string OverlaySequence = string.Empty;
        /// <summary>
        /// Path to the matte sequence
        /// </summary>
        public string MatteSequence = string.Empty;
        /// <summary>
        /// The cut frame of the transition
        /// </summary>
        [XmlAttribute]
        public int CutFrame;
        /// <summary>
        /// Is the overlay sequence used
        /// </summary>
        [XmlAttribute]
        public bool UseOverlay;
        /// <summary>
        /// Is the matte sequence used
        /// </summary>
        [XmlAttribute]
        public bool UseMatte;
        /// <summary>
        /// The type of the transition
        /// </summary>
        [XmlAttribute]
        public int TransitionType = 0;
        /// <summary>
        /// Major version of the project
        /// </summary>
        [XmlAttribute]
        public int MajorVersion;
        /// <summary>
        /// Path to the Audio file(wav being preferred) 
        /// </summary>
        public string AudioFile = string.Empty;
        /// <summary>
        /// Path to the Audio(from end to start). 
        /// </summary>
        public string RevAudioFile = string.Empty;
        /// <summary>
        /// Minor version of the project
        /// </summary>
        [XmlAttribute]
        public int MinorVersion;
        /// <summary>
        /// The frame used as the icon
        /// </summary>
        public int IconFrame;
    }
}
