// Stand-in for Components.UI.Config's table of video connection formats: no file of the repo lists them (the code names only the kinds below and the connection type "CV"), so the master list is empty.
using System.Collections.Generic;

namespace Components.UI.Config
{
    /// <summary>
    /// One video connection format: its display name, kind and whether it is a PAL format.
    /// </summary>
    public class ConnectionFormat
    {
        private static readonly List<ConnectionFormat> ms_masterList = new List<ConnectionFormat>();

        public string Friendly_Name;
        public string XML_Friendly_Name;
        public FormatType m_format_type;
        public bool m_isPal;

        public static List<ConnectionFormat> GetMasterList()
        {
            return ms_masterList;
        }
    }
}
