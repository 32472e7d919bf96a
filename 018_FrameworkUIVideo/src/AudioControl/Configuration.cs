/*
 * Holds audio-control view models: a root Configuration with a thread-safe list of InputStream
 * items bound as InputList, each carrying per-channel audio levels and mute flags.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using FrameWork.Data.AudioControl;
using System;

namespace Framework.UI.Video.AudioControl
{
    public class Configuration : RootViewModel<FrameWork.Data.AudioControl.configuration.Builder>
    {
        public Configuration(string fcName)
            : base(fcName)
        {

        }

        [VmBinding("InputList")]
        public ThreadSafeObservableCollection<InputStream> Input { get; set; } = new ThreadSafeObservableCollection<InputStream>();

    }

    public class InputStream : ViewModel
    {
        public InputStream(RootViewModel owner, ViewModel parent)
            : base(owner , parent)
        {

        }

        /// <summary>
        /// After base initialization, pads AudioLevel and Mute to at least 8 entries, overwriting
        /// each newly added default item with level 1 or mute false; an input with 5 levels gains
        /// three entries of 1, while existing or extra entries are left untouched.
        /// </summary>
        public override void Init()
        {
            base.Init();

            while (AudioLevel.Count < 8)
            {
                AddDefaultItemToList("AudioLevel");
                AudioLevel[AudioLevel.Count - 1] = 1;
            }

            while (Mute.Count < 8)
            {
                AddDefaultItemToList("Mute");
                Mute[Mute.Count - 1] = false;
            }
        }


        [VmBinding("AudioLevelList")]
        public ThreadSafeObservableCollection<float> AudioLevel { get; set; } = new ThreadSafeObservableCollection<float>();

        [VmBinding("MuteList")]
        public ThreadSafeObservableCollection<bool> Mute { get; set; } = new ThreadSafeObservableCollection<bool>();
    }
}
