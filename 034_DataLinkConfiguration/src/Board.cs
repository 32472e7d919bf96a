/*
 * Describes one scoreboard choice for the board picker: a display name, an identifier, and the
 * sports that board supports, each sport carrying its own code string.
 */
using System.Collections.Generic;

namespace DataLinkConfiguration
{
    public class Board
    {
        private string _Name;
        private string _Id;
        private List<Sport> _SportList;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public string Id
        {
            get { return _Id; }
            set { _Id = value; }
        }
        public List<Sport> SportList
        {
            get { return _SportList; }
            set { _SportList = value; }
        }
    }
}
