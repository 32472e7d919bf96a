/*
 * Holds two muxer settings, a container format and a metadata string, in a view model typed on the
 * muxer settings builder. Each setter stores and announces a value only when it differs from the
 * current one.
 */
using static FrameWork.Data.HardwareCodecs.muxer.Types;

namespace Framework.UI.Video.HardwareCodecs
{
    public class Muxer : ViewModel<FrameWork.Data.HardwareCodecs.muxer.Types.settings.Builder>
    {
        private settings.Types.e_container_format _containerFormat;
        private string _metadata;

        public Muxer(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }

        [VmBinding]
        public settings.Types.e_container_format Format
        {
            get { return _containerFormat; }
            set
            {
                if (_containerFormat == value)
                    return;
                _containerFormat = value;
                NotifyPropertyChanged("Format");
            }
        }

        [VmBinding]
        public string Metadata
        {
            get { return _metadata; }
            set
            {
                // String == compares contents, so an equal but distinct string raises no notice,
                // and neither does null replacing null.
                if (_metadata == value)
                    return;
                _metadata = value;
                NotifyPropertyChanged("Metadata");
            }
        }
    }
}
