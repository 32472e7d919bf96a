// Replacement for Components.UI.Config's user settings store (UserHandler), written from its callers.
using System.IO;
using System.Xml.Linq;

namespace Components.UI.Config
{
    /// <summary>
    /// The current user's settings, kept as one XML file, User.xml, in the folder that
    /// InitUserHandler names: &lt;user&gt; holds one element per section, and each value is an
    /// attribute of its section. Before InitUserHandler the values are kept in memory only.
    /// </summary>
    public class UserHandler
    {
        private const string UserFileName = "User.xml";

        private static readonly UserHandler m_UserHandlerSingleton = new UserHandler();

        private readonly object m_lock = new object();
        private XElement m_user = new XElement("user");
        private string m_userFile;

        public static UserHandler GetUserHandler()
        {
            return m_UserHandlerSingleton;
        }

        /// <summary>
        /// Loads the user's settings from the folder; a folder that has no file yet starts empty.
        /// </summary>
        public void InitUserHandler(string userPath)
        {
            string file = Path.Combine(userPath, UserFileName);
            lock (m_lock)
            {
                m_user = File.Exists(file) ? XElement.Load(file) : new XElement("user");
                m_userFile = file;
            }
        }

        /// <summary>
        /// The hosts' form, with the session's name: the user's settings are the folder's, whatever
        /// the session.
        /// </summary>
        public void InitUserHandler(string userPath, string sessionName)
        {
            InitUserHandler(userPath);
        }

        /// <summary>
        /// Loads the user's settings from %APPDATA%\ZennoNia when no folder has been named yet;
        /// otherwise keeps the settings already loaded.
        /// </summary>
        public void InitUserHandler()
        {
            lock (m_lock)
            {
                if (m_userFile != null)
                {
                    return;
                }
            }
            InitUserHandler(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "ZennoNia"));
        }

        /// <summary>
        /// Reads the user's file again (another program may have changed it since); nothing
        /// changes before InitUserHandler or while the file is missing.
        /// </summary>
        public void LoadUserFromDisk()
        {
            lock (m_lock)
            {
                if (m_userFile != null && File.Exists(m_userFile))
                {
                    m_user = XElement.Load(m_userFile);
                }
            }
        }

        /// <summary>
        /// The section with that name itself (what is changed in it is kept and saved), or null
        /// when the user has none.
        /// </summary>
        public XElement GetXmlElement(string name)
        {
            lock (m_lock)
            {
                return m_user.Element(name);
            }
        }

        /// <summary>
        /// Puts the element in place of the section of the same name; with saveNow the file is
        /// written at once, otherwise at the next save.
        /// </summary>
        public void SetXmlElement(XElement element, bool saveNow)
        {
            lock (m_lock)
            {
                m_user.Element(element.Name)?.Remove();
                m_user.Add(element);
            }
            if (saveNow)
            {
                SaveUser();
            }
        }

        /// <summary>
        /// The value of an attribute of a section, or "" when either is missing.
        /// </summary>
        public string GetAttribute(string name, string section)
        {
            lock (m_lock)
            {
                return (string)m_user.Element(section)?.Attribute(name) ?? "";
            }
        }

        /// <summary>
        /// The value of an attribute of the user element itself, outside any section, or "" when
        /// it has none.
        /// </summary>
        public string GetAttribute(string name)
        {
            lock (m_lock)
            {
                return (string)m_user.Attribute(name) ?? "";
            }
        }

        /// <summary>
        /// Sets an attribute of the user element itself (where GetAttribute(name) reads it); with
        /// saveNow the file is written at once, otherwise at the next save.
        /// </summary>
        public void SetAttribute(string name, string value, bool saveNow)
        {
            lock (m_lock)
            {
                m_user.SetAttributeValue(name, value);
            }
            if (saveNow)
            {
                SaveUser();
            }
        }

        /// <summary>
        /// Sets an attribute of the user element itself and writes the file at once.
        /// </summary>
        public void SetAttribute(string name, string value)
        {
            SetAttribute(name, value, true);
        }

        /// <summary>
        /// Sets an attribute of a section, written at the next save.
        /// </summary>
        public void SetAttribute(string name, string value, string section)
        {
            SetAttribute(name, value, section, false);
        }

        /// <summary>
        /// Sets an attribute of a section, creating the section; with saveNow the file is written
        /// at once, otherwise at the next save.
        /// </summary>
        public void SetAttribute(string name, string value, string section, bool saveNow)
        {
            lock (m_lock)
            {
                XElement element = m_user.Element(section);
                if (element == null)
                {
                    element = new XElement(section);
                    m_user.Add(element);
                }
                element.SetAttributeValue(name, value);
            }
            if (saveNow)
            {
                SaveUser();
            }
        }

        /// <summary>
        /// Writes the file; nothing is written before InitUserHandler has named the folder.
        /// </summary>
        public void SaveUser()
        {
            lock (m_lock)
            {
                if (m_userFile == null)
                {
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(m_userFile));
                m_user.Save(m_userFile);
            }
        }

        public void TriggerSaveForExit()
        {
            SaveUser();
        }

        /// <summary>
        /// Writes the file; the settings stay loaded.
        /// </summary>
        public void Dispose()
        {
            SaveUser();
        }
    }
}
