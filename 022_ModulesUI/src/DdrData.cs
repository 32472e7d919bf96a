/*
 * Pairs a DDR with an index (SwitIndex) and an auto-play action, which starts as DoNothing until a
 * caller sets it.
 */
using Components.UI.DDR;

namespace Modules.UI
{
    public class DdrData
    {
        public Components.UI.DDR.DDR Ddr { get; set; }
        public int SwitIndex { get; set; }
        public AutoPlayAction Action { get; set; }

        public DdrData(Components.UI.DDR.DDR ddr, int switIndex)
        {
            Action = AutoPlayAction.DoNothing;
            Ddr = ddr;
            SwitIndex = switIndex;
        }
    }
}
