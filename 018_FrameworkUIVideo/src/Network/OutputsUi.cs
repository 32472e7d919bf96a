/*
 * Models snapshot settings: each Snapshot carries an address, a name, a resolution, a defield
 * flag, a file name, an event name and a response name, and SnapshotSettings holds them in a
 * thread-safe collection under the fixed root name "Network.snapshot_settings". Several binding
 * names in the VmBinding attributes differ from the property names, for example IPAddress is bound
 * as "IpAddress" and ResponseName as "Fc3Destination". NotifyPropertyChanged, by contrast, always
 * receives the property name.
 */
using System.Runtime.CompilerServices;

using snapshot_settings = FrameWork.Data.Network.snapshot_settings;
using objectName = FrameWork.Data.Network.snapshot_settings.Types.snapshot_type;
using configuration = FrameWork.Data.Network.Output.configuration;

using FrameWork.Data.Network.Output;

namespace Framework.UI.Video.Network
{
    /// <summary>
    /// Typed on the snapshot_type Builder through the objectName alias at the top of the file.
    /// </summary>
    public class Snapshot : ViewModel<objectName.Builder>
    {
        #region Fields

        string _ip;
        string _name;
        /// <summary>
        /// Resolution fields start at 0; no range or sign check is made when they are set.
        /// </summary>
        int _xres;
        int _yres;
        /// <summary>
        /// Backs the Defield property; the field is spelled differently from the property.
        /// </summary>
        bool _defeild;
        string _filename;
        string _event;
        string _responseName;

        #endregion

        public Snapshot(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }

        #region Properties

        [VmBinding("IpAddress")]
        public string IPAddress
        {
            get { return _ip; }
            set
            {
                if (_ip == value)
                    return;

                _ip = value;
                NotifyPropertyChanged("IPAddress");
            }
        }

        [VmBinding("NdiName")]
        public string NDIName
        {
            get { return _name; }
            set
            {
                if (_name == value)
                    return;

                _name = value;
                NotifyPropertyChanged("NDIName");
            }
        }

        [VmBinding("Xres")]
        public int XRes
        {
            get { return _xres; }
            set
            {
                if (_xres == value)
                    return;

                _xres = value;
                NotifyPropertyChanged("XRes");
            }
        }

        [VmBinding("Yres")]
        public int YRes
        {
            get { return _yres; }
            set
            {
                if (_yres == value)
                    return;

                _yres = value;
                NotifyPropertyChanged("YRes");
            }
        }

        [VmBinding]
        public bool Defield
        {
            get { return _defeild; }
            set
            {
                if (_defeild == value)
                    return;

                _defeild = value;
                NotifyPropertyChanged("Defield");
            }
        }

        [VmBinding]
        public string Filename
        {
            get { return _filename; }
            set
            {
                if (_filename == value)
                    return;

                _filename = value;
                NotifyPropertyChanged("Filename");
            }
        }

        [VmBinding]
        public string NamedEvent
        {
            get { return _event; }
            set
            {
                if (_event == value)
                    return;

                _event = value;
                NotifyPropertyChanged("NamedEvent");
            }
        }

        [VmBinding("Fc3Destination")]
        public string ResponseName
        {
            get { return _responseName; }
            set
            {
                if (value == _responseName)
                    return;

                _responseName = value;
                NotifyPropertyChanged("ResponseName");
            }
        }
        #endregion
    }
    public class SnapshotSettings : RootViewModel<FrameWork.Data.Network.snapshot_settings.Builder>
    {
        /// <summary>
        /// The collection is created at construction, so it is non-null unless replaced; the
        /// auto-property setter raises no change notification, so swapping the collection instance
        /// is not reported.
        /// </summary>
        [VmBinding("SnapshotsList")]
        public ThreadSafeObservableCollection<Snapshot> Snapshots { get; set; } = new ThreadSafeObservableCollection<Snapshot>();

        /// <summary>
        /// Takes no name argument and passes the fixed string "Network.snapshot_settings" to the
        /// root base instead.
        /// </summary>
        public SnapshotSettings() : base("Network.snapshot_settings") { }
    }
}
