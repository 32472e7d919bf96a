using Components.UI.Switcher;

namespace Components.UI.Switcher
{
    /// <summary>
    /// A bus ties one switcher row to its localized label, internal name and the name used in
    /// switcher XML; all four are set once by the constructor but stay writable.
    /// </summary>
    public class Bus
    {
        #region Property, Getter, Setter
        public string DisplayName
        {
            get;
            set;
        }
        public Rows Row
        {
            get;
            set;
        }
         public string SwitcherXmlName
        {
            get;
            set;
        }
         public string InternalName
        {
            get;
            set;
        }
        /// <summary>The bus's place in the switcher's bus list (preview first), or -1.</summary>
        public int BusIndex => BusList.GetBusList().IndexOf(this);
        /// <summary>The output a bus of the Output row feeds; null for other buses.</summary>
        public int? OutputNumber
        {
            get;
            set;
        }
        #endregion

        #region Method
        /// <summary>
        /// Argument order differs from property order: internal name first, display name second.
        /// </summary>
        public Bus(string internal_name, string display_name, Rows row, string switcher_xml_name)
        {
            DisplayName = display_name;
            Row = row;
            InternalName = internal_name;
            SwitcherXmlName = switcher_xml_name;

        }
        #endregion
    }
}
