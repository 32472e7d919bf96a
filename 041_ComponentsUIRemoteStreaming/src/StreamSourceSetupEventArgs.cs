/*
 * Event arguments that carry a single tab type name, set by the constructor.
 */
using System;
using Components.UI.RemoteStreaming.ViewModels;

namespace Components.UI.RemoteStreaming
{
    public class StreamSourceSetupEventArgs : EventArgs
    {

        /// <summary>
        /// The protected setter lets derived event args reassign the name, while other code can
        /// only read it.
        /// </summary>
        public String TabTypeName { get; protected set; }
        public StreamSourceSetupEventArgs(String tabTypeName)
        {
            TabTypeName = tabTypeName;
        }
    }
}
