using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.Localization;

namespace PrisaDex.HlcAdmin {
	public class UsbSurface {
		
		public enum UsbSurfaceMode { 
			WaitingForIdResp,
			WaitingForVerResp,
			GotVerResp,
			ErrorNonMatchingId,
			ErrorNoResponse,
			UnknownVersion
		}

		public const double SURFACE_RESPONSE_TIMEOUT = 200; // milliseconds
		public bool _IsConnectionOpen = false;

		private SerialPortIo _serialPort = null;
		private string _expectedId = null;
		private string _version = null;
		private UsbSurfaceMode _mode = UsbSurfaceMode.WaitingForIdResp;
		private System.Timers.Timer _ResponseTimeoutTimer;

		public static void ScanForSurfaces() {
			string[] ports = SerialPort.GetPortNames();
		}

		public UsbSurface(string portName, string id) {
			_expectedId = id;
			SerialPort port = new SerialPort(
				portName, 115200, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);

			var config = new SerialPortConfig(
					  portName, 115200, 8, StopBits.One, System.IO.Ports.Parity.None,
					  false, false);

			_serialPort = new SerialPortIo(config);
			_serialPort.DataReceived += DataReceivedHandler;
			_IsConnectionOpen = true;

			_serialPort.Write("I\r");

			_ResponseTimeoutTimer = new System.Timers.Timer();
			_ResponseTimeoutTimer.Interval = SURFACE_RESPONSE_TIMEOUT;
			// The timer effectively runs once: it stops itself on the first Elapsed and only acts
			// if no id reply has moved the mode on.
			_ResponseTimeoutTimer.Elapsed += (s, args) => {
				_ResponseTimeoutTimer.Stop();
				if (_mode == UsbSurfaceMode.WaitingForIdResp) {
					_mode = UsbSurfaceMode.ErrorNoResponse;
					CloseConnection();
				}
			};
			_ResponseTimeoutTimer.Start();
		}

		public event EventHandler ScanComplete;

		~UsbSurface() {
			CloseConnection();
		}

		public string VersionString {
			get { return _version; }
		}

		/// <summary>
		/// Parses VersionString as an integer, so "105" gives 105, while a null or non-numeric
		/// version yields -1.
		/// </summary>
		public int VersionInt {
			get { 
				int versionValue;
				return int.TryParse(VersionString, out versionValue) ? versionValue : -1;
			}
		}

		public UsbSurfaceMode Mode {
			get { return _mode; }
		}

		public bool IsConnectionOpen {
			get { return _IsConnectionOpen; }
		}

		public void CloseConnection() {
			if (_IsConnectionOpen) {
				// The flag is cleared before disposing, so repeated calls, the finalizer and later
				// DataReceived callbacks do nothing further.
				_IsConnectionOpen = false;
				_serialPort.Dispose();
			}
		}

		public void UpdateFirmware(Uri firmwareUri, int firmwareVersion) {
			if (!IsConnectionOpen) {
				return;
			}

			// Each pass makes one attempt; tryIt changes only in the worker's UI-thread callback
			// and is re-tested after the Invoke that opens the dialog returns.
			bool tryIt = true;
			while(tryIt) {
				WaitDialogModel waitDialog = new WaitDialogModel(LocalizedString.GetStringResource("UpdatingFirmware"), LocalizedString.GetStringResource("PleaseWaitEllipsis"));

				Task.Run(() => {
					bool succ = true;
					var streamInfo = System.Windows.Application.GetResourceStream(firmwareUri);

					if (streamInfo == null || streamInfo.Stream == null) {
						succ = false;
					} else {
						byte[] originalData = new byte[streamInfo.Stream.Length];
						streamInfo.Stream.Read(originalData, 0, originalData.Length);
						// Removes every 0x0A (line feed) byte from the image before it is sent.
						byte[] strippedData = originalData.Where(b => b != 0x0A).ToArray();

						_serialPort.Write(strippedData, 0, strippedData.Length);
						// Waits 20 seconds for the device to respond before collecting its reply.
						Thread.Sleep(20000);

						int data = 0;
						var dataList = new List<byte>();
						// Reads until ReadByte throws, for example after the 1000 ms read timeout,
						// or returns -1; the collected bytes are then decoded as ASCII.
						while (data != -1) {
							try {
								data = _serialPort.ReadByte();
							} catch {
								data = -1;
							}

							if (data != -1) {
								dataList.Add((byte)data);
							}
						}

						string dataString = Encoding.ASCII.GetString(dataList.ToArray());
						if (dataString.Contains("SUCCESS") == false) {
							succ = false;
						}
					}

					System.Windows.Application.Current.Dispatcher.Invoke(() => {
						if (succ) {
							tryIt = false;
							// firmwareVersion is given in tenths, so 105 is shown as 10.5.
							MessageBox.Show("HLC Surface updated to " + (firmwareVersion / 10.0).ToString("0.0") + ".");
						} else {
							var mbResult = MessageBox.Show("The Hlc surface failed to update. Retry?", "Update Failed", MessageBoxButton.YesNo, MessageBoxImage.Warning);
							// Yes schedules another pass of the outer loop, while No ends it.
							tryIt = (mbResult == MessageBoxResult.Yes || mbResult == MessageBoxResult.OK);
						}

						Mouse.OverrideCursor = null;
						waitDialog.Ok();
					});
				});

				System.Windows.Application.Current.Dispatcher.Invoke(() => {
					Mouse.OverrideCursor = Cursors.Wait;
					DialogModel.OpenDialog(waitDialog, null);
				});
			}
		}

		protected void DataReceivedHandler(object sender, SerialDataReceivedEventArgs args) {
			if (!IsConnectionOpen) {
				return;
			}

			Console.WriteLine(args);
			string response = _serialPort.ReadExisting();
			if (_mode == UsbSurfaceMode.WaitingForIdResp) {
				// A null or empty expected id counts as a mismatch; otherwise any reply that
				// contains the id as a substring matches.
				if (!string.IsNullOrEmpty(_expectedId) && response.Contains(_expectedId)) {
					_mode = UsbSurfaceMode.WaitingForVerResp;
					_serialPort.Write("V\r");
				} else {
					_mode = UsbSurfaceMode.ErrorNonMatchingId;
					if (ScanComplete != null) ScanComplete(this, EventArgs.Empty);
				}
			} else if(_mode == UsbSurfaceMode.WaitingForVerResp) {
				int versionIndex = response.IndexOf('~');
				// Takes the three characters after '~': for the reply OK~105 the index is 2, the
				// length 6 exceeds 5, and _version becomes 105.
				if (versionIndex >= 0 && response.Length > versionIndex + 3) {
					_version = response.Substring(versionIndex + 1, 3);
					_mode = UsbSurfaceMode.GotVerResp;
				} else {
					_mode = UsbSurfaceMode.UnknownVersion; 
				}
				if (ScanComplete != null) ScanComplete(this, EventArgs.Empty);
			}
		}
	}
}
