// Stand-in for Components.UI.Config's table of video connection formats: no file of the repo lists them (the code names only the kinds below and the connection type "CV"), so the master list is empty.
using System.Collections.Generic;

namespace Components.UI.Config
{
    /// <summary>
    /// One video connection format: its display name, kind and whether it is a PAL format. A value
    /// type: 022's output set-up takes it as ConnectionFormat? where none is found.
    /// </summary>
    public struct ConnectionFormat
    {
        private static readonly List<ConnectionFormat> ms_masterList = new List<ConnectionFormat>();

        public string Friendly_Name;
        public string XML_Friendly_Name;
        public FormatType m_format_type;
        public bool m_isPal;

        /// <summary>Lines and scan, such as "1080i" or "720p".</summary>
        public string m_signal_type;
        /// <summary>Such as "16:9".</summary>
        public string m_aspectratio;
        /// <summary>Such as "component", "y/c" or "CV".</summary>
        public string m_connection_type;
        public string m_sample_rate;
        public bool m_isInterlaced;
        public bool m_isSD;

        public static List<ConnectionFormat> GetMasterList()
        {
            return ms_masterList;
        }

        /// <summary>The text shown for a connection type tag ("component", "y/c").</summary>
        public static string GetConnectionTypeFirendlyName(string connectionType)
        {
            switch (connectionType)
            {
                case "component": return "Component";
                case "y/c": return "Y/C";
                default: return connectionType;
            }
        }
    }
}
