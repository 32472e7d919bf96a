/*
 * Discovers surfaces on the local network through native probe calls, keeps them in an observable
 * list merged with per-surface settings from a registry key, and manages one native client
 * connection to a remote surface. RefreshSurfaceList must run before the save methods, because it
 * opens the writable registry key they write through. It probes devices, keeps those on a local
 * subnet, contacts each one to update firmware and read its ID, then restores Enabled, Channel and
 * Memo from numbered subkeys matched by MAC. SaveSurfacesToRegistry writes the list back, reusing
 * subkeys whose MAC matches and creating new four-digit subkeys for the rest. The remote address
 * is held both as an int and as dotted text, and each setter updates the other.
 * InitiateRemoteSurfaceConnectionAsync creates the native client and a pinned callback once, and
 * ClosingDown releases both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using System.Windows;
using System.Collections.ObjectModel;
using System.Net;
using Framework.UI;
using System.Net.Sockets;
using System.Reflection.Emit;
using System.Net.NetworkInformation;

namespace Components.UI.SurfaceCommManager
{
    public class SurfaceConfigurationManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Process-wide flag that every constructor sets from the current process name, so the most
        /// recently constructed instance decides its value for all.
        /// </summary>
        public static bool IsRemoteSurfaceConfiguration;

        /// <summary>
        /// Native probe entry points held as delegates; the constructor binds them to
        /// SurfaceInterop, and ProbeSurfaces calls only through these fields, in the order create,
        /// discover, count, per-index lookups, destroy.
        /// </summary>
        Func<IntPtr> SurfaceProbeCreate;
        Action<IntPtr> SurfaceProbeDestroy;
        Action<IntPtr> SurfaceProbeDiscover;
        Func<IntPtr, int> SurfaceProbeCount;
        Func<IntPtr, int, Int64> SurfaceProbeGetMacAddress;
        Func<IntPtr, int, Int64> SurfaceProbeGetIpAddress;
        public const bool UseMemoryModule = false;
        public const bool TestOnlyModuleSurfaceRemote = true;
        public const string Surface3 = "Surface3.x64";
        public const string Surface3Remote = "Surface3.Remote.x64";
        /// <summary>
        /// Win32 IP helper call that resolves the hardware address of an IPv4 host into pMacAddr;
        /// PhyAddrLen passes the buffer size in and the written length out.
        /// </summary>
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        public static extern int SendARP(int DestIP, int SrcIP, [Out] byte[] pMacAddr, ref int PhyAddrLen);

		/// <summary>
		/// kernel32 module loading by path; FreeLibrary releases a handle returned by LoadLibrary.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern IntPtr LoadLibrary(string dllToLoad);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool FreeLibrary(IntPtr hModule);

        public string RegistryPath { get; set; }
        /// <summary>
        /// Selectable channel numbers, which the constructor fills with 1 through 8.
        /// </summary>
        public List<int> Channels { get; set; }

        private ObservableCollection<SurfaceModel> surfaceList;
        /// <summary>
        /// RefreshSurfaceList replaces the whole collection, so bindings see one change
        /// notification per refresh rather than one per item.
        /// </summary>
        public ObservableCollection<SurfaceModel> SurfaceList
        {
            get 
            { 
                return this.surfaceList; 
            }
            set
            {
                this.surfaceList = value;
                NotifyPropertyChanged("SurfaceList");
            }
        }

        private bool _AutoConnectToSingletonSurface = true;
        /// <summary>
        /// Defaults to true; RefreshSurfaceList only ever turns it off, when the registry value is
        /// 0, and unlike the port properties it raises no change notification.
        /// </summary>
        public bool AutoConnectToSingletonSurface
        {
            get 
            {
                return _AutoConnectToSingletonSurface;
            }
            set
            {
                _AutoConnectToSingletonSurface = value;
            }
        }
        private bool _ListenForRemoteSurfaceConn = true;
        /// <summary>
        /// Defaults to true and is stored in the registry as 1 or 0; it raises no change
        /// notification.
        /// </summary>
        public bool ListenForRemoteSurfaceConn
        {
            get
            {
                return _ListenForRemoteSurfaceConn;
            }
            set
            {
                _ListenForRemoteSurfaceConn = value;
            }
        }
        private int _Port = 5958;
        /// <summary>
        /// Numeric port, defaulting to 5958; setting it does not update RemoteSurfPortStr, so
        /// RefreshSurfaceList sets both.
        /// </summary>
        public int RemoteSurfPort 
        {
            get
            {
                return _Port;
            }
            set
            {
                _Port = value;
                this.NotifyPropertyChanged("RemoteSurfPort");
            }
        }

        private string _PortStr = String.Empty;
        /// <summary>
        /// Text form of the port for input fields: text that does not parse as an int, including
        /// empty text, resets the port to 5958, so "abc" gives 5958 and "6000" gives 6000. Because
        /// it writes the backing field directly, only this property's notification is raised.
        /// </summary>
        public string RemoteSurfPortStr
        {
            get
            {
                return _PortStr;
            }
            set
            {
                _PortStr = value;
                int newvalue = 0;
                if (int.TryParse(_PortStr, out newvalue))
                {
                    _Port = newvalue;
                }
                else
                {
                    _Port = 5958;
                }
                NotifyPropertyChanged("RemoteSurfPortStr");
            }
        }

        private int? _RemoteSurfAddr = null;
        /// <summary>
        /// IPv4 address packed into an int with the first octet in the top byte, as produced by
        /// TrySetRemoteSurfIPAddr and stored as the registry value cs_switcher_ip.
        /// </summary>
        public int? RemoteSurfAddr
        {
            get
            {
                return _RemoteSurfAddr;
            }
            set
            {
                _RemoteSurfAddr = value;

                // Requires a non-null value, since .Value is read right away.
                IPAddress ipaddress = GetIpAddress(_RemoteSurfAddr.Value);
                if (ipaddress != null)
                {
                    // The text is pushed only when it differs, which stops this setter and
                    // RemoteSurfIPAddr's from calling each other indefinitely.
                    if (String.IsNullOrEmpty(RemoteSurfIPAddr) || !RemoteSurfIPAddr.Equals(ipaddress.ToString()))
                    {
                        RemoteSurfIPAddr = ipaddress.ToString();
                    }
                }
            }
        }
        string _RemoteSurfIPAddr;
        /// <summary>
        /// Dotted-text form of the remote address; setting it goes through TrySetRemoteSurfIPAddr,
        /// so text that IPAddress.Parse rejects shows an error and changes neither form.
        /// </summary>
        public string RemoteSurfIPAddr
        {
            get
            {
                return _RemoteSurfIPAddr;
            }
            set
            {
                IPAddress ipaddress;
                TrySetRemoteSurfIPAddr(value, out ipaddress);
            }
        
        }
        public bool TrySetRemoteSurfIPAddr(string value, out IPAddress ip)
        {
            try
            {
                ip = IPAddress.Parse(value);

                byte[] addrbytes = ip.GetAddressBytes();
                string hex = BitConverter.ToString(addrbytes).Replace("-", string.Empty);
                if (hex != null)
                {
                    _RemoteSurfIPAddr = value;
                    int parsedAddr = Convert.ToInt32(hex, 16);

                    // Assigns only when the number differs, which ends the mutual update with the
                    // RemoteSurfAddr setter.
                    if (!RemoteSurfAddr.HasValue || parsedAddr != RemoteSurfAddr.Value)
                    {
                        RemoteSurfAddr = parsedAddr;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                ip = null;
                HandleException(ex, " - Enter valid IP Address - ###:###:###");
                return false;
            }
        }

        /// <summary>
        /// Writable handle to the settings key, opened or created by RefreshSurfaceList;
        /// SaveSurfacesToRegistry and SaveRemoteData do nothing while it is null.
        /// </summary>
        private RegistryKey surfaceKey = null;
        /// <summary>
        /// Native connect-client handle; IntPtr.Zero means none has been created or it has been
        /// forgotten.
        /// </summary>
        private IntPtr surfaceProbe = IntPtr.Zero;
        /// <summary>
        /// Keeps fPtr reachable while native code may call it; it is allocated at most once until
        /// EndPinning frees it.
        /// </summary>
        private GCHandle FuctionPinHandle;
        private SurfaceInterop.SurfaceConnStatusCallback fPtr = null;
        /// <summary>
        /// Target of the last connect attempt, compared with the current RemoteSurfAddr and
        /// RemoteSurfPort to detect a change; both start at 0.
        /// </summary>
        private int port = 0;
        private int addr = 0;


        /// <summary>
        /// Runs one native discovery and returns each device's IP keyed by its MAC. Because of the
        /// key, a MAC reported twice keeps the IP from its later index. On an exception the message
        /// is traced and the devices collected so far are returned.
        /// </summary>
        public Dictionary<Int64, Int64> ProbeSurfaces()
        {
            Dictionary<Int64, Int64> Devices = new Dictionary<Int64, Int64>();

            try
            {
                IntPtr interop_ptr = SurfaceProbeCreate();
                SurfaceProbeDiscover(interop_ptr);
                int nDevs = SurfaceProbeCount(interop_ptr);


                for (int d = 0; d < nDevs; ++d)
                {
                    Int64 ipaddress = SurfaceProbeGetIpAddress(interop_ptr, d);
                    Int64 macaddress = SurfaceProbeGetMacAddress(interop_ptr, d);

                    Devices[macaddress] = ipaddress;
                }
                SurfaceProbeDestroy(interop_ptr);

                Thread.Sleep(100);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message, "EXCEPTION #3.0");
            }

            return Devices;
        }

        /// <summary>
        /// Rebuilds SurfaceList from a fresh probe, then overlays saved settings. Each device is
        /// numbered by its 1-based position in the probe results, and only devices on the same
        /// subnet as one of this machine's addresses are kept. Numbers can therefore skip: 1 and 3
        /// remain when the second device is on another subnet. Each kept device is contacted
        /// through UpdateLcdAndFirmware, which may update its firmware, before its settings are
        /// read.
        /// </summary>
        public void RefreshSurfaceList()
        {
            IEnumerable<IPAddress> localIPaddresses = NetUtilities.GetLocalIPAddresses();
            ObservableCollection<SurfaceModel> newlist = new ObservableCollection<SurfaceModel>();

            Dictionary<Int64,Int64> probeResults = ProbeSurfaces();
            for (int i = 0; i < probeResults.Count; i++)
            {
                Int64 macAddress = probeResults.Keys.ElementAt(i);
                IPAddress ipaddress = GetIpAddress(probeResults[macAddress]);
                if (ipaddress != null && localIPaddresses.IsInSameSubnet(ipaddress))
                {
                    newlist.Add(new SurfaceModel(macAddress, ipaddress, (i+1)));
                    UpdateLcdAndFirmware(probeResults[macAddress], (i+1).ToString(), macAddress, out string surfaceId, out int hwChannel);
                    newlist.Last().SurfaceID = surfaceId;
                    // UpdateLcdAndFirmware reports -1 when it could not read a channel, and then
                    // HwChannel keeps whatever SurfaceModel set.
                    if (hwChannel >= 1)
                    {
                        newlist.Last().HwChannel = hwChannel;
                    }
                }
            }

            // Opened writable and kept in the field, because the save methods write through this
            // same handle.
            surfaceKey = Registry.LocalMachine.OpenSubKey(RegistryPath, true);
            if (surfaceKey != null)
            {
                // Only an explicit 0 turns auto-connect off; a missing value leaves the current
                // setting.
                int? value = (int?)surfaceKey.GetValue("AutoConnectToSingletonSurface");
                if (value.HasValue && value.Value == 0)
                {
                    AutoConnectToSingletonSurface = false;
                }

                // A missing value means listen; any stored value other than 1 means do not listen.
                value = (int?)surfaceKey.GetValue("ListenForRemoteSurfaceConn");
                if (value.HasValue)
                {
                    ListenForRemoteSurfaceConn = value.Value == 1;
                }
                else
                {
                    ListenForRemoteSurfaceConn = true;
                }

                value = (int?)surfaceKey.GetValue("cs_switcher_ip");
                if (value.HasValue)
                {
                    // Goes through the RemoteSurfAddr setter, which also refreshes
                    // RemoteSurfIPAddr.
                    RemoteSurfAddr = value.Value;
                }

                int? portValue = (int?)surfaceKey.GetValue("cs_switcher_port");
                RemoteSurfPort = 5958; //HARD CODE FOR PX5
                // The text form is set from the number, so the displayed port matches the fixed
                // one.
                RemoteSurfPortStr = RemoteSurfPort.ToString(); 

                string[] subkeyNames = surfaceKey.GetSubKeyNames();
                int tempid;
                foreach (string subkeyname in subkeyNames)
                {
                    // Only subkeys named by an integer from 0 to 9999, such as "0002", are
                    // per-surface records; other names are ignored.
                    if (int.TryParse(subkeyname, out tempid) && tempid >=0 && tempid <= 9999)
                    {
                        RegistryKey surfaceinfo = Registry.LocalMachine.OpenSubKey(RegistryPath + "\\" + subkeyname);
                        if (surfaceinfo != null)
                        {
                            Int64? clientMacInfo = (Int64?)surfaceinfo.GetValue("MacAddress");
                            if (clientMacInfo.HasValue)
                            {
                                // Finds the probed surface for this record via IndexOf on a
                                // SurfaceModel built from the stored MAC; records whose surface
                                // was not probed this time are left untouched.
                                int listindex = newlist.IndexOf(new SurfaceModel(clientMacInfo.Value));
                                if (listindex > -1)
                                {
                                    SurfaceModel surface = newlist[listindex];

                                    // Missing values default to disabled, channel 1 and an empty
                                    // memo.
                                    surface.Enabled = ((int)surfaceinfo.GetValue("Enabled", 0) == 1);
                                    surface.Channel = (int)surfaceinfo.GetValue("Channel", 1);
                                    surface.Memo = (string)surfaceinfo.GetValue("Memo", "");

                                    // Removing before adding keeps exactly one subscription, even
                                    // if the same model object was already hooked.
                                    surface.PropertyChanged -= Surface_PropertyChanged;
                                    surface.PropertyChanged += Surface_PropertyChanged;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                try
                {
                    // When no key exists yet, one is created so later saves have a handle; the
                    // surfaces then keep their probe defaults.
                    surfaceKey = Registry.LocalMachine.CreateSubKey(RegistryPath);
                }
                catch (Exception ex)
                {
                    HandleException(ex, "permssion denied, can't create subkey: " + this.RegistryPath);
                }
            }
            SurfaceList = newlist;
        }

        /// <summary>
        /// Saves the whole list whenever any hooked surface reports a ChannelMatchesSurface change.
        /// </summary>
        private void Surface_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("ChannelMatchesSurface"))
            {
                SaveSurfacesToRegistry();
            }
        }

        /// <summary>
        /// Counts every subkey under the settings key whose Enabled value is 1. It reads through a
        /// fresh read-only handle instead of the surfaceKey field, so it also works before
        /// RefreshSurfaceList. Any registry error is swallowed and the count so far is returned,
        /// which is 0 when the key is missing.
        /// </summary>
        public int NumSurfacesEnabled()
        {
            int numEnabled = 0;

            try
            {
                RegistryKey surfaceKey = Registry.LocalMachine.OpenSubKey(this.RegistryPath);
                if (surfaceKey != null)
                {
                    string[] subkeyNames = surfaceKey.GetSubKeyNames();
                    foreach (string subkeyname in subkeyNames)
                    {
                        RegistryKey surfaceinfo = surfaceKey.OpenSubKey(subkeyname);
                        if (surfaceinfo != null && (int)surfaceinfo.GetValue("Enabled", 0) == 1)
                        {
                            numEnabled += 1;
                        }
                    }
                }
            }
            catch
            {}
            return numEnabled;
        }

        /// <summary>
        /// Writes the flags, the port and one subkey per surface in SurfaceList; it needs the
        /// handle opened by RefreshSurfaceList.
        /// </summary>
        public void SaveSurfacesToRegistry()
        {
            if (surfaceKey != null)
            {
                surfaceKey.SetValue("AutoConnectToSingletonSurface", this.AutoConnectToSingletonSurface? 1 : 0, RegistryValueKind.DWord);
                surfaceKey.SetValue("ListenForRemoteSurfaceConn", this.ListenForRemoteSurfaceConn ? 1 : 0, RegistryValueKind.DWord);

                int? portValue = (int?)surfaceKey.GetValue("cs_switcher_port");
                // A missing or zero stored port becomes 5958, and the port is written as 0 while
                // not listening. A stored 0 with listening on therefore writes 5958, and listening
                // off always writes 0.
                if (!portValue.HasValue || (portValue.HasValue && portValue.Value == 0))
                {
                    portValue = 5958;
                }

                surfaceKey.SetValue("cs_switcher_port", this.ListenForRemoteSurfaceConn? portValue.Value : 0, RegistryValueKind.DWord);

                string[] subkeyNames = surfaceKey.GetSubKeyNames();

                int minHwId =-1;
                int parsedId;
                // Copy of the list; each surface is removed once its record is rewritten, so it
                // updates at most one existing subkey, and whatever remains gets new subkeys.
                ObservableCollection<SurfaceModel> unmatchedSurfaces = new ObservableCollection<SurfaceModel>(SurfaceList);
                for (int i = 0; i < subkeyNames.Length; ++i)
                {
                    // minHwId ends as the highest ID among the numeric subkey names; new IDs
                    // continue from it.
                    if (int.TryParse(subkeyNames[i], out parsedId) && parsedId >= 0 && parsedId <= 9999)
                    {
                       minHwId = Math.Max(minHwId, parsedId);
                       RegistryKey surfaceinfo = Registry.LocalMachine.OpenSubKey(RegistryPath + "\\" + subkeyNames[i], true);
                       if (surfaceinfo != null)
                       {
                           Int64? clientMacInfo = (Int64?)surfaceinfo.GetValue("MacAddress");
                           if (clientMacInfo.HasValue)
                           {
                               // A second record with the same MAC finds nothing, because the
                               // first match already removed that surface from the copy.
                               int listindex = unmatchedSurfaces.IndexOf(new SurfaceModel(clientMacInfo.Value));
                               if (listindex > -1)
                               {
                                   surfaceinfo = unmatchedSurfaces[listindex].PopulateRegistryKey(surfaceinfo);
                                   surfaceinfo.Close();
                                   unmatchedSurfaces.RemoveAt(listindex);
                               }
                           }
                       }
                    }
                }

                //PX-5 4 digits
                foreach (SurfaceModel surf in unmatchedSurfaces)
                {
                    // New IDs continue above the highest numeric name: subkeys "0000" and "0003"
                    // lead to "0004" and "0005", and with no numeric subkeys minHwId stays -1, so
                    // the first new one is "0000".
                    minHwId = minHwId + 1;
                    // Padded to four digits, so 7 becomes "0007"; longer numbers keep all their
                    // digits.
                    string surfaceId = minHwId.ToString();

                    while (surfaceId.Length < 4) //add leading zero for each hw surface id. PX5
                    {
                        surfaceId = "0" + surfaceId;
                    }

                    RegistryKey surfaceinfo = surfaceKey.CreateSubKey(surfaceId);
                    surf.PopulateRegistryKey(surfaceinfo);
                    if (surfaceinfo != null)
                    {
                        surfaceinfo.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the process-wide IsRemoteSurfaceConfiguration flag by comparing the exact process
        /// name, binds the probe delegates, and starts with an empty list and channels 1 to 8; no
        /// native or registry call happens here.
        /// </summary>
        public SurfaceConfigurationManager()
        {
            String processName = Process.GetCurrentProcess().ProcessName;
            Trace.WriteLine(processName, "ProcessName");
            if (!String.IsNullOrEmpty(processName) && processName.Equals("Application.RemoteSurfaceConfiguration"))
            {
                SurfaceConfigurationManager.IsRemoteSurfaceConfiguration = true;
            }
            else
            {
                SurfaceConfigurationManager.IsRemoteSurfaceConfiguration = false;
            }

            SurfaceProbeCreate = SurfaceInterop.SurfaceProbeCreate;
            SurfaceProbeDestroy = SurfaceInterop.SurfaceProbeDestroy;
            SurfaceProbeDiscover = SurfaceInterop.SurfaceProbeDiscover;
            SurfaceProbeCount = SurfaceInterop.SurfaceProbeCount;
            SurfaceProbeGetMacAddress = SurfaceInterop.SurfaceProbeGetMacAddress;
            SurfaceProbeGetIpAddress = SurfaceInterop.SurfaceProbeGetIpAddress;

            this.SurfaceList = new ObservableCollection<SurfaceModel>();
            this.Channels = new List<int>();
            for (int x = 1; x < 9; ++x)
            {
                this.Channels.Add(x);
            }
        }
        /// <summary>
        /// Connections for surfaces judged assignable; UpdateLcdAndFirmware adds one per such
        /// surface and closes its connections after use, but keeps the object in this list.
        /// </summary>
        List<SurfaceConnection> _Conns = new List<SurfaceConnection>();
        /// <summary>
        /// Contacts one surface to read its ID and channel and, when it is free, update its
        /// firmware and LCD ID. The outputs start as "Unknown Surface" and -1 and keep those values
        /// if the IP is invalid or an exception occurs; an exception also shows a message box.
        /// </summary>
        private void UpdateLcdAndFirmware(Int64 ipAddress, String id, Int64 macAddress, out string surfaceId, out int hwChannel)
        {
            surfaceId = "Unknown Surface";
            hwChannel = -1;

            try
            {
                IPAddress ipadd = GetIpAddress(ipAddress);
                if (ipadd != null)
                {
                    surfaceId = "Unknown Surface";
                    string macAddressStr = new PhysicalAddress(BitConverter.GetBytes(macAddress)).ToString();
                    macAddressStr = string.Join("-", Enumerable.Range(0, 6).Select(i => macAddressStr.Substring(i * 2, 2)));

                    SurfaceConnection newConn = new SurfaceConnection(ipadd, id);

                    // The ID read here over the existing connection later decides the in-use label
                    // and whether a second read is needed.
                    bool tcpOpen = newConn.TryGetSurfaceId(false, out string surfaceFromTcp);
                    if (tcpOpen)
                    {
                        surfaceId = surfaceFromTcp;
                    }

                    bool useWeb = false;
                    // A definite answer from the connection decides assignability; null means it
                    // could not tell, and the web status page is checked instead.
                    bool? availableTcp = newConn.GetIsAvailable(false);
                    bool surfaceAssignable = true;
                    if (availableTcp.HasValue)
                    {
                        surfaceAssignable = availableTcp.Value;
                    }
                    else
                    {
                        useWeb = true;
                    }

                    if (useWeb)
                    {
                        using (TimedWebClient webClient = new TimedWebClient() { Timeout = 500 })
                        {
                            // The TCP connections are closed during the web check and reopened in
                            // finally, whatever the outcome.
                            newConn.CloseConnections();
                            webClient.Credentials = new NetworkCredential("admin", "admin");

                            string address = string.Format("http://{0}/status.shtml", ipadd.ToString());

                            try
                            {
                                surfaceAssignable = true;
                                string status = webClient.DownloadString(address);

                                int pos = 0;
                                // Scans every "CONNECTED(" marker and parses the next two
                                // characters as a count. "CONNECTED(02" gives 2 and marks the
                                // surface as in use, "CONNECTED(01" gives 1 and passes, and
                                // "CONNECTED(1)" fails to parse and is skipped.
                                do
                                {
                                    int nextpos = status.IndexOf("CONNECTED(", pos);
                                    if (nextpos == -1)
                                    {
                                        break;
                                    }

                                    pos = nextpos + "CONNECTED(".Length;

                                    int connections = -1;
                                    if (int.TryParse(status.Substring(nextpos + "CONNECTED(".Length, 2), out connections))
                                    {
                                        if (connections > 1)
                                        {
                                            surfaceAssignable = false;
                                            break;
                                        }
                                    }
                                } while (pos < status.Length);
                            }
                            catch
                            {
                                // A failed download, or a marker too near the end to take two
                                // characters, counts as free.
                                surfaceAssignable = true;
                            }
                            finally
                            {
                                newConn.OpenConnection();
                            }
                        }
                    }

                    // Only a free surface gets firmware and LCD updates; a surface in use is only
                    // labelled.
                    if (surfaceAssignable)
                    {
                        _Conns.Add(newConn);
                        _Conns.Last().UpdateFirmwareIfNecessary();
                        _Conns.Last().UpdateLcdId();

                        // Retries the ID read, with true as the first argument, when the earlier
                        // read failed.
                        if (!tcpOpen)
                        {
                            _Conns.Last().TryGetSurfaceId(true, out surfaceId);
                        }

                        // The channel is read after the updates and before the connections are
                        // closed.
                        hwChannel = _Conns.Last().HwChannel;
                        _Conns.Last().CloseConnections();
                    }
                    else
                    {
                        // Keeps the ID read over TCP and adds an in-use suffix, or uses a fixed
                        // in-use name when no ID was read.
                        if (tcpOpen)
                        {
                            surfaceId = surfaceId + "_(In_Use)";
                        }
                        else
                        {
                            surfaceId = "ZennoNia_Surface_(In_Use)";
                        }

                        newConn.CloseConnections();
                    }
                } // end if ipaddr not null
            }
            catch (Exception ex)
            {
                HandleException(ex, ": Failed to query surface firmware version. Please attempt to refresh and update the firmware when prompted. ");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Shows the exception type, the given text, the message and any inner exception in a
        /// message box. The text is appended right after the type name with no space, so callers
        /// start it with a separator such as " - " or ":".
        /// </summary>
        private static void HandleException(Exception ex, string ErrorMsg)
        {
            StringBuilder errorMessage = new StringBuilder();
            errorMessage.Append(ex.GetType());
            errorMessage.Append(ErrorMsg);
            errorMessage.Append(" ");
            errorMessage.Append(ex.Message);

            if (ex.InnerException != null)
            {
                errorMessage.Append(" ");
                errorMessage.Append(ex.InnerException);
            }

            MessageBox.Show(errorMessage.ToString());
        }
        /// <summary>
        /// Unpacks an address stored with the first octet in bits 24-31 of the low 32 bits.
        /// GetBytes on an Int64 yields 8 bytes, lowest first on little-endian machines, and the
        /// first four are reversed: 0xC0A80101 gives 01 01 A8 C0, which becomes 192.168.1.1. The
        /// upper 32 bits are ignored, so a sign-extended negative int decodes the same way.
        /// </summary>
        IPAddress GetIpAddress(Int64 longIpAddress)
        {
            byte[] ipAddressBytes = BitConverter.GetBytes(longIpAddress);
            if (ipAddressBytes.Length > 4)
            {
                byte[] ipV4addrBytes = new byte[4];
                for (int i = 0; i < 4; ++i)
                {
                    ipV4addrBytes[i] = ipAddressBytes[4 - (i + 1)];
                }

                return new IPAddress(ipV4addrBytes);
            }
            return null;
        }
        /// <summary>
        /// Writes the remote address only when it is set, and the port always, through the handle
        /// from RefreshSurfaceList; it does nothing before that handle exists.
        /// </summary>
        public void SaveRemoteData()
        {
            if (surfaceKey != null)
            {
                if (RemoteSurfAddr.HasValue)
                {
                    surfaceKey.SetValue("cs_switcher_ip", RemoteSurfAddr.Value, RegistryValueKind.DWord);
                }
                surfaceKey.SetValue("cs_switcher_port", RemoteSurfPort, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Returns true after updating the flags when the status is null or no surface has
        /// Allowed1stCSesConnected true; only enabled surfaces change. Otherwise nothing changes,
        /// and the result is whether every enabled surface has it true, so one enabled surface with
        /// true and another with null gives false. An empty list takes the first path.
        /// </summary>
        public bool SetSurfacesConnected(bool? connectionStatus)
        {
            bool connected = false;

            if (!connectionStatus.HasValue || SurfaceList.ToList().TrueForAll(surfModel => (surfModel.Allowed1stCSesConnected == null || surfModel.Allowed1stCSesConnected.Value == false)) == true)
            {
                if (connectionStatus.HasValue)
                {
                    // A true status marks Connected false and WasConnected true.
                    if (connectionStatus.Value)
                    {
                        foreach (SurfaceModel surfModel in SurfaceList)
                        {
                            if (surfModel.Enabled)
                            {
                                surfModel.Connected = false;
                                surfModel.WasConnected = true;
                            }
                        }
                    }
                    else
                    {
                        // A false status marks Connected true and WasConnected false.
                        foreach (SurfaceModel surfModel in SurfaceList)
                        {
                            if (surfModel.Enabled)
                            {
                                surfModel.Connected = true;
                                surfModel.WasConnected = false;
                            }
                        }
                    }
                }
                else
                {
                    // A null status clears both flags on each enabled surface.
                    foreach (SurfaceModel surfModel in SurfaceList)
                    {
                        if (surfModel.Enabled)
                        {
                            surfModel.Connected = false;
                            surfModel.WasConnected = false;
                        }
                    }
                }

                connected = true;
            }
            else
            {
                // With no enabled surfaces this is true, since TrueForAll over an empty list
                // returns true.
                connected = SurfaceList.ToList().Where(surfModel => surfModel.Enabled).ToList().TrueForAll(surfModel => (surfModel.Allowed1stCSesConnected != null && surfModel.Allowed1stCSesConnected.Value.GetValueOrDefault() == true));
            }

            return connected;
        }

        /// <summary>
        /// Forwards the address and status to the SetConnectionStatus of every enabled surface;
        /// disabled surfaces are skipped.
        /// </summary>
        public void SetSurfaceConnected(String ipaddr, bool? connectionStatus)
        {
            foreach (SurfaceModel surfModel in this.SurfaceList)
            {
                if (surfModel.Enabled)
                {
                    surfModel.SetConnectionStatus(ipaddr, connectionStatus);
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. It returns false when no nonzero remote address is set or
        /// no client could be created, true after a connect call, and null when an existing client
        /// was disconnected because the address or port changed. In that last case port and addr
        /// already hold the new target, so the next call sees no change and connects.
        /// </summary>
        public async Task<bool?> InitiateRemoteSurfaceConnectionAsync(Action<bool> SurfConnStatusDelegate)
        {
            bool? Connecting = false;
            await Task.Run(() =>
            {
                try
                {
                    if (RemoteSurfAddr.HasValue && RemoteSurfAddr.Value != 0)
                    {
                        Trace.WriteLine("InitiateRemoteSurfaceConnection");

                        // The callback is wrapped and pinned only on the first call; later calls
                        // keep it and ignore their SurfConnStatusDelegate until ClosingDown or
                        // ZeroSurfaceProbe clears fPtr.
                        if (fPtr == null)
                        {
                            Trace.WriteLine("Surface Client CAll Back!");
                            fPtr = new SurfaceInterop.SurfaceConnStatusCallback(SurfConnStatusDelegate);
                            StartPinning(fPtr);
                        }

                        try
                        {
                            // Compared before port and addr are overwritten; on the very first
                            // call both are 0, but the create branch takes precedence.
                            bool newconn = addr != RemoteSurfAddr.Value || port != RemoteSurfPort;
                            this.port = RemoteSurfPort;
                            this.addr = RemoteSurfAddr.Value;

                            if (surfaceProbe == IntPtr.Zero)
                            {
                                Trace.WriteLine("Surface Client Created!");
                                surfaceProbe = SurfaceInterop.SurfaceConnectClientCreate();
                            }
                            else if (newconn)
                            {
                                SurfaceInterop.SurfaceConnectClientDisconnect(surfaceProbe);
                                Connecting = null;
                            }

                            // Connecting is null only after a disconnect, so a changed target
                            // never reconnects within the same call.
                            if (Connecting.HasValue && surfaceProbe != IntPtr.Zero)
                            {
                                this.port = RemoteSurfPort;
                                this.addr = RemoteSurfAddr.Value;

                                Connecting = true;
                                Trace.WriteLine("Surface Client Connect!");
                                SurfaceInterop.SurfaceConnectClient(surfaceProbe, port, addr, fPtr);

                                Trace.WriteLine(String.Format("{0}:{1}:{2}", surfaceProbe.ToString(), port, addr), "Surface Client Connected!");
                            }
                            else
                            {
                                Trace.WriteLine("DID NOT CONNECT");
                            }
                        }
                        catch (Exception InteropEx)
                        {
                            Trace.WriteLine(InteropEx.Message, "EXCEPTION #3.18c");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                    // Any other failure disconnects whatever handle is held.
                    SurfaceInterop.SurfaceConnectClientDisconnect(surfaceProbe);
                }
            });
            return Connecting;
        }

        /// <summary>
        /// Forgets the client handle and callback without calling native code, so the next connect
        /// creates a new client.
        /// </summary>
        public void ZeroSurfaceProbe()
        {
            surfaceProbe = IntPtr.Zero;
            fPtr = null;
        }

        /// <summary>
        /// Disconnects but keeps the handle, so a later connect to the same address and port reuses
        /// this client.
        /// </summary>
        public void CloseSurfProbe()
        {
            if (surfaceProbe != IntPtr.Zero)
            {
                SurfaceInterop.SurfaceConnectClientDisconnect(surfaceProbe);
            }
        }

        /// <summary>
        /// Asks the native client to reset its socket; it does nothing when there is no client.
        /// </summary>
        public void ResetSurfProbe()
        {
            if (surfaceProbe != IntPtr.Zero)
            {
                SurfaceInterop.SurfaceConnectClientResetSocket(surfaceProbe);
            }
        }

        /// <summary>
        /// Sends a status message through the client, so 1.5 and 10 give "rsc connected:1.5:10",
        /// with the double formatted by the current culture. This method and the next three pass
        /// the current handle as is, so they depend on a client having been created.
        /// </summary>
        public void RSCConnected(double intervale, int max_counter)
        {
            SurfaceInterop.SurfaceConnectClientInfo(surfaceProbe, "surface_connected_info", "rsc connected:"+intervale.ToString()+":"+max_counter.ToString());
        }

        /// <summary>
        /// Reports a manual disconnect under the same surface_connected_info key.
        /// </summary>
        public void ManualDisConnected()
        {
            SurfaceInterop.SurfaceConnectClientInfo(surfaceProbe, "surface_connected_info", "manual disconnected");
        }

        /// <summary>
        /// Reports a disconnected surface by name under a separate key.
        /// </summary>
        public void GeminiDisconnected(string SurfaceName)
        {
            SurfaceInterop.SurfaceConnectClientInfo(surfaceProbe, "surface_disconnected", SurfaceName);
        }
        /// <summary>
        /// Sends a ping message under the surface_connected_info key.
        /// </summary>
        public void RSCPing()
        {
            SurfaceInterop.SurfaceConnectClientInfo(surfaceProbe, "surface_connected_info", "rsc ping");
        }

        /// <summary>
        /// Full teardown, only when a client exists. It disconnects first, then frees the callback
        /// handle after the native side has been told to stop, then clears both fields so a later
        /// connect starts over. GC.Collect then lets the released delegate be reclaimed.
        /// </summary>
        public void ClosingDown()
        {
            if (surfaceProbe != IntPtr.Zero)
            {
                Trace.WriteLine("Closing down connection...");
                SurfaceInterop.SurfaceConnectClientDisconnect(surfaceProbe);
                EndPinning();
                surfaceProbe = IntPtr.Zero;
                fPtr = null;
                GC.Collect();
            }
        }

        /// <summary>
        /// A normal GCHandle keeps the delegate reachable, so the collector cannot reclaim it while
        /// native code holds its function pointer; only one handle exists at a time.
        /// </summary>
        private void StartPinning(SurfaceInterop.SurfaceConnStatusCallback fPtr)
        {
            if (fPtr != null && !FuctionPinHandle.IsAllocated)
            {
                Trace.WriteLine("Start Pinning...");
                FuctionPinHandle = GCHandle.Alloc(fPtr);
            }
        }

        /// <summary>
        /// A second call does nothing, because IsAllocated is then false.
        /// </summary>
        private void EndPinning()
        {
            if (FuctionPinHandle.IsAllocated)
            {
                Trace.WriteLine("End Pinning...");
                FuctionPinHandle.Free();
            }
        }
    }
}
