using System;

namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// Class to interchange info on the pertinent iso source
    /// </summary>
    public class IsoSourceChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Null means no switcher io has been assigned, so consumers must check HasValue before
        /// using the index.
        /// </summary>
        private int? _switcherIoIndex = null;
        /// <summary>
        /// How the program thinks of the iso
        /// </summary>
        public string SourceInternalName
        {
            get;
            set;
        }
        /// <summary>
        /// The index of the routing switcher io
        /// </summary>
        public int? SwitcherIoIndex
        {
            get { return _switcherIoIndex; }
            set { _switcherIoIndex = value; }
        }
        /// <summary>
        /// Filesystem path to thumbnail img
        /// </summary>
        public string ImgPath { get; set; }
        /// <summary>
        /// The name the iso will be saved as 
        /// </summary>
        public string SaveName { get; set; }

        /// <summary>
        /// Only the internal name is set here; the io index, thumbnail path and save name stay
        /// unset until assigned.
        /// </summary>
        public IsoSourceChangedEventArgs(string newSource)
        {
            SourceInternalName = newSource;
        }

    }
}
