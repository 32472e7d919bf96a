/*
 * Pairs a tag with a list of path strings for the launcher configuration and exposes both through
 * IDirectoryPair.
 */
using System.Collections.Generic;
using Components.UI.Services.Interfaces.Services.SessionInformation;

namespace Framework.UI.Video.Launcher
{
    public class DirectoryPair : ViewModel, IDirectoryPair
    {
        private string _Tag;
        private List<string> _Paths;

        public DirectoryPair(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }

        [VmBinding]
        public string Tag
        {
            get { return _Tag; }
            set
            {
                if (value == _Tag)
                    return;

                _Tag = value;
                NotifyPropertyChanged("Tag");
            }
        }

        [VmBinding("PathsList")]
        public List<string> Paths
        {
            get { return _Paths; }
            set
            {
                // This is a reference comparison, so editing the current list in place raises no
                // notice.
                if (value == _Paths)
                    return;

                _Paths = value;
                NotifyPropertyChanged("Paths");
            }
        }

        IList<string> IDirectoryPair.Paths
        {
            // Returns the same list object, not a copy, so changes made through the interface
            // alter this view model's list without any notice.
            get { return Paths; }
        }
    }
}
