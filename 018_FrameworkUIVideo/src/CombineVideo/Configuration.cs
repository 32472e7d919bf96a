/*
 * Defines the bindable view models for a combine-video configuration. The root model is tied to a
 * CombineVideo configuration builder and holds a thread-safe list of Input children plus a
 * watermark flag. Each setter returns early on an unchanged value, so NotifyPropertyChanged fires
 * only on a real change.
 */
using Framework.UI.Admin;

namespace Framework.UI.Video.CombineVideo
{
    public class Input : ViewModel
    {
        public Input(RootViewModel owner, ViewModel parent) : base(owner, parent) { }

        /// <summary>
        /// The Fc4Default attribute below declares -1 as this property's custom default. The setter
        /// itself checks no range.
        /// </summary>
        private int m_ActAsAlphaFor;
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, -1)]
        public int ActAsAlphaFor
        {
            get { return m_ActAsAlphaFor; }
            set 
            {
                if (m_ActAsAlphaFor == value) { return; }
                m_ActAsAlphaFor = value;
                NotifyPropertyChanged("ActAsAlphaFor");
            }
        }
    }

    public class Configuration : RootViewModel<FrameWork.Data.CombineVideo.configuration.Builder>
    {
        public Configuration(string fcName) : base(fcName) { }

        /// <summary>
        /// Bound under the name InputsList rather than the property name. It starts as an empty
        /// collection, so binding has a list before anything is assigned.
        /// </summary>
        [VmBinding("InputsList")]
        public ThreadSafeObservableCollection<Input> Inputs { get; set; } = new ThreadSafeObservableCollection<Input>();

        private bool m_WatermarkEnabled;
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
        public bool WatermarkEnabled
        {
            get { return m_WatermarkEnabled; }
            set 
            {
                if (m_WatermarkEnabled == value) { return; }
                        m_WatermarkEnabled = value;
                        NotifyPropertyChanged("WatermarkEnabled");
            }
        }
    }
}
