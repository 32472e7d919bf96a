/*
 * Meeting options that the view model serializes to XML, one attribute per property, into
 * ZoomApplication.Control.Parameters before a START or RESUME.
 */
using System;
using System.Xml.Serialization;

namespace Components.UI.VideoControls.AppDesktop.Zoom
{
    [Serializable]
    public sealed class ZoomMeetingParameters
    {
        [XmlAttribute]
        public string UserName {get;set;}
        
        [XmlAttribute]
        public ulong MeetingNumber {get;set;}

        [XmlAttribute]
        public bool EnableMic { get; set; }
        
        [XmlAttribute]
        public bool EnableCamera { get; set; }

        [XmlAttribute]
        public bool MuteParticipants { get; set; }
    }
}
