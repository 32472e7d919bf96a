/*
 * Screen position that MoveToAppDesktop serializes to XML attributes for a CHANGE_STATE action.
 */
using System;
using System.Xml.Serialization;

namespace Components.UI.VideoControls.AppDesktop.Zoom
{
    [Serializable]
    public sealed class ZoomWindowParameters
    {
        [XmlAttribute]
        public int XPosition { get; set; }
        
        [XmlAttribute]
        public int YPosition { get; set; }
    }
}
