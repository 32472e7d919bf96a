/*
 * Loads monitor workspace indices, record and grab folder paths and a folder-sharing flag from the
 * session handler when constructed, and writes them all back through Save. Each constructor read
 * keeps the default when the stored attribute is null or empty, so values missing from the session
 * don't overwrite the defaults. Both workspace values share the "Layout" attribute, told apart by
 * the "Monitor_1" and "Monitor_2" keys.
 */
using Components.UI.Config;
using System;

namespace Components.UI.RemoteCapture
{
    using Framework.UI.Video;

    /// <summary>
    /// Monitor workspaces, record and grab folders and folder sharing persisted through the session
    /// handler.
    /// </summary>
    public class SerializedSettings
    {
        public int PrimaryMonitorWorkspace { get; set; }

        public int SecondaryMonitorWorkspace { get; set; }

        public string RecordFolder { get; set; }

        public string GrabFolder { get; set; }

        /// <summary>
        /// Whether the record destination folders can be shared.
        /// </summary>
        public bool CanShareRecFolders { get; set; }

        public SerializedSettings(int num_inputs)
        {
            // Defaults apply when nothing is stored: both workspaces 0 and sharing on. The folders
            // stay null until a stored path is found.
            PrimaryMonitorWorkspace = SecondaryMonitorWorkspace = 0;
            CanShareRecFolders = true;

            string attribute = SessionHandler.GetSessionHandler().GetAttribute("Layout", "Monitor_1");
            if (!string.IsNullOrEmpty(attribute))
            {
                // Convert.ToInt32 turns text such as "2" into 2 and throws FormatException on
                // non-numeric text.
                PrimaryMonitorWorkspace = Convert.ToInt32(attribute);
            } // end if

            attribute = SessionHandler.GetSessionHandler().GetAttribute("Layout", "Monitor_2");
            if (!string.IsNullOrEmpty(attribute))
            {
                SecondaryMonitorWorkspace = Convert.ToInt32(attribute);
            } // end if

            attribute = SessionHandler.GetSessionHandler().GetAttribute("RecordFolderPath");
            if (!string.IsNullOrEmpty(attribute))
            {
                RecordFolder = attribute;
            } // end if

            attribute = SessionHandler.GetSessionHandler().GetAttribute("GrabFolderPath");
            if (!string.IsNullOrEmpty(attribute))
            {
                GrabFolder = attribute;
            }

            attribute = SessionHandler.GetSessionHandler().GetAttribute("CanShareRecFolders");
            if (!string.IsNullOrEmpty(attribute))
            {
                // bool.Parse accepts "True" or "false" in any case and throws on other text; Save
                // writes bool.ToString(), which is "True" or "False", so saved values parse back.
                CanShareRecFolders = bool.Parse(attribute);
            }
        } // end ctor

        public void Save()
        {
            // The monitor key goes third here, while the constructor passes it second when
            // reading.
            SessionHandler.GetSessionHandler().SetAttribute("Layout", 
                PrimaryMonitorWorkspace.ToString(),
                "Monitor_1", true);

            SessionHandler.GetSessionHandler().SetAttribute("Layout",
                SecondaryMonitorWorkspace.ToString(),
                "Monitor_2", true);

            SessionHandler.GetSessionHandler().SetAttribute("RecordFolderPath",
                RecordFolder, true);

            SessionHandler.GetSessionHandler().SetAttribute("GrabFolderPath",
                GrabFolder, true);

            SessionHandler.GetSessionHandler().SetAttribute("CanShareRecFolders",
                CanShareRecFolders.ToString(), true);
        }

    } // end class
} // end namespace
