/*
 * Holds two plain data carriers: an argument object reporting a row's old and new string
 * selections, and a bundle of indicator rectangles with a bus indicator.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Framework.UI.Admin;
using Framework.UI.Video;
using Components.UI.Shortcuts;
using FrameWork.Data;

namespace Components.UI.VideoControls
{
    public class CrosspointRowChangedSourceEventArgs
    {
        private int _RowIndex;
        private string _OldSelection;
        private string _NewSelection;
        /// <summary>
        /// Assigns through the properties, with no checks, so any index and null selections are
        /// stored as given.
        /// </summary>
        public CrosspointRowChangedSourceEventArgs(int rowIndex, string oldSelection, string newSelection)
        {
            RowIndex = rowIndex;
            OldSelection = oldSelection;
            NewSelection = newSelection;
        }

        public int RowIndex
        {
            get { return _RowIndex; }
            set { _RowIndex = value; }
        }
        public string OldSelection
        {
            get { return _OldSelection; }
            set { _OldSelection = value; }
        }
        public string NewSelection
        {
            get { return _NewSelection; }
            set { _NewSelection = value; }
        }

    }

    /// <summary>
    /// Pairs an on and an off rectangle for each of procamp, live matte and crop; every reference
    /// stays null until a caller sets it.
    /// </summary>
    public class IndicatorGroup
    {
        public Rectangle ProcampIndicator { get; set; }
        public Rectangle LiveMatteIndicator { get; set; }
        public Rectangle CropIndicator { get; set; }
        public Rectangle ProcampOffIndicator { get; set; }
        public Rectangle LiveMatteOffIndicator { get; set; }
        public Rectangle CropOffIndicator { get; set; }
        public Bus_Indicator BusIndicator { get; set; }
    }
}
