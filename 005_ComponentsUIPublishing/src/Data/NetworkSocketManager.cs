using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Components.UI.Publishing.Data
{
    /// <summary>
    /// Checks that a mail server can be reached before an e-mail account is saved.
    /// </summary>
    public static class NetworkSocketManager
    {
        /// <summary>
        /// How long the connection and the server's greeting may take.
        /// </summary>
        private static readonly TimeSpan SMTPTimeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// True when the server at Host and Port answers with an SMTP greeting (reply code 220); the
        /// test then says QUIT. The user name and password are not tried, so a true result does not
        /// prove them.
        /// </summary>
        public static async Task<bool> TestSMTP_Async(SMTPData smtp)
        {
            if (smtp == null || string.IsNullOrEmpty(smtp.Host))
            {
                return false;
            }

            try
            {
                using (CancellationTokenSource timeout = new CancellationTokenSource(SMTPTimeout))
                using (TcpClient client = new TcpClient())
                {
                    await client.ConnectAsync(smtp.Host, smtp.Port, timeout.Token);

                    using (NetworkStream stream = client.GetStream())
                    using (StreamReader reader = new StreamReader(stream, Encoding.ASCII))
                    {
                        string greeting = await reader.ReadLineAsync(timeout.Token);
                        if (greeting == null || !greeting.StartsWith("220"))
                        {
                            return false;
                        }

                        byte[] quit = Encoding.ASCII.GetBytes("QUIT\r\n");
                        await stream.WriteAsync(quit, 0, quit.Length, timeout.Token);
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
