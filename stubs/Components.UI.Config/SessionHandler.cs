// Replacement for Components.UI.Config's session store (SessionHandler), written from its callers.
using System;
using System.IO;
using System.Windows;
using System.Xml.Linq;

namespace Components.UI.Config
{
    /// <summary>
    /// The settings of the current session, kept as one XML file: &lt;session&gt; holds one element
    /// per section, and each value is an attribute of its section. The session is named by the
    /// application's "Session" property, which its host sets before InitSessionHandler; its file is
    /// &lt;sessions folder&gt;/&lt;name&gt;/&lt;name&gt;.Session.
    /// </summary>
    public class SessionHandler
    {
        private const string SessionExtension = ".Session";

        public static readonly SessionHandler m_SessionHandlerSingleton = new SessionHandler();

        private readonly object m_lock = new object();
        private XElement m_session = new XElement("session");
        private string m_sessionName;
        private string m_sessionFile;
        private bool m_initialized;

        public event EventHandler Initialized;
        public event EventHandler SaveForExit;

        /// <summary>
        /// The layout of session files that this store writes and reads, as the launchers record
        /// it in a new session's session_type (this build's own number).
        /// </summary>
        public const int SESSION_TYPE_NUMBER = 1;

        public static SessionHandler GetSessionHandler()
        {
            return m_SessionHandlerSingleton;
        }

        public bool IsInitialized()
        {
            return m_initialized;
        }

        public string GetSessionName()
        {
            return m_sessionName;
        }

        /// <summary>
        /// The folder that holds the session's file, or "" before the session is loaded.
        /// </summary>
        public string GetDirectory()
        {
            lock (m_lock)
            {
                return m_sessionFile == null ? string.Empty : Path.GetDirectoryName(m_sessionFile);
            }
        }

        /// <summary>
        /// How the session's file was found by InitSessionHandler (flags).
        /// </summary>
        [Flags]
        public enum SessionFileInfoState
        {
            eNone = 0,
            // No file was there: a default session was started.
            eDefault = 1,
            // The file could not be read.
            eUnrecoverable = 2,
            // The session was started afresh in place of the one found.
            eReInitialized = 4
        }

        public static SessionFileInfoState SessionFileInfo { get; private set; }

        /// <summary>
        /// Loads the session named by the application from the sessions folder; a session that has
        /// no file yet starts empty.
        /// </summary>
        public void InitSessionHandler(string sessionsPath)
        {
            InitSessionHandler(sessionsPath, SuppressSaving);
        }

