// Written from its callers: the state of one switcher pane (its layer, simulated inputs, keyers and rows).
namespace Components.UI.Switcher
{
    public class SwitcherPaneData
    {
    }
}
