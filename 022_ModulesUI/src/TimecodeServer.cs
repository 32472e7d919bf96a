/*
 * Collects timecode and playlist updates from the DDRs and passes them on to registered clients,
 * to web pages and to the scheduler. Producer threads only enqueue, under per-queue locks. A
 * background worker runs one cycle roughly every 100 ms. Each cycle drains the playlist queue to
 * playlist clients, then folds queued timecodes into per-DDR XML and shared timer entries. It then
 * builds a batch of scheduler triggers, including time-of-day, fixed-interval and
 * randomised-interval triggers. Clients register and unregister by name through ProcessXml. The
 * worker loop stops once the session's exit event sets m_Exiting.
 */
namespace Modules.UI {
    using System;
    using System.Xml.Linq;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Timers;
    using FrameWork.Communication3.CLR;
    using Components.UI.DDR;
    using Components.UI.DDR.Interfaces;
    using Framework.UI;
    using Framework.UI.Video.WebServer;
    using Framework.UI.Video;
    using Components.UI.Config;
    using FrameWork.Communication4.CLR;
    using FrameWork.Data;
    using FrameWork.Data.WebServer.TimeCode;
    using FrameWork.Data.WebServer;
    using FrameWork.Win32Utilities;
    using Google.ProtocolBuffers;
    using Components.UI.Services.Interfaces.Services;
    using TimeCode = FrameWork.Data.WebServer.TimeCode;

    //This class receives client registrations via a FrameWork.Communication3.CLR.Server object,
    //collects timecode and playlist updates from the DDRs, puts them in XML format, and sends them
    //to the registered clients, the web pages and the scheduler.

    public class TimecodeServer : CommunicationsServerInterface, IDdrTimecodeServer, ITimecodeServer {
        public const int MAX_UPDATES_PER_SECOND = 10;

        /// <summary>
        /// Periods in seconds, from 1 s up to 7200 s. Each entry drives one fixed "interval"
        /// trigger and one "random_interval" trigger, and both report this value as their trigger
        /// value.
        /// </summary>
        public int[] INTERVALS = {1, 5, 10, 30, 60, 300, 900, 1800, 3600, 7200};
        /// <summary>
        /// Random intervals are drawn uniformly within plus or minus this fraction of the base
        /// period. For example, 10 s with 0.4 gives a value in [6, 14).
        /// </summary>
        public double RAND_FACTOR = 0.4;

        /// <summary>
        /// Constructed with this instance as its handler and kept referenced for the lifetime of
        /// the object.
        /// </summary>
        private Server fc3Server;

        /// <summary>
        /// Filled by the public UpdateTimecode overload under locktimecodeUpdatesList and drained
        /// only by the worker thread.
        /// </summary>
        private Queue<DdrTcUpdate> timecodeUpdates = new Queue<DdrTcUpdate>();
        /// <summary>
        /// Playlist XML waiting to be sent to playlist clients, guarded by lockplaylistUpdatesList.
        /// Each element is sent once and then dequeued.
        /// </summary>
        private Queue<XElement> playlistUpdates = new Queue<XElement>();
        /// <summary>
        /// Latest playlist keyed by the name of its first child element. A newer update with the
        /// same first child replaces the old one. Used both to rebuild the "ddr_playlist" page and
        /// to resend to newly registered clients.
        /// </summary>
        private Dictionary<string, XElement> lastPlaylistUpdates = new Dictionary<string, XElement>();
        /// <summary>
        /// Latest timecode node per DDR name, written only on the worker thread. Entries are never
        /// removed, so a DDR that stops reporting keeps its last values in every later timecode
        /// message.
        /// </summary>
        private Dictionary<string, XElement> lastTimecodeUpdates = new Dictionary<string, XElement>();

        private object locktimecodeUpdatesList = new object();
        private object lockplaylistUpdatesList = new object();
        /// <summary>
        /// Guards both m_DdrTcClients and m_DdrPlaylistClients.
        /// </summary>
        private object lockClientsList = new object();

        /// <summary>
        /// Checked once per worker cycle, so the loop ends only after the cycle in progress,
        /// including its sleep, finishes.
        /// </summary>
        private bool m_Exiting;
        /// <summary>
        /// Each client's failure counter is reset by a successful send. A client is removed after
        /// two consecutive failed sends.
        /// </summary>
        private List<DdrTcClient> m_DdrTcClients = new List<DdrTcClient>();
        private List<DdrTcClient> m_DdrPlaylistClients = new List<DdrTcClient>();
        private System.Random m_RandomGen = new System.Random();
        /// <summary>
        /// Source of CurrentTS, FromStartTS and FromEndTS for the time-based scheduler triggers.
        /// </summary>
        private TimeClient m_TimeClient = new TimeClient();

