using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Interfaces.Services.InputService;
using Components.UI.Services.Interfaces.Services.SessionInformation;
using Components.UI.VideoControls.Models;
using Framework.UI.Commands;
using Framework.UI.Localization;
using Framework.UI.Video.Lut;

namespace Components.UI.VideoControls.ViewModels
{
  /// <summary>
  /// A view model class for displaying the lut options
  /// </summary>
  public sealed class LutViewModel : INotifyPropertyChanged
  {
    /// <summary>
    /// A type used to indicate the import lut menu option.
    /// </summary>
    public sealed class LutImportOption : LutOption
    {

    }

    /// <summary>
    /// Universal lut source
    /// </summary>
    private static readonly ILutSourceService sourceService = ServiceResolver.ResolveService<ILutSourceService>();

    /// <summary>
    /// Universal session information service
    /// </summary>
    private static readonly ISessionInformationService sessionInformationService = ServiceResolver.ResolveService<ISessionInformationService>();

    /// <summary>
    /// The lut model instance
    /// </summary>
    private readonly LutModel m_lutModel = LutModel.Instance;

    /// <summary>
    /// The lut source receiving the lut change
    /// </summary>
    private readonly ILutSource m_lutSource;

    /// <summary>
    /// An importer lut option for prompting to import a lut.
    /// </summary>
    private static readonly LutImportOption importOption = new LutImportOption { Name = "Import From Disk...", IsUserImported = false };

    /// <summary>
    /// Initializes a new instance of the LutViewModel
    /// </summary>
    /// <param name="lutSource">The lut source</param>
    public LutViewModel(ILutSource lutSource)
    {
      // A null source is allowed; it hides both panels, leaves the commands unset and makes the
      // selection always report Default.
      m_lutSource = lutSource;

      this.LutVisibility = m_lutSource is not null && IsHdrSession ? Visibility.Visible : Visibility.Collapsed;
      // The display panel shows only for an HDR session on an SDR display, on top of the
      // conditions for the main panel.
      this.DisplayLutVisibility = m_lutSource is not null && IsHdrSession && IsSessionUsingSdrDisplay ? Visibility.Visible : Visibility.Collapsed;

      if (m_lutSource is null)
      {
        return;
      }

      this.SelectedCommand = new SimpleCommand<LutOption>(option =>
        {
          this.SelectedOption = option;
        });

      this.DeleteCommand = new SimpleCommand<LutOption>(async option =>
        {
          // Refresh runs after the delete completes so any source still pointing at the deleted id
          // is reset to Default.
          await this.m_lutModel.DeleteAsync(option.Id);
          Refresh();
        });
    }

    /// <summary>
    /// Refreshes the lut selection to reflect any changes to the Options list
    /// </summary>
    private void Refresh()
    {
      // Any source whose current lut id is no longer among the options falls back to Default, so
      // no source keeps a deleted lut.
      var currentIds = this.Options.Select(x => x.Id);
      sourceService.Sources
        .Select(x => x.Value())
        .Where(x => !currentIds.Contains(x.Id))
        .ForEach(x =>
          {
            UpdateLut(x, Default);
          });

      // The selection is re-raised as well because the deleted option may have been the selected
      // one.
      NotifyPropertyChanged(nameof(this.Options));
      NotifyPropertyChanged(nameof(this.SelectedOption));
    }

    /// <summary>
    /// A property changed event
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Gets a collection of all available lut options
    /// </summary>
    public IEnumerable<LutOption> Options => this.m_lutModel.Options.Where(x => x is not ImportedLut).Concat(this.m_lutModel.Options.Where(x => x is ImportedLut)
        .OrderBy(x => x.Name)).Add(importOption);

    /// <summary>
    /// Gets the default selected lut option.
    /// </summary>
    public static LutOption Default => LutModel.NoneOption;

    /// <summary>
    /// Gets a command to delete the specified option
    /// </summary>
    public ICommand DeleteCommand { get; init; }

