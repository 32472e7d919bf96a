/*
 * Minimal disposable contract for exchanging text lines over a named serial port.
 */
using System;

namespace PrisaDex.HlcAdmin
{
    public interface ISerialPortIo : IDisposable {
        string PortName { get; }
		string ReadLine();
		void WriteLine(string text);
    }
}
