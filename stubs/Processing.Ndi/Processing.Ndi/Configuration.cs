// Stand-in for Processing.Ndi's Configuration (the NDI engine's settings): the native NDI runtime is not here.
using System;

namespace Processing.Ndi
{
    public static class Configuration
    {
        /// <summary>
        /// The machine name that NDI puts before every source this computer sends
        /// ("MACHINE (source)"): the computer's network name.
        /// </summary>
        public static string GetComputerName()
        {
            return Environment.MachineName;
        }
    }
}
