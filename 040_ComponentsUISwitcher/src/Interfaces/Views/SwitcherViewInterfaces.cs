// Written from its callers: the contracts of the switcher panes (Interfaces.Views).
using Components.UI.Switcher.Interfaces.Models;

namespace Components.UI.Switcher.Interfaces.Views
{
    public interface ISwitcherView
    {
    }

    public interface ISwticherViewPane
    {
    }

    public interface IVirtualInput
    {
        string Title { get; set; }

        IInputSource[] ActiveInputSources { get; }

        IInputSource[] InputSources { get; }
    }

    public interface ISwitcherPaneShortCuts
    {
    }

    public interface IVirtualInputsContainer
    {
    }

    public interface IFTB
    {
    }
}
