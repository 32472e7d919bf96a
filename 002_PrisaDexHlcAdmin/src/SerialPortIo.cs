/*
 * Wraps a System.IO.Ports.SerialPort built from a SerialPortConfig and exposes line, string and
 * byte reads and writes. It also forwards the port's DataReceived event to its own subscribers.
 * The constructor opens the port, keeps its BaseStream and clears both buffers, and if that step
 * fails it tears the port down and rethrows. Disposal goes through SafeDisconnect, which first
 * uses reflection to stop the port's private event-loop thread and then closes the stream and the
 * port, so it needs both handles. The failed-constructor path reuses the same teardown.
 */
using System;
using System.Threading;
using System.IO.Ports;
using System.IO;
using FrameWork.Win32Utilities;
using System.Windows;

namespace PrisaDex.HlcAdmin
{
    public class SerialPortIo : ISerialPortIo {
        private readonly SerialPort _port;
		/// <summary>
		/// BaseStream is captured right after Open, because SafeDisconnect needs it to reach the
		/// private event-loop runner and to close the stream before the port.
		/// </summary>
		private readonly Stream _internalSerialStream;
        /// <summary>
        /// Re-raised from the port's own DataReceived, so subscribers receive the SerialPort as
        /// sender and run on whatever thread the port raises it on.
        /// </summary>
        public event SerialDataReceivedEventHandler DataReceived;

        public SerialPortIo(SerialPortConfig portConfig) {
            if (portConfig == null) { throw new ArgumentNullException("portConfig"); }

            // Runs SerialPortFixer against the named port before any SerialPort object is opened
            // on it.
            SerialPortFixer.Execute(portConfig.Name);

			// The 1000 ms ReadTimeout bounds ReadLine and ReadByte; if no data arrives within that
			// time, the read throws TimeoutException.
			SerialPort port = new SerialPort(
				portConfig.Name, portConfig.BaudRate, portConfig.Parity, portConfig.DataBits, portConfig.StopBits) {
				RtsEnable = portConfig.RtsEnable, DtrEnable = portConfig.DtrEnable, ReadTimeout = 1000
			};

			port.DataReceived += (sender, args) => {
				if (DataReceived != null) {
					DataReceived(sender, args);
				}
			};

			// Open sits outside the try, so a failure to open propagates directly without the
			// cleanup below.
			port.Open();

			try {
				_internalSerialStream = port.BaseStream;
				_port = port;

				// Discard any stray bytes left in the input and output buffers.
				_port.DiscardInBuffer();
				_port.DiscardOutBuffer();
			}
			catch (Exception ex) {
				// Get to the internal stream and do our best to shut it down

				// ReSharper disable ConditionIsAlwaysTrueOrFalse
				Stream streamLocal = _internalSerialStream;
				// If BaseStream itself threw, the stream field was never set, so the port's
				// private internalSerialStream field is read by reflection instead.
				if (streamLocal == null) {
					// Can't use the internal stream?  There's one more way to get at it
					System.Reflection.FieldInfo fieldInfo = typeof(SerialPort).GetField("internalSerialStream",
																					 System.Reflection.
																						BindingFlags.Instance |
																						System.Reflection.
																						BindingFlags.NonPublic);
					if (fieldInfo == null) {
						Utilities.FrameworkDebugOutput(
							string.Format(
								"An exception occurred while creating the serial port adaptor, the internal stream reference was not acquired and we were unable to get it using reflection. The serial port may not be accessible any further until the serial port object finalizer has been run: {0}",
								ex));
						// Without a stream handle SafeDisconnect cannot run, so the exception is
						// rethrown after logging and the port is left as it is.
						throw;
					}
					streamLocal = (Stream) fieldInfo.GetValue(port);
				}

				Utilities.FrameworkDebugOutput(
					string.Format("An error occurred while constructing the serial port adaptor: {0}", ex));
				// Tears down the half-built adaptor using the same sequence that Dispose uses.
				SafeDisconnect(port, streamLocal);

				// The bare throw keeps the original exception and stack trace for the caller.
				throw;
				// ReSharper restore ConditionIsAlwaysTrueOrFalse
			}
        }

        public string PortName { get { return _port.PortName; } }
        
        /// <summary>
        /// Blocks until Environment.NewLine arrives and returns the text before it without the
        /// delimiter, or throws TimeoutException once the 1000 ms read timeout passes.
        /// </summary>
        public string ReadLine() { 
            return _port.ReadTo(Environment.NewLine); 
        }

        /// <summary>
        /// Ends each line with a lone carriage return and no line feed; for example, WriteLine of V
        /// sends the two characters V and CR.
        /// </summary>
        public void WriteLine(string text) {
            _port.Write(text);
            _port.Write("\r");
        }

		public void Write(byte[] text, int offset, int count) {
            _port.Write(text, offset, count);
        }

		public void Write(string text) {
			_port.Write(text);
		}

		/// <summary>
		/// Returns the next byte as a value from 0 to 255, waiting at most the 1000 ms read
		/// timeout.
		/// </summary>
		public int ReadByte() {
			return _port.ReadByte();
		}

		public string ReadExisting() {
			return _port.ReadExisting();
		}

		public void Dispose() {
            Dispose(true);
        }

        /// <summary>
        /// disposing is true when called from Dispose(), and only then is this object's
        /// finalization suppressed.
        /// </summary>
        protected void Dispose(bool disposing) {
            SafeDisconnect(_port, _internalSerialStream);
            if (disposing) { GC.SuppressFinalize(this); }
        }

