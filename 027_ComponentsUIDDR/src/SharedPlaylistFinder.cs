/*
 * Discovers hosts that share playlists and pulls their playlist contents over TCP. When the
 * feature setting is enabled, SharedPlaylistFinderReceiver first seeds hosts from the current
 * user's registry and then accepts XML advertiser messages; both routes call
 * SharedPlaylistAccess.AddPlaylistHost. The singleton SharedPlaylistAccess keeps one
 * SharedPlaylistClient per display name. Each client connects, sends a register request, and reads
 * NUL-terminated XML replies into SharedPlaylistClip lists keyed by playlist name. The UI builds a
 * menu from connected clients and later resolves a selected item's "host playlist" tag back to its
 * clips. A zero-byte read drops the host from the dictionary again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;

using Microsoft.Win32;
using System.Threading;
using System.Net.Sockets;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using FrameWork.Communication3.CLR;
using FrameWork.Win32Utilities;
using Framework.UI.Localization;
using System.Xml;
using System.Globalization;

namespace Components.UI.DDR
{
    /// <summary>
    /// Listens for the availability of a shared playlist announcement.
    /// </summary>
    public class SharedPlaylistFinderReceiver : CommunicationsServerInterface
    {
        /// <summary>
        /// Stays null unless the shared-playlist feature setting reads exactly "true".
        /// </summary>
        private Server m_fc3Server;

        /// <summary>
        /// Construct the announcement listener
        /// </summary>
        public SharedPlaylistFinderReceiver()
        {
            // The comparison is case-sensitive, so "True" leaves the feature off; registry hosts
            // are added before the server object is created.
            if (FrameWork.Versions.CLR.Access.Setting("/features/enable_shared_playlists_to_tc").Equals("true"))
            {
                AddManualPlaylistHosts();

                m_fc3Server = new Server("UI|sharedplaylist:receiver", this, false);
            }
        }

        /// <summary>
        /// Expects a root &lt;advertisers&gt; element holding &lt;server name="..." ip="..."/&gt;
        /// children and passes each pair to AddPlaylistHost. Malformed XML, a different root, a
        /// missing attribute or an ip of six characters or fewer are all skipped silently.
        /// </summary>
        public override void ProcessXml(FrameWork.Communication3.CLR.Xml p_msg)
        {
            XmlDocument xdoc = new XmlDocument();
            try
            {
                xdoc.LoadXml(p_msg.GetDataString());
            }
            catch
            {
                // A parse failure leaves xdoc null, so the whole message is ignored.
                xdoc = null;
            }

            if (xdoc != null && xdoc.InnerXml != null)
            {
                XmlNode xmlNode = xdoc.SelectSingleNode("advertisers");
                if (xmlNode == null)
                {
                    return;
                }

                XmlNodeList xmlNodes = xmlNode.SelectNodes("server");
                if (xmlNodes == null)
                {
                    return;
                }

                foreach (XmlNode playlists in xmlNodes)
                {
                    if (playlists != null)
                    {
                        // The null-conditional access turns a missing attribute into null, which
                        // the check below rejects.
                        string machine_name = playlists.Attributes.GetNamedItem("name")?.Value;
                        string machine_ip = playlists.Attributes.GetNamedItem("ip")?.Value;
                        if (machine_name != null && machine_ip != null && machine_name.Length > 0 && machine_ip.Length > 6)
                        {
                            SharedPlaylistAccess.AddPlaylistHost(machine_name, machine_ip);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each subkey under this path in HKEY_CURRENT_USER describes one host through the values
        /// "ip" and "name". A subkey that lacks either value, stores it as a non-string, or has an
        /// ip of six characters or fewer is skipped. Any exception abandons the remaining subkeys
        /// and only writes a debug message.
        /// </summary>
        private static void AddManualPlaylistHosts()
        {
            string registryPath = @"SOFTWARE\selroto\PlaylistHosts";

            try
            {
                using (var subKey = Registry.CurrentUser.OpenSubKey(registryPath))
                {
                    if (subKey != null)
                    {
                        string[] settingNames = subKey.GetSubKeyNames();
                        for (int i = 0; i < settingNames.Length; i++)
                        {
                            // Each subkey is reopened read-only by its full path.
                            using (RegistryKey? key = Registry.CurrentUser.OpenSubKey(registryPath + "\\" + settingNames[i], false))
                            {
                                if (key != null)
                                {
                                    string? ip_address = key.GetValue("ip") as string;
                                    string? machine_name = key.GetValue("name") as string;
                                    if (!string.IsNullOrEmpty(machine_name) && !string.IsNullOrEmpty(ip_address) && machine_name.Length > 0 && ip_address.Length > 6)
                                    {
                                        SharedPlaylistAccess.AddPlaylistHost(machine_name, ip_address);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Failed to read playlist sharing hosts from registry.");
            }
        }
    }

    /// <summary>
    /// Manages one TCP connection to a single playlist host. The constructor tries to connect at
    /// once. A background task then retries every five seconds until a &lt;playlists&gt; reply has
    /// been processed or the client is disposed. Replies are read continuously and split on NUL
    /// bytes. Each complete XML payload replaces the cached playlist names and clips.
    /// </summary>
    internal class SharedPlaylistClient : IDisposable
    {
        private bool _Disposed;
        private TcpClient m_tcpClient;
        /// <summary>
        /// The fixed TCP port that every host is contacted on.
        /// </summary>
        private const int m_serverPort = 5951;
        private NetworkStream m_networkStream;
        /// <summary>
        /// Accumulates the bytes of one message across reads until a NUL terminator arrives. Each
        /// read starts only after the previous callback finishes, so callbacks never overlap on
        /// this buffer.
        /// </summary>
        private List<Byte> m_completeMsg = new List<Byte>();
        /// <summary>
        /// A single 1024-byte receive buffer reused for every read.
        /// </summary>
        byte[] m_buffer = new byte[1024];
        /// <summary>
        /// Set once a &lt;playlists&gt; reply has been processed; this stops the retry loop started
        /// in the constructor.
        /// </summary>
        private bool m_hasRegistered;
        private ConcurrentDictionary<string, List<SharedPlaylistClip>> m_playlistClips;
        private List<string> m_playlistNames;

        public string MachineName { get; }
        public IPAddress MachineAddress { get; }
        public SharedPlaylistClient(string name, IPAddress ip_addr)
        {
            MachineName = name;
            MachineAddress = ip_addr;

            m_playlistClips = new ConcurrentDictionary<string, List<SharedPlaylistClip>>();
            m_playlistNames = new List<string>();
            RefreshData();
            // Waits one second, then calls RefreshData every five seconds. RefreshData returns at
            // once while a stream exists, so once connected the loop only waits for
            // m_hasRegistered or disposal.
            Task.Run(() =>
            {
                Thread.Sleep(1000);
                while (!m_hasRegistered && !_Disposed)
                {
                    RefreshData();
                    Thread.Sleep(5000);
                }
            });
        }

        /// <summary>
        /// Returns the live list that ProcessPayload clears and refills on the read callback;
        /// PopulateMenu copies it before enumerating.
        /// </summary>
        public List<string> PlaylistNames { get { return m_playlistNames; } }
        /// <summary>
        /// Returns the clip list cached under the exact playlist name from the latest reply, or
        /// null if the reply did not contain that name.
        /// </summary>
        public List<SharedPlaylistClip>? PlaylistClips(string playlist_name)
        {
            List<SharedPlaylistClip>? clips;
            if (m_playlistClips.TryGetValue(playlist_name, out clips))
            {
                return clips;
            }
            return null;
        }

        public bool Connected
        {
            // False before any connection attempt, and after DestroyTcpClientConnection or Dispose
            // has released the client.
            get { if (m_tcpClient == null) { return false; } return m_tcpClient.Connected; }
        }

        /// <summary>
        /// Does nothing while a stream is already open. Otherwise it connects (waiting up to 500
        /// ms), takes the stream, sends the register request and starts the read loop.
        /// </summary>
        public void RefreshData()
        {
            if (m_networkStream != null)
            {
                return;
            }

            if (!CreateTcpClientConnection())
            {
                return;
            }

            m_networkStream = m_tcpClient.GetStream();
            if (m_networkStream == null || !m_networkStream.CanRead || !m_networkStream.CanWrite)
            {
                m_tcpClient.Close();
                return;
            }

            RegisterPlaylist();
            DoReadAsync(m_buffer);
        }

        /// <summary>
        /// Creates the TcpClient on first use, or reconnects an existing client that is
        /// disconnected, waiting at most 500 ms. A timeout does not throw, so the result is
        /// whatever Connected reports afterwards. Exceptions raised through Wait within that time
        /// return false.
        /// </summary>
        private bool CreateTcpClientConnection()
        {
            if (m_tcpClient == null)
            {
                try
                {
                    m_tcpClient = new TcpClient();
                    m_tcpClient.ConnectAsync(this.MachineAddress, m_serverPort).Wait(500);
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                if (!m_tcpClient.Connected)
                {
                    try
                    {
                        m_tcpClient.ConnectAsync(this.MachineAddress, m_serverPort).Wait(500);
                    }
                    catch
                    {
                        return false;
                    }
                }
            }

            return m_tcpClient.Connected;
        }

        /// <summary>
        /// Closes and forgets both the client and the stream. The null m_networkStream ends the
        /// read loop after its current callback, and the next RefreshData builds a fresh
        /// connection.
        /// </summary>
        public void DestroyTcpClientConnection()
        {
            if (m_tcpClient != null)
            {
                m_tcpClient.Close();
            }

            if (m_networkStream != null)
            {
                m_networkStream.Close();
            }

            m_tcpClient = null;
            m_networkStream = null;
        }

        private void RegisterPlaylist()
        {
            // A newline-terminated register request; ProcessPayload expects the reply as a
            // <playlists> document.
            string advertisement = "<register name=\"3P_playlists\"/>\n";
            this.AddSendMsg(advertisement);
        }

        private void UnregisterPlaylist()
        {
            string unadvertisement = "<unregister name=\"3P_playlists\"/>\n";
            this.AddSendMsg(unadvertisement);
        }

        public void AddSendMsg(string message)
        {
            // Copies the field to a local so that a concurrent DestroyTcpClientConnection cannot
            // null it between the check and the send.
            var netStream = m_networkStream;
            if (netStream != null)
            {
                SendMsg(netStream, message);
            }
        }

        protected void SendMsg(NetworkStream stream, string msg)
        {
            try
            {
                // Encodes as ASCII, so non-ASCII characters become '?'. The byte array is passed
                // as state to the completion callback.
                var sendBytes = Encoding.ASCII.GetBytes(msg.ToCharArray(), 0, msg.Length);

                // Starts an asynchronous write; only exceptions thrown while starting it are
                // caught here.
                stream.BeginWrite(sendBytes, 0, sendBytes.Length, OnWriteCompleted, sendBytes);
            }
            catch
            {
                return;
            }
        }

        private void OnWriteCompleted(IAsyncResult ar)
        {
            var netStream = m_networkStream;
            if (netStream != null)
            {
                // Completes the write on the current stream; if the connection was destroyed in
                // the meantime, EndWrite is skipped.
                netStream.EndWrite(ar);
            }
        }

        private void DoReadAsync(byte[] byteBuffer)
        {
            try
            {

                NetworkStream? stream = m_networkStream;
                // The continuation runs only when the read ends without fault or cancellation, so
                // a failed read stops the loop without calling OnReadCompleted. A null stream
                // throws here, and the exception is caught, which also ends the loop. The buffer
                // travels to the callback as continuation state.
                stream.ReadAsync(byteBuffer, 0, byteBuffer.Length).ContinueWith(
                    (task, bytes) => OnReadCompleted((byte[])bytes, task.Result),
                    byteBuffer,
                    TaskContinuationOptions.OnlyOnRanToCompletion
                );
            }
            catch
            {
                return;
            }
        }

        private void OnReadCompleted(byte[] byteBuffer, int length)
        {
            // Zero bytes read?  The remote host is disconnecting.
            if (length == 0)
            {
                DestroyTcpClientConnection();
                // Removes the entry under this client's display name, which may carry the "(n)"
                // suffix assigned by AddPlaylistHost.
                SharedPlaylistAccess.RemovePlaylistHost(MachineName);
                return;
            }

            // Copy read bytes to our completed message buffer, processing on NULL byte
            for (int j = 0; j != length; ++j)
            {
                // Example: a read containing "<a/>", then a 0 byte, then "<b" processes "<a/>" and
                // leaves "<b" in m_completeMsg for the next read.
                if (byteBuffer[j] == 0)
                {
                    string completeMsg = Encoding.UTF8.GetString(m_completeMsg.ToArray());

                    ProcessPayload(completeMsg);

                    m_completeMsg.Clear();
                }
                else
                {
                    m_completeMsg.Add(byteBuffer[j]);
                }
            }

            // Commence read of next set of bytes if not closing
            if (m_networkStream != null)
            {
                DoReadAsync(byteBuffer);
            }
        }

        /// <summary>
        /// Only a document whose root is &lt;playlists&gt; counts as a registration reply; any
        /// other payload is ignored. Each &lt;playlist name="..."&gt; with &lt;clip&gt; children
        /// becomes a list of SharedPlaylistClip. The previous cache is cleared first, so a playlist
        /// absent from the new reply disappears.
        /// </summary>
        private void ProcessPayload(string command)
        {
            XmlDocument xdoc = new XmlDocument();
            try
            {
                xdoc.LoadXml(command);
            }
            catch
            {
                xdoc = null;
            }

            if (xdoc != null && xdoc.InnerXml != null)
            {
                XmlNode xmlNode = xdoc.SelectSingleNode("playlists");
                if (xmlNode == null)
                {
                    return;
                }

                // Set before looking for <playlist> children, so even an empty reply ends the
                // constructor's retry loop.
                m_hasRegistered = true;

                XmlNodeList xmlNodes = xmlNode.SelectNodes("playlist");
                if (xmlNodes == null)
                {
                    return;
                }

                // Split this mess up and fill our ConcurringDictionary of Lists of SpClips we've found that're available.
                m_playlistClips.Clear();
                m_playlistNames.Clear();
                foreach (XmlNode playlists in xmlNodes)
                {
                    if (playlists != null)
                    {
                        string playlist_name = playlists.Attributes.GetNamedItem("name").Value;
                        XmlNodeList xmlClips = playlists.SelectNodes("clip");
                        // A playlist with an empty name is skipped. A repeated name overwrites the
                        // earlier clip list but is added to the names list a second time.
                        if (xmlClips == null || playlist_name.Length == 0)
                        {
                            continue;
                        }
                        List<SharedPlaylistClip> spClips = new List<SharedPlaylistClip>();
                        foreach (XmlNode clip in xmlClips)
                        {
                            spClips.Add(new SharedPlaylistClip(clip));
                        }
                        m_playlistClips[playlist_name] = spClips;
                        m_playlistNames.Add(playlist_name);
                    }
                }
            }
        }

        #region IDisposable Pattern

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes and releases the TcpClient and sets _Disposed, which also ends the constructor's
        /// retry loop; repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                if (disposing)
                {
                    if (m_tcpClient != null)
                    {
                        m_tcpClient.Close();
                        m_tcpClient = null;
                    }
                }

                _Disposed = true;
            }
        }

        #endregion
    }

    /// <summary>
    /// An immutable clip description parsed from one &lt;clip&gt; element.
    /// </summary>
    public class SharedPlaylistClip
    {
        public string Id { get; }
        public string Name { get; }
        public string Path { get; }
        public double StartTime { get; }
        public double EndTime { get; }
        public double FrameRate { get; }
        public double InTime { get; }
        public double OutTime { get; }
        public double Speed { get; }
        public List<PtzValue> Keyframes { get; }
        /// <summary>
        /// Missing text attributes become empty strings. Missing numbers default to frame_rate 1,
        /// start_time and end_time 0, and in_time, out_time and speed -1. Numbers are parsed with
        /// the invariant culture, so "29.97" reads as 29.97 whatever the UI locale, and a
        /// non-numeric value throws FormatException. Each &lt;keyframe&gt; child becomes a PtzValue
        /// with missing numbers set to 0 and its "time" text kept as RealTimecode.
        /// </summary>
        public SharedPlaylistClip(XmlNode xmlNode)
        {
            Keyframes = new List<PtzValue>();

            var attr = xmlNode.Attributes["name"];
            this.Name = attr != null ? attr.Value : string.Empty;
            attr = xmlNode.Attributes["path"];
            this.Path = attr != null ? attr.Value : string.Empty;
            attr = xmlNode.Attributes["id"];
            this.Id = attr != null ? attr.Value : string.Empty;
            attr = xmlNode.Attributes["frame_rate"];
            this.FrameRate = attr != null ? double.Parse(attr.Value, CultureInfo.InvariantCulture) : 1;
            attr = xmlNode.Attributes["start_time"];
            this.StartTime = attr != null ? double.Parse(attr.Value, CultureInfo.InvariantCulture) : 0;
            attr = xmlNode.Attributes["end_time"];
            this.EndTime = attr != null ? double.Parse(attr.Value, CultureInfo.InvariantCulture) : 0;
            attr = xmlNode.Attributes["in_time"];
            this.InTime = attr != null ? double.Parse(attr.Value, CultureInfo.InvariantCulture) : -1;
            attr = xmlNode.Attributes["out_time"];
            this.OutTime = attr != null ? double.Parse(attr.Value, CultureInfo.InvariantCulture) : -1;
            attr = xmlNode.Attributes["speed"];
            this.Speed = attr != null ? double.Parse(attr.Value, CultureInfo.InvariantCulture) : -1;

            XmlNodeList xmlNodesKeyframes = xmlNode.SelectNodes("keyframe");
            if (xmlNodesKeyframes != null)
            {
                foreach (XmlNode kf in xmlNodesKeyframes)
                {
                    PtzValue newKey = new PtzValue();
                    attr = kf.Attributes["pan"];
                    newKey.Pan = attr != null ? double.Parse(attr.Value, CultureInfo.InvariantCulture) : 0;
                    attr = kf.Attributes["tilt"];
                    newKey.Tilt = attr != null ? double.Parse(attr.Value, CultureInfo.InvariantCulture) : 0;
                    attr = kf.Attributes["zoom"];
                    newKey.Zoom = attr != null ? double.Parse(attr.Value, CultureInfo.InvariantCulture) : 0;
                    attr = kf.Attributes["timecode"];
                    newKey.Timecode = attr != null ? double.Parse(attr.Value, CultureInfo.InvariantCulture) : 0;
                    attr = kf.Attributes["time"];
                    newKey.RealTimecode = attr != null ? attr.Value : string.Empty;
                    this.Keyframes.Add(newKey);
                }

            }
        }
    }

    #region ACCESS

    /// <summary>
    /// A process-wide set of playlist hosts keyed by display name. It is reached through static
    /// methods that all use the single, eagerly created instance.
    /// </summary>
    public sealed class SharedPlaylistAccess
    {
        private static readonly SharedPlaylistAccess ms_instance = new SharedPlaylistAccess();

        private ConcurrentDictionary<string, SharedPlaylistClient> m_playlistClients;

        private SharedPlaylistAccess()
        {
            m_playlistClients = new ConcurrentDictionary<string, SharedPlaylistClient>();
        }

        public static SharedPlaylistAccess Instance { get { return ms_instance; } }

        /// <summary>
        /// Rebuilds the menu with one submenu per connected host, skipping disconnected ones. Each
        /// playlist item carries the tag "host playlist", which the single-argument
        /// GetPlaylistContents splits again at the first space. A host with no playlists yet gets
        /// one untagged NoPlaylistsAvailable item. If no host is connected, a lone
        /// NoPlaylistHostsFound item without a click handler is shown.
        /// </summary>
        public static void PopulateMenu(MenuItem rootMenu, RoutedEventHandler clickHandler)
        {
            rootMenu.Items.Clear();

            foreach (var clientPair in ms_instance.m_playlistClients)
            {
                if (!clientPair.Value.Connected)
                {
                    continue;
                }

                // Enumerates a copy of the names rather than the client's live list, which the
                // read callback clears and refills.
                List<string> playlist_sets = new List<string> (clientPair.Value.PlaylistNames);

                if (playlist_sets == null || playlist_sets.Count == 0)
                {
                    MenuItem server_item = new MenuItem();
                    server_item.Header = clientPair.Key;
                    MenuItem item = new MenuItem();
                    item.Click += clickHandler;
                    item.Header = Strings.NoPlaylistsAvailable;
                    server_item.Items.Add(item);
                    rootMenu.Items.Add(server_item); 
                }
                else
                {
                    MenuItem newItem = new MenuItem();
                    newItem.Header = clientPair.Key;

                    foreach (var element in playlist_sets)
                    {
                        MenuItem item = new MenuItem();
                        item.Click += clickHandler;
                        item.Header = element;
                        item.Tag = clientPair.Key + " " + element;

                        newItem.Items.Add(item);
                    }
                    rootMenu.Items.Add(newItem);
                }
            }

            if (rootMenu.Items.Count == 0)
            {
                MenuItem item = new MenuItem();
                item.Header = Strings.NoPlaylistHostsFound;
                rootMenu.Items.Add(item);
            }
        }

        /// <summary>
        /// Returns null for an empty argument, an unknown host or an unknown playlist.
        /// </summary>
        public static List<SharedPlaylistClip>? GetPlaylistContents(string machine, string playlist)
        {
            if (string.IsNullOrEmpty(machine) || string.IsNullOrEmpty(playlist))
            {
                return null;
            }

            SharedPlaylistClient? client;
            if (ms_instance.m_playlistClients.TryGetValue(machine, out client))
            {
                return client.PlaylistClips(playlist);
            }

            return null;
        }

        /// <summary>
        /// Splits at the first space, so a host name may not contain a space while a playlist name
        /// may. A space at index 0 or 1, or no space at all (-1), yields null. Example: "studio(1)
        /// Highlights A" looks up host "studio(1)" and playlist "Highlights A".
        /// </summary>
        public static List<SharedPlaylistClip>? GetPlaylistContents(string playlist_ident)
        {
            int space_index = playlist_ident.IndexOf(" ");
            if (space_index < 2)
            {
                return null;
            }
            SharedPlaylistClient? client;
            if (ms_instance.m_playlistClients.TryGetValue(playlist_ident.Substring(0, space_index), out client))
            {
                return client.PlaylistClips(playlist_ident.Substring(space_index + 1));
            }

            return null;
        }

        /// <summary>
        /// Returns early if the address belongs to this machine, or if a connected client under the
        /// name or under name(1) to name(9) already has that address. A connected client at a
        /// different address pushes the new host onto the first suffix that is unused or
        /// disconnected. Example: "cam" is connected elsewhere and "cam(1)" does not exist, so the
        /// new entry is "cam(1)". A disconnected base entry is replaced. If all nine suffixes are
        /// connected elsewhere, the base entry is replaced. machine_ip must parse as an IPAddress,
        /// or FormatException is thrown.
        /// </summary>
        public static void AddPlaylistHost(string machine_name, string machine_ip)
        {
            if (machine_name.Length > 0 && machine_ip.Length > 6)
            {
                // Add a suffix to the host name if it already exists.
                string suffix = "";

                // Compares the given string with the text form of every local address, ignoring
                // case.
                if (Dns.GetHostAddresses(Dns.GetHostName()).Any(x => x.ToString().Equals(machine_ip, StringComparison.OrdinalIgnoreCase)))
                {
                    // Quiet ignore self sending a message back to this instance.
                    return;
                }

                SharedPlaylistClient? client;
                if (ms_instance.m_playlistClients.TryGetValue(machine_name, out client))
                {
                    // Host already exists
                    if (client.Connected)
                    {
                        if (client.MachineAddress.Equals(IPAddress.Parse(machine_ip)))
                        {
                            // Already have this one.	
                            return;
                        }
                        else
                        {
                            for (int i = 1; i < 10; i++)
                            {
                                SharedPlaylistClient? not_same_client;
                                if (ms_instance.m_playlistClients.TryGetValue(machine_name + $"({i})", out not_same_client))
                                {
                                    // Host already exists
                                    if (not_same_client.Connected)
                                    {
                                        if (not_same_client.MachineAddress.Equals(IPAddress.Parse(machine_ip)))
                                        {
                                            // Already have this one.	
                                            return;
                                        }

                                    }
                                    else
                                    {
                                        // This client is not connected anymore, so we can re-use this suffix.
                                        suffix = $"({i})";
                                        break;
                                    }
                                }
                                else
                                {
                                    // Suffix not in use at all - no need to look for any more.
                                    suffix = $"({i})";
                                    break;
                                }
                            }
                        }
                    }
                }

                //Add or update new client.
                SharedPlaylistClient? old_client;
                ms_instance.m_playlistClients.TryGetValue(machine_name + suffix, out old_client);
                // The new client always takes the slot and starts its own connection attempt in
                // its constructor; the client it replaces is disposed only afterwards.
                ms_instance.m_playlistClients[machine_name + suffix] = new SharedPlaylistClient(machine_name + suffix, IPAddress.Parse(machine_ip));
                old_client?.Dispose();
            }
        }

        /// <summary>
        /// Closes the client's connection and then removes the entry; an unknown name is ignored.
        /// </summary>
        public static void RemovePlaylistHost(string machine_name)
        {
            SharedPlaylistClient? client;

            if (!ms_instance.m_playlistClients.TryGetValue(machine_name, out client))
            {
                return;
            }

            client.DestroyTcpClientConnection();
            ms_instance.m_playlistClients.TryRemove(machine_name, out client);
        }
    }

    #endregion //ACCESS
}
