/*
 * A user control that can be selected, dragged and resized in a workspace designer, and that maps
 * its position and size onto grid cells of Settings.Default.GridGranularity units. A left press
 * marks it in motion and raises Selected, and a release clears that and raises Snap. A resize
 * thumb saves and swaps the cursor when the drag starts, grows Width and Height on each delta and
 * raises Resized, then restores the cursor and raises ResizeComplete. A combo box lists tags,
 * which are chosen or read by tag name.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows;
using Application.WorkspaceDesigner.Properties;
using System.Windows.Controls.Primitives;

namespace Application.WorkspaceDesigner.Controls
{
    public partial class MovableControl : UserControl
    {
        public int ZIndex { get; set; }

        public event EventHandler ResizeComplete;
        public event EventHandler Resized;
        public event EventHandler Selected;
        public event EventHandler Snap;

        public bool InMotion { get; private set; }

        public MovableControl()
        {
            InitializeComponent();
            MouseLeftButtonUp += movableControl_MouseLeftButtonUp;
            MouseLeftButtonDown += movableControl_MouseLeftButtonDown;

            // The list is filled before SelectedIndex is set, so index 0 exists and the first tag
            // starts selected.
            populateCombo();
            component.SelectedIndex = 0;
        }

        public void ForceSelect()
        {
            Selected?.Invoke(this, null);
        }

        private void movableControl_MouseLeftButtonDown(
            object sender, MouseButtonEventArgs e)
        {
            // InMotion stays true until a left-button release reaches this control.
            InMotion = true;
            Selected?.Invoke(this, null);
        }
        private void movableControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            InMotion = false;
            Snap?.Invoke(this, null);
        }

        //*****************<METHODS>*******************

        public int GetColumn()
        {
            // Parent must be a Visual that contains this control, or the cast or transform throws;
            // the result is the control's top-left corner within Parent.
            var point = TransformToAncestor((Visual)Parent)
    .Transform(new Point(0, 0));

            // X is truncated before the integer division, so X = 65 on a 20 grid falls in column
            // 3.
            int column = (int)point.X / Settings.Default.GridGranularity;
            return column;
        }
        

        public int GetColumnSpan()
        {
            // The span counts cells, as Grid.ColumnSpan does; the cast truncates, so 130 wide on a
            // 20 grid gives 6.
            return (int)Width / Settings.Default.GridGranularity;
        }

        public Point GetLoc()
        {
            return TransformToAncestor((Visual)Parent)
    .Transform(new Point(0, 0));
        }
        public int GetRow()
        {
            var point = TransformToAncestor((Visual)Parent)
    .Transform(new Point(0, 0));
            int row = (int)point.Y / Settings.Default.GridGranularity;
            return row;
        }

        public int GetRowSpan()
        {
            return (int)Height / Settings.Default.GridGranularity;
        }

        public string GetSelectedTagName()
        {
            return ((EnumItem<Tag>)component.SelectedItem)
                .GetStringAttributeValue<TagName>();
        }


        public void SetSelectedTag(string tagName)
        {
            List<EnumItem<Tag>> tags = EnumItem<Tag>._GET_TAG_LIST();
            // Single throws when no tag, or more than one, carries the name; the index comes from
            // a new list, so it matches the combo only while the tag list keeps its order.
            component.SelectedIndex = tags.IndexOf(tags.Single(x => x.GetStringAttributeValue<TagName>() == tagName));
        }

        public void SetActiveBorder()
        {
            BorderBrush = Brushes.LimeGreen;
        }

        public void SetInactiveBorder()
        {
            BorderBrush = Brushes.Black;
        }
        //*******************</METHODS>***************

        //*********************<EVENTS>*****************

        private void populateCombo()
        {
            component.ItemsSource = EnumItem<Tag>._GET_TAG_LIST();
        }
        private void onResizeThumbDragCompleted(
            object sender,
            DragCompletedEventArgs e)
        {
            Cursor = cursor;
            ResizeComplete?.Invoke(this, null);
        }

        private void onResizeThumbDragDelta(
            object sender,
            DragDeltaEventArgs e)
        {
            double yAdjustment = Height + e.VerticalChange;
            double xAdjustment = Width + e.HorizontalChange;

            xAdjustment = ActualWidth + xAdjustment > MinWidth ?
                xAdjustment : MinWidth;

            yAdjustment = ActualHeight + yAdjustment > MinHeight ?
                yAdjustment : MinHeight;

            // A size at or below the largest grid multiple under 150 is ignored and the old size
            // stays: on a 20 grid the limit is 140, so Width 160 dragged by -30 to 130 stays 160.
            if (xAdjustment > 150 - 150 % Settings.Default.GridGranularity)
            {
                Width = xAdjustment;
            }
            if (yAdjustment > 150 - 150 % Settings.Default.GridGranularity)
            {
                Height = yAdjustment;
            }

            


            Resized?.Invoke(this, null);
        }
        /// <summary>
        /// Holds the cursor from before a resize drag; it is set in DragStarted and put back in
        /// DragCompleted.
        /// </summary>
        private Cursor cursor;

        /// <summary>
        /// For temporary changing the cursor.
        /// </summary>
        private void onResizeThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            // Raises Selected before the resize begins, so Resized handlers act on a control
            // already reported as selected.
            ForceSelect();
            cursor = Cursor;
            Cursor = Cursors.SizeNWSE;
        }
//*******************</EVENTS>**************
    }
}
