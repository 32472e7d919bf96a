/*
 * Shared base for window view models: it holds reactive drag, help, close and minimize commands
 * plus a bool-to-bool maximize command, all for derived classes or other code to assign. One
 * visibility flag per title-bar button is also kept, and the protected constructor sets every flag
 * to true.
 */
using System.Reactive;
using System.Windows;
using Application.TORRALIX.Common;
using Application.TORRALIX.Common.Attributes;
using TORRALIX.Common;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Application.TORRALIX.DiscoveryService.UI.ViewModels;

public abstract class BaseWindowViewModel : BaseViewModel
{
    [Reactive] public ReactiveCommand<Unit, Unit> Drag { get; set; }
    [Reactive] public ReactiveCommand<Unit, Unit> OpenHelp { get; set; }
    [Reactive] public ReactiveCommand<Unit, Unit> CloseWindow { get; set; }
    [Reactive] public ReactiveCommand<Unit, Unit> MinimizeWindow { get; set; }

    [Reactive]
    [Handler(nameof(Dummy))]
    public ReactiveCommand<bool, bool> MaximizeWindow { get; set; }

    [Reactive] public bool ShowHelpButton { get; set; }
    [Reactive] public bool ShowCloseButton { get; set; }
    [Reactive] public bool ShowMinimizeButton { get; set; }
    [Reactive] public bool ShowMaximizeButton { get; set; }

    /// <summary>
    /// Returns its argument unchanged; MaximizeWindow names this method through its Handler
    /// attribute.
    /// </summary>
    protected bool Dummy(bool value)
    {
        return value;
    }

    protected BaseWindowViewModel()
    {
        ShowHelpButton = true;
        ShowCloseButton = true;
        ShowMinimizeButton = true;
        ShowMaximizeButton = true;
    }
}
