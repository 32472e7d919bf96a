// The keyer control also serves as a pane's fade-to-black control (SwitcherPaneView.FTB).
using Components.UI.Switcher.Interfaces.Views;

namespace Components.UI.Switcher
{
    public partial class DSK_Control : IFTB
    {
    }
}
