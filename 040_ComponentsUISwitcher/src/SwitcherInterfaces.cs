// Written from its callers: the contracts of the switcher view models and rows.
using System;
using System.Collections.Generic;
namespace Components.UI.Switcher
{
    /// <summary>A pane's view model as its rows and row options see it.</summary>
    public interface ISwitcherViewModel
    {
        List<SwitcherRow> ListOfSwitcherRows { get; set; }

        int VirtualInputIndex { get; }

        void SyncColorGroupsAtStartUp(int iColorIndex, int RowIndex, int VIIndex);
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

        event EventHandler<Components.UI.Services.Interfaces.Entities.SourceChangeArgs> SourceChanged;
    }

    public interface ICrosspointRow
    {
    }

    public interface IAVConfig
    {
    }
}
