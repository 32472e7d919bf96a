/*
 * Talks to one control surface over two TCP connections, on ports 23 and 26, which the constructor
 * opens. It writes an LCD identity line, identifies the surface model from a cached heartbeat text
 * or an identify command, reports whether the surface is free or registered to the local
 * registration's hardware id, and checks and flashes firmware. ProcessHeartbeat reads the
 * heartbeat once from port 23, and TryGetSurfaceId, GetIsAvailable and UpdateFirmwareIfNecessary
 * then reuse it, so it holds only what arrived in that one-second window. Each exchange writes a
 * command, sleeps, and then lets ReadFromSurface collect only the bytes already buffered. All of
 * this blocks the calling thread, and a firmware update blocks it for about twenty seconds per
 * connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using FrameWork.Versions.Base.CLR;

namespace Components.UI.SurfaceCommManager
{
    public class SurfaceConnection
    {
        /// <summary>
        /// Label text that UpdateLcdId writes to the LCD; every firmware dialog also shows it.
        /// </summary>
        protected string _IdStr;
        /// <summary>
        /// Raw text read once from the port 23 stream. It is null until ProcessHeartbeat runs, and
        /// after that the parsing methods reuse it without reading again.
        /// </summary>
        protected string _HeartBeat;
        protected IPAddress _ipAddress;

        /// <summary>
        /// Bundled firmware image per model. Version is in tenths: 35 is compared as an integer
        /// against the three digits the surface reports, and is displayed as 3.5.
        /// </summary>
        public List<Firmware> FirmwareList = new List<Firmware>()
        {
            new Firmware() { FirmwareType = FirmwareType.Gemini, Path = "pack://application:,,,/Components.UI.SurfaceCommManager;component/Firmware/FirmwareUpdate.txt", Version = 35 },
            new Firmware() { FirmwareType = FirmwareType.GeminiJr, Path = "pack://application:,,,/Components.UI.SurfaceCommManager;component/Firmware/JrFirmwareUpdate.txt", Version = 30 },
            new Firmware() { FirmwareType = FirmwareType.Tc1, Path = "pack://application:,,,/Components.UI.SurfaceCommManager;component/Firmware/Tc1FirmwareUpdate.txt", Version = 15 },
        };
        
        /// <summary>
        /// Both dictionaries are keyed by TCP port number, 23 and 26, and OpenConnection fills them
        /// together.
        /// </summary>
        protected Dictionary<int, TcpClient> _TcpClients = new Dictionary<int, TcpClient>();
        protected Dictionary<int, NetworkStream> _SurfStreams = new Dictionary<int, NetworkStream>();

        /// <summary>
        /// Stays -1 until UpdateFirmwareIfNecessary parses a two-digit CH field from the heartbeat.
        /// </summary>
        protected int _hwChannel = -1;

        public SurfaceConnection(IPAddress ip, string idStr)
        {
            _IdStr = idStr;
            _ipAddress = ip;

            FirmwareList.TrueForAll(firm => IsPackPathValid(firm));

            // Connects at once, so construction throws if either port cannot be reached.
            OpenConnection();
        }

        public void OpenConnection()
        {
            // Overwrites any earlier client and stream for the port. Port 23 is connected before
            // 26, so a failure on 26 leaves 23 open.
            _TcpClients[23] = new TcpClient();
            _TcpClients[23].Connect(_ipAddress, 23);
            _SurfStreams[23] = _TcpClients[23].GetStream();

            _TcpClients[26] = new TcpClient();
            _TcpClients[26].Connect(_ipAddress, 26);
            _SurfStreams[26] = _TcpClients[26].GetStream();
        }

        public void UpdateLcdId()
        {
            SendLcdId(_SurfStreams[23], _IdStr);
        }

        public void CloseConnections()
        {
            // Only the streams are closed and the dictionaries keep the closed entries, so
            // OpenConnection must run again before any other call uses them.
            foreach (var stream in _SurfStreams.Values)
            {
                stream.Close();
            }
        }

        public void UpdateFirmwareIfNecessary()
        {
            string surfaceId;

            //if it resets we dont have a chance to get the id nor a heartbeat
            if(!TryGetSurfaceId(true, out surfaceId))
            {
                // Without a recognised model there is no firmware to compare against, so nothing
                // is checked or flashed.
                return;
            }

            FirmwareType type = FirmwareType.Unknown;

            // The VMC1 4S and 2S models share the Gemini image.
            switch (surfaceId)
            {
                case "VMC1_JR":
                    type = FirmwareType.GeminiJr;
                    break;
                case "TC1_L":
                    type = FirmwareType.Tc1;
                    break;
                case "VMC1_4S":
                    type = FirmwareType.Gemini;
                    break;
                case "VMC1_2S":
                    type = FirmwareType.Gemini;
                    break;
                default:

                    break;
            }

            Firmware firmware = FirmwareList.Where(f => f.FirmwareType == type).FirstOrDefault();
            // Parallel lists: each out-of-date stream adds its installed version and the bundled
            // version at the same position.
            var badUpdate = new List<NetworkStream>();
            var installedVersions = new List<double>();
            var availableVersions = new List<double>();




            if(firmware != null)
            {
                var version = firmware.Version / 10.0;
                var versionint = firmware.Version;
                // Both ports are queried, so a surface can be flagged on one connection and not on
                // the other.
                foreach (NetworkStream stream in _SurfStreams.Values)
                {
                    // Version query. The 20 ms sleep gives the reply time to arrive, because
                    // ReadFromSurface collects only bytes that are already buffered.
                    string revMsg = "V\r";
                    SendMsg(stream, revMsg);
                    Thread.Sleep(20);
                    string resp = ReadFromSurface(stream);

                    // The version is the three characters after the first '~'. For example, a
                    // reply containing "~034" gives 34, shown as 3.4, which is below 35 and queues
                    // this stream for update.
                    var index = resp.IndexOf('~');
                    if(index >= 0 && resp.Length > (index + 3))
                    {
                        var verStr = resp.Substring(index + 1, 3);
                        int installedVersion = int.MaxValue;
                        int.TryParse(verStr, out installedVersion);
                        var actVersion = installedVersion / 10.0;
                        if(installedVersion < versionint)
                        {
                            badUpdate.Add(stream);
                            installedVersions.Add(actVersion);
                            availableVersions.Add(version);
                        }
                    }
                    // Normally this was already set by TryGetSurfaceId at the top of this method.
                    if(_HeartBeat == null)
                    {
                        ProcessHeartbeat();
                    }
                    // The channel is the two characters after "CH", and the length check makes
                    // sure both exist, so "CH07" gives 7. It is parsed once per stream but always
                    // from the same cached heartbeat, so every pass yields the same value.
                    var hbIndex = _HeartBeat.IndexOf("CH");
                    if (hbIndex >= 0 && _HeartBeat.Length > (hbIndex + 3))
                    {
                        var chStr = _HeartBeat.Substring(hbIndex + 2, 2);
                        int ch = -1;
                        if (int.TryParse(chStr, out ch))
                        {
                            _hwChannel = ch;
                        }
                    }
                }

            }

            if (badUpdate.Count > 0 && firmware != null)
            {
                MessageBoxButton buttons = MessageBoxButton.YesNo;
                MessageBoxImage image = MessageBoxImage.Warning;

                // Both lists hold one value per flagged stream, and Min picks the lowest installed
                // version for the prompt.
                MessageBoxResult results = MessageBox.Show($"Surface {_IdStr} is out of date.\nUpdating takes about 45 seconds. \n\nInstalled: {installedVersions.Min():0.0}\nAvailable: {availableVersions.Min():0.0}", "Update Firmware?", buttons, image);

                if (results == MessageBoxResult.Yes || results == MessageBoxResult.OK)
                {
                    var retry = true;

                    while (retry)
                    {
                        // The image is reloaded on every attempt, and a missing resource ends the
                        // method without a message.
                        var stringResource = Application.GetResourceStream(new Uri(firmware.Path, UriKind.RelativeOrAbsolute));

                        if (stringResource == null || stringResource.Stream == null)
                        {
                            retry = false;
                            return;
                        }

                        var stringBytes = new byte[stringResource.Stream.Length];
                        int read = stringResource.Stream.Read(stringBytes, 0, stringBytes.Length);
                        // Every '\n' byte is removed before sending, so any line breaks go out as
                        // '\r' only.
                        var filteredBytes = stringBytes.Where(b => b != '\n').ToArray();

                        bool noFails = true;
                        foreach (NetworkStream stream in badUpdate)
                        {
                            // The waiting window is created, shown and later closed through the
                            // dispatcher, so the UI work runs on the window's thread whichever
                            // thread calls this.
                            WaitingPanel wait = null;
                            Application.Current.Dispatcher.Invoke(() => {
                                wait = new WaitingPanel() { WaitingMessage = "Updating Firmware..." };
                                wait.Show();
                            });

                            stream.Write(filteredBytes, 0, filteredBytes.Length);
                            // A fixed 20-second wait before reading the result, because the read
                            // loop below only drains what has already arrived.
                            Thread.Sleep(20 * 1000);

                            stream.ReadTimeout = 1000;
                            int c = 0;
                            List<byte> lsBytes = new List<byte>();

                            while (c != -1 && stream.DataAvailable)
                            {
                                c = stream.ReadByte();
                                if (c != -1)
                                {
                                    lsBytes.Add((byte)c);
                                }
                            }
                            string status = Encoding.ASCII.GetString(lsBytes.ToArray());

                            // Any stream whose reply lacks SUCCESS marks the whole attempt as
                            // failed. A retry rewrites the image to every stream in badUpdate,
                            // including the ones that succeeded.
                            if(!status.Contains("SUCCESS"))
                            {
                                noFails = false;
                            }

                            Application.Current.Dispatcher.Invoke(() => {
                                wait.Close();
                            });
                        }

                        if (noFails)
                        {
                            retry = false;
                            MessageBox.Show($"Surface {_IdStr} updated to " + availableVersions.Min().ToString("0.0") + ".");
                        }
                        else
                        {
                            MessageBoxButton b = MessageBoxButton.YesNo;
                            MessageBoxImage i = MessageBoxImage.Warning;

                            MessageBoxResult r = MessageBox.Show($"The surface {_IdStr} failed to update. Retry?" , "Update Failed", b, i);

                            // Declining ends the loop with no further action.
                            retry = (r == MessageBoxResult.Yes || r == MessageBoxResult.OK);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the identify command on the given port, waits 250 ms, and returns the four
        /// characters starting at the first '~', such as "~010", or an empty string when no such
        /// field arrived. TryGetSurfaceId uses an empty answer on port 26 to tell the 2S model from
        /// the 4S.
        /// </summary>
        public string AskSurfaceForIdResp(int port)
        {
            string surfaceId = string.Empty;
            string idMsg = "I\r";
            SendMsg(_SurfStreams[port], idMsg);
            Thread.Sleep(250);
            string resp = ReadFromSurface(_SurfStreams[port]);

            var index = resp.IndexOf('~');
            if (index >= 0 && resp.Length > (index + 3))
            {
                surfaceId = resp.Substring(index, 4);
            }
            return surfaceId;
        }

        //return false if unknown
        public bool TryGetSurfaceId(bool forceCommand, out string surfaceId)
        {
            // oldId holds the short code such as "~011", and newId holds the model name returned
            // to callers.
            string oldId = null;
            string newId = null;

            if (_HeartBeat == null)
            {
                ProcessHeartbeat();
            }

            // A heartbeat code is '|' followed by three characters. It is rewritten to the '~'
            // form used by the identify reply, so "|011" becomes "~011".
            int idIndex = _HeartBeat.IndexOf('|');
            if (idIndex >= 0 && _HeartBeat.Length >= (idIndex + 4))
            {
                oldId = _HeartBeat.Substring(idIndex, 4).Replace('|', '~');
            }
            else if (forceCommand)
            {
                // Without a heartbeat code, the surface is asked directly only when forceCommand
                // is set; otherwise oldId stays null and the result is false.
                oldId = AskSurfaceForIdResp(23);
            }

            if (oldId == "~011")
            {
                newId = "VMC1_JR";
            }
            else if (oldId == "~012")
            {
                newId = "TC1_L";
            }
            else if (oldId == "~010")
            {
                // Code ~010 covers two models: any reply on port 26 means the 4S model, and no
                // reply means the 2S.
                if (AskSurfaceForIdResp(26).Length > 0)
                {
                    newId = "VMC1_4S";
                }
                else
                {
                    newId = "VMC1_2S";
                }
            }

            if (newId != null)
            {
                surfaceId = newId;
                return true;
            }
            else
            {
                // The out value is never null, even when the model is not recognised.
                surfaceId = "Unknown Surface";
                return false;
            }
        }

        /// <summary>
        /// The last channel parsed by UpdateFirmwareIfNecessary, or -1 if none has been parsed.
        /// </summary>
        public int HwChannel
        {
            get
            {
                return _hwChannel;
            }
        }

        //null if unknown
        public bool? GetIsAvailable(bool checkRegistration = true)
        {
            //a 13 character string returned from the surface
            //? and then 12 chars

            if (_HeartBeat == null)
            {
                ProcessHeartbeat();
            }

            // Reads the 12 characters after '?' in the cached heartbeat, and returns true when
            // they are all zeros.
            int idx = _HeartBeat.IndexOf('?');
            if (idx >= 0 && _HeartBeat.Length >= (idx + 13))
            {
                string freeId = _HeartBeat.Substring(idx + 1, 12);

                if (freeId == "000000000000")
                {
                    //not registered it is free
                    return true;
                }
                else if (checkRegistration)
                {
                    //also check if registered to us
                    var reg = Registration.GetRegistrationObject();
                    if (reg != null)
                    {
                        // The registration's hardware id is formatted as 12 uppercase hex digits,
                        // so 0x1A2B becomes "000000001A2B". It is then compared case-insensitively
                        // with the heartbeat field.
                        string deviceID = reg.HardwareIdDword().ToString("X12");
                        if (deviceID != null)
                        {
                            if (string.Equals(deviceID, freeId, StringComparison.OrdinalIgnoreCase))
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            // Null covers three cases: a missing or short '?' field, a non-zero owner when
            // checkRegistration is false, and a missing registration object.
            return null;
        }

        /// <summary>
        /// Waits one second so the surface has time to send, then stores whatever port 23 has
        /// buffered. An empty string still counts as read, so later parsers find no fields instead
        /// of reading again.
        /// </summary>
        public void ProcessHeartbeat()
        {
            Thread.Sleep(1000);
            _HeartBeat = ReadFromSurface(_SurfStreams[23]);
        }

        protected void SendMsg(NetworkStream stream, string msg)
        {
            // ASCII encoding turns any non-ASCII character into '?'.
            Byte[] sendBytes = Encoding.ASCII.GetBytes(msg.ToCharArray(), 0, msg.Length);
            stream.Write(sendBytes, 0, sendBytes.Length);
        }

        /// <summary>
        /// Returns only bytes that are already buffered. The loop stops as soon as DataAvailable is
        /// false, so it never waits for a slow reply and can return an empty string, which is why
        /// callers sleep first. The one-second ReadTimeout limits each single ReadByte.
        /// </summary>
        protected string ReadFromSurface(NetworkStream stream)
        {
            stream.ReadTimeout = 1000;
            int c = 0;
            List<byte> lsBytes = new List<byte>();

            while (c != -1 && stream.DataAvailable)
            {
                c = stream.ReadByte();
                if (c != -1)
                {
                    lsBytes.Add((byte)c);
                }
            }

            return Encoding.ASCII.GetString(lsBytes.ToArray());
        }

        private void SendLcdId(NetworkStream stream, string id)
        {
            // Padded to at least 80 characters, and longer ids are sent uncut; for example, id "A"
            // gives "ID: A" followed by 75 spaces.
            id = ("ID: " + id).PadRight(80);
            var msg = "L10080" + id + "\r"; // L : command to send to surface 1 : the LCD line to add text and 00 : the length of the message
            SendMsg(stream, msg);
            Thread.Sleep(20);
        }

        /// <summary>
        /// True only when the pack resource opens and contains non-empty text. An IOException,
        /// which GetResourceStream raises for a missing resource, is traced and gives false, and a
        /// null firmware also gives false.
        /// </summary>
        private bool IsPackPathValid(Firmware foundFirmware)
        {
            var IsValid = false;

            if (foundFirmware != null)
            {
                Uri resourceLocater = new Uri(foundFirmware.Path, UriKind.RelativeOrAbsolute);
                try
                {
                    using (var reader = new StreamReader(Application.GetResourceStream(resourceLocater).Stream))
                    {
                        IsValid = !String.IsNullOrEmpty(reader.ReadToEnd());
                    }
                }
                catch (IOException ioe)
                {
                    System.Diagnostics.Trace.WriteLine(ioe.Message);
                }
            }
            return IsValid;
        }

    }
}
