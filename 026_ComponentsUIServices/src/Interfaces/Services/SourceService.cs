using System;
using System.Collections.Generic;
using System.ComponentModel;
using Components.UI.Services.Interfaces.Constants;
using Components.UI.Services.Interfaces.Entities;

#nullable enable
namespace Components.UI.Services.Interfaces.Services
{
    /// <summary>
    /// Notifies video properties of a source.
    /// </summary>
    public interface ISourceNotifier : INotifyPropertyChanged
    {
        /// <summary>Notifies changes pending source assignment changes - before changes are applied.</summary>
        event EventHandler<SourceChangedEventArgs>? BeforeSourceChanging;
        /// <summary>Notifies changes once applied.</summary>
        event EventHandler<SourceChangedEventArgs>? SourceChanged;
        /// <summary>
        /// Raised separately from SourceChanged when capabilities update.
        /// </summary>
        event EventHandler<SourceChangedEventArgs>? NdiCapabilitiesChanged;
        /// <summary>
        /// Looks up a source by its switcher input index.
        /// </summary>
        ISourceBase GetSourceOnSwitcher(int inputIndex);
    }

    public interface ISourceService : INotifyPropertyChanged
    {
        /// <summary>
        /// Returns null when no notifier matches the given save name.
        /// </summary>
        ISourceNotifier? GetNotifierForExternalInputViewModel(string externalInputViewModelSaveName);

        System.Collections.Generic.IEnumerable<ISourceNotifier> IpNotifiers { get; }

        /// <summary>
        /// Settable, so the loader can flag that source loading has finished.
        /// </summary>
        bool LoadCompleted
        {
            get; set;
        }
    }
}
#nullable disable
