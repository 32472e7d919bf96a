/*
 * Forms the root view model for a launcher configuration, typed on the launcher configuration
 * builder and named by the string given to the constructor. It holds the session name and tag,
 * nested video and audio settings, a list of directory pairs and an exit flag. Each of these has a
 * setter that notifies only on change. The IConfiguration members return these same objects under
 * their interface types, so interface callers see the live view models rather than copies.
 */
using System.Collections.Generic;
using System.Linq;
using Components.UI.Services.Interfaces.Services.SessionInformation;

namespace Framework.UI.Video.Launcher
{
    public class Configuration : RootViewModel<FrameWork.Data.Launcher.configuration.Builder>, IConfiguration
    {
        private string _SessionName;
        private string _SessionTag;
        private VideoSettings _VideoSettings;
        private AudioSettings _AudioSettings;
        private List<DirectoryPair> _Directories;
        private bool _Exit;

        public Configuration(string fcName)
            : base(fcName)
        {
        }

        [VmBinding]
        public string SessionName
        {
            get { return _SessionName; }
            set
            {
                if (value == _SessionName)
                    return;

                _SessionName = value;
                NotifyPropertyChanged("SessionName");
            }
        }

        [VmBinding]
        public string SessionTag
        {
            get { return _SessionTag; }
            set
            {
                if (value == _SessionTag)
                    return;

                _SessionTag = value;
                NotifyPropertyChanged("SessionTag");
            }
        }

        [VmBinding]
        public VideoSettings VideoSettings
        {
            get { return _VideoSettings; }
            set
            {
                if (value == _VideoSettings)
                    return;

                _VideoSettings = value;
                NotifyPropertyChanged("VideoSettings");
            }
        }

        IVideoSettings IConfiguration.VideoSettings
        {
            get { return VideoSettings; }
        }

        [VmBinding]
        public AudioSettings AudioSettings
        {
            get { return _AudioSettings; }
            set
            {
                if (value == _AudioSettings)
                    return;

                _AudioSettings = value;
                NotifyPropertyChanged("AudioSettings");
            }
        }

        IAudioSettings IConfiguration.AudioSettings
        {
            get { return AudioSettings; }
        }

        [VmBinding("DirectoryPairList")]
        public List<DirectoryPair> Directories
        {
            get { return _Directories; }
            set
            {
                // For the list this is a reference check: a new list with equal contents still
                // notifies, while adding to or removing from the current list raises nothing here.
                if (value == _Directories)
                    return;

                _Directories = value;
                NotifyPropertyChanged("Directories");
            }
        }

        IEnumerable<IDirectoryPair> IConfiguration.Directories
        {
            // Cast is lazy, so enumeration reflects the list's contents at that moment; if
            // Directories is null, Cast throws ArgumentNullException as soon as this getter runs.
            get { return Directories.Cast<IDirectoryPair>(); }
        }

        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
        public bool Exit
        {
            get { return _Exit; }
            set
            {
                if (value == _Exit)
                    return;

                _Exit = value;
                NotifyPropertyChanged("Exit");
            }
        }
    }
}
