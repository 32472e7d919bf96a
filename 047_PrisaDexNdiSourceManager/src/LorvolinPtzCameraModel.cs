/*
 * Camera model with credentials and a port whose RTSP URL ends in the path of one of four numbered
 * streams. It saves its fields into the registry subkey it is given and then closes that subkey.
 * Cloning rebuilds the model from the same fields, including the stream index.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace PrisaDex.NdiSourceManager
{
	public class LorvolinPtzCameraModel : IpCameraModel
	{
		public string Username { get; set; }

		public string Password { get; set; }

		public int Port { get; set; }

		public static List<LorvolinPtzStream> AvailableStreams
		{
			get
			{
				var result = new List<LorvolinPtzStream>();
				// Each read builds a new list of four streams with indices 0 to 3, so its items
				// are never the same objects as SelectedStream.
				for (int i = 0; i < 4; i++)
				{
					result.Add(new LorvolinPtzStream(i));
				}
				return result;
			}
		}

		/// <summary>
		/// Both constructors set this from the stream index.
		/// </summary>
		public LorvolinPtzStream SelectedStream { get; set; }

        /// <summary>
        /// Url reads SelectedStream, while SaveToRegistry and Clone use SelectedStreamIndex, so any
        /// code that changes one must also change the other.
        /// </summary>
        public int SelectedStreamIndex { get; set; }

        public LorvolinPtzCameraModel()
        {
            Port = 554;
            SelectedStreamIndex = 0;
            // Username and Password stay null, which formatUsernameAndPassword turns into an empty
            // credential part of the URL.
            SelectedStream = new LorvolinPtzStream( 0 );
        }

        public LorvolinPtzCameraModel( string cameraName, string memo, string ip, string username, string password, int port, int streamIndex )
		{
			this.CameraName = cameraName;
			this.Memo = memo;
			this.Ip = ip;
			this.Username = username;
			this.Password = password;
			this.Port = port;
            this.SelectedStreamIndex = streamIndex;
            this.SelectedStream = new LorvolinPtzStream( streamIndex );
		}

		/// <summary>
		/// Two Lorvolin kinds share this manufacturer, so both count toward the same default name
		/// number.
		/// </summary>
		public override string Manufacturer
		{
			get { return "Lorvolin"; }
		}
		public override string CameraType
		{
			get { return "Lorvolin PTZ"; }
		}

		public override string Url
		{
			get
			{
				return "rtsp://" + formatUsernameAndPassword(Username, Password) + Ip + ":" + Port + "/MediaInput/h264/" + this.SelectedStream.GetUrl();
			}
		}


		public override void SaveToRegistry( RegistryKey key )
		{
			key.SetValue("Enabled", Enabled ? 1 : 0, RegistryValueKind.DWord);
			key.SetValue("ClockType", ClockType, RegistryValueKind.DWord);
			key.SetValue("Manufacturer", Manufacturer);
			key.SetValue("CameraType", CameraType);
			key.SetValue("URL", Url);
			if( CameraName != null ) {
                key.SetValue("Name", CameraName);
            }
			if( Memo != null ) {
                key.SetValue("Memo", Memo);
            }
			if( Ip != null ) {
                key.SetValue("IP", Ip);
            }
			if( Username != null ) {
                key.SetValue("Username", Username);
            }
			if( Password != null ) {
                key.SetValue("Password", Password);
            }
			key.SetValue("Port", Port, RegistryValueKind.DWord);
			// Stored as a DWord so that the loader, which casts the value to int, can read it
			// back.
			key.SetValue("StreamIndex", SelectedStreamIndex, RegistryValueKind.DWord);
			key.Close();
		}

        public override object Clone()
        {
            return new LorvolinPtzCameraModel( this.CameraName, this.Memo, this.Ip, this.Username, this.Password, this.Port, this.SelectedStreamIndex );
        }
    }
}
