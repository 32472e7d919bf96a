/*
 * Describes one input lookup table as a view model with an id string, a name and a file path, each
 * bound by name onto the display settings lut_type builder and each given a custom default.
 * Setters store and announce a value only when it differs. LutWrapper wraps this class to expose
 * it through ILut.
 */
using System;

namespace Framework.UI.Video.InputSettings
{
    public class InputLut : ViewModel
    {
        private String _Id;
        private String _Name;
        private String _FilePath;

        public InputLut(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// The default id is a well-formed GUID string, so LutWrapper.Id can parse it; any stored
        /// value that is not a GUID makes that parse throw.
        /// </summary>
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "00000000-0000-0000-0000-000000000001")]
        [VmBinding("Id", typeof(FrameWork.Data.Switcher.display_settings.Types.lut_type.Builder))]
        public String IdStr
        {
            get
            {
                return _Id;
            }
            set
            {
                if (value == _Id)
                    return;

                _Id = value;
                NotifyPropertyChanged("IdStr");
            }
        }

        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "")]
        [VmBinding("Name", typeof(FrameWork.Data.Switcher.display_settings.Types.lut_type.Builder))]
        public String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (value == _Name)
                    return;

                _Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "None")]
        [VmBinding("FilePath", typeof(FrameWork.Data.Switcher.display_settings.Types.lut_type.Builder))]
        public String FilePath
        {
            get
            {
                return _FilePath;
            }
            set
            {
                if (value == _FilePath)
                    return;

                _FilePath = value;
                NotifyPropertyChanged("FilePath");
            }
        }

        public override void RestoreDefaults(bool isNewViewModel = false)
        {
            // The flag passed in is not forwarded: the base call always receives false.
            base.RestoreDefaults(false);
        }
    }
}
