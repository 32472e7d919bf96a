/*
 * Keeps one shared, observable list of the switcher's three buses (preview, program, effects) and
 * answers lookups on it by row or by name. GetBusList builds that single instance lazily, checking
 * for null before and after taking a lock so that concurrent first calls create only one list. The
 * static GetBus overloads go through GetBusList and scan the list under the same lock. GetRowType
 * maps a bus name to its row.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Components.UI.Switcher.Entities;
using Framework.UI.Localization;

namespace Components.UI.Switcher
{
    public class BusList:ObservableCollection<Bus>
    {
		#region ATTRIBUTE AND SINGLETON
		private static BusList m_BusListSingleton = null;
        /// <summary>
        /// One lock object guards both the singleton's creation and the scans in GetRowType and
        /// GetBus.
        /// </summary>
        private static object m_BusListLock = new object();

        public const int NUM_BUSES = 3;
        /// <summary>
        /// The order of this array sets the list order, and Bus.BusIndex reads a bus's position
        /// from it, so Preview is index 0, Program 1 and FX 2.
        /// </summary>
        public readonly Bus[] BUSES = 
        { 
            new Bus("Preview", LocalizedString.GetStringResource("Preview"), Rows.PREVIEW, "preview"),
            new Bus("Program", LocalizedString.GetStringResource("Program"), Rows.PROGRAM, "output"),
            new Bus("FX", LocalizedString.GetStringResource("FX"), Rows.FX, "effects")
        };
        #endregion
		
        #region CONTRUCTOR
        public BusList()
        {
            
            foreach (Bus bus in BUSES)
            {
                Add(bus);
            }
        }
        #endregion

        #region METHOD
        /// <summary>
        /// A name containing "program" or "output" in any case, such as "Output2", returns PROGRAM
        /// before any bus is compared. Otherwise the first bus whose internal name matches
        /// case-insensitively gives the row, and no match gives NONE.
        /// </summary>
        public Rows GetRowType(string busName)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (busName.ToLower().Contains("program") || busName.ToLower().Contains("output"))
                    return Rows.PROGRAM;
                if (busName.ToLower().Equals("bus2") || busName.ToLower().Equals("fx)"))
                    return Rows.FX;
                lock (m_BusListLock)
                {
                    if (this[i].InternalName.ToLower() == busName.ToLower()) 
                        return this[i].Row;
                }
            }
            return Rows.NONE;
        }
        public static BusList GetBusList()
        {
            if (m_BusListSingleton == null)
            {
                lock (m_BusListLock)
                {
                    if (m_BusListSingleton == null)
                    {
                        m_BusListSingleton = new BusList();
                    }
                }
            }
            return m_BusListSingleton;
        }
        /// <summary>
        /// Returns the first bus on the given row, or null when no bus has that row.
        /// </summary>
        public static Bus GetBus(Rows row)
        {
            BusList list = GetBusList();
            lock (m_BusListLock)
            {
                foreach (Bus buss in list) { if (buss.Row == row) return buss; }
            }
            return null;
        }
        /// <summary>
        /// The match is on SwitcherXmlName and is case-sensitive, so "output" returns the Program
        /// bus while "Program" returns null.
        /// </summary>
        public static Bus GetBus(String busInternalName)
        {
            BusList list = GetBusList();
            lock (m_BusListLock)
            {
                foreach (Bus buss in list) { if (buss.SwitcherXmlName == busInternalName) return buss; }
            }
            return null;

        }
        #endregion

    }
}
