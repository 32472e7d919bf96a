/*
 * Hosts movable controls on a canvas over a panel of equal cells, keeping their positions, sizes
 * and stacking order on that grid. generateGrid fills wrapPanel with SnapGridPoint cells of
 * GridGranularity pixels, and each control's place is held in a TranslateTransform. While a
 * control is dragged, snapGrid_MouseMove centres it on the cursor and checkIfValidSnap records the
 * cell under its top-left corner; the control's Snap event then moves it onto that cell. Resizing
 * marks cells in movableCntrl_Resized, and movableCntrl_ResizeComplete rounds the size to them.
 * Step helpers move or resize by one pixel with SnapToGrid off and by one cell with it on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Application.WorkspaceDesigner.Properties;
using System.Collections.Generic;

namespace Application.WorkspaceDesigner.Controls
{
    public partial class SnapGrid : Canvas
    {
        public bool AutoScaleOutput { get; set; } = true;

        public string OrigionalMarkup { get; set; } // this is the snapgrid markup that is first imported into the snapgrid. It is not updated again after loading, so other markup copies can be compared to it.
        /// <summary>
        /// Set to true each time the mouse enters the grid; nothing in this class sets it back to
        /// false.
        /// </summary>
        public bool Edited { get; private set; }

        public WorkspaceType WorkspaceType { get; set; }

        /// <summary>
        /// Defaults to the 9:16 entry.
        /// </summary>
        public AspectRatio AspectRatio { get; set; } = AspectRatio.H16W9;

        private bool showGridLines = true;

        private bool snapToGrid = true;

        /// <summary>
        /// Cell that held the dragged control's top-left corner at the last check; set by
        /// checkIfValidSnap and used, then cleared, by movableCntrl_Snap.
        /// </summary>
        private SnapGridPoint currentSnapPoint;

        /// <summary>
        /// Next z index to hand out; each added control takes the current value and raises it by
        /// one, so the first control gets 0. IncreaseZIndex uses it as its upper bound.
        /// </summary>
        private int upperZIndex;

        /// <summary>
        /// Holds a reference, not a snapshot, so PasteCopiedControl reads the spans and tag as they
        /// are at paste time.
        /// </summary>
        private MovableControl copyControl;

        /// <summary>
        /// Control that last raised Selected; target of every move, resize, z-order and remove
        /// helper, all of which do nothing while it is null.
        /// </summary>
        private MovableControl selectedControl;
        /// <summary>
        /// Cell the mouse last entered, cleared when the mouse leaves the grid; gives the drop
        /// location for AddChild() and PasteCopiedControl.
        /// </summary>
        private SnapGridPoint snapGridPointUnderMouse;
        public bool SnapToGrid
        {
            get
            {
                return snapToGrid;
            }
            set
            {
                snapToGrid = value;
                // Setting the property also switches the hover highlight of every existing cell.
                setSnapToGrid();
            }
        }

        public bool ShowGridLines
        {
            get
            {
                return showGridLines;
            }
            set
            {
                showGridLines = value;
                // Setting the property also rewrites the border thickness of every existing cell.
                setGridLineVisibility();
            }
        }

        public SnapGrid()
        {
            InitializeComponent();
            MouseMove += snapGrid_MouseMove;
            MouseLeave += snapGrid_MouseLeave;
            // The cells are built once the panel has loaded rather than here; see
            // wrapPanel_Loaded.
            wrapPanel.Loaded += wrapPanel_Loaded;

            MouseEnter += snapGrid_MouseEnter;
        }

        public void AddChild()
        {
            // Size is rounded down to whole cells: with granularity 20, 150 % 20 is 10, so the
            // control is 140 by 140.
            var movableCntrl = new MovableControl
            {
                Width = 150 - 150 % Settings.Default.GridGranularity,
                Height = 150 - 150 % Settings.Default.GridGranularity
            };
            movableCntrl.Snap += movableCntrl_Snap;
            movableCntrl.Resized += movableCntrl_Resized;
            movableCntrl.Selected += movableCntrl_Selected;
            movableCntrl.ResizeComplete += movableCntrl_ResizeComplete;
            Children.Add(movableCntrl);
            // Top-left of the cell under the mouse in canvas coordinates; null when no cell is
            // under the mouse, and the control is then added with no translation.
            var point = snapGridPointUnderMouse?.TransformToAncestor(this).Transform(new Point(0, 0));
            if (point != null)
            {
                // The cast applies to X before dividing, so this is integer division: X 65 with
                // granularity 20 gives column 3 and an offset of 60.
                var column = (int)point.Value.X / Settings.Default.GridGranularity;
                var row = (int)point.Value.Y / Settings.Default.GridGranularity;
                movableCntrl.RenderTransform = new TranslateTransform();
                movableCntrl.RenderTransform.SetValue(TranslateTransform.YProperty, row * (double)Settings.Default.GridGranularity);
                movableCntrl.RenderTransform.SetValue(TranslateTransform.XProperty, column * (double)Settings.Default.GridGranularity);
            }

            movableCntrl.ForceSelect();
            // Places the new control above all earlier ones and stores the index on the control,
            // which the z-order helpers compare.
            SetZIndex(movableCntrl, upperZIndex++);
            movableCntrl.ZIndex = GetZIndex(movableCntrl);
        }

        /// <summary>
        /// Spans count cells, as Grid.ColumnSpan does; with granularity 20 a columnSpan of 2 gives
        /// width 40.
        /// </summary>
        public MovableControl AddChild(int column, int row, int columnSpan, int rowSpan, string tagName)
        {
            var movableCntrl = new MovableControl
            {
                Height = rowSpan * Settings.Default.GridGranularity,
                Width = columnSpan * Settings.Default.GridGranularity,
            };
            movableCntrl.SetSelectedTag(tagName);
            movableCntrl.Snap += movableCntrl_Snap;
            movableCntrl.Resized += movableCntrl_Resized;
            movableCntrl.Selected += movableCntrl_Selected;
            movableCntrl.ResizeComplete += movableCntrl_ResizeComplete;
            Children.Add(movableCntrl);
            movableCntrl.RenderTransform = new TranslateTransform();
            movableCntrl.RenderTransform.SetValue(TranslateTransform.YProperty, row * (double)Settings.Default.GridGranularity);
            movableCntrl.RenderTransform.SetValue(TranslateTransform.XProperty, column * (double)Settings.Default.GridGranularity);
            SetZIndex(movableCntrl, upperZIndex++);
            movableCntrl.ZIndex = GetZIndex(movableCntrl);
            return movableCntrl;
        }

        public MovableControl AddChild(double top, double left, double width, double height, string tagName)
        {
            // Turns snapping off for the whole grid, so later steps are single pixels and the Snap
            // event leaves controls where they are dropped.
            SnapToGrid = false;
            var movableCntrl = new MovableControl
            {
                Height = height,
                Width = width,
            };
            movableCntrl.SetSelectedTag(tagName);
            movableCntrl.Snap += movableCntrl_Snap;
            movableCntrl.Resized += movableCntrl_Resized;
            movableCntrl.Selected += movableCntrl_Selected;
            movableCntrl.ResizeComplete += movableCntrl_ResizeComplete;
            Children.Add(movableCntrl);
            movableCntrl.RenderTransform = new TranslateTransform();
            movableCntrl.RenderTransform.SetValue(TranslateTransform.YProperty, left);
            movableCntrl.RenderTransform.SetValue(TranslateTransform.XProperty, top);
            SetZIndex(movableCntrl, upperZIndex++);
            movableCntrl.ZIndex = GetZIndex(movableCntrl);
            return movableCntrl;
        }

        /// <summary>
        /// Swaps the selected control with the one directly below it: with the selected control at
        /// 2, the control at 1 is raised to 2 and the selected one lowered to 1.
        /// </summary>
        public void DecreaseZIndex()
        {
            if (selectedControl == null) return;
            foreach (var child in Children)
            {
                if (child is MovableControl movableControl &&
                    movableControl.ZIndex == selectedControl.ZIndex - 1)
                {
                    movableControl.ZIndex = selectedControl.ZIndex;
                    SetZIndex(movableControl, selectedControl.ZIndex);
                }
            }

            // At index 0 there is nothing lower, so the selected control stays where it is.
            if (selectedControl.ZIndex <= 0) return;
            selectedControl.ZIndex = selectedControl.ZIndex - 1;
            SetZIndex(selectedControl, selectedControl.ZIndex);
        }

        /// <summary>
        /// Steps by one pixel with snapping off and by one cell (GridGranularity) with it on; the
        /// other width and height helpers follow the same rule.
        /// </summary>
        public void DecrementSelectedControlHeight()
        {
            if (selectedControl == null) return;
            if (!SnapToGrid)
            {
                selectedControl.Height -= 1;
                return;
            }

            selectedControl.Height -= Settings.Default.GridGranularity;
        }

        public void DecrementSelectedControlWidth()
        {
            if (selectedControl == null) return;
            if (!SnapToGrid)
            {
                selectedControl.Width -= 1;
                return;
            }

            selectedControl.Width -= Settings.Default.GridGranularity;
        }

        /// <summary>
        /// Mirror of DecreaseZIndex: the control at the next index up drops to the selected
        /// control's index and the selected one takes its place.
        /// </summary>
        public void IncreaseZIndex()
        {
            if (selectedControl == null) return;
            foreach (var child in Children)
            {
                if (child is MovableControl movableControl &&
                    movableControl.ZIndex == selectedControl.ZIndex + 1)
                {
                    movableControl.ZIndex = selectedControl.ZIndex;
                    SetZIndex(movableControl, selectedControl.ZIndex);
                }
            }

            // upperZIndex is one above the highest index handed out, so a control at upperZIndex -
            // 1 is already on top and stays there.
            if (selectedControl.ZIndex + 1 >= upperZIndex) return;
            selectedControl.ZIndex = selectedControl.ZIndex + 1;
            SetZIndex(selectedControl, selectedControl.ZIndex);
        }

        public void IncrementSelectedControlHeight()
        {
            if (selectedControl == null) return;
            if (!SnapToGrid)
            {
                selectedControl.Height += 1;
                return;
            }

            selectedControl.Height += Settings.Default.GridGranularity;
        }

        /// <summary>
        /// Grows the control one step, then shifts it one step left so its right edge stays put: in
        /// snap mode with granularity 20, a control at X 60 and width 40 becomes X 40 and width 60,
        /// its right edge still at 100.
        /// </summary>
        public void IncrementSelectedControlLeft()
        {
            if (selectedControl == null) return;
            if (!SnapToGrid)
            {
                selectedControl.Width += 1;
                MoveLeft();
                return;
            }
            else
            {
                selectedControl.Width += Settings.Default.GridGranularity;

            }
            MoveLeft();
        }

        /// <summary>
        /// Same pattern vertically: grows the height one step, then MoveUp lifts the top one step
        /// so the bottom edge stays put.
        /// </summary>
        public void IncrementSelectedControlUp()
        {
            if (selectedControl == null) return;
            if (!SnapToGrid)
            {
                selectedControl.Height += 1;
                MoveUp();
                return;
            }
            selectedControl.Height += Settings.Default.GridGranularity;
            MoveUp();
        }

        /// <summary>
        /// Shrinks the width one step, then shifts the control one step right, keeping the right
        /// edge in place.
        /// </summary>
        public void DecrementSelectedControlLeft()
        {
            if (selectedControl == null) return;
            if (!SnapToGrid)
            {
                selectedControl.Width -= 1;
                MoveRight();
                return;
            }
            selectedControl.Width -= Settings.Default.GridGranularity;
            MoveRight();
        }

        /// <summary>
        /// Shrinks the height one step, then moves the control down one step, keeping the bottom
        /// edge in place.
        /// </summary>
        public void DecrementSelectedControlUp()
        {
            if (selectedControl == null) return;
            if (!SnapToGrid)
            {
                selectedControl.Height -= 1;
                MoveDown();
                return;
            }
            selectedControl.Height -= Settings.Default.GridGranularity;
            MoveDown();
        }

        public void IncrementSelectedControlWidth()
        {
            if (selectedControl == null) return;
            if (!SnapToGrid)
            {
                selectedControl.Width += 1;
                return;
            }
            selectedControl.Width += Settings.Default.GridGranularity;
        }

        /// <summary>
        /// Each Move method refuses a step that would cross the edge of wrapPanel rather than
        /// clamping it to the edge.
        /// </summary>
        public void MoveDown()
        {

            if (selectedControl == null) return;
            if (!SnapToGrid)
            {
                // this is tailored for granularity of 1, and will not work well at any other granularity
                var top = selectedControl.TransformToAncestor(this).Transform(new Point(0, 0)).Y;
                top += 1;

                // With panel height 400 and control height 100, a top of 300 is refused, so the
                // top reaches 299 at most.
                if (top >= wrapPanel.ActualHeight - selectedControl.ActualHeight) return;
                selectedControl.RenderTransform.SetValue(TranslateTransform.YProperty, top);
                return;
            }

            // Target is the offset of the row after the one GetRow reports; with panel height 400,
            // control height 100 and granularity 20, a top of 300 passes the bound and 320 is
            // refused.
            double newBottom = (selectedControl.GetRow() + 1) * Settings.Default.GridGranularity;

            if (newBottom >= wrapPanel.ActualHeight - selectedControl.ActualHeight + Settings.Default.GridGranularity) return;
            selectedControl.RenderTransform.SetValue(TranslateTransform.YProperty, newBottom);
        }

        public void MoveLeft()
        {
            if (selectedControl == null) return;
            if (!SnapToGrid)
            {
                // this is tailored for granularity of 1, and will not work well at any other granularity
                var left = selectedControl.TransformToAncestor(this).Transform(new Point(0, 0)).X;
                left -= 1;

                // Negative positions are refused, so the left edge of the canvas is the limit.
                if (left < 0) return;
                selectedControl.RenderTransform.SetValue(TranslateTransform.XProperty, left);
                return;
            }

            // One column left of the column GetColumn reports; from column 0 this gives
            // -GridGranularity and is refused below.
            double newLeft = (selectedControl.GetColumn() - 1) * Settings.Default.GridGranularity;

            if (newLeft < 0) return;
            selectedControl.RenderTransform.SetValue(TranslateTransform.XProperty, newLeft);
        }

        public void MoveRight()
        {
            if (selectedControl == null) return;
            if (!SnapToGrid)
            {
                // this is tailored for granularity of 1, and will not work well at any other granularity
                var left = selectedControl.TransformToAncestor(this).Transform(new Point(0, 0)).X;
                left += 1;

                if (left >= wrapPanel.ActualWidth - selectedControl.ActualWidth) return;
                selectedControl.RenderTransform.SetValue(TranslateTransform.XProperty, left);
                return;
            }

            // Same bound as MoveDown: with panel width 400, control width 100 and granularity 20,
            // a left of 300 is allowed and 320 is not.
            double newRight = (selectedControl.GetColumn() + 1) * Settings.Default.GridGranularity;

            if (newRight >= wrapPanel.ActualWidth - selectedControl.ActualWidth + Settings.Default.GridGranularity) return;
            selectedControl.RenderTransform.SetValue(TranslateTransform.XProperty, newRight);
        }

        public void MoveUp()
        {
            if (selectedControl == null) return;
            if (!SnapToGrid)
            {
                var top = selectedControl.TransformToAncestor(this).Transform(new Point(0, 0)).Y;
                top -= 1;

                if (top < 0) return;
                selectedControl.RenderTransform.SetValue(TranslateTransform.YProperty, top);
                return;
            }

            double newTop = (selectedControl.GetRow() - 1) * Settings.Default.GridGranularity;

            // From row 0 the target is negative and the step is dropped.
            if (newTop < 0) return;
            selectedControl.RenderTransform.SetValue(TranslateTransform.YProperty, newTop);
        }

        /// <summary>
        /// Drops a new control with the copied control's spans and tag at the cell under the mouse
        /// and selects it; nothing happens when nothing is copied or no cell is under the mouse.
        /// </summary>
        public void PasteCopiedControl()
        {
            if (copyControl == null) return;
            var point = snapGridPointUnderMouse?.TransformToAncestor(this).Transform(new Point(0, 0));
            if (point == null) return;
            var column = (int)point.Value.X / Settings.Default.GridGranularity;
            var row = (int)point.Value.Y / Settings.Default.GridGranularity;
            AddChild(column, row, copyControl.GetColumnSpan(), copyControl.GetRowSpan(), copyControl.GetSelectedTagName())
                .ForceSelect();
        }

        /// <summary>
        /// Resizes the panel, removes only the SnapGridPoint cells and builds a new set;
        /// generateGrid also resizes this canvas. Controls on the canvas keep their positions and
        /// sizes.
        /// </summary>
        public void RegenerateGrid(int width, int height)
        {
            wrapPanel.Width = width;
            wrapPanel.Height = height;
            // Cells are gathered first and removed in a second pass, because removing from
            // wrapPanel.Children inside its own foreach would change the collection being
            // enumerated.
            var children = new List<SnapGridPoint>();
            foreach (var child in wrapPanel.Children)
            {
                if (child is SnapGridPoint snapGridPoint)
                {
                    children.Add(snapGridPoint);
                }
            }

            foreach (var child in children)
            {
                wrapPanel.Children.Remove(child);
            }
            generateGrid();

        }

        public void RemoveSelectedControl()
        {
            if (selectedControl != null)
            {
                Children.Remove(selectedControl);
                // Clearing the reference makes the step and z-order helpers do nothing until
                // another control is selected.
                selectedControl = null;
            }
        }

        public void SetCopyControl()
        {
            // May store null, which PasteCopiedControl then treats as nothing copied.
            copyControl = selectedControl;
        }


        private void snapGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            Edited = true;
        }

        /// <summary>
        /// Finds the cell that strictly contains the selected control's top-left corner and marks
        /// it as the snap target, unmarking every other cell. A corner exactly on a cell edge
        /// matches no cell, and currentSnapPoint then keeps its earlier value. Example: with
        /// granularity 20, a corner at (65, 43) falls in the cell at (60, 40).
        /// </summary>
        private void checkIfValidSnap()
        {
            var mouseLocation = selectedControl.TransformToAncestor(this)
                .Transform(new Point(0, 0));

            foreach (var child in wrapPanel.Children)
            {
                // Casts every child, so wrapPanel must hold only SnapGridPoint cells.
                var point = (SnapGridPoint)child;
                point.SetSelected(false);
                var pointLocation = point.TransformToAncestor(this)
                    .Transform(new Point(0, 0));
                var xMin = pointLocation.X;
                var xMax = pointLocation.X + point.ActualWidth;
                var yMin = pointLocation.Y;
                var yMax = pointLocation.Y + point.ActualHeight;

                if (mouseLocation.X > xMin && mouseLocation.X < xMax && mouseLocation.Y > yMin &&
                    mouseLocation.Y < yMax)
                {
                    currentSnapPoint = point;
                    point.SetSelected(true);
                }
            }
        }

        /// <summary>
        /// Matches the canvas size to the panel and adds granWidth times granHeight cells; with
        /// granularity 20, the +1 before the integer division makes a width of 399 give 400 / 20 =
        /// 20 columns, and 400 gives 401 / 20 = 20 as well.
        /// </summary>
        private void generateGrid()
        {
            Width = wrapPanel.Width;
            Height = wrapPanel.Height;
            var granWidth = ((int)wrapPanel.Width + 1) / Settings.Default.GridGranularity;
            var granHeight = ((int)wrapPanel.Height + 1) / Settings.Default.GridGranularity;
            for (var i = 0; i < granWidth * granHeight; i++)
            {
                var snapGridPoint = new SnapGridPoint
                {
                    Width = Settings.Default.GridGranularity,
                    Height = Settings.Default.GridGranularity,
                    BorderThickness = new Thickness(.1),
                    BorderBrush = (Brush)System.Windows.Application.Current.Resources["Hover"],
                    Background = (Brush)System.Windows.Application.Current.Resources["WorkspaceBackground"]
                };
                wrapPanel.Children.Add(snapGridPoint);
                // Only entering is handled per cell; the grid's own MouseLeave clears the cell
                // under the mouse.
                snapGridPoint.MouseEnter += snapGridPoint_MouseEnter;
            }
        }

        /// <summary>
        /// In snap mode, rounds the control's size to the cells marked by movableCntrl_Resized; in
        /// either mode every cell is unmarked afterwards.
        /// </summary>
        private void movableCntrl_ResizeComplete(object sender, EventArgs e) // just resize based on the number of selectedPoints
        {
            if (SnapToGrid)
            {
                var selectedPoints = new List<SnapGridPoint>();
                foreach (var child in wrapPanel.Children)
                {
                    if (((SnapGridPoint)child).CurrentlySelected)
                    {
                        selectedPoints.Add((SnapGridPoint)child);
                    }
                }

                double maxWidth = 0;
                double maxHeight = 0;
                SnapGridPoint maxWidthSnapPointUsed = null;
                // Picks the marked cell furthest right and, among those, furthest down: X updates
                // when greater, Y only when the cell is also at least as far right. A cell at (0,
                // 0) never exceeds the starting zeros, so when it is the only mark no resize
                // happens.
                foreach (var gridPoint in selectedPoints)
                {
                    if (gridPoint.GetLoc().X > maxWidth)
                    {
                        maxWidth = gridPoint.GetLoc().X;
                        maxWidthSnapPointUsed = gridPoint;
                    }

                    if (gridPoint.GetLoc().Y > maxHeight)
                    {
                        if (gridPoint.GetLoc().X >= maxWidth)
                        {
                            maxHeight = gridPoint.GetLoc().Y;
                            maxWidthSnapPointUsed = gridPoint;
                        }
                    }
                }

                if (maxWidthSnapPointUsed != null)
                {
                    // Right and bottom edges of the chosen cell. The += below sets the width to
                    // newWidth minus the X that GetLoc reports: control at (40, 20), cell at (120,
                    // 80) and granularity 20 give newWidth 140, so width 100 and height 80.
                    var newWidth = maxWidthSnapPointUsed.GetLoc().X + Settings.Default.GridGranularity;
                    var newHeight = maxWidthSnapPointUsed.GetLoc().Y + Settings.Default.GridGranularity;


                    selectedControl.Width += newWidth - selectedControl.GetLoc().X - selectedControl.Width;
                    selectedControl.Height += newHeight - selectedControl.GetLoc().Y - selectedControl.Height;
                }
            }

            foreach (var child in wrapPanel.Children)
            {
                ((SnapGridPoint)child).SetSelected(false);
            }
        }

        /// <summary>
        /// Highlights every cell whose top-left corner lies inside the region, the right and bottom
        /// edges excluded; these marks drive the snap in movableCntrl_ResizeComplete.
        /// </summary>
        private void movableCntrl_Resized(object sender, EventArgs e) // mark all points touching the mouse resized edge control
        {
            // Named mouseLocation, but it is the control's top-left corner on the canvas, measured
            // before the cells are compared.
            var mouseLocation = selectedControl.TransformToAncestor(this)
                .Transform(new Point(0, 0));

            foreach (var child in wrapPanel.Children)
            {
                var point = (SnapGridPoint)child;

                var pointLocation = point.TransformToAncestor(this)
                    .Transform(new Point(0, 0));

                if (pointLocation.X >= mouseLocation.X && pointLocation.X < mouseLocation.X + selectedControl.ActualWidth && pointLocation.Y >= mouseLocation.Y &&
                    pointLocation.Y < mouseLocation.Y + selectedControl.ActualHeight)
                {
                    point.SetSelected(true);
                }
                else
                {
                    point.SetSelected(false);
                }
            }
        }

        /// <summary>
        /// Restores the previous control's unselected look before switching; a sender that is not a
        /// MovableControl leaves nothing selected.
        /// </summary>
        private void movableCntrl_Selected(object sender, EventArgs e)
        {
            if (selectedControl != null)
            {
                selectedControl.Background = (Brush)System.Windows.Application.Current.Resources["Unselected"];
                selectedControl.SetInactiveBorder();
            }

            selectedControl = sender as MovableControl;

            if (selectedControl == null) return;
            selectedControl.Background = (Brush)System.Windows.Application.Current.Resources["Selected"];
            selectedControl.SetActiveBorder();
        }

        /// <summary>
        /// In snap mode moves the dragged control onto the top-left of the cell found by
        /// checkIfValidSnap; in free mode it only clears that cell's highlight. Either way the
        /// target is cleared, so a Snap without a new drag does nothing.
        /// </summary>
        private void movableCntrl_Snap(object sender, EventArgs e)
        {
            if (currentSnapPoint == null) return;
            if (!SnapToGrid)
            {
                currentSnapPoint.SetSelected(false);
                currentSnapPoint = null;
                return;
            }

            if (currentSnapPoint == null) return;
            var snapPointLocation = currentSnapPoint.TransformToAncestor(this)
                .Transform(new Point(0, 0));
            selectedControl.RenderTransform.SetValue(TranslateTransform.XProperty, snapPointLocation.X);
            selectedControl.RenderTransform.SetValue(TranslateTransform.YProperty, snapPointLocation.Y);

            currentSnapPoint.SetSelected(false);
            currentSnapPoint = null;
        }

        private void setGridLineVisibility()
        {
            // Only border thickness changes; the cells themselves stay in place.
            if (showGridLines)
            {
                foreach (var child in wrapPanel.Children)
                {
                    if (child is SnapGridPoint snapGridPoint)
                    {
                        snapGridPoint.BorderThickness = new Thickness(.1);
                    }
                }
            }
            else
            {
                foreach (var child in wrapPanel.Children)
                {
                    if (child is SnapGridPoint snapGridPoint)
                    {
                        snapGridPoint.BorderThickness = new Thickness(0);
                    }
                }
            }
        }

        /// <summary>
        /// With ShowHover false a cell still records selection but keeps its plain background, so
        /// no cell is highlighted while snapping is off.
        /// </summary>
        private void setSnapToGrid()
        {
            if (snapToGrid)
            {
                foreach (var child in wrapPanel.Children)
                {
                    ((SnapGridPoint)child).ShowHover = true;
                }
            }
            else
            {
                foreach (var child in wrapPanel.Children)
                {
                    ((SnapGridPoint)child).ShowHover = false;
                }
            }
        }

        private void snapGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            snapGridPointUnderMouse = null;
        }

        /// <summary>
        /// While the selected control is dragged, centres it on the cursor: cursor at (200, 150)
        /// and a 100 by 60 control give a translation of (150, 120). A new TranslateTransform
        /// replaces the control's current transform.
        /// </summary>
        private void snapGrid_MouseMove(object sender, MouseEventArgs e)
        {
            if (selectedControl == null || !selectedControl.InMotion) return; 
            var p = e.GetPosition(this);

            selectedControl.RenderTransform = new TranslateTransform();
            selectedControl.RenderTransform.SetValue(TranslateTransform.XProperty, p.X - (selectedControl.Width / 2));
            selectedControl.RenderTransform.SetValue(TranslateTransform.YProperty, p.Y - (selectedControl.Height / 2));
            // Runs after each move so currentSnapPoint follows the control's corner until Snap
            // fires.
            checkIfValidSnap();
        }

        private void snapGridPoint_MouseEnter(object sender, MouseEventArgs e)
        {
            snapGridPointUnderMouse = (SnapGridPoint)sender;
        }

        private void wrapPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // Building only when the panel is empty keeps a repeated Loaded from adding a second
            // set of cells.
            if (wrapPanel.Children.Count == 0)
            {
                generateGrid();
            }
        }
    }
}
