using System.Collections.ObjectModel;
using System.ComponentModel;
using VideoSourceEnum = FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.video_source_enum;

namespace Components.UI.Switcher
{
    /// <summary>
    /// What a crosspoint row is fed from, as <see cref="CrosspointModel.GetCrosspointSource"/>
    /// reports it to the preview. The values are the preview's video source numbers: the preview
    /// casts a non-negative value straight to its <c>video_source_enum</c>, and shows a negative
    /// one as blank.
    /// </summary>
    public enum SourceType
    {
        NONE = -1,
        SWITCHER = (int)VideoSourceEnum.External,
        DDR = (int)VideoSourceEnum.Simulated,
    }

    /// <summary>
    /// (Named SwitcherOutput here, where the crosspoints call it Output: 018's network Output
    /// is imported beside this namespace by 031 and 061, and one name would be ambiguous there.)
    /// One switcher output (a "MIX"): its 0-based index, the name the output configuration gives
    /// it and whether it is one quarter of a quad-linked UHD output (then it cannot be routed on
    /// its own).
    /// </summary>
    public class SwitcherOutput : INotifyPropertyChanged
    {
        private string _displayName;
        private bool _isQuadLinked;

        public SwitcherOutput(int index)
        {
            Index = index;
            _displayName = OutputList.DefaultDisplayName(index);
        }

        public int Index { get; }

        public string DisplayName
        {
            get => _displayName;
            set
            {
                if (_displayName == value)
                    return;
                _displayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        public bool IsQuadLinked
        {
            get => _isQuadLinked;
            set
            {
                if (_isQuadLinked == value)
                    return;
                _isQuadLinked = value;
                OnPropertyChanged(nameof(IsQuadLinked));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public override string ToString() => DisplayName;
    }

    /// <summary>
    /// The program-wide table of switcher outputs. The output configuration grows it to each
    /// output it shows and writes the names and quad links; the crosspoint rows, grab sources and
    /// monitors read and bind to it (by index: <c>Item[(0)].DisplayName</c>).
    /// </summary>
    public class OutputList : ObservableCollection<SwitcherOutput>
    {
        private static readonly object _lock = new object();
        private static OutputList _instance;

        public static OutputList Instance
        {
            get
            {
                lock (_lock)
                {
                    return _instance ??= new OutputList();
                }
            }
        }

        /// <summary>The name an output has until it is given one: "MIX 1" for index 0.</summary>
        public static string DefaultDisplayName(int index) => "MIX " + (index + 1);

        /// <summary>
        /// Adds outputs at the end until <paramref name="index"/> is in range; a negative index
        /// adds nothing.
        /// </summary>
        public void GrowToIndex(int index)
        {
            lock (_lock)
            {
                while (Count <= index)
                    Add(new SwitcherOutput(Count));
            }
        }

        /// <summary>
        /// The output's name, or its default name while the list does not reach it or its name is
        /// empty.
        /// </summary>
        public static string GetDisplayName(int index)
        {
            var list = Instance;
            if (index >= 0 && index < list.Count && !string.IsNullOrEmpty(list[index]?.DisplayName))
                return list[index].DisplayName;
            return DefaultDisplayName(index);
        }
    }
}
