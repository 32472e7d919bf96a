/*
 * Holds the IPv4 and VLAN settings of one SFP port, stored under a section named after the port's
 * letter. The constructor picks the letter and section name, then loads every value through the
 * property setters, which raise PropertyChanged and write each change back with SetAttribute.
 * ResetSettings repeats the load while ignoring stored values, so each property returns to its
 * default and the change is persisted. Each setter returns early on an equal value, and then
 * neither a notification nor a write happens.
 */
using Components.UI.Config;
using System.ComponentModel;

namespace PrisaDex.NC1IPConfiguration
{
    public class SFPPortSettings : INotifyPropertyChanged
    {
        private string _Ipv4Address = default;
        private string _IPv4Gateway = default;
        private string _IPv4Netmask = default;
        private bool _EnableVirtualLAN = default;
        private int _VirtualLANTagPCP = default;
        private bool _EnableVirtualLANTagDEI = default;
        private int _VirtualLANTagVID = default;
        private string _SfpLabel;
        private string _SaveName;

        /// <summary>
        /// Port 0 maps to "A" and any other number, negatives included, to "B", so the section is
        /// "SfpA" or "SfpB"; ports 1 and 2 would share the "B" section.
        /// </summary>
        public SFPPortSettings (int port)
        {
            _SfpLabel = (port == 0) ? "A" : "B";
            _SaveName = string.Format("Sfp{0}", _SfpLabel);

            // Runs after _SaveName is set, since every read and write is keyed by it.
            LoadSettings();
        }

        public string Ipv4Address
        {
            get
            {
                return _Ipv4Address;
            }
            set
            {
                if (_Ipv4Address == value)
                {
                    return;
                }

                _Ipv4Address = value;
                NotifyPropertyChanged("Ipv4Address");

                // The stored key names differ in case from the property names; LoadSettings reads
                // the same strings, so a key renamed here must be changed there too.
                UserHandler.GetUserHandler().SetAttribute("ipv4address", _Ipv4Address, _SaveName, true);
            }
        }

        public string IPv4Gateway
        {
            get
            {
                return _IPv4Gateway;
            }
            set
            {
                if (_IPv4Gateway == value)
                {
                    return;
                }

                _IPv4Gateway = value;
                NotifyPropertyChanged("IPv4Gateway");

                UserHandler.GetUserHandler().SetAttribute("ipv4Gateway", _IPv4Gateway, _SaveName, true);
            }
        }

        public string IPv4Netmask
        {
            get
            {
                return _IPv4Netmask;
            }
            set
            {
                if (_IPv4Netmask == value)
                {
                    return;
                }

                _IPv4Netmask = value;
                NotifyPropertyChanged("IPv4Netmask");

                UserHandler.GetUserHandler().SetAttribute("ipv4Netmask", _IPv4Netmask, _SaveName, true);
            }
        }

        public bool EnableVirtualLAN
        {
            get
            {
                return _EnableVirtualLAN;
            }
            set
            {
                if (_EnableVirtualLAN == value)
                {
                    return;
                }

                _EnableVirtualLAN = value;
                NotifyPropertyChanged("EnableVirtualLAN");

                // Stored as "True" or "False" by bool.ToString, which bool.Parse in LoadSettings
                // reads back.
                UserHandler.GetUserHandler().SetAttribute("EnableVLan", _EnableVirtualLAN.ToString(), _SaveName, true);
            }
        }

        public int VirtualLANTagPCP
        {
            get
            {
                return _VirtualLANTagPCP;
            }
            set
            {
                if (_VirtualLANTagPCP == value)
                {
                    return;
                }

                _VirtualLANTagPCP = value;
                NotifyPropertyChanged("VirtualLANTagPCP");

                // Any int is accepted and stored as text; no range is enforced for the tag fields
                // here.
                UserHandler.GetUserHandler().SetAttribute("VLanTagPCP", _VirtualLANTagPCP.ToString(), _SaveName, true);
            }
        }

