/*
 * An observable list of clips that forms one numbered clip collection, with its id fixed at
 * construction. The insert and replace overrides stamp each added clip's ParentId with that id.
 */
using System.Collections.ObjectModel;

namespace XD300_Launcher
{
    public class ClipsModel : ObservableCollection<Clip>
    {
        #region Public Properties

        public int Id
        {
            get { return m_Id; }
        }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        #endregion

        #region Constructor

        public ClipsModel(int id)
        {
            m_Id = id;
        }

        #endregion

        #region ObservableCollection Implementation

        protected override void InsertItem(int index, Clip item)
        {
            // The base call raises the change notification before ParentId is set, so listeners
            // reacting to it still see the old value; removing a clip leaves its ParentId as it
            // was.
            base.InsertItem(index, item);
            item.ParentId = this.m_Id;
        }

        protected override void SetItem(int index, Clip item)
        {
            base.SetItem(index, item);
            item.ParentId = this.m_Id;
        }

        #endregion

        #region Private Fields

        private string m_Name;
        private int m_Id;

        #endregion
    }
}
