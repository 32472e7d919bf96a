/*
 * Defines XML-serializable settings: a list of name and category pairs, a rectangle region with
 * default titles, and a group of string values with a priority flag, each property mapped to an
 * XML attribute or element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Components.UI.VideoControls.AppDesktop
{
    [Serializable]
    public sealed class AppValidation
    {
        [XmlAttribute]
        public string FC4Name { get; set; }
        [XmlAttribute]
        public string Catagory { get; set; }
    }

    [Serializable]
    public sealed class AppSettings
    {
        /// <summary>
        /// Pre-initialized, so a new AppSettings has an empty list rather than null.
        /// </summary>
        public List<AppValidation> Apps { get; set; } = new List<AppValidation>();
    }

    [Serializable]
    public sealed class Region
    {
        [XmlAttribute]
        public string Title { get; set; } = "Region Of Interest";
        [XmlAttribute]
        public string Name { get; set; } = "Region Of Interest";
        [XmlAttribute]
        public int Left { get; set; }
        [XmlAttribute]
        public int Top { get; set; }
        [XmlAttribute]
        public int Right { get; set; }
        [XmlAttribute]
        public int Bottom { get; set; }
    }

    [Serializable]
    public sealed class HWndGroup
    {
        [XmlAttribute(AttributeName = "priority_ignore")]
        public bool PriorityIgnore { get; set; }

        /// <summary>
        /// Each string is written as its own Value element directly inside the group.
        /// </summary>
        [XmlElement(ElementName = "Value")]
        public List<string> Values { get; set; } = new List<string>();
    }
}
