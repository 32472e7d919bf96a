/*
 * Finds an LED display on one of the serial ports listed in the registry and reads its firmware
 * version over serial. It then compares that version with a three-digit version taken from a
 * ".ino.hex" file name in the working directory. If the display is older, it flashes the hex file
 * with avrdude at 115200 baud, and runs avrdude again at 57600 baud if avrdude reports that the
 * programmer is not responding. One shared SerialPort is reused for every port tried. Background
 * reader threads set static fields that the main thread polls, and each reader is stopped by
 * setting the exit flag and joining it before the port is closed.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Security.AccessControl;
using System.Threading;

namespace Application.MiniLEDUpdater
{
	internal class Program
	{
		// Declarations for Read Thread and returned Register values
		private static SerialPort _serialPort = null;
		private static Thread readThread = null;
		private static int _exit_readthread = 0;
		private static int _display_found = 0;
		private static string _display_Vers = string.Empty;
		private static volatile string _display_ID = string.Empty;
		private static string _COMPort = string.Empty;
		/// <summary>
		/// A reply to "I" is accepted only if, after carriage returns are removed, it equals one of
		/// these strings exactly.
		/// </summary>
		private static string[] DeviceIDs = new string[] { "~080" };

		private static string _arduino_updater_path = string.Empty;
		private static string _commandline = string.Empty;
		private static string _hex_filename = string.Empty;
		private static string _hex_file_ver = string.Empty;
		private const int PORTREAD_TIMEOUT = 1000;
		private const int SERIAL_READ_TIMEOUT = 500;
		private const int SERIAL_WRITE_TIMEOUT = 500;
		private static Process setupProcess = null;
		private static bool _timeout = false;
		private static bool _force_update = false;
		private static void Main(string[] args)
		{
			// create serial port obj
			try
			{ 
				// These settings stay for every port tried; DiscoverLEDDisplay only changes
				// PortName while the port is closed.
				_serialPort = new SerialPort("COM1", 115200, Parity.None, 8, StopBits.One);
			}
			catch { }

			if( _serialPort == null ) { return; } 

			// With "/force" the first port that opens is taken without asking for an ID, but the
			// version query still runs.
			if (args.Length >0 )
			{
				if (args[0] == "/force") {
					_force_update = true;
				}
			}

			

			_serialPort.ReadTimeout = SERIAL_READ_TIMEOUT;
			_serialPort.WriteTimeout = SERIAL_WRITE_TIMEOUT;
			_serialPort.DtrEnable = true;

			// get hex firmware filename and version
			string[] m_Files = System.IO.Directory.GetFiles(System.IO.Directory.GetCurrentDirectory());
			// The version is the three characters after the first "_V" in the full path, e.g.
			// "C:\fw\LED_V105.ino.hex" gives "105"; a ".ino.hex" file without "_V" is passed over
			// and the search goes on.
			foreach (string value in m_Files)
			{
				if (value.EndsWith(".ino.hex"))
				{
					_hex_filename = value;
					int start = _hex_filename.IndexOf("_V");
					if (start > 0)
					{
						_hex_file_ver = _hex_filename.Substring(start + 2, 3);
						break;
					}
				}
			}
			if (string.IsNullOrEmpty(_hex_file_ver))
			{
				return;
			}

			DiscoverLEDDisplay();
			
			if (_display_found != 1) {
				return;	
			}

			int _Display_vers = 0;
			int _FileVers = 0;

			// If a conversion throws, the value stays 0; an empty display version with file "105"
			// becomes 0 < 105, so the update runs, while a bad file version gives 0 < 0 and no
			// update.
			try
			{
				_FileVers = Convert.ToInt32(_hex_file_ver);
				_Display_vers = Convert.ToInt32(_display_Vers);
			}
			catch { }

			if (_Display_vers < _FileVers)
			{
				try
				{
					// upload firmware hex file
					int speed = 115200;
					// Only the file name is passed, so avrdude resolves both the hex file and
					// avrdude.conf against the inherited current directory, which is the directory
					// searched above.
					string commandline = $@"-Cavrdude.conf -v -patmega328p -carduino ""-P{_COMPort}"" -b{speed} -D ""-Uflash:w:{Path.GetFileName(_hex_filename)}:i""";

					ProcessStartInfo startInfo = new ProcessStartInfo();
					startInfo.UseShellExecute = false;
					startInfo.CreateNoWindow = false;
					startInfo.Arguments = commandline;
					startInfo.FileName = "avrdude";
					startInfo.WindowStyle = ProcessWindowStyle.Normal;
					startInfo.RedirectStandardOutput = true;
					startInfo.RedirectStandardError = true;

					setupProcess = new Process();
					// Only standard error is read; each line goes through OnDataReceived inside a
					// wrapper that swallows handler exceptions.
					setupProcess.ErrorDataReceived += (sender, dataArgs) => PerformActionAndLogExceptions(OnDataReceived, new Tuple<Process, string>(sender as Process, dataArgs.Data));
					setupProcess.StartInfo = startInfo;
					
					if (setupProcess.Start())
					{
						setupProcess.BeginErrorReadLine();
						setupProcess.WaitForExit();
					}

					// OnDataReceived sets this after killing avrdude, so WaitForExit returns early
					// and the second attempt starts.
					if (_timeout)
					{
						speed = 57600;
						// try lower speed (57600 baud )
						startInfo.Arguments = $@"-Cavrdude.conf -v -patmega328p -carduino ""-P{_COMPort}"" -b{speed} -D ""-Uflash:w:{Path.GetFileName(_hex_filename)}:i""";

						// A new Process with the handler attached again is needed; startInfo is
						// reused with only the baud rate changed.
						setupProcess = new Process();
						setupProcess.ErrorDataReceived += (sender, dataArgs) => PerformActionAndLogExceptions(OnDataReceived, new Tuple<Process, string>(sender as Process, dataArgs.Data));
						setupProcess.StartInfo = startInfo;

						if (setupProcess.Start())
						{
							setupProcess.BeginErrorReadLine();
							setupProcess.WaitForExit();
						}
					}
				}
				catch
				{
				}
				finally
				{
				}
			}
			else
			{
				Console.WriteLine($@"No update. Fileversion {_hex_file_ver} Current version {_display_Vers} ");
			}
		}

		/// <summary>
		/// Echoes each avrdude error line; a null line marks the end of the stream and is ignored.
		/// </summary>
		private static void OnDataReceived(Tuple<Process, string> args)
		{
			Process process = args.Item1;
			string data = args.Item2;
			if (data != null)
			{
				Console.WriteLine(data);
				if (data.Contains("programmer is not responding"))
				{
					try
					{
						process.Kill();
						_timeout = true;
						return;
					}
					catch { }
				}
			}
		}

		private static void PerformActionAndLogExceptions<T>(Action<T> action, T parameter)
		{
			if (action == null)
			{
				return;
			}
			try
			{
				action(parameter);
			}
			catch (Exception)
			{
			}
		}

		private static void DiscoverLEDDisplay()
		{
			List<string> ports = new List<string>();

			try
			{ 
				// Each value under SERIALCOMM holds a port name such as "COM3"; empty values are
				// skipped.
				RegistryKey reg_key = Registry.LocalMachine.OpenSubKey("HARDWARE\\DEVICEMAP\\SERIALCOMM");
				if (reg_key is object)
				{
					var ReturnedValues = reg_key.GetValueNames();
					foreach (var value in ReturnedValues)
					{
						string retvalue = Convert.ToString(reg_key.GetValue(value));
						if (!string.IsNullOrEmpty(retvalue))
						{
							ports.Add(retvalue);
						}
					}
				}
			}
			catch { }

			// Per port, up to 4 requests are sent within at most 20 polls of 50 ms, so a silent
			// port is abandoned after about one second.
			int requestcount = 4;

			int readcount = 20;

			foreach (var port in ports) {


				Console.WriteLine($@"trying com port {port}" );

				try
				{
					_serialPort.PortName = port;
					_serialPort.Open();

					Interlocked.Exchange(ref _exit_readthread, 0);
					Interlocked.Exchange(ref _display_found, 0);

					if ( _force_update == false) { 
						readThread = new Thread(ReadID);
						// Waits 1.5 s after opening before the reader starts and the first "I" is
						// sent.
						Thread.Sleep(1500); 

						if (readThread is object)
						{
							readThread.Start();
						}
						requestcount = 4;
						readcount = 20;
						// readcount-- is post-decrement, so the loop runs at most 20 times; "I"
						// goes out on the first four passes, at roughly 0, 50, 100 and 150 ms.
						while ((_display_found != 1) && (readcount-- > 0))
						{
							if ((_serialPort.IsOpen) && (requestcount > 0))
							{
								requestcount -= 1;
								_serialPort.WriteLine("I");
							}
							System.Threading.Thread.Sleep(50);
						}


						// The reader must be joined and the port closed before the next port name
						// can be set on the same SerialPort.
						if (_display_found != 1)
						{
							// if no display found, close port to be able to re-use for upload
							Interlocked.Exchange(ref _exit_readthread, 1);
							if (readThread is object)
							{
								readThread.Join();
							}
							if (_serialPort.IsOpen)
							{
								_serialPort.Close();
							}
						}
					}
					else
					{
						Interlocked.Exchange(ref _display_found, 1);
					}

					if (_display_found == 1)
					{
						break;
					}

				}
				catch {}
			}

			// Joins the last reader; after a match ReadID has already returned on its own.
			Interlocked.Exchange(ref _exit_readthread, 1);
			if (readThread is object)
			{
				readThread.Join();
			}

			if (_display_found != 1)
			{
				Console.WriteLine($@"no display found.");
				if (_serialPort.IsOpen)
				{
					_serialPort.Close();
				}
				return;
			}

			// Remembered for avrdude's -P argument, since the port is closed afterwards.
			_COMPort = _serialPort.PortName;

			System.Threading.Thread.Sleep(50);
			// Drops leftover input such as the ID reply, because ReadVers would take any line
			// starting with "~" as the version.
			_serialPort.DiscardInBuffer();

			Interlocked.Exchange(ref _exit_readthread, 0);

			readThread = new Thread(ReadVers);

			if (readThread is object)
			{
				readThread.Start();
			}
			
			requestcount = 4;
			readcount = 20;
			// Same budget as the ID query, ending as soon as a version string arrives.
			while ((string.IsNullOrEmpty(_display_Vers)) && (readcount-- > 0))
			{
				if ((_serialPort.IsOpen) && (requestcount > 0))
				{
					requestcount -= 1;
					_serialPort.WriteLine("V");
				}
				System.Threading.Thread.Sleep(50);
			}

			Console.WriteLine($@"found on port {_serialPort.PortName} ID {_display_ID} Firmware version {_display_Vers}" , "LED" );
			
			Interlocked.Exchange(ref _exit_readthread, 1);
			if (readThread is object)
			{
				readThread.Join();
			}
			
			// Closing the port lets avrdude open it.
			if (_serialPort.IsOpen)
			{
				_serialPort.Close();
			}
		}

		/// <summary>
		/// ReadLine waits up to 500 ms; its timeout exceptions are swallowed and the loop keeps
		/// polling until the exit flag is set, the port closes, or an ID matches.
		/// </summary>
		private static void ReadID()
		{
			string SerialVals = string.Empty;
			while (_exit_readthread != 1)
			{
				try
				{ 
					if (_serialPort.IsOpen)
					{
						// read available bytes
						if (_serialPort.BytesToRead > 0)
						{
							SerialVals = _serialPort.ReadLine().Replace("\r", "");
							if (!string.IsNullOrEmpty(SerialVals))
							{
								if (SerialVals.StartsWith("~"))
								{
									foreach (var ID in DeviceIDs)
									{ 
										if (SerialVals == ID)
										{
											Interlocked.Exchange(ref _display_found, 1);
											_display_ID = SerialVals;
											break;
										}
									}
								}
								if (_display_found == 1) {
									break;
								}
							}
						}
						System.Threading.Thread.Sleep(5);
					}
					else
					{
						break;
					}

				}
				catch {}
			}
		}

		/// <summary>
		/// Takes the first line that starts with "~" and removes every "~", e.g. "~105" becomes
		/// "105", then exits.
		/// </summary>
		private static void ReadVers()
		{
			string SerialVals = string.Empty;
			while (_exit_readthread != 1)
			{
				try
				{
					if (_serialPort.IsOpen)
					{
						// read available bytes
						if (_serialPort.BytesToRead > 0)
						{
							SerialVals = _serialPort.ReadLine().Replace("\r", "");
							if (!string.IsNullOrEmpty(SerialVals))
							{
								if (SerialVals.StartsWith("~"))
								{
									SerialVals = SerialVals.Replace("~", "");
									// Publishes the string to the main thread, which polls it
									// until it is no longer empty.
									Interlocked.Exchange(ref _display_Vers, SerialVals);
									break;
								}
							}
						}
						System.Threading.Thread.Sleep(5);
					}
					else
					{
						break;
					}

				}
				catch { }
			}
		}
	}
}