        public bool EnableVirtualLANTagDEI
        {
            get
            {
                return _EnableVirtualLANTagDEI;
            }
            set
            {
                if (_EnableVirtualLANTagDEI == value)
                {
                    return;
                }

                _EnableVirtualLANTagDEI = value;
                NotifyPropertyChanged("EnableVirtualLANTagDEI");

                // LoadSettings matches the key "EanbleVLAnTagDEI" exactly, so stored values are
                // found only under this spelling.
                UserHandler.GetUserHandler().SetAttribute("EanbleVLAnTagDEI", _EnableVirtualLANTagDEI.ToString(), _SaveName, true);
            }
        }

        public int VirtualLANTagVID
        {
            get
            {
                return _VirtualLANTagVID;
            }
            set
            {
                if (_VirtualLANTagVID == value)
                {
                    return;
                }

                _VirtualLANTagVID = value;
                NotifyPropertyChanged("VirtualLANTagVID");

                UserHandler.GetUserHandler().SetAttribute("VLanTagVID", _VirtualLANTagVID.ToString(), _SaveName, true);
            }
        }

        /// <summary>
        /// Only notifies: the new label is not saved and does not change _SaveName, which stays as
        /// the constructor set it.
        /// </summary>
        public string SfpLabel
        {
            get
            {
                return _SfpLabel;
            }
            set
            {
                if (_SfpLabel == value)
                {
                    return;
                }

                _SfpLabel = value;
                NotifyPropertyChanged("SfpLabel");
            }
        }

        /// <summary>
        /// Each key falls back to its default when the stored string is null or empty or when reset
        /// is true; otherwise it is parsed, and bool.Parse or int.Parse throw on unreadable text.
        /// </summary>
        private void LoadSettings(bool reset = false)
        {
            string xresult = default(string);

            xresult = UserHandler.GetUserHandler().GetAttribute("ipv4address", _SaveName);
            Ipv4Address = (!string.IsNullOrEmpty(xresult) && !reset) ? xresult : "0.0.0.0";

            xresult = UserHandler.GetUserHandler().GetAttribute("ipv4Gateway", _SaveName);
            IPv4Gateway = (!string.IsNullOrEmpty(xresult) && !reset) ? xresult : "0.0.0.0";

            xresult = UserHandler.GetUserHandler().GetAttribute("ipv4Netmask", _SaveName);
            IPv4Netmask = (!string.IsNullOrEmpty(xresult) && !reset) ? xresult : "0.0.0.0";

            xresult = UserHandler.GetUserHandler().GetAttribute("EnableVLan", _SaveName);
            // With reset true, a stored true becomes false here, and the setter writes "False"
            // back.
            EnableVirtualLAN = (!string.IsNullOrEmpty(xresult) && !reset) ? bool.Parse(xresult) : false;

            xresult = UserHandler.GetUserHandler().GetAttribute("VLanTagPCP", _SaveName);
            VirtualLANTagPCP = (!string.IsNullOrEmpty(xresult) && !reset) ? int.Parse(xresult) : 0;

            xresult = UserHandler.GetUserHandler().GetAttribute("EanbleVLAnTagDEI", _SaveName);
            EnableVirtualLANTagDEI = (!string.IsNullOrEmpty(xresult) && !reset) ? bool.Parse(xresult) : false;

            xresult = UserHandler.GetUserHandler().GetAttribute("VLanTagVID", _SaveName);
            VirtualLANTagVID = (!string.IsNullOrEmpty(xresult) && !reset) ? int.Parse(xresult) : 0;
        }

        /// <summary>
        /// Writes the defaults back through the setters, so stored values are replaced, not just
        /// ignored; values already at their default are not written again because of the equality
        /// check.
        /// </summary>
        public void ResetSettings()
        {
            LoadSettings(reset:true);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string info)
        {
            // Does nothing when no handler is attached, as during the LoadSettings call from the
            // constructor.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
