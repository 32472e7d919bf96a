/*
 * A plain holder for a sport's display name and code.
 */
namespace DataLinkConfiguration
{
    public class Sport
    {
        private string? _Name;
        private string? _SportCode;

        public string? Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string? SportCode
        {
            get { return _SportCode; }
            set { _SportCode = value; }
        }

        /// <summary>
        /// Returns Name so that lists and combo boxes show the sport's name; a null Name gives
        /// null.
        /// </summary>
        override public string? ToString()
        {
            return Name;
        }
    }
}