        /// <summary>
        /// Next due time for each INTERVALS entry, on the CurrentTS timeline. The random array uses
        /// the same indices but re-randomised periods.
        /// </summary>
        private TimeSpan[] m_IntervalTriggerTimes;
        private TimeSpan[] m_RandomIntervalTriggerTimes;

        enum MessageType {
            Playlist,
            TimeCode
        };

        /// <summary>
        /// Rebuilt in each cycle that has queued timecodes. It is renamed from "timecode_update" to
        /// "timecode" after being sent to clients.
        /// </summary>
        private XElement currentTimecodeMessage;

        /// <summary>
        /// Receives the "ddr_playlist" and "ddr_timecode" page contents.
        /// </summary>
        private PageDictionary _pageDict;
        
        /// <summary>
        /// Shared timer state the worker fills with one entry per DDR and per timer code, keyed by
        /// a packed four-character id.
        /// </summary>
        private StateData<TimeCode.configuration.Builder> _timeCodeConfiguration = new StateData<TimeCode.configuration.Builder>("TimeCode.configuration", (IBuilderLite)TimeCode.configuration.CreateBuilder());

        /// <summary>
        /// The trigger arrays are filled before the worker starts, because the worker reads them on
        /// its first cycle.
        /// </summary>
        public TimecodeServer(string input_response, PageDictionary pageDict) {
            _pageDict = pageDict;

            m_IntervalTriggerTimes = new TimeSpan[INTERVALS.Count()];
            m_RandomIntervalTriggerTimes = new TimeSpan[INTERVALS.Count()];
            for (int i = 0; i < INTERVALS.Count(); ++i) {
                // Minimum ticks is negative. UpdateTimecode reads a negative first entry as "not
                // yet scheduled" and sets real due times once the clock reports a positive time.
                m_IntervalTriggerTimes[i] = TimeSpan.FromTicks(long.MinValue);
                m_RandomIntervalTriggerTimes[i] = TimeSpan.FromTicks(long.MinValue);
            }

            // The exit handler only sets m_Exiting, which ends the worker loop.
            SessionHandler.GetSessionHandler().SaveForExit += OnTCHDExit;

            fc3Server = new Server(input_response, this, true);
            Thread workerThread = new Thread(TimecodeThreadProc);
            workerThread.Name = "UI.DdrTimecodeServer";
            workerThread.Priority = ThreadPriority.Normal;
            // As a background thread it does not keep the process alive at shutdown.
            workerThread.IsBackground = true;
            workerThread.Start();
        }

        /// <summary>
        /// Only queues the update; all formatting and sending happen later on the worker thread.
        /// </summary>
        public void UpdateTimecode(DdrTcUpdate update) {
            lock (locktimecodeUpdatesList)
                timecodeUpdates.Enqueue(update);
        }

