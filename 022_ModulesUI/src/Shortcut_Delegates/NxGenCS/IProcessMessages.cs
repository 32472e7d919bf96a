/*
 * Holds the connection state of one surface: its identity strings, lock and exit flags, connect
 * count, colour scheme, and the surface XML elements.
 */
using System.Xml.Linq;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public interface IProcessMessages
    {
        /// <summary>
        /// The identity setters are internal, so only code in this assembly can change them, while
        /// any caller can read them.
        /// </summary>
        string SurfaceID { get; internal set; }
        string SurfaceName { get; internal set; }
        string SurfaceType { get; internal set; }
        string SurfaceIp { get; internal set; }
        string SurfaceVersion { get; internal set; }
        bool SurfaceManuallyDisconnected { get; set; }

        XElement ExpandingEthSurfaceXML { get; }

        /// <summary>
        /// The expanding XML property is read-only, so this method is the only way this contract
        /// offers to reset it.
        /// </summary>
        void ClearExpandingEtherSurfaceXML();
        XElement EthSurface { get; }
        
        public bool IsInLockBtnMode { get; set; }
        public bool IsInLockAllMode { get; set; }
        bool IsExiting { get; set; }
        string[] RGBState { get; set; }
        int NumOfTimesConnected { get; set; }
        IButtonsColorScheme BtnColourScheme { get; set; }
        bool IsReadyToSendFullVUAndTBarLEDResponses { get; set; }
    }
}
