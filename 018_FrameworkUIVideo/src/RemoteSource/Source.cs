/*
 * Describes one selectable remote source as a view model implementing IRemoteSource: a category,
 * descriptive text, a numeric IP address and port, a URL and three boolean flags. Every property
 * setter returns early when the new value equals the stored one; otherwise it stores the value and
 * raises NotifyPropertyChanged with a string-literal name. Init adds nothing beyond the base call.
 * The Fc4Default attributes record a custom default per property, which for the string properties
 * is an empty string, while the backing fields themselves start as null.
 */
using System;
using System.Linq;

using FrameWork.Data.RemoteSource;
using identify_sources = FrameWork.Data.RemoteSource.identify_sources;


namespace Framework.UI.Video.RemoteSource
{
    /// <summary>
    /// All state lives in the nine fields below; the class adds no events and no methods beyond
    /// Init.
    /// </summary>
    public class Source : ViewModel, IRemoteSource
    {
        #region Fields

        /// <summary>
        /// Starts at default(source_category); the attribute separately names PLATFORM as its
        /// custom default.
        /// </summary>
        identify_sources.Types.source_type.Types.source_category _SourceType;
        string _Description;
        string _CompanyName;
        /// <summary>
        /// Address and port are held as unsigned integers, not text; no range check is applied, so
        /// PortNo accepts values above 65535.
        /// </summary>
        uint _IpAddress;
        uint _PortNo;
        string _URL;
        bool _Available;
        bool _ConfigurationWindow;
        bool _SupportsFc3Messages;

        #endregion

        /// <summary>
        /// Only passes owner and parent to the base.
        /// </summary>
        public Source(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }

        public override void Init()
        {
            base.Init();
        }

        #region Properties

        /// <summary>
        ///  Source Type platform
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, identify_sources.Types.source_type.Types.source_category.PLATFORM)]
        public identify_sources.Types.source_type.Types.source_category SourceType
        {
            get { return _SourceType; }
            set
            {
                // Enum comparison is by underlying value, so reassigning the same category raises
                // no notification.
                if (this._SourceType == value)
                    return;

                _SourceType = value;
                NotifyPropertyChanged("SourceType");
            }
        }

        /// <summary>
        ///  From sourceType = VIRTUAL_BSP
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "")]
        public string Description
        {
            get { return _Description; }
            set
            {
                // String == is ordinal and case-sensitive, so changing only the letter case
                // notifies, and so does going from null to an empty string, since null and ""
                // differ.
                if (this._Description == value)
                    return;

                _Description = value;
                NotifyPropertyChanged("Description");
            }
        }

        /// <summary>
        ///  From sourceType = VIRTUAL_BSP
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "")]
        public string CompanyName
        {
            get { return _CompanyName; }
            set
            {
                if (this._CompanyName == value)
                    return;

                _CompanyName = value;
                NotifyPropertyChanged("CompanyName");
            }
        }

        /// <summary>
        ///  From sourceType = VIRTUAL_IP only
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0)]
        public uint IPAddress
        {
            get { return _IpAddress; }
            set
            {
                if (this._IpAddress == value)
                    return;

                _IpAddress = value;
                // Notified as "IPAddress" to match the property, though the field is spelled
                // _IpAddress.
                NotifyPropertyChanged("IPAddress");
            }
        }

        /// <summary>
        ///  From sourceType = VIRTUAL_IP only
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0)]
        public uint PortNo
        {
            get { return _PortNo; }
            set
            {
                if (this._PortNo == value)
                    return;

                _PortNo = value;
                NotifyPropertyChanged("PortNo");
            }
        }

        /// <summary>
        ///  Universal Resource Locator for browsers. Delivered from ACP through MediaDetection.
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "")]
        public string URL
        {
            get { return _URL; }
            set
            {
                if (this._URL == value)
                    return;

                _URL = value;
                NotifyPropertyChanged("URL");
            }
        }

        /// <summary>
        ///  indicates that a selectable source is available
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
        public bool Available
        {
            // Available starts false, matching its Fc4Default value.
            get { return _Available; }
            set
            {
                if (this._Available == value)
                    return;

                _Available = value;
                NotifyPropertyChanged("Available");
            }
        }

        /// <summary>
        ///  indicates that the UI Object has a configuration Window which can be opened.
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
        public bool ConfigurationWindow
        {
            get { return _ConfigurationWindow; }
            set
            {
                if (this._ConfigurationWindow == value)
                    return;

                _ConfigurationWindow = value;
                NotifyPropertyChanged("ConfigurationWindow");
            }
        }

        /// <summary>
        ///  True: Satellite_HBK supports FC3/FC4 MD Messages
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
        public bool SupportsFc3Messages
        {
            // Like the other two flags, this starts false and names false as its attribute
            // default.
            get { return _SupportsFc3Messages; }
            set
            {
                if (this._SupportsFc3Messages == value)
                    return;

                _SupportsFc3Messages = value;
                NotifyPropertyChanged("SupportsFc3Messages");
            }
        }

        #endregion

    }

}
