using System;

namespace Components.UI.Switcher
{
    /// <summary>
    /// Holds the arguments passed Column class ReqestConfig event
    /// </summary>
    public class RequestConfigArgs : EventArgs
    {
        #region ------------------- Properties -----------------------
        /// <summary>
        /// Backing field for Column, which only reads and writes it with no checks.
        /// </summary>
        private Column _Col;                                            //--PV--

        /// <summary>
        /// Gets/Sets the column the request event occurred for
        /// </summary>
        public Column Column 
        {
            // Null until a handler or sender sets it.
            get { return _Col; }
            set { _Col = value; }
        }
        #endregion ------------------ Properties ----------------------
    }
}
