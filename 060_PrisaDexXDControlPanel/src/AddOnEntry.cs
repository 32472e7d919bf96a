/*
 * Pairs a display name with an executable path. The path is fixed when the entry is constructed,
 * while the name can be changed later. ToString returns the name, so a list control that holds
 * these entries shows the name.
 */
using Microsoft.Win32;
using Framework.UI.Admin;

namespace PrisaDex.XDControlPanel
{
    public class AddOnEntry
    {
        private string m_Name;
        private string m_ExePath;

        public override string ToString()
        {
            return m_Name;
        }

        public string ExePath
        {
            get { return m_ExePath; }
        }

        public string Name
        {
            get { return m_Name; }
            set
            {
                if (m_Name == value)
                {
                    return;
                }
                m_Name = value;
            }
        }
        public AddOnEntry(string path, string name)
        {
            m_ExePath = path;
            m_Name = name;
        }
    }
}
