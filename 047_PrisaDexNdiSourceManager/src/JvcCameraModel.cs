/*
 * Camera model with credentials, a port and a UDP mode. The mode switches the URL between a
 * loopback UDP address and an RTSP address built from the credentials, IP and port. Changing the
 * mode resets the port to that mode's default and raises notifications so that bound views and IP
 * validation refresh. The class re-implements IDataErrorInfo, so interface calls reach its own
 * indexer instead of the base one, and that indexer skips IP checks in UDP mode.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace PrisaDex.NdiSourceManager
{
	public class JvcCameraModel : IpCameraModel, IDataErrorInfo
	{
        private bool _UdpMode;

        public string Username { get; set; }

		public string Password { get; set; }

		public int Port { get; set; }

		public bool UdpMode
		{
			get
            {
				return _UdpMode;
            }
			set
			{
				if ( value == _UdpMode )
					return;
				// Every mode change overwrites Port: true gives 6504 and false gives 554,
				// replacing any port the user typed before.
				Port = value ? 6504 : 554;
				_UdpMode = value;
				NotifyPropertyChanged( "Port" );
				NotifyPropertyChanged("IsNotUdpMode");
                // Raising Ip makes a binding that validates through IDataErrorInfo query the
                // indexer again, which clears or restores the IP error for the new mode.
                NotifyPropertyChanged( "Ip" );
            }
		}

		public bool IsNotUdpMode
		{
			get
			{
				return ! _UdpMode;
			}
		}

		public JvcCameraModel() : base()
		{
			// _UdpMode is already false at this point, so the setter returns early and leaves Port
			// unset; the next line sets it.
			this.UdpMode = false;
			this.Port = 554;
			this.Username = "jvc";
		}

		public JvcCameraModel( string cameraName, string memo, string ip, string username, string password, int port, bool udpMode )
		{
			this.CameraName = cameraName;
			this.Memo = memo;
			this.Ip = ip;
			this.Username = username;
			this.Password = password;
			// The mode is set before Port so that the stored port wins over the mode default:
			// udpMode true with port 7000 ends at 7000, not 6504.
			this.UdpMode = udpMode;
			this.Port = port;
		}

        public override string CameraType
		{
			get { return "JVC"; }
		}

        public override string Url
		{
			get
			{
                if ( this.UdpMode )
				{
					return "udp://127.0.0.1:" + this.Port.ToString() + "/";
				}
				else
				{
					return "rtsp://" + formatUsernameAndPassword( this.Username, this.Password ) + this.Ip + ":" + this.Port.ToString() + "/stream";
				}
			}
		}

		public override void SaveToRegistry( RegistryKey key )
		{
			key.SetValue( "Enabled", this.Enabled ? 1 : 0, RegistryValueKind.DWord );
			key.SetValue( "ClockType", this.ClockType, RegistryValueKind.DWord );
			key.SetValue( "Manufacturer", this.Manufacturer );
			key.SetValue( "CameraType", this.CameraType );
			key.SetValue( "URL", this.Url );
			if( this.CameraName != null ) {
                key.SetValue("Name", this.CameraName);
            }
			if( this.Memo != null ) {
                key.SetValue("Memo", this.Memo);
            }
			if( this.Ip != null ) {
                key.SetValue("IP", this.Ip);
            }
			if( this.Username != null ) {
                key.SetValue("Username", this.Username);
            }
			if( this.Password != null )
			{
				key.SetValue("Password", this.Password);
            }
            key.SetValue("Port", this.Port, RegistryValueKind.DWord);
            key.SetValue("UdpMode", this.UdpMode ? 1 : 0, RegistryValueKind.DWord);
            key.Close();
		}

        public override object Clone()
        {
            return new JvcCameraModel( this.CameraName, this.Memo, this.Ip, this.Username, this.Password, this.Port, this.UdpMode );
        }

        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        string IDataErrorInfo.this[ string columnName ]
        {
            get
            {
                // In UDP mode the URL does not use Ip, so every column is reported valid and
                // IsValid is set to true.
                if ( this.UdpMode ) {
                    IsValid = true;
                    return null;
                }

                if (columnName == "Ip") {
                    if ( ! Regex.IsMatch(Ip?.ToLower().Replace("https://", "").Replace("http://", "") ?? "", @"^[a-z0-9-.]+[.][a-z0-9-.]+$")) {
                        IsValid = false;
                        return "IP or Domains only. Ex: 192.0.2.0 or example.com";
                    }
                    IsValid = true;
                }
                return null;
            }
        }
	}
}
