using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;

namespace Components.UI.RemoteCapture
{
    /// <summary>
    /// The machine's name as the main window shows and edits it: IsMachineEditable switches the
    /// name between display and edit, and SetComputerName renames the machine (in effect after a
    /// restart).
    /// </summary>
    public class MachineInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// The longest computer name Windows keeps (its NetBIOS name).
        /// </summary>
        public const int MaxComputerNameLength = 15;

        private bool m_IsMachineEditable;
        private string m_MachineName = Environment.MachineName;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsMachineEditable
        {
            get { return m_IsMachineEditable; }
            set
            {
                if (m_IsMachineEditable != value)
                {
                    m_IsMachineEditable = value;
                    NotifyPropertyChanged("IsMachineEditable");
                }
            }
        }

        /// <summary>
        /// The name shown; an edit that is confirmed writes it here and renames the machine.
        /// </summary>
        public string MachineName
        {
            get { return m_MachineName; }
            set
            {
                if (m_MachineName != value)
                {
                    m_MachineName = value;
                    NotifyPropertyChanged("MachineName");
                }
            }
        }

        /// <summary>
        /// True for a name Windows accepts for a computer: 1 to 15 letters, digits and hyphens, not
        /// only digits.
        /// </summary>
        public static bool IsValidComputerName(string name)
        {
            return !string.IsNullOrEmpty(name) && name.Length <= MaxComputerNameLength
                && name.All(c => (c < 128 && char.IsLetterOrDigit(c)) || c == '-')
                && !name.All(char.IsDigit);
        }

        /// <summary>
        /// Gives the machine the new name (the host name, from which Windows makes the NetBIOS
        /// name); it takes effect after a restart. A name Windows does not accept is refused.
        /// </summary>
        public static bool SetComputerName(string name)
        {
            if (!IsValidComputerName(name))
            {
                return false;
            }

            return SetComputerNameEx(ComputerNamePhysicalDnsHostname, name);
        }

        private void NotifyPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private const int ComputerNamePhysicalDnsHostname = 5;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetComputerNameEx(int nameType, string lpBuffer);
    }
}