        /// <summary>
        /// As InitSessionHandler(sessionsPath); with suppressSaving no save writes the file until
        /// its host clears SuppressSaving (022 keeps it so while it starts).
        /// </summary>
        public void InitSessionHandler(string sessionsPath, bool suppressSaving)
        {
            SuppressSaving = suppressSaving;
            string directory = Path.Combine(sessionsPath, ApplicationSessionName() ?? "");
            string name = Path.GetFileName(directory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            string file = Path.Combine(directory, name + SessionExtension);

            lock (m_lock)
            {
                m_sessionName = name;
                m_sessionFile = file;
                SessionFileInfo = SessionFileInfoState.eNone;
                try
                {
                    m_session = File.Exists(file) ? XElement.Load(file) : new XElement("session");
                    if (!File.Exists(file))
                        SessionFileInfo = SessionFileInfoState.eDefault;
                }
                catch (System.Xml.XmlException)
                {
                    m_session = new XElement("session");
                    SessionFileInfo = SessionFileInfoState.eDefault | SessionFileInfoState.eUnrecoverable;
                }
                m_initialized = true;
            }
            Initialized?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The value of an attribute of a section, or "" when either is missing.
        /// </summary>
        public string GetAttribute(string name, string section)
        {
            lock (m_lock)
            {
                return (string)m_session.Element(section)?.Attribute(name) ?? "";
            }
        }

        /// <summary>
        /// Sets an attribute of a section, creating the section; it is written at the next save.
        /// </summary>
        public void SetAttribute(string name, string value, string section)
        {
            SetAttribute(name, value, section, false);
        }

        /// <summary>
        /// Sets an attribute of a section, creating the section; with saveToFile the file is
        /// written at once, otherwise at the next save.
        /// </summary>
        public void SetAttribute(string name, string value, string section, bool saveToFile)
        {
            lock (m_lock)
            {
                XElement element = m_session.Element(section);
                if (element == null)
                {
                    element = new XElement(section);
                    m_session.Add(element);
                }
                element.SetAttributeValue(name, value);
            }
            if (saveToFile)
            {
                SaveSession();
            }
        }

        /// <summary>
        /// Remembers which preset a tab (a preset dock's host, by name) has selected: its index
        /// and the preset's name, in the "tab_elements" section.
        /// </summary>
        public void AddTabElement(string tabElement, int index, string preset, bool saveNow)
        {
            if (string.IsNullOrEmpty(tabElement))
            {
                return;
            }
            SetAttribute(tabElement, index.ToString(System.Globalization.CultureInfo.InvariantCulture), TabElementsSection, false);
            SetAttribute(tabElement + "_preset", preset ?? "", TabElementsSection, saveNow);
        }

        /// <summary>
        /// The preset index that AddTabElement saved for the tab (0 when none), and its name.
        /// </summary>
        public int LoadTabElement(string tabElement, ref string preset)
        {
            preset = GetAttribute(tabElement + "_preset", TabElementsSection);
            int index;
            return int.TryParse(GetAttribute(tabElement, TabElementsSection), out index) && index >= 0 ? index : 0;
        }

        private const string TabElementsSection = "tab_elements";

        /// <summary>
        /// The value of an attribute of the session itself, outside any section, or "" when it has
        /// none.
        /// </summary>
        public string GetAttribute(string name)
        {
            lock (m_lock)
            {
                return (string)m_session.Attribute(name) ?? "";
            }
        }

        /// <summary>
        /// Sets an attribute of the session itself, outside any section; it is written at the next
        /// save.
        /// </summary>
        public void SetAttribute(string name, string value)
        {
            SetAttribute(name, value, false);
        }

        /// <summary>
        /// Sets an attribute of the session itself, outside any section; with saveToDisk the file
        /// is written at once, otherwise at the next save.
        /// </summary>
        public void SetAttribute(string name, string value, bool saveToDisk)
        {
            lock (m_lock)
            {
                m_session.SetAttributeValue(name, value);
            }
            if (saveToDisk)
            {
                SaveSession();
            }
        }

        /// <summary>
        /// A copy of the section with that name, or null when the session has none.
        /// </summary>
        public XElement GetXmlElement(string name)
        {
            lock (m_lock)
            {
                XElement element = m_session.Element(name);
                return element == null ? null : new XElement(element);
            }
        }

        /// <summary>
        /// Puts a copy of the element in the session in place of the section of the same name; it
        /// is written at the next save.
        /// </summary>
        public void SetXmlElement(XElement element)
        {
            lock (m_lock)
            {
                m_session.Element(element.Name)?.Remove();
                m_session.Add(new XElement(element));
            }
        }

        /// <summary>
        /// As SetXmlElement(element); with saveNow the file is written at once.
        /// </summary>
        public void SetXmlElement(XElement element, bool saveNow)
        {
            SetXmlElement(element);
            if (saveNow)
            {
                SaveSession();
            }
        }

        /// <summary>
        /// While true, SaveSession writes nothing (the values stay in the session).
        /// </summary>
        public bool SuppressSaving { get; set; }

        public void SaveSession()
        {
            lock (m_lock)
            {
                if (!m_initialized || SuppressSaving)
                {
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(m_sessionFile));
                m_session.Save(m_sessionFile);
            }
        }

        /// <summary>
        /// Lets every listener put its values in the session, then writes the file.
        /// </summary>
        public void TriggerSaveForExit()
        {
            SaveForExit?.Invoke(this, EventArgs.Empty);
            SaveSession();
        }

        /// <summary>
        /// Writes the file; the session stays loaded.
        /// </summary>
        public void Dispose()
        {
            SaveSession();
        }

        /// <summary>
        /// The session's format tag, as its host publishes it in the application's "SessionTag"
        /// property; "" when none is set.
        /// </summary>
        public string GetSessionTag()
        {
            return Application.Current?.Properties["SessionTag"] as string ?? string.Empty;
        }

        /// <summary>
        /// Whether a session file can be opened by this store: its root is &lt;session&gt; and its
        /// session_type is not newer than SESSION_TYPE_NUMBER (a file without one is of the first
        /// layout).
        /// </summary>
        public bool SessionIsLoadable(string sessionFile, XElement session)
        {
            if (session == null || session.Name.LocalName != "session")
            {
                return false;
            }
            int type;
            string value = (string)session.Attribute("session_type");
            return string.IsNullOrEmpty(value) || (int.TryParse(value, out type) && type <= SESSION_TYPE_NUMBER);
        }

        /// <summary>
        /// Whether the loaded session can be kept, as SessionIsLoadable(file, session) of its own
        /// file and content.
        /// </summary>
        public bool SessionIsLoadable()
        {
            lock (m_lock)
            {
                return SessionIsLoadable(m_sessionFile, m_session);
            }
        }

        /// <summary>
        /// Empties the loaded session (its file is rewritten at the next save).
        /// </summary>
        public void ClearSession()
        {
            lock (m_lock)
            {
                m_session = new XElement("session");
            }
        }

        private static string ApplicationSessionName()
        {
            return Application.Current?.Properties["Session"] as string;
        }
    }
}
