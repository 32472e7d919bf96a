// The contracts of the switcher panes (Interfaces.Views).
using Components.UI.Styles;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Models;

namespace Components.UI.Switcher.Interfaces.Views
{
    public interface ISwitcherView
    {
    }

    /// <summary>A switcher pane on screen: its layout, bank buttons and button pages.</summary>
    public interface ISwticherViewPane
    {
        SwitcherViewType TheSwitcherViewType { get; set; }

        OnyxToggleButton Bank1 { get; set; }
        OnyxToggleButton Bank2 { get; set; }
        OnyxToggleButton Bank3 { get; set; }

        void ShowSwitcherBtnPage(Switcher.SwitBtnPage pagina, bool UseIncSimInpData = false);

        /// <summary>Reloads the pane from its view model's session preset.</summary>
        void LoadSession(SwitcherViewModel.LoadSwitcherXml from);
    }

    public interface IVirtualInput
    {
        string Title { get; set; }

        IInputSource[] ActiveInputSources { get; }

        IInputSource[] InputSources { get; }

        /// <summary>The pane that holds this virtual input (022's M/E pane sets itself).</summary>
        IVirtualInputsContainer VirtualInputsContainer { get; set; }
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
