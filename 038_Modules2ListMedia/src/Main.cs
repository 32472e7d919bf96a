using FrameWork.Communication3.CLR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Components.UI.Config;
using System.IO;
using System.Threading;

namespace Modules2.ListMedia
{
    /// <summary>
    /// Entry point for the module: reads the launch XML, starts the server under the named command
    /// input, then blocks until an exit message arrives.
    /// </summary>
    public class Main
    {
        [STAThread]
        public static void zennonia_launch(String param)
        {
            String li_xml_name = null;
            // The launch parameter must be well-formed XML; a parse failure throws before any
            // server exists.
            XElement xml_input = XElement.Parse(param);

            var input = xml_input.Elements();
            foreach (XElement child in input)
            {
                if (child.Name == "input")
                {
                    // Every "input" child must carry a "type" attribute, otherwise Value throws on
                    // null and the launch fails.
                    String paramType = child.Attribute("type").Value;

                    if (!String.IsNullOrEmpty(paramType) && paramType == "command")
                    {
                        // If several command inputs are present the last one wins; if none is
                        // present the server is created with a null name.
                        li_xml_name = child.Attribute("name").Value;
                    }
                }
            }

            Module mod = new Module(li_xml_name);
            mod.wait_for_exit_signal();
        }
    }

    // The name is used to create the server name.
    //  change name or add another server for the unique function of this module.
    public class Module: CommunicationsServerInterface
    {
        const String UI_SENDPOINT = "HttpServer:command";
        Server m_svr = null;
        // an event to signal that the main must exit!
        AutoResetEvent m_event_exit = null;
        /// <summary>
        /// The catalog root lives for the whole module; each config message empties it before the
        /// scan, so every message sends only what that scan found.
        /// </summary>
        XElement m_xlRoot = new XElement("directories");

        public Module(String my_xml_svr_name) 
        {
            m_event_exit = new AutoResetEvent(false);

            // Do not Timeout setting make sense for this Module as it is
            //  waiting for an external event.
            // new instance of the server to perform local action.
            m_svr = new Server(my_xml_svr_name, this); 
        }

        public override void ProcessXml(Xml p_msg)
        {
            XElement elt = XElement.Parse(p_msg.GetDataString());

            if (elt.Name == "exit")
            {
                // Signal the Module to exit!
                m_event_exit.Set();
                return;
            }
            if(elt.Name == "config") { ProcessConfigXML(elt); } 
        }

