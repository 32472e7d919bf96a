using FrameWork.Data.RemoteSource;
using Framework.UI.Video;
using Framework.UI.Video.RemoteSource;

namespace Components.UI.Ext
{
    /// <summary>
    /// The engine's list of identified remote sources (the shared state named by the constructor,
    /// "RemoteSource.identify_sources" for the IP source service): each one's category, address
    /// and availability.
    /// </summary>
    public class IdentifySources : RootViewModel<identify_sources.Builder>
    {
        public IdentifySources(string fcName) : base(fcName)
        {
        }

        [VmBinding("SourcesList")]
        public ThreadSafeObservableCollection<Source> Sources
        {
            get;
            set;
        } = new ThreadSafeObservableCollection<Source>();
    }
}
