/*
 * Publishes the main model's playlists to registered remote clients as XML, listing each clip
 * whose file can be expressed as a UNC path through this host's shares. Clients join and leave
 * through XML messages handled by ProcessXml, while change events on the playlist collection, on
 * each playlist and on each item call SendUNCPlaylists, which rebuilds the whole playlists
 * document and queues it. A background thread started in the constructor waits on two manual-reset
 * events, takes queued documents and sends them to each client, dropping clients whose sends keep
 * failing. The exit handler signals that thread to stop and detaches from the model's events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FrameWork.Communication3.CLR;
using System.Threading;
using System.Xml.Linq;
using Components.UI.Config;
using Framework.UI.Localization;
using Components.UI.Controls;

namespace Modules2.Replay.WPF
{
    public class UNCPlaylistServer : CommunicationsServerInterface
    {
        private MainModel m_main_model = null;

        /// <summary>
        /// Registered clients by name; guarded by m_playlistClientsLockObject in AddList,
        /// RemoveList and SendTo3PClients.
        /// </summary>
        List<ThreePlayClient> m_playlistClients = new List<ThreePlayClient>();
        Object m_playlistClientsLockObject = new Object();
        Server m_xml_server = null;
        /// <summary>
        /// Paths already reported as unavailable in the previous build; replaced wholesale at the
        /// end of each SendUNCPlaylists pass.
        /// </summary>
        List <string> m_warned_files = new System.Collections.Generic.List<string>();

        /// <summary>
        /// One event per PlaylistEventTypes value before NumberOfPlaylistEvents, indexed by that
        /// value, so WaitAny's returned index identifies the event type.
        /// </summary>
        private ManualResetEvent[] m_PlaylistEvents = new ManualResetEvent[(int)PlaylistEventTypes.NumberOfPlaylistEvents];

        private object m_lockPlaylistUpdateOueue = new object();

        /// <summary>
        /// Complete playlists documents waiting for the background thread; guarded by
        /// m_lockPlaylistUpdateOueue.
        /// </summary>
        private Queue<string> m_playlistUpdateQueue = new Queue<string>();

        public UNCPlaylistServer(string input_response, MainModel main_model) 
        {
            m_main_model = main_model;
            if (m_main_model != null && m_main_model.Playlists != null)
            {
                // Only the top-level collection is watched here; each playlist and item is
                // subscribed when it is added to its collection.
                m_main_model.Playlists.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnRootCollectionChanged);
            }

            // On application exit the background thread is signalled to stop and model events are
            // detached.
            SessionHandler.GetSessionHandler().SaveForExit += new EventHandler(OnUNCPlaylistServerSaveForExit);
            m_xml_server = new Server(input_response, this, false);
            // Events start unsignalled so the thread blocks until a document is queued or exit is
            // requested.
            for (int i = 0; i < (int)PlaylistEventTypes.NumberOfPlaylistEvents; ++i)
            {
                m_PlaylistEvents[i] = new ManualResetEvent(false);
            }
            // start playlist update thread proc
            Thread playlist_thread = new Thread(PlaylistUpdateThreadProc)
            {
                Name = "UI.3P_UNCPlaylistServer",
                Priority = ThreadPriority.Normal,
                IsBackground = true
            };
            // A background thread does not keep the process alive if the exit signal is never
            // handled.
            playlist_thread.Start();            
        }

        void OnUNCPlaylistServerSaveForExit(object sender, EventArgs e)
        {
            m_PlaylistEvents[(int)PlaylistEventTypes.ThreadExit].Set();
            UnsubscribeFromPlaylists();
        }

        /// <summary>
        /// Attaches to added playlists, detaches from removed ones, then republishes for any kind
        /// of collection change.
        /// </summary>
        public void OnRootCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (object item in e.NewItems)
                {
                    PlaylistModel tempitem = item as PlaylistModel;
                    if (tempitem != null)
                    {
                        tempitem.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnPlaylistCollectionChanged);
                        tempitem.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPlaylistPropertyChanged);                        
                    }
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (object item in e.OldItems)
                {
                    PlaylistModel tempitem = item as PlaylistModel;
                    if (tempitem != null)
                    {
                        tempitem.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnPlaylistCollectionChanged);
                        tempitem.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnPlaylistPropertyChanged);                        
                    }
                }
            }
            
            SendUNCPlaylists();
        }

        /// <summary>
        /// Same pattern one level down: items gain or lose the property and keyframe handlers, and
        /// the playlists are republished.
        /// </summary>
        public void OnPlaylistCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (object item in e.NewItems)
                {
                    PlayListItem tempitem = item as PlayListItem;
                    if (tempitem != null)
                    {
                        tempitem.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPlaylistPropertyChanged);
                        tempitem.KeyFrameChangedEvent += new System.EventHandler(OnPlaylistItemKeyFrameChangedEvent);
                    }
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (object item in e.OldItems)
                {
                    PlayListItem tempitem = item as PlayListItem;
                    if (tempitem != null)
                    {
                        tempitem.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnPlaylistPropertyChanged);
                        tempitem.KeyFrameChangedEvent -= new System.EventHandler(OnPlaylistItemKeyFrameChangedEvent);
                    }
                }
            }                                 

            SendUNCPlaylists();
        }

        void OnPlaylistItemKeyFrameChangedEvent(object sender, EventArgs e)
        {
            SendUNCPlaylists();
        }

        public void OnPlaylistPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // "State" changes are ignored to avoid rebuilding and resending all playlists on each
            // of them; any other property change republishes.
            if (e.PropertyName == "State") // this is a highly repeated nonUser property
            {
                return;
            }
            
            SendUNCPlaylists();
        }

        /// <summary>
        /// Detaches the root collection handler, each playlist's collection handler and each item's
        /// property and keyframe handlers.
        /// </summary>
        public void UnsubscribeFromPlaylists()
        {
            if (m_main_model != null &&
                m_main_model.Playlists != null)
            {
                m_main_model.Playlists.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnRootCollectionChanged);

                foreach (PlaylistModel playlistModel in m_main_model.Playlists)
                {
                    playlistModel.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnPlaylistCollectionChanged);

                    foreach (PlayListItem pliModel in playlistModel)
                    {
                        pliModel.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.OnPlaylistPropertyChanged);
                        pliModel.KeyFrameChangedEvent -= new System.EventHandler(this.OnPlaylistItemKeyFrameChangedEvent);
                    }
                }
            }
        }

        /// <summary>
        /// Registers a client from the "name" attribute, ignoring messages without it and names
        /// already registered, and publishes at once so a new client gets the current playlists.
        /// </summary>
        private void AddList(XElement xml)
        {
            bool found = false;
            if (xml.Attribute("name") != null) 
            {
                string name = xml.Attribute("name").Value;

                lock (m_playlistClientsLockObject)
                {
                    foreach (ThreePlayClient client in m_playlistClients)
                    {
                        if (client.Name == name)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (found == false)
                    {
                        m_playlistClients.Add(new ThreePlayClient(name));
                        SendUNCPlaylists();
                    }
                }
            }
        }

        private void RemoveList(XElement xml)
        {
            if (xml.Attribute("name") != null)
            {
                string removeName = xml.Attribute("name").Value;
                lock (m_playlistClientsLockObject)
                {
                    // The matches are copied with ToList before removal so the list is not
                    // modified while it is being enumerated; every client with that name is
                    // removed.
                    foreach (ThreePlayClient client in m_playlistClients.Where(client => removeName == client.Name).ToList())
                    {
                        m_playlistClients.Remove(client);
                    }
                }
            }
        }

        /// <summary>
        /// Only the root element name is examined; messages with other names are ignored.
        /// </summary>
        public override void ProcessXml(Xml p_msg)
        {
            XElement xml = XElement.Parse(p_msg.GetDataString());
            if (xml != null)
            {
                if (xml.Name == "new_3playlist_client")
                {
                    AddList(xml);
                }
                if (xml.Name == "remove_3playlist_client")
                {
                    RemoveList(xml);
                }
            }
        }

        /// <summary>
        /// Reports a path that Path methods rejected, once per directory and file pair: the pair is
        /// checked against the previous pass's list and recorded in the list passed in, which
        /// becomes that list for the next pass.
        /// </summary>
        private void CatchInvalidCharacters(ArgumentException message, string directory, string recorded_path, List<string> warned_files)
        {
            char[] invalidPathChars = Path.GetInvalidPathChars();
            char[] invalidFileChars = Path.GetInvalidFileNameChars();
            string tracemessage = "UNCPlaylistServer/PlaylistItem: " + message.Message;
            tracemessage += string.Format("{0}\\{1}", directory, recorded_path) + Environment.NewLine;
            if (directory != null && recorded_path != null)
            {
                if (!m_warned_files.Contains(directory + recorded_path, StringComparer.OrdinalIgnoreCase))
                {
                    Trace.WriteLine(tracemessage);
                    NotificationSystem.Instance.AddMessage(tracemessage, Components.UI.Config.PriorityLevel.P400, false, false);
                    warned_files.Add(directory + recorded_path);
                }
            }
        }

        /// <summary>
        /// Rebuilds the full playlists document from the model and queues it; nothing is queued
        /// when there are no playlists, no clients, or no playlist with a publishable clip. Any
        /// exception is reported as a notification instead of being thrown.
        /// </summary>
        private void SendUNCPlaylists()
        {
            try
            {
                if (m_main_model.Playlists == null ||
                    m_main_model.Playlists.Count == 0 ||
                    m_playlistClients.Count == 0)
                {
                    return;
                }

                // Two share maps from share name to local root; recording shares are searched
                // first.
                Dictionary<string, string> recorderDriveShares = App.GetRecordingShares;
                Dictionary<string, string> recorderShares = App.GetShares;

                string thisHost = Dns.GetHostName();

                XElement playlistsxml = null;
                List<string> missing_files = new List<string>();

                for (int i = 0; i < m_main_model.Playlists.Count; i++)
                {
                    PlaylistModel pm = m_main_model.Playlists[i];
                    if (pm != null)
                    {
                        XElement playlist = new XElement("playlist");
                        string playlistname = pm.Name;
                        // Unnamed playlists and ones still called "PLAYLIST" are named by their
                        // index, e.g. the third playlist becomes "Playlist 2".
                        if (string.IsNullOrEmpty(pm.Name) ||
                            pm.Name == "PLAYLIST")
                        {
                            playlistname = string.Format("Playlist {0}", i);
                            playlist.SetAttributeValue("name", playlistname);
                        }
                        else
                            playlist.SetAttributeValue("name", pm.Name);

                        foreach (PlayListItem pli in pm)
                        {
                            if (pli == null)
                                continue;

                            XElement newclip = new XElement("clip");
                            newclip.SetAttributeValue("id", pli.ID);
                            newclip.SetAttributeValue("name", pli.Name);
                            newclip.SetAttributeValue("frame_rate", pli.FrameRate);

                            string p = pli.FilePath;
                            // Native items have their file path rebuilt from the recording
                            // location of their input and track instead of using FilePath.
                            if (pli.IsNative)
                            {
                                int inputNo = pli.RecordedDesc.m_input_no;
                                bool isTempFolder = false;
                                string directory = m_main_model.GetRecordPath(inputNo, out isTempFolder);
                                if (string.IsNullOrEmpty(directory))
                                {
                                    continue;
                                }
                                // A temporary-folder path is itself a format string filled with
                                // the track number.
                                if (isTempFolder)
                                {
                                    p = string.Format(directory, pli.RecordedDesc.m_track_no);
                                }
                                else
                                {
                                    // The input number is written one-based: input 0, track 3
                                    // fills the format with 1 and 3.
                                    string recorded_path = string.Format(m_main_model.theShow.RecordedFilenameFormat, inputNo + 1, pli.RecordedDesc.m_track_no);
                                    try
                                    {
                                        p = Path.Combine(directory, recorded_path);
                                    }
                                    catch (ArgumentException invalids)
                                    {
                                        CatchInvalidCharacters(invalids, directory, recorded_path, missing_files);
                                        continue;
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(p))
                            {
                                string UNCPath = string.Empty;
                                Uri tryUri;
                                // A path that is already UNC is used unchanged; anything else is
                                // made absolute and mapped through a share.
                                if (Uri.TryCreate(p, UriKind.Absolute, out tryUri) && tryUri.IsUnc)
                                {
                                    UNCPath = p;
                                }
                                else
                                {                                   
                                    try
                                    {
                                        // GetFullPath resolves relative paths against the current
                                        // directory, so the share prefix test works on an absolute
                                        // path.
                                        p = Path.GetFullPath(p);
                                    }
                                    catch(ArgumentException invalids)
                                    {
                                        CatchInvalidCharacters(invalids, string.Empty, p, missing_files);
                                        continue;
                                    }

                                    string path = string.Empty;
                                    string strshare = string.Empty;
                                    // Recording shares take priority over general shares. The
                                    // first share whose local path is a case-insensitive prefix
                                    // ending at a folder boundary wins, so overlapping shares
                                    // depend on dictionary order.
                                    foreach(KeyValuePair<string, string> kvp in recorderDriveShares)
                                    {
                                        if (IsUnderShareRoot(p, kvp.Value))
                                        {
                                            path = kvp.Value;
                                            strshare = string.Format("\\\\{0}\\{1}\\", thisHost, kvp.Key);
                                            break;
                                        }
                                    }
                                    // General shares are tried only when no recording share
                                    // matched.
                                    if (string.IsNullOrEmpty(path))
                                    {
                                        foreach (KeyValuePair<string, string> kvp in recorderShares)
                                        {
                                            if (IsUnderShareRoot(p, kvp.Value))
                                            {
                                                path = kvp.Value;
                                                strshare = string.Format("\\\\{0}\\{1}\\", thisHost, kvp.Key);
                                                break;
                                            }
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(path))
                                    {
                                        // The share string always ends in a backslash, so the
                                        // separator after the local root is skipped unless the
                                        // root already ends in one. For example, p
                                        // "D:\rec\a.mov" under share "rec"="D:\rec" on host H
                                        // gives "\\H\rec\a.mov".
                                        string fileannotation = p.Substring(path.Length + ((path.EndsWith("\\") || path.EndsWith("/")) ? 0 : 1));
                                        UNCPath = strshare + fileannotation;                                        
                                    }
                                }

                                // Only clips with a UNC path are written; the rest are reported as
                                // unavailable.
                                if (!string.IsNullOrEmpty(UNCPath))
                                {
                                    newclip.SetAttributeValue("path", UNCPath);
                                    newclip.SetAttributeValue("start_time", pli.StartTimecode);
                                    newclip.SetAttributeValue("end_time", pli.EndTimecode);
                                    newclip.SetAttributeValue("in_time", pli.InTimecode);
                                    newclip.SetAttributeValue("out_time", pli.OutTimecode);
                                    newclip.SetAttributeValue("speed", pli.Speed);
                                    // Only enabled keyframes are written, each as a child element
                                    // of the clip.
                                    if (pli.HasKeyframes)
                                    {
                                        pli.GetKeyframes().Where(kf => kf.IsEnabled).ForEach(kf =>
                                        {
                                            XElement keyframe = new XElement("keyframe");
                                            keyframe.SetAttributeValue("pan", kf.Pan);
                                            keyframe.SetAttributeValue("zoom", kf.Zoom);
                                            keyframe.SetAttributeValue("tilt", kf.Tilt);
                                            keyframe.SetAttributeValue("timecode", kf.Timecode);
                                            keyframe.SetAttributeValue("time", kf.RealTimecode);
                                            newclip.Add(keyframe);
                                        });
                                    }
                                    playlist.Add(newclip);
                                }
                                else
                                {
                                    // The key combines playlist index and path, so the same file
                                    // in two playlists is reported separately.
                                    string missingkey = i.ToString() + p;
                                    if (!m_warned_files.Contains(missingkey, StringComparer.OrdinalIgnoreCase))
                                    {
                                        string message = string.Format("{0} {1}\\{2}\r\n{3}", LocalizedString.GetStringResource("PlaylistSharing_UncPathNotAvailable"), playlistname, pli.Name, p);
                                        NotificationSystem.Instance.AddMessage(message, Components.UI.Config.PriorityLevel.P400, false, false);
                                    }
                                    // The key is kept even when no message was shown, so the next
                                    // pass still sees it as already reported; once the path
                                    // resolves it drops out and a later failure reports again.
                                    missing_files.Add(missingkey);
                                }
                            }
                        }
                        // Playlists with no publishable clips are left out, and the root element
                        // is created only when the first one is kept.
                        if (playlist.HasElements)
                        {
                            if (playlistsxml == null)
                                playlistsxml = new XElement("playlists");
                            playlistsxml.Add(playlist);
                        }
                    }
                }

                m_warned_files = missing_files;

                if (playlistsxml != null)
                {
                    AddToPlaylistUpdateQueue(playlistsxml.ToString());                    
                }
            }
            catch(Exception e)
            {
                NotificationSystem.Instance.AddMessage("Playlist Server exception while SendUNCPlaylists " + e.Message, Components.UI.Config.PriorityLevel.P500, false, false);
            }
        }
        
        /// <summary>
        /// True when p lies at or under root, compared without case and only at a folder boundary.
        /// For example, root "D:\rec" accepts "D:\rec" and "D:\rec\a.mov" but rejects
        /// "D:\recording\a.mov" because p[6] is 'o'.
        /// </summary>
        private static bool IsUnderShareRoot(string p, string root)
        {
            if (!p.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                return false;
            if (p.Length == root.Length || root.EndsWith("\\") || root.EndsWith("/"))
                return true;
            return p[root.Length] == '\\' || p[root.Length] == '/';
        }

        /// <summary>
        /// Empty documents are ignored; enqueueing and setting the event happen under one lock so
        /// the thread cannot reset the event between them.
        /// </summary>
        void AddToPlaylistUpdateQueue(string playlist_xml)
        {
            if (string.IsNullOrEmpty(playlist_xml))
                return;

            lock(m_lockPlaylistUpdateOueue)
            {
              m_playlistUpdateQueue.Enqueue(playlist_xml);
              m_PlaylistEvents[(int)PlaylistEventTypes.PlaylistUpdated].Set();
            }
        }

        /// <summary>
        /// Runs until WaitAny returns the ThreadExit index. Each wake sends at most one document;
        /// the update event stays set while the queue is non-empty, so the loop keeps waking until
        /// it drains.
        /// </summary>
        void PlaylistUpdateThreadProc()
        {
            while (WaitHandle.WaitAny(m_PlaylistEvents) == (int)PlaylistEventTypes.PlaylistUpdated)
            {
                // With no clients registered, nothing is dequeued and queued documents stay in the
                // queue.
                if (m_playlistUpdateQueue.Count > 0 && m_playlistClients.Count > 0)
                {
                    string msg;
                    lock (m_lockPlaylistUpdateOueue)
                    {
                        msg = m_playlistUpdateQueue.Dequeue();
                        if (m_playlistUpdateQueue.Count == 0)
                        {
                            // Reset only once the queue is empty, under the same lock used by
                            // AddToPlaylistUpdateQueue.
                            m_PlaylistEvents[(int)PlaylistEventTypes.PlaylistUpdated].Reset();
                        }
                    }
                    SendTo3PClients(msg);
                }
            }
        }

        /// <summary>
        /// Sends one document to each registered client by name. A failed send increments the
        /// client's failure count and a successful one sets it to zero; a count above one removes
        /// the client, so two failures in a row drop it while fail, succeed, fail keeps it.
        /// </summary>
        void SendTo3PClients(string msg)
        {
            if (string.IsNullOrEmpty(msg))
                return;

            using (Xml xml = new Xml(msg))
            {
                string message = xml.GetDataString();
                List<ThreePlayClient> failed_clients = new List<ThreePlayClient>();

                lock (m_playlistClientsLockObject)
                {
                    foreach (ThreePlayClient client in m_playlistClients)
                    {
                        if (!xml.Send(client.Name))
                        {
                            client.NumFailures++;
                        }
                        else
                            client.NumFailures = 0;

                        if (client.NumFailures > 1)
                        {
                            failed_clients.Add(client);
                        }
                    }

                    // Removal happens after the loop because the list cannot change while it is
                    // being enumerated.
                    foreach (ThreePlayClient fail in failed_clients)
                    {
                        m_playlistClients.Remove(fail);
                    }
                }
            }      
        }

        /// <summary>
        /// Values double as indexes into m_PlaylistEvents; NumberOfPlaylistEvents is the array
        /// length, not an event.
        /// </summary>
        enum PlaylistEventTypes
        {
            PlaylistUpdated = 0,
            ThreadExit,
            NumberOfPlaylistEvents
        }
    }    
}
