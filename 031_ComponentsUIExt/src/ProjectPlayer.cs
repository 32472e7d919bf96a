/*
 * Keeps an ordered list of item players that makes up a project. Each instance gets an id from a
 * shared counter. Duration is the sum over all items. The current item is chosen by item id.
 */
using System;
using System.Collections.Generic;
using Components.UI.Config;

namespace Components.UI.Ext
{
    public class ProjectPlayer : List<ItemPlayer>
    {
        private int m_id;
        /// <summary>
        /// The counter is shared by all instances and starts at 1. Each construction takes its
        /// value and then increments it.
        /// </summary>
        static private int ms_id = 1;
        protected ItemPlayer m_current_item;

        public ProjectPlayer()
        {
            m_id = ms_id ++;            
            StartItemID = 0;
            // StartItemTimecode starts at Double.MinValue and StartItemID starts at 0.
            StartItemTimecode = System.Double.MinValue;
        }
        public int ID
        {
            get
            {
                return m_id;
            }
        }
        public int StartItemID
        {
            get;
            set;
        }

        public double StartItemTimecode
        {
            get;
            set;
        }

        public virtual double GetDuration()
        {
            double sum = 0.0;
            foreach (ItemPlayer item in this)
            {
                // An empty list gives 0.0.
                sum += item.GetDuration();
            }

            return sum;
        }

        public ItemPlayer GetCurrentItem()
        {
            return m_current_item;
        }

        public void SetCurrentItem(int itemId)
        {
            // Find returns the first item with that ID, or null when none matches. In the null
            // case any previous current item is cleared.
            m_current_item = this.Find(i => i.ID == itemId);
        }
         
    }
}
