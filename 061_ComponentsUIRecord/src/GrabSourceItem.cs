using System.ComponentModel;
using Components.UI.Record.Models;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Switcher;
using Framework.UI.Localization;

namespace Components.UI.Record
{
    /// <summary>
    /// UI item for a grab source that provides display information and
    /// recording selection state for UI controls.
    /// </summary>
    public class GrabSourceItem : INotifyPropertyChanged
    {
        private bool _selected;
        private string _comment;
        private string _folder;
        private string _baseName;
        
        /// <summary>
        /// Type is the only constructor input; the output index, column and recording fields are
        /// filled in afterwards by whoever builds the item.
        /// </summary>
        public GrabSourceItem(GrabSourceTypeEnum type)
        {
            Type = type;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Gets the type of grab source.
        /// </summary>
        public GrabSourceTypeEnum Type { get; internal set; }

        /// <summary>
        /// Gets the output index, null when there is none.
        /// </summary>
        public int? OutputIndex { get; set; }

        /// <summary>
        /// Gets the IOutputConfigRow for the output index, null when there is none.
        /// </summary>
        public IOutputConfigRow OutputRow
        {
            // Resolved on every read, so this is null whenever there is no index, no record
            // service or no config panel.
            get 
            {
                if (!OutputIndex.HasValue)
                    return null;

                var record = ServiceResolver.ResolveService<IRecordService>();
                return record?.OutputConfigPanel?[OutputIndex.Value];
            }
        }

        /// <summary>
        /// Gets the switcher column for video input sources, null for others.
        /// </summary>
        public Column Column { get; set; }

        /// <summary>
        /// Gets or sets the comment for this grab source.
        /// </summary>
        public string Comment
        {
            get => _comment;
            set
            {
                // Setting an equal value raises no PropertyChanged, so bindings are not refreshed
                // for no-op assignments.
                if (value == _comment)
                    return;
                _comment = value;
                OnPropertyChanged(nameof(Comment));
            }
        }

        /// <summary>
        /// Gets or sets the recording folder for this grab source.
        /// </summary>
        public string Folder
        {
            get => _folder;
            set
            {
                if (value == _folder)
                    return;
                _folder = value;
                OnPropertyChanged(nameof(Folder));
            }
        }

        /// <summary>
        /// Gets or sets the recording base name for this grab source.
        /// </summary>
        public string BaseName
        {
            get => _baseName;
            set
            {
                if (value == _baseName)
                    return;
                _baseName = value;
                OnPropertyChanged(nameof(BaseName));
            }
        }
        
        /// <summary>
        /// Gets or sets whether this source is selected for recording.
        /// </summary>
        public bool IsSelected
        {
            get => _selected;
            set
            {
                if (value == _selected)
                    return;
                _selected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
        
        /// <summary>
        /// Gets the view-friendly title in a single place.
        /// </summary>
        public string Title
        {
            // Precedence is Preview, Program, a column's long name, then the output display name;
            // anything else shows "Unknown".
            get
            {
                if (Type == GrabSourceTypeEnum.Preview)
                {
                    return Strings.Preview;
                }
                else if (Type == GrabSourceTypeEnum.Program)
                {
                    return Strings.Program;
                }
                else if (Column != null)
                {
                    return Column.CustomLongName;
                }
                else if (OutputIndex.HasValue)
                {
                    // Get the display name of the output
                    var displayName = OutputList.GetDisplayName(OutputIndex.Value);

                    // Store the base name for recording row display
                    if (string.IsNullOrEmpty(BaseName))
                    {
                        // Writes the field directly rather than BaseName, so filling in the
                        // default raises no PropertyChanged from inside a getter; a base name
                        // already set is never overwritten.
                        _baseName = displayName;
                    }

                    return displayName;
                }
                
                return "Unknown";
            }
        }
    }
}
