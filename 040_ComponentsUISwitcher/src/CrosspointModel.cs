/*
 * Builds a fixed number of crosspoint rows, each with a default selection and a 1-based display
 * label, and re-raises every row's source-change event through one model-level event.
 * GetCrosspointSource turns a row's selection string into a numeric source type and index. It
 * first tries the selection as a column id in the shared column list, then as the display name of
 * a switcher output. The two config-request events are only relayed from callers to subscribers.
 * Only rows created in the constructor have their events relayed, so rows added later through Rows
 * are not wired.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Components.UI.VideoControls;

namespace Components.UI.Switcher
{
    public class CrosspointModel : IHasCrosspointRows, IDisposable
    {
        public event EventHandler<CrosspointRowChangedSourceEventArgs> CrosspointSourceChanged;

        public event EventHandler<ColumnEventArgs> RequestConfig;

        public event EventHandler RequestOutputConfig;

        #region Private Fields

        private List<CrosspointRowModel> _Rows = new List<CrosspointRowModel>();

        #endregion // Private Fields

        #region Constructor/Destructor

        public CrosspointModel(int numRows, string saveName, string displayFormat, IList<string> rowDefaults)
        {
            for (int i = 0; i < numRows; i++)
            {
                // If rowDefaults holds fewer entries than numRows, the remaining rows start with
                // an empty default.
                string rowDefault = i < rowDefaults.Count ? rowDefaults[i] : "";
                // The label uses the 1-based number; for example, the format "Row {0}" gives "Row
                // 1" when i is 0.
                CrosspointRowModel row = new CrosspointRowModel(i, saveName, rowDefault, String.Format(displayFormat, i+1));

                Rows.Add(row);
                // The handler checks for subscribers each time it fires, so subscribers added
                // after construction still receive events, with the row as sender.
                row.CrosspointSourceChanged += (sender, args) =>
                {
                    if (CrosspointSourceChanged != null)
                    {
                        CrosspointSourceChanged(sender, args);
                    }
                };
            }
        }

        ~CrosspointModel()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {

        }

        #endregion // Constructor/Destructor

        #region Public Properties

        public List<CrosspointRowModel> Rows { get { return _Rows; } set { _Rows = value; } }

        #endregion // Public Properties

        #region Public Methods

        /// <summary>
        /// The untyped interface member delegates to the typed overload, so both give the same
        /// result.
        /// </summary>
        object IHasCrosspointRows.GetRow(int rowIndex) => GetRow(rowIndex);

        public ICrosspointRow GetRow(int index)
        {
            // An out-of-range index returns null instead of throwing.
            return index >= 0 && index < _Rows.Count ? (ICrosspointRow)_Rows[index] : null;
        }

        public void GetCrosspointSource(int rowIndex, out int sourceType, out int sourceIndex)
        {
            if (rowIndex >= 0 && rowIndex < _Rows.Count)
            {
                // The selection is first treated as a column id and looked up in the shared column
                // list.
                Column localColumn = ColumnList.GetColumnList().GetColumnById(_Rows[rowIndex].Selection);

                if (localColumn != null)
                {
                    // Columns on a simulated switcher map to DDR and all other columns to
                    // SWITCHER; the index is the column's switcher input number.
                    sourceType = (int)(localColumn.SwitcherType == Components.UI.Switcher.Interfaces.Constants.SwitcherType.Simulated ?
                        SourceType.DDR : SourceType.SWITCHER);

                    sourceIndex = localColumn.SwitcherInputNumber.Value;
                }
                else
                {
                    // If the selection is not a column id but is non-null, it is matched against
                    // output display names.
                    if (_Rows[rowIndex].Selection != null)
                    {
                        sourceType = (int)OpenGLPreview.VideoSourceHwOutput;

                        // The match is an ordinal, case-sensitive comparison, and the first
                        // matching output wins.
                        SwitcherOutput localOutput = OutputList.Instance.Where(outp => string.Equals(outp.DisplayName, _Rows[rowIndex].Selection)).FirstOrDefault();

                        // A missing or quad-linked output keeps the hardware-output type but
                        // reports index -1.
                        if (localOutput != null && !localOutput.IsQuadLinked)
                        {
                            sourceIndex = localOutput.Index;
                        }
                        else
                        {
                            sourceIndex = -1;
                        }
                    }
                    else
                    {
                        sourceType = (int)SourceType.NONE;
                        sourceIndex = 0;
                    }
                }
            }
            else
            {
                // An out-of-range row index gives the same NONE/0 result as a row with no
                // selection.
                sourceType = (int)SourceType.NONE;
                sourceIndex = 0;
            }
        }

        /// <summary>
        /// Passes the sender through unchanged; does nothing when there are no subscribers.
        /// </summary>
        public void ProcessRequestOutputConfig(object sender, EventArgs args)
        {
            if (RequestOutputConfig != null)
            {
                RequestOutputConfig(sender, args);
            }
        }

        public void ProcessRequestConfig(object sender, ColumnEventArgs args)
        {
            if(RequestConfig != null)
            {
                RequestConfig(sender, args);
            }
        }

        #endregion // Public Methods
    }
}
