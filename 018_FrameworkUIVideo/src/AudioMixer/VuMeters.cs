/*
 * Holds VU meter view models: a root VuMeters over the vu_meters Builder with input and output
 * lists of VuLevel, each exposing a thread-safe collection of float levels bound as LevelList.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using FrameWork.Data.AudioMixer;
using Components.UI.Macros;
using Components.UI.Shortcuts;
using Framework.UI;

namespace Framework.UI.Video.AudioMixer
{
    public class VuLevel : ViewModel
    {

        public VuLevel(RootViewModel owner, ViewModel parent)
            : base(owner , parent)
        {

        }

        [VmBinding("LevelList")]
        public ThreadSafeObservableCollection<float> Level { get; set; } = new ThreadSafeObservableCollection<float>();
    }

    public class VuMeters : RootViewModel<FrameWork.Data.AudioMixer.vu_meters.Builder>
    {
        public VuMeters(string fc4name)
            : base(fc4name)
        {

        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Input and Output are plain lists whose setters compare references, so only replacing a
        /// list raises notification; adding or removing items raises none.
        /// </summary>
        private List<VuLevel> _Input;
        [VmBinding("InputList")]
        public List<VuLevel> Input
        {
            get { return _Input; }
            set
            {
                if (value == _Input) return;
                _Input = value;
                NotifyPropertyChanged("Input");
            }
        }

        private List<VuLevel> _Output;
        [VmBinding("OutputList")]
        public List<VuLevel> Output
        {
            get { return _Output; }
            set
            {
                if (value == _Output) return;
                _Output = value;
                NotifyPropertyChanged("Output");
            }
        }
    }
}
