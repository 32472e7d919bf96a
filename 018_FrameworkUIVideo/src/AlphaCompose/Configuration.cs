/*
 * Defines the view models for an alpha-compose configuration: a root Configuration typed over the
 * configuration Builder holds a thread-safe collection of Input items. Each Input exposes a
 * resolution, a buffer index and an enabled flag, all bound through VmBinding and given Fc4Default
 * custom defaults. Every setter returns early when the value is unchanged, so
 * NotifyPropertyChanged fires only on real changes.
 */
using FrameWork.Data.AlphaCompose;
using Wfr = FrameWork.Data.AlphaCompose;

namespace Framework.UI.Video.AlphaCompose
{
    public class Input : ViewModel
    {
        public Input(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }
        /// <summary>
        /// XRes, YRes and BufferInd all default to -1 through Fc4Default, while Enabled defaults to
        /// false.
        /// </summary>
        int m_Xres;
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, -1)]
        public int XRes
        {
            get { return m_Xres; }
            set
            {
                if (m_Xres == value) return;
                m_Xres = value;
                NotifyPropertyChanged("XRes");
            }
        }

        int m_Yres;
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, -1)]
        public int YRes
        {
            get { return m_Yres; }
            set
            {
                if (m_Yres == value) return;
                m_Yres = value;
                NotifyPropertyChanged("YRes");
            }
        }

        int m_BufferInd;
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, -1)]
        public int BufferInd
        {
            get { return m_BufferInd; }
            set
            {
                if (m_BufferInd == value) return;
                m_BufferInd = value;
                NotifyPropertyChanged("BufferInd");
            }
        }

        bool m_Enabled;
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
        public bool Enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                NotifyPropertyChanged("Enabled");
            }
        }
    }
    public class Configuration : RootViewModel<FrameWork.Data.AlphaCompose.configuration.Builder>
    {
        /// <summary>
        /// Backing field for Inputs; the setter compares references, so only assigning a different
        /// collection notifies "Inputs", and edits inside the collection never pass through this
        /// setter.
        /// </summary>
        ThreadSafeObservableCollection<Input> m_Inputs;

        public Configuration(string fcName)
            : base(fcName)
        {

        }

        /// <summary>
        /// Bound under the name InputsList rather than the property name.
        /// </summary>
        [VmBinding("InputsList")]
        public ThreadSafeObservableCollection<Input> Inputs
        {
            get { return m_Inputs; }
            set
            {
                if (m_Inputs == value) return;
                m_Inputs = value;
                NotifyPropertyChanged("Inputs");
            }
        }
    }
}
