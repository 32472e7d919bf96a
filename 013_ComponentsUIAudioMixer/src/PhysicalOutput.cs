/*
 * Plain settings holder for one physical output on the bus, with public read-write properties and
 * no checks on the values set. Its public parameterless constructor and public setters fit what
 * XmlSerializer requires.
 */
using System.Xml.Serialization;

namespace Components.UI.AudioMixer
{
    // Define physical outputs available on the bus
    public class PhysicalOutput
    {
        public PhysicalOutput()
        {
        }

        public string Id
        {
            get => _Id;
            set => _Id = value;
        }

        public bool UsesSolo
        {
            get => _UsesSolo;
            set => _UsesSolo = value;
        }

        public int MinusTalkShowDirect
        {
            get => _MinusTalkShowDirect;
            set => _MinusTalkShowDirect = value;
        }

        public bool IsMinusDesktopAppDirect { get; set; }

        /// <summary>
        /// Starts true, while every other bool here starts false.
        /// </summary>
        public bool MixMinusEnabled { get; set; } = true;

        public string LogicalSource
        {
            get => _LogicalSource;
            set => _LogicalSource = value;
        }

        public string SecondaryOutputSlider
        {
            get => _SecondaryOutputSlider;
            set => _SecondaryOutputSlider = value;
        }

        public bool IsConfigurable
        {
            get => _IsConfigurable;
            set => _IsConfigurable = value;
        }

        public int Index
        {
            get => _Index;
            set => _Index = value;
        }

        private string _Id;
        private bool _UsesSolo;
        /// <summary>
        /// Starts at -1, unlike Index, which starts at 0.
        /// </summary>
        private int _MinusTalkShowDirect = -1;
        private string _LogicalSource;
        private string _SecondaryOutputSlider;
        private bool _IsConfigurable;
        private int _Index;
    }
}