        public void wait_for_exit_signal()
        {
            // Wait until it is time to be done..
            m_event_exit.WaitOne();
        }
        /// <summary>
        /// Strips the drive root so the remainder can be re-rooted on every drive. For example
        /// "C:\Media\Clips" becomes "Media\Clips", and "%AppDir%\Clips" becomes "Clips".
        /// </summary>
        private string PathOnly(string fqfn)
        {
            string path = fqfn;
            if (fqfn.Contains("%AppDir%\\"))
            {
                path = fqfn.Replace("%AppDir%\\", "");
                return path;
            }
            // A relative path has an empty root, and Replace throws on an empty search string;
            // that exception lands in the caller's empty catch, so the entry is dropped.
            return fqfn.Replace(Path.GetPathRoot(fqfn), "");
        }
        private void ProcessConfigXML(XElement tree)
        {
            XElement dirs = tree.Element("directories");
            if (dirs == null) return;
            // get the file name / path from the xml.
            string session_name = tree.Attribute("session_name").Value;
            // Get the directories to be listed!
            // Each dir will be tagged with it's type so when catalog
            //  applies it's extensions it is not scanned for different
            //  media destinations|sources.
            Dictionary<String, String> m_directoriesHash = new Dictionary<string, string>();
            // Each tag is looked up on its own so that a missing dir, tag or path skips only that
            // media type. First throws when the tag is absent, and the empty catch swallows it.
            try
            {
                m_directoriesHash.Add("clips", PathOnly(dirs.Descendants("dir").
                    First(node => node.Attribute("tag").Value == "clips").
                    Attribute("path").Value));
            }
            catch (Exception) { }
            try
            {
                m_directoriesHash.Add("stills", PathOnly(dirs.Descendants("dir").
                    First(node => node.Attribute("tag").Value == "stills").
                    Attribute("path").Value));
            }
            catch (Exception) { }
            try
            {
                m_directoriesHash.Add("audio", PathOnly(dirs.Descendants("dir").
                    First(node => node.Attribute("tag").Value == "audio").
                    Attribute("path").Value));
            }
            catch (Exception) { }
            try
            {
                m_directoriesHash.Add("sessions", PathOnly(dirs.Descendants("dir").
                    First(node => node.Attribute("tag").Value == "sessions").
                    Attribute("path").Value));
            }
            catch (Exception) { }

            //2) Create the extensions hash
            Dictionary<String, List<String>> m_extListsHash = new Dictionary<string, List<String>>();
            m_extListsHash.Add("clips", new List<String> { ".mpg", ".mpeg", ".mp4", ".wmv", ".avi" });
            m_extListsHash.Add("stills", new List<String> { ".bmp", ".jpg", ".jpeg", ".png", ".tiff", ".gif" });
            m_extListsHash.Add("audio", new List<String> { ".mp3", ".wma", ".wav", ".ogg" });

            // 3) Try all the drives - some may be on the network and can be unplugged.
            m_xlRoot.RemoveAll();
            DriveInfo[] Drives = System.IO.DriveInfo.GetDrives();
            try
            {
                foreach (DriveInfo DInfo in Drives)
                {
                    if (DInfo.IsReady)
                    {
                        // The same relative folder is tried on every ready drive, so matching
                        // folders on several drives all end up in one catalog.
                        if (m_directoriesHash.ContainsKey("clips")) TraversePath(m_xlRoot, "video", m_extListsHash["clips"], DInfo.RootDirectory + m_directoriesHash["clips"]);
                        if (m_directoriesHash.ContainsKey("stills")) TraversePath(m_xlRoot, "still", m_extListsHash["stills"], DInfo.RootDirectory + m_directoriesHash["stills"]);
                        if (m_directoriesHash.ContainsKey("audio")) TraversePath(m_xlRoot, "audio", m_extListsHash["audio"], DInfo.RootDirectory + m_directoriesHash["audio"]);
                        if (m_directoriesHash.ContainsKey("sessions"))
                        {
                            string root;
                            // Session folders are expected under a 3PLAY folder at the drive root,
                            // so it is prefixed unless the configured path already contains it.
                            if (m_directoriesHash["sessions"].Contains("3PLAY\\"))
                            {
                                root = DInfo.RootDirectory + m_directoriesHash["sessions"];
                            }
                            else 
                            {
                                root = DInfo.RootDirectory + @"3PLAY\" + m_directoriesHash["sessions"];
                            }
                            // Any failure while listing sessions on one drive ends the listing
                            // of that drive alone; the other drives are still catalogued and sent.
                            try
                            {
                                // An exception occurs if a directory or a file cannot be found in a drive
                                String[] directories = System.IO.Directory.GetDirectories(root);
                                foreach (String d in directories)
                                {
                                    // Only direct subfolders holding exactly one show_data.xml are
                                    // treated as sessions.
                                    string[] sid_xml = System.IO.Directory.GetFiles(d, "show_data.xml");
                                    if (sid_xml.Length == 1)
                                    {
                                        // This directory contains a Show Data.
                                        // Find it and load it.
                                        // Reads the path from the sid_xml and not requires SIDPath attribut,
                                        //  so the Show File can be null!
                                        Config2.Show showData = Config2.Show.Load(root, System.IO.Path.GetFileName(d));
                                        if(showData != null)
                                        {
                                            Session session = new Session(showData);
                                            session.CatalogAllCliplists();
                                            m_xlRoot.Add(
                                                XElement.Parse(session.ToString())
                                                );
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                //Any IOException
                                // IOException	The exception occurred when trying to recreate a cache or index file on disk.
                                // IO.DirectoryNotFoundException	A part of a file or directory cannot be found.
                                // IO.DriveNotFoundException	The drive is not ready or does not exist.
                                // IO.FileNotFoundException	The file cannot be found.
                                // IO.PathTooLongException	The specified path, file name, or both exceed the system-defined maximum length. For example, for Windows-based platforms, paths must be less than 248 characters, and file names must be less than 260 characters.
                            }
                        }
                    }
                }
                // Runs only after every drive has been scanned without an escaping exception.
                Send(m_xlRoot.ToString(), UI_SENDPOINT);
            }
            catch (Exception) { /* somewhere the unplugged network path is not caught and it throws an exception */ }
        }

        // Recursive path traversal: starting at "PATH" create an xml list with valid media files.
        private void TraversePath(XElement xl, string node_type, List<String> lExt, string path)
        {
            // Any IO failure silently ends the scan of this folder and its subtree, but files
            // already added stay in the catalog.
            try
            {
                foreach (String e in lExt)
                {
                    // Append each media type in search string.
                    String[] files = System.IO.Directory.GetFiles(path, "*" + e);
                    if (files.Length > 0)
                    {
                        foreach (String f in files)
                        {
                            System.IO.FileInfo fLI = new System.IO.FileInfo(f);
                            // Every file gets the same placeholder id "x".
                            XElement fXL = new XElement(node_type, new XAttribute("id", "x"), new XAttribute("path", fLI.FullName), new XAttribute("creationd_date", fLI.CreationTimeUtc));
                            xl.Add(fXL);
                        }
                    }
                }
                // Now traverse all subdirectories
                String[] dirs = System.IO.Directory.GetDirectories(path);
                foreach (String dir in dirs) TraversePath(xl, node_type, lExt, dir);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Sends nothing when the data or the endpoint is empty.
        /// </summary>
        public static void Send(String xmlData, String endPoint)
        {
            if (String.IsNullOrEmpty(endPoint))
            {
                return;
            }
            if (String.IsNullOrEmpty(xmlData))
            {
                return;
            }
            using (Xml xml = new Xml(xmlData))
            {
                xml.Send(endPoint);
            }
        }
    }
}
