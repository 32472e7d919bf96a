using System.ComponentModel;
using System.Windows.Data;

#nullable enable
namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>
    /// Raises PropertyChanged so bindings can follow the selected external source.
    /// </summary>
    public interface IExternalInputSourceController : INotifyPropertyChanged
    {
        /// <summary>The external input switcher index is an identifier for which controller (program or preview) is driving the output.</summary>
        public int SwitcherIndex { get; }
        public string SelectedSourceDisplayName { get; }
        ListCollectionView IPSourceView { get; }
        /// <summary>
        /// Null means no external source is selected.
        /// </summary>
        object? CurrentExternalSource { get;set; }
        void RefreshVideoSourceList();
    }
}
#nullable disable
