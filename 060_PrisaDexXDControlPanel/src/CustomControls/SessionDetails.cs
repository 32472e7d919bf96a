/*
 * Holds the metadata of one session file and can rewrite that file's hardware connection counts.
 * UpdateIOCounts reads the XML at FullPath and sets the in and out count attributes on the
 * hw_connection_counts element for one or two card entries. It writes the whole tree to a ".temp"
 * sibling and swaps that over the original with File.Replace. Only after that swap succeeds does
 * SDICardConfigs point at the new list.
 */
using Components.UI.Config;
using Components.UI.VideoControls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace PrisaDex.XDControlPanel.CustomControls {
    public class SessionDetails {

        /// <summary>
        /// Backing field kept separate from the init-only property so UpdateIOCounts can replace
        /// the list after construction.
        /// </summary>
        private List<SDIConfigEntry> m_SDICardConfigs = null;

        public string Name { get; internal set; }
        public string FullPath { get; internal set; }
        public string Location { get; init; }
        public string CreationDate { get; init; }
        public VideoFormat VideoFormat { get; init; }
        public List<SDIConfigEntry> SDICardConfigs {
            get {
                return m_SDICardConfigs;
            }
            init {
                m_SDICardConfigs = value;
            }
        }

        public SessionDetails() {

        }

        /// <summary>
        /// Entry 0 fills the "a" attributes and entry 1 the "b" attributes; an empty list or one
        /// with more than two entries returns without touching the file.
        /// </summary>
        public void UpdateIOCounts(List<SDIConfigEntry> countsList) {
            if (countsList.Count > 2 || countsList.Count == 0) {
                return;
            }

            StreamReader fileReader = null;
            XElement xmlSession = null;

            try {
                fileReader = new StreamReader(FullPath);

                if (fileReader == null) {
                    return;
                }

                xmlSession = XElement.Parse(fileReader.ReadToEnd());

                if (xmlSession != null) {
                    XElement xmlConnectionCounts = xmlSession.Element("hw_connection_counts");

                    if (xmlConnectionCounts == null) {
                        // A new element is only attached to the session at the end, after its
                        // attributes are set.
                        xmlConnectionCounts = new XElement("hw_connection_counts");
                    }

                    xmlConnectionCounts.SetAttributeValue("no_mv_ain", countsList[0].InCount);
                    xmlConnectionCounts.SetAttributeValue("no_mv_aout", countsList[0].OutCount);

                    // With a single entry, any existing "b" attributes keep their old values.
                    if (countsList.Count == 2) {
                        xmlConnectionCounts.SetAttributeValue("no_mv_bin", countsList[1].InCount);
                        xmlConnectionCounts.SetAttributeValue("no_mv_bout", countsList[1].OutCount);
                    }

                    if (!xmlSession.HasElement("hw_connection_counts")) {
                        xmlSession.Add(xmlConnectionCounts);
                    }
                }
            } catch (Exception e) {
                ExceptionLogger.LogException(e);
                // Nulling the tree skips the save step below, so a read or parse failure leaves
                // the file on disk unchanged.
                xmlSession = null;
            } finally {
                if (fileReader != null) {
                    fileReader.Close();
                }
            }

            //no great errors so far, lets try to save it
            if (xmlSession != null) {
                try {
                    StreamWriter fileWriter = new StreamWriter(FullPath + ".temp");

                    if (fileWriter != null) {
                        fileWriter.Write(xmlSession.ToString());
                        fileWriter.Close();

                        // Writing to a side file first means the original is swapped only once the
                        // new content is fully written; File.Replace requires FullPath to exist
                        // already, and the null backup name keeps no copy of the old file.
                        File.Replace(FullPath + ".temp", FullPath, null);

                        // The in-memory list changes only after the replace succeeds, so it keeps
                        // matching what is on disk.
                        m_SDICardConfigs = countsList;
                    }
                } catch (Exception e) {
                    ExceptionLogger.LogException(e);
                }
            }
        }
    }
}
