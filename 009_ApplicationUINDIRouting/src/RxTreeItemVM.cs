using System.ComponentModel;
using static FrameWork.Data.Network.NDI.router.Types;

namespace Application.UI.NDIRouting
{
    /// <summary>
    /// One receiver of the routing-server state: its full NDI name ("HOST (Name)"), the name
    /// under its host, the media it receives and the sender it is routed to ("" for none).
    /// </summary>
    public class RxTreeItemVM : INotifyPropertyChanged
    {
        private receiver_type _Receiver;

        public RxTreeItemVM(string fullName, string name, receiver_type receiver)
        {
            FullName = fullName;
            Name = name;
            _Receiver = receiver;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string FullName { get; private set; }

        public string Name { get; private set; }

        public bool ForVideo { get { return _Receiver.RxBasicNfo.ForVideo; } }

        public bool ForAudio { get { return _Receiver.RxBasicNfo.ForAudio; } }

        public string WantedSender { get { return _Receiver.RxBasicNfo.WantedSender; } }

        /// <summary>Takes the values of the receiver as the state holds it now.</summary>
        public void UpdateParams(receiver_type receiver)
        {
            receiver_type old = _Receiver;
            _Receiver = receiver;
            if (old.RxBasicNfo.ForVideo != receiver.RxBasicNfo.ForVideo)
            {
                OnPropertyChanged(nameof(ForVideo));
            }
            if (old.RxBasicNfo.ForAudio != receiver.RxBasicNfo.ForAudio)
            {
                OnPropertyChanged(nameof(ForAudio));
            }
            if (old.RxBasicNfo.WantedSender != receiver.RxBasicNfo.WantedSender)
            {
                OnPropertyChanged(nameof(WantedSender));
            }
        }

        internal void UpdateParams(RxTreeItemVM other)
        {
            UpdateParams(other._Receiver);
        }

        internal bool IsSameReceiver(RxTreeItemVM other)
        {
            return FullName == other.FullName && ForVideo == other.ForVideo && ForAudio == other.ForAudio;
        }

        public override string ToString()
        {
            return Name;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
