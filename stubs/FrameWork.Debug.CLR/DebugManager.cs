// Stand-in for the engine's DebugManager (FrameWork.Runtime): the native debug channels are not here; hosts name a channel by its module.
namespace FrameWork.Runtime
{
    public static class DebugManager
    {
        /// <summary>The modules whose debug output the hosts name (022's switcher window).</summary>
        public enum ModuleName_Enum
        {
            WPF,
            VIZ_LIC,
        }
    }
}
