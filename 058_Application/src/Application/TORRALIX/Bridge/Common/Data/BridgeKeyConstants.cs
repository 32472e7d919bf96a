/*
 * String keys for the bridge's running flag and runtime mode.
 */
namespace Application.TORRALIX.Bridge.Common.Data
{
    public static class BridgeKeyConstants
    {
        public const string IS_RUNNING = "is_running";
        public const string RUNTIME_MODE = "runtime_mode";
    }
}
