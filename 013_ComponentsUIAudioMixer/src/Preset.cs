/*
 * Holds one mixer preset as bound collections of input and output streams, plus two more input
 * collections and a computed lookup of the input whose Id is "master". Each setter replaces a
 * whole collection and notifies only when the reference changes; edits inside a collection rely on
 * ObservableCollection's own change events.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Framework.UI.Video;

namespace Components.UI.AudioMixer
{
    public class Preset : ViewModel
    {
        /// <summary>
        /// Inputs and Outputs start null until assigned, so readers such as MasterContainer have to
        /// handle null.
        /// </summary>
        private ObservableCollection<InputStream> _Inputs;
        private ObservableCollection<OutputStream> _Outputs;

        /// <summary>
        /// These start as empty collections and are independent of Inputs: nothing here fills them
        /// from it, and they change only when assigned or edited from outside.
        /// </summary>
        private ObservableCollection<InputStream> _scrollableInputs = new ObservableCollection<InputStream>();
        private ObservableCollection<InputStream> _staticInputs = new ObservableCollection<InputStream>();

        public Preset(RootViewModel owner, ViewModel parent) : base(owner, parent)
        {
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Input (source) settings.
        /// </summary>
        [VmBinding("InputsList")]
        public ObservableCollection<InputStream> Inputs
        {
            get => _Inputs;
            set
            {
                if (value == _Inputs)
                {
                    return;
                }
                _Inputs = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Output (bus) settings.
        /// </summary>
        [VmBinding("OutputsList")]
        public ObservableCollection<OutputStream> Outputs
        {
            get => _Outputs;
            set
            {
                if (value == _Outputs)
                {
                    return;
                }
                _Outputs = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The input that carries the master level ("master"), which takes the master fader when
        /// the preset has no outputs (022's preview sliders), or null.
        /// </summary>
        public InputStream MasterContainer => Inputs?.FirstOrDefault(input => string.Equals(input.Id, "master", System.StringComparison.OrdinalIgnoreCase));

        public ObservableCollection<InputStream> ScrollableInputs
        {
            get => _scrollableInputs;
            set
            {
                if (value == _scrollableInputs)
                {
                    return;
                }
                _scrollableInputs = value;
                NotifyPropertyChanged();
            }
        }
        public ObservableCollection<InputStream> StaticInputs
        {
            get => _staticInputs;
            set
            {
                if (value == _staticInputs)
                {
                    return;
                }
                _staticInputs = value;
                NotifyPropertyChanged();
            }
        }
    }
}
