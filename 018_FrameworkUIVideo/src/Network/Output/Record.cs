/*
 * Root view model for network output recording, exposing the recorders list bound as
 * "RecordersList". The collection starts null and is replaced as a whole, with a notification only
 * when a different instance is assigned.
 */
using System.Collections.ObjectModel;

namespace Framework.UI.Video.Network.Output
{
    public class Record : RootViewModel<FrameWork.Data.Network.Output.ntrecord.Builder>
    {
        #region - Private members
        private ObservableCollection<Recorder> _Recorders;
        #endregion

        /// <inheritdoc />
        public Record(string fcName)
            : base(fcName)
        {
        }

        [VmBinding("RecordersList")]
        public ObservableCollection<Recorder> Recorders
        {
            get { return _Recorders; }
            set
            {
                if (value == _Recorders) return;
                _Recorders = value;
                NotifyPropertyChanged("Recorders");
            }
        }
    }
}
