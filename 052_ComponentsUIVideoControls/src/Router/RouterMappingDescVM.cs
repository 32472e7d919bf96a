using System.ComponentModel;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// One router crosspoint: which input a router's output shows.
    /// </summary>
    public class RouterMappingDescVM : INotifyPropertyChanged
    {
        private uint m_InputNo;

        public RouterMappingDescVM(string routerName, uint inputNo, uint outputNo)
        {
            RouterName = routerName;
            m_InputNo = inputNo;
            OutputNo = outputNo;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string RouterName { get; }

        public uint OutputNo { get; }

        public uint InputNo
        {
            get { return m_InputNo; }
            set
            {
                if (m_InputNo != value)
                {
                    m_InputNo = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(InputNo)));
                }
            }
        }
    }
}
