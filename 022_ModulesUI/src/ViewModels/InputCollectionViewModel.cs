/*
 * Builds one InputConfigurationViewModel for each switcher column that is an IP source, pairing
 * the column with the external source controller at the same index. The sequence is exposed in
 * column order. Each item exposes a LUT view model, a one-based switcher index and a command that
 * opens the service's configuration panel for its column.
 */
using System.Collections;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Interfaces.Services.InputService;
using Components.UI.Services.Interfaces.Services.SessionInformation;
using Components.UI.Switcher;
using Components.UI.VideoControls.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;

namespace Modules.UI.ViewModels;

public sealed class InputCollectionViewModel : IEnumerable<InputConfigurationViewModel>
{
    public bool IsHdrSession { get; init; }
    public IReadOnlyList<Column> SwitcherColumns { get; init; }
    public IReadOnlyList<IExternalInputSourceController> VideoSourceControllers { get; init; }

    private readonly List<InputConfigurationViewModel> m_viewModels = new();
    public InputCollectionViewModel()
    {
        var sessionInformationService = ServiceResolver.ResolveService<ISessionInformationService>();
        // The property pattern is true only when the service is not null and reports an HDR
        // session.
        IsHdrSession = sessionInformationService is { IsHdrSession: true };

        var tchdLiveService = ServiceResolver.ResolveService<ITCHDLiveService>();
        VideoSourceControllers = tchdLiveService.ExternalInputSourceControllers;

        SwitcherColumns = ColumnList.GetColumnList().Where(x => x.IsIPSource).ToList();

        // Controllers are read by the same index as the filtered columns, so the controller list
        // must have at least as many entries as there are IP columns.
        for (int i = 0; i < SwitcherColumns.Count; i++)
        {
            InputConfigurationViewModel viewModel = new InputConfigurationViewModel(SwitcherColumns[i], VideoSourceControllers[i]);
            m_viewModels.Add(viewModel);
        }
    }

    public IEnumerator<InputConfigurationViewModel> GetEnumerator() => m_viewModels.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => m_viewModels.GetEnumerator();
}

public sealed class InputConfigurationViewModel
{
    public Column SwitcherColumn { get; init; }
    public int SwitcherIndexDisplay { get; init; }

    public LutViewModel LutViewModel { get; init; }
    public IExternalInputSourceController VideoSourceController { get; init; }
    public ICommand OpenConfigPanelCommand { get; init; }

    public InputConfigurationViewModel(Column switcherColumn, IExternalInputSourceController videoSourceController)
    {
        SwitcherColumn = switcherColumn;
        VideoSourceController = videoSourceController;
        // Uses an "as" cast, so an input that is not an ILutSource passes null to the LUT view
        // model.
        LutViewModel = new(SwitcherColumn.Input as ILutSource);
        // Converts the controller's zero-based SwitcherIndex for display: 0 shows as 1.
        SwitcherIndexDisplay = videoSourceController.SwitcherIndex + 1;

        var tchdLiveService = ServiceResolver.ResolveService<ITCHDLiveService>();
        // The command parameter is the element the panel is shown for, and the column is captured
        // when this view model is built.
        OpenConfigPanelCommand = new Framework.UI.Commands.SimpleCommand<System.Windows.FrameworkElement>(x => { tchdLiveService.ShowConfigPanel(x, null, switcherColumn); });
    }
}
