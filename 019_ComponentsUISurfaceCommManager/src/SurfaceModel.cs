/*
 * Holds one surface's configuration and connection state for data binding: a six-byte hardware
 * address that defines equality, an enabled flag, a memo, the configured channel and model id, and
 * the hardware channel reported by the device. Display names come from a model lookup table,
 * falling back to the id with underscores turned into spaces. SetConnectionStatus and Enabled
 * drive the Connected, WasConnected, SignalWasConnected and DisconnectedNotified flags, whose
 * setters trigger each other. PopulateRegistryKey writes the persisted fields to a registry key,
 * and changes to Channel or HwChannel raise PropertyChanged for ChannelMatchesSurface only.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Net;

namespace Components.UI.SurfaceCommManager
{
    public class SurfaceModel : INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// On a little-endian machine the bytes are put in most-significant-first order and the
        /// first two are dropped, keeping the low six bytes as they are. For example,
        /// 0x0000112233445566 gives "00-00-11-22-33-44-55-66", then "11-22-33-44-55-66", then
        /// 0x112233445566.
        /// </summary>
        public SurfaceModel(long reversedAddress)
        {
            byte[] bytePattern = BitConverter.GetBytes(reversedAddress);
            Array.Reverse(bytePattern);
            string strVersion = BitConverter.ToString(bytePattern).Remove(0, 6);
            _Address = long.Parse(strVersion.Replace("-", ""), System.Globalization.NumberStyles.HexNumber);
        }

        /// <summary>
        /// Here the bytes stay in little-endian order and only the first six are kept, so the low
        /// six bytes come out reversed. For example, 0x0000112233445566 gives "66-55-44-33-22-11",
        /// which parses to 0x665544332211.
        /// </summary>
        public SurfaceModel(long address, IPAddress ipaddr, int id)
        {
            string strVersion = BitConverter.ToString(BitConverter.GetBytes(address)).Remove(17);
            _Address = long.Parse(strVersion.Replace("-", ""), System.Globalization.NumberStyles.HexNumber);
            iPAddress = ipaddr;
            _ID = id;
        }

        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Known models use their DisplayV entry, so VMC1_JR shows as 2-Stripe; other ids such as
        /// TC1_L show as "TC1 L".
        /// </summary>
        public string SurfaceName
        {
            get
            {
                string ret = null;
                if (SurfaceNameReplacementDict.ContainsKey(_SurfaceID))
                {
                    ret = SurfaceNameReplacementDict[_SurfaceID].DisplayV;
                }
                else
                {
                    ret = _SurfaceID.Replace("_", " ");
                }
                return ret;
            }
        }

        /// <summary>
        /// Uses the same lookup as SurfaceName but returns DevV, so VMC1_4S gives CS-gemini.
        /// </summary>
        public string SurfaceModuleName
        {
            get
            {
                string ret = null;
                if (SurfaceNameReplacementDict.ContainsKey(_SurfaceID))
                {
                    ret = SurfaceNameReplacementDict[_SurfaceID].DevV;
                }
                else
                {
                    ret = _SurfaceID.Replace("_", " ");
                }
                return ret;
            }
        }

        public int HwChannel
        {
            get
            {
                return _HwChannel;
            }
            set
            {
                // Only ChannelMatchesSurface is announced, so bindings on HwChannel, HwChannelStr
                // or SurfaceNameAndCh are not notified.
                _HwChannel = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ChannelMatchesSurface"));
                }
            }
        }

        public string HwChannelStr
        {
            get
            {
                // Values below 1, including the default -1, give an empty string, which
                // SurfaceNameAndCh treats as no channel.
                if (HwChannel < 1)
                {
                    return "";
                }
                else
                {
                    return HwChannel.ToString();
                }
            }
        }

        public string SurfaceNameAndCh
        {
            get
            {
                // For example, this gives "4-Stripe: 3" when the hardware channel is 3, and just
                // the name otherwise.
                if (!string.IsNullOrEmpty(HwChannelStr))
                {
                    return SurfaceName + ": " + HwChannelStr;
                }
                else
                {
                    return SurfaceName;
                }
            }
        }

        public bool ChannelMatchesSurface
        {
            get
            {
                // Compares the device-reported channel with the configured one. With the defaults
                // of -1 and 1 this is false until a channel is reported.
                return (_HwChannel == Channel);
            }
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                _Enabled = value;
                // Disabling clears both connection flags, and if WasConnected was true its setter
                // also raises SignalWasConnected.
                if (value == false)
                {
                    Connected = false;
                    WasConnected = false;
                }
            }
        }

        public string Memo
        {
            get { return _Memo; }
            set { _Memo = value; }
        }

        public int Channel
        {
            get
            {
                return _Channel;
            }
            set
            {
                _Channel = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ChannelMatchesSurface"));
                }
            }
        }

        public int ID
        {
            get { return _ID; }
        }

        public string SurfaceID
        {
            get { return _SurfaceID; }
            set { _SurfaceID = value; }
        }

        public IPAddress iPAddress { get; set; }

        public bool Connected
        {
            get { return _connected; }
            set
            {
                // Only a real change has any effect. Connecting clears DisconnectedNotified and,
                // while Allowed1stCSesConnected is still null, creates it with Value true.
                if (_connected != value)
                {
                    _connected = value;
                    if (value)
                    {
                        DisconnectedNotified = false;

                        if (Allowed1stCSesConnected == null)
                        {
                            Allowed1stCSesConnected = new SetOnce<bool?>() { Value = true };
                        }
                    }
                    System.Diagnostics.Trace.WriteLine(Connected, "Connected");
                }
            }
        }

        public SetOnce<bool?> Allowed1stCSesConnected
        {
            get { return _allowed1stCSesConnected; }
            set { _allowed1stCSesConnected = value; }
        }




        public bool WasConnected
        {
            get { return _wasconned; }
            set
            {
                // Only the change from true to false sets SignalWasConnected and clears
                // DisconnectedNotified, so SignalWasConnected marks a lost earlier connection
                // until ResetSignalWasConnected clears it.
                if (_wasconned != value)
                {
                    var wasconned = _wasconned;
                    _wasconned = value;
                    if (wasconned)
                    {
                        SignalWasConnected = true;
                        DisconnectedNotified = false;
                    }
                    System.Diagnostics.Trace.WriteLine(WasConnected, "WasConnected");
                }
            }
        }

        public bool SignalWasConnected
        {
            get { return _signalwasconnected; }
            set
            {
                if (_signalwasconnected != value)
                {
                    _signalwasconnected = value;
                    System.Diagnostics.Trace.WriteLine(WasConnected, "SignalWasConnected");
                }
            }
        }

        public bool DisconnectedNotified
        {
            get { return _disconnectNotified; }
            set { _disconnectNotified = value; }
        }

        #region Private Members
        /// <summary>
        /// The model id a new SurfaceModel starts with, which gives the name 4-Stripe.
        /// </summary>
        public const string DefaultSurfaceID = "VMC1_4S";

        /// <summary>
        /// The six-byte address built by the constructors. Equals, GetHashCode and the MacAddress
        /// registry value all use it.
        /// </summary>
        private long _Address;
        private bool _Enabled;
        private int _ID;
        private bool _connected;
        private SetOnce<bool?> _allowed1stCSesConnected;

        private bool _wasconned;
        private bool _signalwasconnected;
        private bool _disconnectNotified;
        #endregion

        #region Public Members

        /// <summary>
        /// Models that are not listed here, such as VMC1_2S and TC1_L, fall back to their id with
        /// spaces.
        /// </summary>
        public static readonly Dictionary<string, (string DisplayV, string DevV)> SurfaceNameReplacementDict = new Dictionary<string, (string, string)>
        {
            { "VMC1_JR",    ("2-Stripe", "CS-gemini_Jr")},
            { "VMC1_4S",    ("4-Stripe", "CS-gemini")},

            
        };

        private string _Memo = string.Empty;
        private int _Channel = 1;
        private int _HwChannel = -1;
        private string _SurfaceID = DefaultSurfaceID;

        #endregion

        #region REGISTRY

        /// <summary>
        /// Writes the persisted fields into the given key and returns that same key, with Enabled
        /// written as 1 or 0. HwChannel, the IP address and the connection flags are not stored.
        /// </summary>
        public RegistryKey PopulateRegistryKey(RegistryKey key)
        {
            key.SetValue("MacAddress", _Address, RegistryValueKind.QWord);
            key.SetValue("Enabled", (_Enabled == true ? 1 : 0), RegistryValueKind.DWord);
            key.SetValue("SurfaceID", SurfaceID, RegistryValueKind.String);
            key.SetValue("Channel", _Channel, RegistryValueKind.DWord);
            key.SetValue("Memo", _Memo);

            return key;
        }

        /// <summary>
        /// Two models are equal when their addresses match, whatever their other fields.
        /// GetHashCode uses the same value, so sets and dictionaries agree with Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            SurfaceModel tmpobj = obj as SurfaceModel;
            if (tmpobj == null)
            {
                return false;
            }
            else
            {
                return _Address == tmpobj._Address;
            }
        }

        public override int GetHashCode()
        {
            return _Address.GetHashCode();
        }

        public void SetConnectionStatus(string ipStr, bool? connectionStatus)
        {
            // Acts only when ipStr parses to this model's address, and IPAddress.Parse throws on a
            // malformed string. A true status sets Connected false and WasConnected true, false
            // sets Connected true, and null clears both.
            if (IPAddress.Parse(ipStr).ToString() == iPAddress.ToString())
            {
                if (connectionStatus.HasValue)
                {
                    if (connectionStatus.Value)
                    {
                        Connected = false;
                        WasConnected = true;
                    }
                    else
                    {
                        Connected = true;
                        WasConnected = false;
                    }
                }
                else
                {
                    Connected = false;
                    WasConnected = false;
                }
            }
        }

        public void ResetSignalWasConnected()
        {
            // Clears the flag that is set when WasConnected goes from true to false.
            SignalWasConnected = false;
        }

        private IPAddress GetIpAddress(long longIpAddress)
        {
            byte[] allBytes = BitConverter.GetBytes(longIpAddress);
            if (allBytes.Length > 4)
            {
                byte[] ipAddressBytes = new byte[4];
                for (int i = 0; i < 4; i++)
                {
                    ipAddressBytes[i] = allBytes[(4 - (i + 1))];
                }

                return new IPAddress(ipAddressBytes);
            }

            return null;
        }

        #endregion
    }
}
