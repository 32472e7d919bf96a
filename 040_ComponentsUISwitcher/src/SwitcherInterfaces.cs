// Written from its callers: the contracts of the switcher view models and rows.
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

    public interface IColorInputSource
    {
    }

    public interface ICrosspointRow
    {
    }

    public interface IAVConfig
    {
    }
}
