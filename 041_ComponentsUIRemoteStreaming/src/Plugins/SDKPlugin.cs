using Components.UI.RemoteStreaming.ViewModels;

namespace Components.UI.RemoteStreaming.Plugins
{
    /// <summary>
    /// A Plugin that was created with the SDK
    /// </summary>
    public abstract class SDKPlugin : Plugin
    {
        /// <summary>
        /// Marks every plugin derived from this class as an SDK plugin.
        /// </summary>
        public override bool IsSDKPlugin => true;

        protected SDKPlugin()
        {
        }
    }
}
