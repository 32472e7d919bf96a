// Replacement for Framework.UI's machine-name helper (NetworkUtilities), written from its callers.
using System;

namespace Framework.UI
{
    public static class NetworkUtilities
    {
        /// <summary>
        /// This machine's name on the network.
        /// </summary>
        public static string GetComputerName()
        {
            return Environment.MachineName;
        }
    }
}
