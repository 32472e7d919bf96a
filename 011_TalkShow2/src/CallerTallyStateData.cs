/*
 * Pairs the key "WDM.Settings.configuration" with a freshly created configuration builder through
 * the base StateData constructor.
 */
namespace TalkShow2
{
    public class CallerTallyStateData : FrameWork.Communication4.CLR.StateData<FrameWork.Data.WDM.Settings.configuration.Builder>
    {
        public CallerTallyStateData() : base("WDM.Settings.configuration", FrameWork.Data.WDM.Settings.configuration.CreateBuilder())
        {
        }
    }
}
