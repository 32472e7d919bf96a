/*
 * Shared base for the camera models that editing dialogs work on. The name, memo, IP and validity
 * setters raise PropertyChanged only when the value actually changes. The IDataErrorInfo indexer
 * checks the IP text and records the result in IsValid as a side effect. Subclasses supply the
 * type name, the stream URL and the registry writing. Manufacturer defaults to the type name, and
 * ClockType and Enabled are fixed values unless a subclass overrides them.
 * formatUsernameAndPassword builds the credential part of a URL.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Framework.UI;
using Microsoft.Win32;

namespace PrisaDex.NdiSourceManager
{
    public abstract class IpCameraModel : DialogModel, INotifyPropertyChanged, IDataErrorInfo
    {
        private string _CameraName;
        private string _Memo;
        private string _Ip;
        private bool _IsValid;

        public string CameraName
        {
            get
            {
                return _CameraName;
            }
            set
            {
                if (value == _CameraName) return;
                _CameraName = value;
                NotifyPropertyChanged("CameraName");
            }
        }

        public string Memo
        {
            get
            {
                return _Memo;
            }
            set
            {
                if (value == _Memo) return;
                _Memo = value;
                NotifyPropertyChanged("Memo");
            }
        }

        /// <summary>
        /// This is not computed from the fields; the IDataErrorInfo indexers set it, so it reflects
        /// the most recent IP check a binding asked for.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return _IsValid;
            }
            set
            {
                if (value == _IsValid) return;
                _IsValid = value;
                NotifyPropertyChanged("IsValid");
            }
        }

        public string Ip
        {
            get { return _Ip; }
            set
            {
                if (value == _Ip) return;
                _Ip = value;
                NotifyPropertyChanged("Ip");
            }
        }

        public virtual string Manufacturer
        {
            get { return this.CameraType; }
        }

        public virtual int ClockType
        {
                get
                {
                    return 1;
                }
        }

        public virtual bool Enabled
        {
            get
            {
                return true;
            }
        }

        public abstract string CameraType { get; }

        public abstract string Url { get; }

        public abstract void SaveToRegistry( RegistryKey key );

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged( String info )
        {
            if ( PropertyChanged != null ) {
                PropertyChanged( this, new PropertyChangedEventArgs( info ) );
            }            
        }

        /// <summary>
        /// There is no error for the object as a whole; only the Ip column is ever reported.
        /// </summary>
        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        string IDataErrorInfo.this[ string columnName ]
        {
            get
            {
                if ( columnName == "Ip" ) {
                    if ( ! Regex.IsMatch(Ip?.ToLower().Replace("https://", "").Replace("http://", "") ?? "", @"^[a-z0-9-.]+[.][a-z0-9-.]+$")) {
                        IsValid = false;
                        return "IP or Domains only. Ex: 192.0.2.0 or example.com";
                    }
                    IsValid = true;
                }

                return null;
            }
        }

        /// <summary>
        /// Example: ("admin", "pw") gives "admin:pw@", ("admin", null) gives "admin:@", and a null
        /// or empty username gives "" whatever the password is.
        /// </summary>
        public static string formatUsernameAndPassword( string username, string password )
        {
            if ( string.IsNullOrEmpty( username ) )
            {
                return "";
            }
            else if ( string.IsNullOrEmpty( password ) )
            {
                return username + ":@";
            }
            else
            {
                return username + ":" + password + "@";
            }
        }
    }
}
