// The contracts of the switcher view models and rows.
using System;
using System.Collections.Generic;
using Components.UI.VideoControls.Interfaces;
namespace Components.UI.Switcher
{
    /// <summary>A pane's view model as its rows and row options see it.</summary>
    public interface ISwitcherViewModel
    {
        List<SwitcherRow> ListOfSwitcherRows { get; set; }

        int VirtualInputIndex { get; }

        void SyncColorGroupsAtStartUp(int iColorIndex, int RowIndex, int VIIndex);

        /// <summary>The pane's data: its simulated inputs, keyers and modes (022's delegates read it).</summary>
        SwitcherPaneData TheSwitcherPaneData { get; }

        /// <summary>The pane's configuration mode (mix, zoom, live set...).</summary>
        Components.UI.Switcher.Interfaces.Constants.SwitcherConfigurationMode SwitcherPaneMode { get; }

        /// <summary>The pane's layer name (main, v1...).</summary>
        eLayerPrefix SwitcherName { get; }

        /// <summary>The prefix of the pane's shortcuts (022's T-bar handler names them with it).</summary>
        string ShortcutPrefix { get; }

        /// <summary>Moves the T-bars of the layers to the values (0 to 1).</summary>
        void SetTBar(params KeyValuePair<string, double>[] plist);

        /// <summary>As SetTBar(plist), grabbing the T-bars of every delegated layer of the move.</summary>
        void SetTBar(List<string> delegates, params KeyValuePair<string, double>[] plist);
    }

    /// <summary>The state of one switcher row (A-D): its shortcuts, selection and colour group.</summary>
    public interface IViewModelSwitcherRow
    {
        string RowNamedInput { get; set; }
        string RowInput { get; set; }
        int RowIndex { get; set; }
        string SelectedNameInput { get; set; }
        int? SelectedInput { get; set; }
        IColorInputSource ColorInputSource { get; set; }
    }

    /// <summary>A row of switcher buttons on screen.</summary>
    public interface IViewSwitcherRow
    {
        List<SwitcherButton> GetSwitcherButtons();

        /// <summary>The row state the buttons show (the panes hand a row its state through this).</summary>
        IViewModelSwitcherRow ViewModelSwitcherRow { get; set; }
    }

    /// <summary>A row of switcher buttons bound to its row state.</summary>
    public interface IUISwitcherRow : IViewSwitcherRow
    {
    }

    /// <summary>A colour group: the rows attached to it show the same source.</summary>
    public interface IColorInputSource
    {
        int Index { get; }

        int? SelectedInput { get; }

        string SelectedNamedInput { get; }

        /// <summary>The selected named input, "black" when none is.</summary>
        string AvailableNamedInput { get; }

        event EventHandler<Components.UI.Services.Interfaces.Entities.SourceChangeArgs> SourceChanged;
    }

    public interface ICrosspointRow
    {
    }

    public interface IAVConfig
    {
    }
}