    /// <summary>
    /// Gets a command to change selection to the specified option
    /// </summary>
    public ICommand SelectedCommand { get; init; }

    /// <summary>
    /// Gets a visibility that describes whether or not we should display the lut panel.
    /// </summary>
    public Visibility LutVisibility { get; init; }

    /// <summary>
    /// Gets a visibility that describes whether or not we should display the display lut panel.
    /// </summary>
    public Visibility DisplayLutVisibility { get; init; }

    /// <summary>
    /// Gets a value that indicates if the session is in HDR mode.
    /// </summary>
    private static bool IsHdrSession => sessionInformationService is { IsHdrSession: true };

    /// <summary>
    /// Gets a value that indicates that the session is using an SDR display.
    /// </summary>
    private static bool IsSessionUsingSdrDisplay => sessionInformationService is { IsSessionUsingSdrDisplay: true };

    /// <summary>
    /// Gets the currently selected lut
    /// </summary>
    private LutOption Lut
    {
      get
      {
        if (m_lutSource is null)
        {
          return Default;
        }

        ILut lut;

        // The display wrapper is itself the lut; other sources are looked up in the service, and
        // an unregistered source reads as Default.
        if (m_lutSource is DisplayLutSourceWrapper)
        {
          lut = (DisplayLutSourceWrapper)m_lutSource;
        }
        else
        {
          if (!sourceService.Sources.TryGetValue(m_lutSource, out var func))
          {
            return Default;
          }

          lut = func();
        }

        // An id that matches no option, for example one just deleted, shows as Default instead of
        // throwing.
        return this.Options.SingleOrDefault(x => x.Id == lut.Id) ?? Default;
      }
    }

    /// <summary>
    /// Gets or sets the selected lut option
    /// </summary>
    public LutOption SelectedOption
    {
      get
      {
        return this.Lut;
      }

      set
      {
        // Picking the import entry opens a file picker and never becomes the selection; the chosen
        // file is imported and selected once the import reports back.
        if (value == importOption)
        {
          Win32OpenFileDialogUtil.ShowOpenFileDialog(
            LocalizedString.GetStringResource("SelectSingleFile"),
            null,
            "LUT Files|*.cube;",
            false,
            files => { Import(files.First()); },
            () => { },
            null
          );

          return;
        }

        // A display selection is copied to every display source, so they all share one lut.
        if (m_lutSource is DisplayLutSourceWrapper)
        {
          // here we need to loop all lut sources, and update all their luts with the selection
          sourceService.DisplaySources.Values.ForEach(x =>
          {
            // A null value is treated as Default.
            UpdateLut(x(), value ?? Default);
          });
        }
        else
        {
          // The indexer throws if the source is not registered, unlike the getter, which falls
          // back to Default.
          UpdateLut(sourceService.Sources[m_lutSource](), value ?? Default);
        }

        NotifyPropertyChanged(nameof(this.SelectedOption));
      }
    }

    /// <summary>
    /// Imports the specified lut.
    /// </summary>
    /// <param name="fileName">The filename.</param>
    public async void Import(string fileName)
    {
      // The import callback is marshalled to the current dispatcher before setting the selection,
      // because the selection setter writes luts and raises change notifications.
      await this.m_lutModel.ImportAsync(fileName, x => { Dispatcher.CurrentDispatcher.Invoke(() => { this.SelectedOption = x; }); });

      NotifyPropertyChanged(nameof(this.Options));
    }

    private static void UpdateLut(ILut lut, LutOption lutOption)
    {
      if (lut == null)
      {
        return;
      }
      // Only the name, id string and file path are copied; a non-imported option clears the file
      // path.
      lut.Name = lutOption.Name;
      lut.IdStr = lutOption.Id.ToString();
      lut.FilePath = lutOption is ImportedLut importedLut ? importedLut.FilePath : string.Empty;
    }

    /// <summary>
    /// Raises the PropertyChanged event
    /// </summary>
    private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
    {
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