        /// <summary>
        /// A null argument is ignored. Any other update is queued for the playlist clients. It is
        /// also stored and published only when it has a child element. For example, an update whose
        /// first child is &lt;ddr1&gt; replaces the earlier "ddr1" entry while "ddr2" stays, so the
        /// page lists the children of both.
        /// </summary>
        public void UpdatePlaylistXml(System.Xml.Linq.XElement newListXml) {
            lock (lockplaylistUpdatesList) {
                if (newListXml != null) {
                    playlistUpdates.Enqueue(newListXml);

                    //store most recently updated playlist settings for push to web browsers
                    if (newListXml.Elements().Count() > 0 && newListXml.Elements().First().Name != null) {
                        lastPlaylistUpdates[newListXml.Elements().First().Name.ToString()] = newListXml;

                        // The combined page concatenates the children of every stored playlist
                        // under one "playlist" root, in the dictionary's enumeration order.
                        XElement allPlaylistsXml = new XElement("playlist");
                        foreach (KeyValuePair<string, XElement> lastPlaylist in lastPlaylistUpdates) {
                            allPlaylistsXml.Add(lastPlaylist.Value.Elements());
                        }
                        _pageDict.UpdatePage("ddr_playlist", allPlaylistsXml.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Re-queues every stored playlist, so the next worker cycle sends all of them again to
        /// every current playlist client, not only a new one.
        /// </summary>
        public void ResendPlaylistXml() {
            lock (lockplaylistUpdatesList) {
                foreach (XElement lastPlaylist in lastPlaylistUpdates.Values) {
                    playlistUpdates.Enqueue(lastPlaylist);
                }
            }
        }

        /// <summary>
        /// Parses the message body as XML, so a malformed body makes XElement.Parse throw before
        /// any branch runs. The root name selects the action. Messages without a "name" attribute
        /// are ignored, duplicate registrations are ignored, and a removal drops every client with
        /// that name.
        /// </summary>
        public override void ProcessXml(FrameWork.Communication3.CLR.Xml p_msg) {
            XElement xml = System.Xml.Linq.XElement.Parse(p_msg.GetDataString());

            if (xml.Name == "new_tc_client") {
                bool bClientFound = false;
                XAttribute nameAttribute = xml.Attribute("name");

                lock (lockClientsList)
                if (nameAttribute != null) {
                    foreach (DdrTcClient client in m_DdrTcClients) {
                        if (client.Name == nameAttribute.Value) {
                            bClientFound = true;
                            break;
                        }
                    }

                    if (!bClientFound) {
                        m_DdrTcClients.Add(new DdrTcClient(nameAttribute.Value));
                    }
                }
            }

            if (xml.Name == "remove_tc_client") {
                XAttribute nameAttribute = xml.Attribute("name");
                lock (lockClientsList)
                if (nameAttribute != null) {
                    // Copied first so that removing clients does not change the list being
                    // enumerated.
                    DdrTcClient[] removeItems = m_DdrTcClients.Where(client => nameAttribute.Value == client.Name).ToList().ToArray();
                    foreach (DdrTcClient client in removeItems) {
                        m_DdrTcClients.Remove(client);
                    }
                }
            }

            //for DDR playlist management
            if (xml.Name == "new_playlist_client") {
                bool bClientFound = false;
                XAttribute nameAttribute = xml.Attribute("name");

                // Taken in the same order as the worker, which sends playlists while holding the
                // playlist lock.
                lock (lockplaylistUpdatesList)
                lock (lockClientsList)
                if (nameAttribute != null) {
                    foreach (DdrTcClient client in m_DdrPlaylistClients) {
                        if (client.Name == nameAttribute.Value) {
                            bClientFound = true;
                            break;
                        }
                    }

                    if (!bClientFound) {
                        m_DdrPlaylistClients.Add(new DdrTcClient(nameAttribute.Value));
                        // ResendPlaylistXml takes lockplaylistUpdatesList again. C# locks are
                        // re-entrant for the owning thread, so this nested acquire does not block.
                        ResendPlaylistXml();
                    }
                }
            }

            if (xml.Name == "remove_playlist_client") {
                XAttribute nameAttribute = xml.Attribute("name");
                lock (lockClientsList)
                if (nameAttribute != null) {
                    DdrTcClient[] removeItems = m_DdrPlaylistClients.Where(client => nameAttribute.Value == client.Name).ToList().ToArray();
                    foreach (DdrTcClient client in removeItems) {
                        m_DdrPlaylistClients.Remove(client);
                    }
                }
            }
        }

        /// <summary>
        /// Each cycle runs through ExceptionLogger.PerformActionAndLogExceptions. The 100 ms pause
        /// sits at the end of UpdateTimecode, so pacing depends on a cycle reaching that line.
        /// </summary>
        private void TimecodeThreadProc() {
            while (!m_Exiting) {
                ExceptionLogger.PerformActionAndLogExceptions(UpdateTimecode);
            }
        }

        /// <summary>
        /// One worker cycle runs in this order: send queued playlists, coalesce and publish
        /// timecodes, add the time and interval triggers, send the batch to the scheduler if
        /// enabled, then sleep.
        /// </summary>
        private void UpdateTimecode() {
            XElement root_node = new XElement("trigger_batch");

            if (playlistUpdates.Count > 0) {
                lock (lockplaylistUpdatesList) {
                    // Drained in arrival order while holding the playlist lock, so producers
                    // calling UpdatePlaylistXml wait until every queued playlist has been sent.
                    while (playlistUpdates.Count > 0) {
                        SendToClients(playlistUpdates.Dequeue().ToString(), MessageType.Playlist);
                    }
                }
            }

            if (timecodeUpdates.Count > 0) {
                currentTimecodeMessage = new XElement("timecode_update");

                while (timecodeUpdates.Count > 0) {
                    DdrTcUpdate update;
                    bool skipThis = false;
                    lock (locktimecodeUpdatesList) {
                        update = timecodeUpdates.Dequeue();

                        // A non-mandatory update is skipped whenever a later update for the same
                        // DDR is still queued, so only the newest is processed. For example, with
                        // the queue A1, B1, A2: A1 is skipped, B1 is processed, then A2 is
                        // processed. Mandatory updates are always processed.
                        if (!update.IsMandatory) {
                            foreach (DdrTcUpdate next in timecodeUpdates) {
                                if (update.DdrName == next.DdrName) {
                                    skipThis = true;
                                }
                            }
                        }
                    }

                    if (!skipThis) {
                        // The DDR name becomes an element name, so it must be a valid XML name or
                        // the XElement constructor throws.
                        XElement new_node = new XElement(update.DdrName);
                        new_node.SetAttributeValue("clip_seconds_elapsed", update.ClipSecondsElapsed);
                        new_node.SetAttributeValue("clip_seconds_remaining", update.ClipSecondsRemaining);
                        new_node.SetAttributeValue("clip_embedded_timecode", update.ClipEmbeddedTimecode);
                        new_node.SetAttributeValue("clip_in", update.ClipIn);
                        new_node.SetAttributeValue("clip_out", update.ClipOut);
                        new_node.SetAttributeValue("file_duration", update.FileDurationInSeconds);
                        new_node.SetAttributeValue("play_speed", update.PlaySpeed);
                        new_node.SetAttributeValue("clip_framerate", update.ClipFrameRate);
                        new_node.SetAttributeValue("playlist_seconds_elapsed", update.PlaylistSecondsElapsed);
                        new_node.SetAttributeValue("playlist_seconds_remaining", update.PlaylistSecondsRemaining);
                        new_node.SetAttributeValue("preset_index", update.PresetIndex);
                        new_node.SetAttributeValue("clip_index", update.ClipIndex);
                        new_node.SetAttributeValue("num_clips", update.NumClips);

                        lastTimecodeUpdates[update.DdrName] = new_node;

                        // Five scheduler triggers per processed update, named after the DDR with a
                        // fixed suffix, for example "ddr1_clip_elapsed".
                        root_node.Add(new XElement("scheduler_trigger",
                            new XAttribute("name", update.DdrName + "_clip_elapsed"),
                            new XAttribute("value", update.ClipSecondsElapsed)));
                        root_node.Add(new XElement("scheduler_trigger",
                            new XAttribute("name",update.DdrName + "_clip_timecode"),
                            new XAttribute("value", update.ClipEmbeddedTimecode)));
                        root_node.Add(new XElement("scheduler_trigger",
                            new XAttribute("name",update.DdrName + "_clip_remaining"),
                            new XAttribute("value", update.ClipSecondsRemaining)));
                        root_node.Add(new XElement("scheduler_trigger",
                            new XAttribute("name",update.DdrName + "_playlist_elapsed"),
                            new XAttribute("value", update.PlaylistSecondsElapsed)));
                        root_node.Add(new XElement("scheduler_trigger",
                            new XAttribute("name", update.DdrName + "_playlist_remaining"),
                            new XAttribute("value", update.PlaylistSecondsRemaining)));

                        Framework.UI.NetUtilities.InvokeIfNecessary(() => {
                            // The id is the first and last character of the upper-cased DDR name
                            // plus a two-letter timer code. For example, "ddr1" with "CE" gives
                            // the characters D, 1, C, E.
                            char[] fourcc = { update.DdrName.ToUpper().First(), update.DdrName.ToUpper().Last(), '0', '0' };

                            Dictionary<string, double> tcs = new Dictionary<string, double>() { { "CE", update.ClipSecondsElapsed }, { "CI", update.ClipIn }, { "CO", update.ClipOut },
                                { "FD", update.FileDurationInSeconds }, { "PR", update.PlaylistSecondsRemaining }, { "CT", update.ClipEmbeddedTimecode }, { "PS", update.PlaySpeed } };

                            do {
                                foreach (var kvp in tcs) {
                                    fourcc[2] = kvp.Key[0];
                                    fourcc[3] = kvp.Key[1];
                                    int intFourCC = FourCcFromArray(fourcc);
                                    // Scaled by 10^10 before conversion. Convert.ToInt64 throws
                                    // OverflowException for NaN or for products beyond the Int64
                                    // range (inputs above roughly 9.2e8). The catch below stores 0
                                    // and writes a debug line instead.
                                    double ddrTC = kvp.Value * 10000000000;
                                    var index = -1;

                                    // Only an entry with the same id and a non-negative frame rate
                                    // is replaced. It is removed and later reinserted at the same
                                    // index, so entry order stays stable. Without a match, the new
                                    // entry is appended.
                                    FrameWork.Data.WebServer.TimeCode.configuration.Types.entry existingEntry = _timeCodeConfiguration.GetData().EntriesList.Where(
                                            (FrameWork.Data.WebServer.TimeCode.configuration.Types.entry entry) => {
                                                return entry.TimerId == intFourCC && entry.FrameRate >= 0;                                               
                                            }).FirstOrDefault();

                                    if (existingEntry != null) {
                                        index = _timeCodeConfiguration.GetData().EntriesList.IndexOf(existingEntry);
                                        _timeCodeConfiguration.GetData().EntriesList.Remove(existingEntry);
                                    }

                                    TimeCode.configuration.Types.entry.Builder entryToUpdate = TimeCode.configuration.Types.entry.CreateBuilder();
                                    entryToUpdate.TimerId = intFourCC;
                                    try {
                                        entryToUpdate.Timecode = Convert.ToInt64(ddrTC);
                                    } catch {
                                        entryToUpdate.Timecode = 0;
                                        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(String.Format("TimeCodeServer Overflow: {0} clip index {1}\n    tc={2} FileDurationInSeconds={3}", update.DdrName, update.ClipIndex, kvp.Value, update.FileDurationInSeconds), "TCS");
                                    }
                                    entryToUpdate.FrameRate = update.ClipFrameRate;

                                    if (index >= 0) {
                                        _timeCodeConfiguration.GetData().EntriesList.Insert(index, entryToUpdate.Build());
                                    } else {
                                        _timeCodeConfiguration.GetData().EntriesList.Add(entryToUpdate.Build());
                                    }
                                }
                            } while (!_timeCodeConfiguration.ChangedAndSync());
                        });
                    }
                }

                //for tc message box
                foreach (XElement timecodeXML in lastTimecodeUpdates.Values) {
                    currentTimecodeMessage.Add(timecodeXML);
                }
                SendToClients(currentTimecodeMessage.ToString(), MessageType.TimeCode);
                // Renamed only after SendToClients has serialised it, so clients get
                // "timecode_update" and the page gets "timecode".
                currentTimecodeMessage.Name = "timecode";
                _pageDict.UpdatePage("ddr_timecode", currentTimecodeMessage.ToString());
            }

            // Added on every cycle, so each batch holds at least the time-of-day trigger.
            root_node.Add(new XElement("scheduler_trigger",
                new XAttribute("name", "time_of_day"),
                new XAttribute("value", m_TimeClient.CurrentTS.TotalSeconds)));
            // Omitted while the value equals TimeSpan.MinValue.
            if (m_TimeClient.FromStartTS > TimeSpan.MinValue) {
                root_node.Add(new XElement("scheduler_trigger",
                    new XAttribute("name", "time_from_production_start"),
                    new XAttribute("value", m_TimeClient.FromStartTS.TotalSeconds)));
            }
            if (m_TimeClient.FromEndTS > TimeSpan.MinValue) {
                root_node.Add(new XElement("scheduler_trigger",
                    new XAttribute("name", "time_from_production_end"),
                    new XAttribute("value", m_TimeClient.FromEndTS.TotalSeconds)));
            }

            // Set trigger times at startup
            if ((m_IntervalTriggerTimes.Count() > 0) && 
                (m_IntervalTriggerTimes[0] < TimeSpan.Zero) && 
                (m_TimeClient.CurrentTS > TimeSpan.Zero)) {
                for (int i = 0; i < INTERVALS.Count(); ++i) {
                    m_IntervalTriggerTimes[i] = m_TimeClient.CurrentTS.Add(TimeSpan.FromSeconds(INTERVALS[i]));
                    m_RandomIntervalTriggerTimes[i] = m_TimeClient.CurrentTS.Add(TimeSpan.FromSeconds(GetRandomInterval(INTERVALS[i])));
                }
            }

            // Set custom triggers if the time is up
            for (int i = 0; i < INTERVALS.Count(); ++i) {
                // Fires on the first cycle after the due time. The next due time is counted from
                // that cycle, not from the previous due time.
                if (m_IntervalTriggerTimes[i] < m_TimeClient.CurrentTS) {
                    root_node.Add(new XElement("scheduler_trigger",
                        new XAttribute("name", "interval"),
                        new XAttribute("value", INTERVALS[i])));
                    m_IntervalTriggerTimes[i] = m_TimeClient.CurrentTS.Add(TimeSpan.FromSeconds(INTERVALS[i]));
                }
                // Each firing draws a fresh random period for the next due time.
                if (m_RandomIntervalTriggerTimes[i] < m_TimeClient.CurrentTS) {
                    root_node.Add(new XElement("scheduler_trigger",
                        new XAttribute("name", "random_interval"),
                        new XAttribute("value", INTERVALS[i])));
                    m_RandomIntervalTriggerTimes[i] = m_TimeClient.CurrentTS.Add(TimeSpan.FromSeconds(GetRandomInterval(INTERVALS[i])));
                }
            }

            // Triggers are sent only when this setting is exactly the string "true". Otherwise the
            // batch is built and discarded.
            if ("true".Equals(FrameWork.Versions.CLR.Access.Setting("/features/macros_automation"))) {
                SendTriggersToScheduler(root_node.ToString());
            }
            Thread.Sleep(100);          //don't want a steady flow of messages; we'll grab all the new messages in one batch
        }

        /// <summary>
        /// Packs up to four characters big-endian, one per byte, and missing positions add 0. For
        /// example, D, 1, C, E packs to 0x44314345.
        /// </summary>
        private int FourCcFromArray(char[] fourcc) {
            int intFourCC = fourcc.Length != 0 ? fourcc[0] << 24 : '\0';
            intFourCC += fourcc.Length > 1 ? fourcc[1] << 16 : '\0';
            intFourCC += fourcc.Length > 2 ? fourcc[2] << 8 : '\0';
            intFourCC += fourcc.Length > 3 ? fourcc[3] << 0 : '\0';
            return intFourCC;
        }

        /// <summary>
        /// Wraps the batch in an Xml message for the "UI|Scheduler:server" destination and disposes
        /// it after sending.
        /// </summary>
        private void SendTriggersToScheduler(string schedulerXml)
        {
            using (Xml xml = new Xml(schedulerXml.ToString()))
            {
                xml.Send("UI|Scheduler:server");
            }
        }

        /// <summary>
        /// The message type selects which client list receives the message. A success resets a
        /// client's counter, so fail, succeed, fail leaves it at 1 and the client stays. Removals
        /// wait until after the loop because removing during foreach would throw.
        /// </summary>
        private void SendToClients(String cmd, MessageType messageType) {
            Xml xml = new Xml(cmd);
            lock (lockClientsList)
            using (xml) {
                String dataString = xml.GetDataString();
                List<DdrTcClient> removeList = new List<DdrTcClient>();
                List<DdrTcClient> tc_clients = messageType == MessageType.Playlist ? m_DdrPlaylistClients : m_DdrTcClients;
                foreach (DdrTcClient client in tc_clients) {
                    if (!xml.Send(client.Name)) {
                        client.NumFailures++;
                    }
                    else {
                        client.NumFailures = 0;
                    }

                    if (client.NumFailures > 1) {
                        removeList.Add(client);
                    }
                }

                foreach (DdrTcClient client in removeList) {
                    if (messageType == MessageType.Playlist) {
                        m_DdrPlaylistClients.Remove(client);
                    }
                    else {
                        m_DdrTcClients.Remove(client);
                    }
                }
            }
        }

        /// <summary>
        /// Only raises the flag; the worker notices it at the start of its next loop iteration.
        /// </summary>
        void OnTCHDExit(object sender, EventArgs e) {
            m_Exiting = true;
        }

        /// <summary>
        /// Uniform in [x(1 - f), x(1 + f)) because NextDouble lies in [0, 1). For example, 60 s
        /// gives a value from 36 s up to 84 s.
        /// </summary>
        private double GetRandomInterval(double originalInterval) {
            return ((m_RandomGen.NextDouble() * ((originalInterval * (1 + RAND_FACTOR)) - (originalInterval * (1 - RAND_FACTOR)))) + (originalInterval * (1 - RAND_FACTOR)));
        }
    }
}
