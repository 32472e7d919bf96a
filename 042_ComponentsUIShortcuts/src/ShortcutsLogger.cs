using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Components.UI.Shortcuts
{
    /// <summary>
    /// Appends triggered shortcuts to a log file, one element a line, in the &lt;shortcut&gt; form that
    /// ShortcutsServer reads, each after a &lt;sleep&gt; that keeps the time since the one before.
    /// </summary>
    public class ShortcutsLogger
    {
        private readonly object m_lock = new object();
        private readonly string m_path;

        public ShortcutsLogger(string path)
        {
            m_path = path;
        }

        public void LogSleep(long milliseconds)
        {
            Write(new XElement("sleep", new XAttribute("ms", milliseconds)));
        }

        public void LogShortcut(ShortcutEventArgs e)
        {
            XElement shortcut = new XElement("shortcut", new XAttribute("name", e.ShortcutName ?? ""));
            if (e.Value is Dictionary<string, object> dictionary)
            {
                foreach (KeyValuePair<string, object> entry in dictionary)
                {
                    shortcut.Add(new XElement("entry", new XAttribute("key", entry.Key), new XAttribute("value", entry.Value ?? "")));
                }
            }
            else if (e.Value != null)
            {
                shortcut.Add(new XAttribute("value", e.Value is bool ? e.Value.ToString().ToLower() : e.Value.ToString()));
            }
            if (!string.IsNullOrEmpty(e.SenderName))
            {
                shortcut.Add(new XAttribute("sender", e.SenderName));
            }
            Write(shortcut);
        }

        private void Write(XElement line)
        {
            lock (m_lock)
            {
                File.AppendAllText(m_path, line.ToString(SaveOptions.DisableFormatting) + Environment.NewLine);
            }
        }
    }
}
