/*
 * A WebClient whose requests use a settable Timeout in milliseconds, applied to every request it
 * creates; the default is 600000, which is ten minutes.
 */
using System;
using System.Net;

namespace Components.UI.SurfaceCommManager
{
    public class TimedWebClient : WebClient
    {
        public int Timeout { get; set; }

        public TimedWebClient()
        {
            this.Timeout = 60000 * 10;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var objWebRequest = base.GetWebRequest(address);
            objWebRequest.Timeout = this.Timeout;
            return objWebRequest;
        }
    }
}
