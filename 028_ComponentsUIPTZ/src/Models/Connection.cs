/*
 * View models for a camera's connection settings: a Connection holds the connection type together
 * with a serial and an IP sub-model. Each setter ignores unchanged values and raises a change
 * notification. Changes that feed the thumbnail location (type, serial port, chain index, IP
 * address and IP port) also call UpdateThumbnailPaths on the owning Camera. The sub-models reach
 * that camera through their parent Connection.
 */
using static FrameWork.Data.PTZ.config.Types;

using Framework.UI;
using Framework.UI.Video;

namespace Components.UI.PTZ.Models
{
	public class Connection : ViewModel<connection_setting.Builder>
	{
		connection_type_enum _type;
		[VmBinding]
		public connection_type_enum Type
		{
			get { return _type; }
			set
			{
				if (value == _type)
					return;

				_type = value;
				NotifyPropertyChanged("Type");
				// Assumes the parent is a Camera; a different parent makes this dereference fail.
				Camera.UpdateThumbnailPaths();
			}
		}

		Connection_Serial _serial;
		[VmBinding]
		public Connection_Serial Serial
		{
			get { return _serial; }
			set
			{
				if (value == _serial)
					return;

				_serial = value;
				NotifyPropertyChanged("Serial");
			}
		}

		Connection_IP _ip;
		[VmBinding("Ip")]
		public Connection_IP IP
		{
			get { return _ip; }
			set
			{
				if (value == _ip)
					return;

				_ip = value;
				NotifyPropertyChanged("IP");
			}
		}

		/// <summary>
		/// Parent cast to Camera; null when the parent is another type.
		/// </summary>
		public Camera Camera { get { return _parent as Camera; } }

		public Connection(RootViewModel owner, ViewModel parent) : base(owner, parent) { }
	}

	public class Connection_Serial : ViewModel<connection_serial_setting.Builder>
	{
		string _port;
		[VmBinding]
		public string Port
		{
			get { return _port; }
			set
			{
				if (value == _port)
					return;

				_port = value;
				NotifyPropertyChanged("Port");
				Connection.Camera.UpdateThumbnailPaths();
			}
		}

		int _chain_Index;
		[VmBinding]
		public int ChainIndex
		{
			get { return _chain_Index; }
			set
			{
				if (value == _chain_Index)
					return;

				_chain_Index = value;
				NotifyPropertyChanged("ChainIndex");
				Connection.Camera.UpdateThumbnailPaths();
			}
		}

		int _speed;
		[VmBinding]
		public int Speed
		{
			get { return _speed; }
			set
			{
				if (value == _speed)
					return;

				_speed = value;
				// Speed does not trigger a thumbnail path update.
				NotifyPropertyChanged("Speed");
			}
		}

		/// <summary>
		/// Parent cast to Connection; the setters above rely on it to reach the Camera.
		/// </summary>
		public Connection Connection { get { return _parent as Connection; } }

		public Connection_Serial(RootViewModel owner, ViewModel parent) : base(owner, parent) { }
	}

	public class Connection_IP : ViewModel<connection_ip_setting.Builder>
	{
		string _address;[VmBinding]
		public string Address
		{
			get { return _address; }
			set
			{
				if (value == _address)
					return;

				_address = value;
				NotifyPropertyChanged("Address");
				Connection.Camera.UpdateThumbnailPaths();
			}
		}

		int _port;[VmBinding]
		public int Port
		{
			get { return _port; }
			set
			{
				if (value == _port)
					return;

				_port = value;
				NotifyPropertyChanged("Port");
				Connection.Camera.UpdateThumbnailPaths();
			}
		}

		/// <summary>
		/// Parent cast to Connection, used by Address and Port to reach the Camera.
		/// </summary>
		public Connection Connection { get { return _parent as Connection; } }

		public Connection_IP(RootViewModel owner, ViewModel parent) : base(owner, parent) { }
	}
}
