// Written from its callers: the contracts of the switcher view models and rows.
using System;
namespace Components.UI.Switcher
{
    public interface ISwitcherViewModel
    {
    }

    public interface IViewModelSwitcherRow
    {
    }

    public interface IViewSwitcherRow
    {
    }

    public interface IUISwitcherRow
    {
    }

    /// <summary>A colour group: the rows attached to it show the same source.</summary>
    public interface IColorInputSource
    {
        int Index { get; }

        int? SelectedInput { get; }

        string SelectedNamedInput { get; }

        event EventHandler SourceChanged;
    }

    public interface ICrosspointRow
    {
    }

    public interface IAVConfig
    {
    }
}
