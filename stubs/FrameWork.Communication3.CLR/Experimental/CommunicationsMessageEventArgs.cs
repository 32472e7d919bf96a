// Stand-in for FrameWork.Communication3.CLR's received-message arguments: the engine's native messaging is not here.
using System;

namespace FrameWork.Communication3.CLR.Experimental
{
    public class CommunicationsMessageEventArgs : EventArgs
    {
        public CommunicationsMessageEventArgs(string message)
        {
            Message = message;
        }

        /// <summary>
        /// The message's text (an XML element).
        /// </summary>
        public string Message { get; }
    }
}
