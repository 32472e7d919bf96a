using System;
using System.Xml.Serialization;

namespace Components.UI.VideoControls.AppDesktop.Zoom
{
    /// <summary>
    /// The tokens handed to the Zoom app for the signed-in user.
    /// </summary>
    [Serializable]
    public sealed class ZoomAuthenticationParameters
    {
        [XmlAttribute]
        public string Jwt { get; set; }

        [XmlAttribute]
        public string Zak { get; set; }
    }
}