        /// <summary>
        /// Order matters here: finalizers are suppressed first, then the event loop is stopped,
        /// then the stream and the port are closed. Each close has its own try, so a failure
        /// closing one is only logged and the other still closes.
        /// </summary>
        private static void SafeDisconnect(SerialPort port, Stream internalSerialStream) {
            // Suppress finalization so the SerialPort finalizer does not touch the already disposed objects
            GC.SuppressFinalize(port);
            GC.SuppressFinalize(internalSerialStream);

            // Work around the .NET SerialPort class Dispose bug by stopping the internal event loop thread first.
            ShutdownEventLoopHandler(internalSerialStream);

            try {
                Utilities.FrameworkDebugOutput(string.Format("Disposing internal serial stream"));
                internalSerialStream.Close();
            }
            catch (Exception ex) {
                Utilities.FrameworkDebugOutput(string.Format("Exception in serial stream shutdown of port {0}: {1}", port.PortName, ex));
            }

            try {
                Utilities.FrameworkDebugOutput(string.Format("Disposing serial port"));
                port.Close();
            }
            catch (Exception ex) {
                Utilities.FrameworkDebugOutput(string.Format("Exception in port {0} shutdown: {1}", port.PortName, ex));
            }
        }

        // Patch the .NET SerialPort class: inside, there's a thread running an internal EventLoopRunner class.
        // Set its endEventLoop flag to true, then keep signalling its wait handle until the
        // eventLoopEndedSignal reports that the event loop thread has finished, so that
        // disposing the port afterwards cannot hang the application.
        private static void ShutdownEventLoopHandler(Stream internalSerialStream) {
            // Any failure here, including a reflection or cast error, is logged and swallowed so
            // that the closes in SafeDisconnect still run afterwards.
            try {
                Utilities.FrameworkDebugOutput(string.Format("Working around .NET SerialPort class Dispose bug"));
                // Get the eventLoopRunner object
                System.Reflection.FieldInfo fieldInfo =
                    internalSerialStream.GetType().GetField("eventRunner", System.Reflection.BindingFlags.Instance |
                                                                             System.Reflection.BindingFlags.NonPublic);
                // A missing field means the stream type has no private runner by that name, so
                // disposal goes on without stopping the loop.
                if (fieldInfo == null) {
                    Utilities.FrameworkDebugOutput(
                        string.Format(
                            "Unable to find EventLoopRunner field. SerialPort workaround failure. Application may crash after disposing SerialPort unless .NET 1.1 unhandled exception policy is enabled from the application's config file."));
                    return;
                }

                object eventLoopRunnerObj = fieldInfo.GetValue(internalSerialStream);

                // get the EventLoopRunner object fields holding the control loop state
                var eventLoopRunnerType = eventLoopRunnerObj.GetType();
                System.Reflection.FieldInfo fieldEndEventLoop =
                    eventLoopRunnerType.GetField("endEventLoop", System.Reflection.BindingFlags.Instance |
                                                                 System.Reflection.BindingFlags.NonPublic);
                System.Reflection.FieldInfo fieldEventLoopEndedSignal =
                    eventLoopRunnerType.GetField("eventLoopEndedSignal", System.Reflection.BindingFlags.Instance |
                                                                         System.Reflection.BindingFlags.NonPublic);
                System.Reflection.FieldInfo fieldWaitCommEventHandle =
                    eventLoopRunnerType.GetField("waitCommEventWaitHandle", System.Reflection.BindingFlags.Instance |
                                                                            System.Reflection.BindingFlags.NonPublic);
                // All three private fields are required; if any one is absent, the workaround is
                // skipped rather than applied only in part.
                if (fieldEndEventLoop == null || fieldEventLoopEndedSignal == null || fieldWaitCommEventHandle == null) {
                    Utilities.FrameworkDebugOutput(
                        string.Format(
                            "Unable to find the EventLoopRunner internal wait handle or loop signal fields. SerialPort workaround failure. Application may crash after disposing SerialPort unless .NET 1.1 unhandled exception policy is enabled from the application's config file."));
                    return;
                }

                Utilities.FrameworkDebugOutput(
                        string.Format(
                            "Waiting for the SerialPort internal EventLoopRunner thread to finish..."));

                // tell the event loop to stop
                WaitHandle eventLoopEndedHandle = (WaitHandle)fieldEventLoopEndedSignal.GetValue(eventLoopRunnerObj);
                ManualResetEvent waitCommHandle = (ManualResetEvent)fieldWaitCommEventHandle.GetValue(eventLoopRunnerObj);
                // The flag is set before any signalling, so the loop already sees endEventLoop as
                // true when the wait handle wakes it.
                fieldEndEventLoop.SetValue(eventLoopRunnerObj, true);

                // Now wait for the event loop thread to finish shutting down.
                do {
                    // Each pass sets the comm handle and then waits up to 2000 ms on the ended
                    // signal, repeating until that signal is set.
                    waitCommHandle.Set();

                } while (!eventLoopEndedHandle.WaitOne(2000));
                Utilities.FrameworkDebugOutput(string.Format("Wait completed. Now it is safe to continue disposal."));
            }
            catch (Exception ex) {
                Utilities.FrameworkDebugOutput(string.Format("SerialPort workaround failure. Application may crash after disposing SerialPort unless .NET 1.1 unhandled exception policy is enabled from the application's config file: {0}", ex));
            }
        }
    }
}
