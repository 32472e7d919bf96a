/*
 * Lets the user resize the Popup that hosts this control by dragging Thumb handles from its
 * template. Once loaded, it hooks each Thumb whose Name mentions Top, Bottom, Left or Right. A
 * mouse press on one reads the lock_mouse user setting, and each DragDelta then resizes the popup
 * or its child and moves the popup so the opposite edges stay put. The first drag switches a
 * relatively placed popup to absolute screen placement and waits for the next event before
 * resizing, and sizes stay between the element's minimums and limits taken from fixed values or
 * the display.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Framework.UI;
using Framework.UI.Graphics;

using Components.UI.Config;
using Components.UI.Controls;

namespace Components.UI.VideoControls
{
    public class PopupResizeBorder : ContentControl
    {
        #region Constructor

        /// <summary>
        /// Points the default style key at this type, so its look, including the resize Thumbs,
        /// comes from a theme style defined for PopupResizeBorder.
        /// </summary>
        static PopupResizeBorder()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PopupResizeBorder), new FrameworkPropertyMetadata(typeof(PopupResizeBorder)));
        }

        public PopupResizeBorder()
            : base()
        {
            // In the designer no Loaded handler is attached, so no Thumbs are hooked there.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.Loaded += OnLoaded;
            }
        }

        #endregion


        #region Member Variables

        /// <summary>
        /// Value of lock_mouse read at the latest thumb press; HandleResize uses it when choosing
        /// the point for the display lookup.
        /// </summary>
        private bool _IsLocked = false;
        private Popup m_Popup = null;

        #endregion


        #region Event Handlers

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Runs after the template is applied, so its Thumbs are in the visual tree. When none
            // are found the handler stays attached and the search repeats on the next Loaded
            // event.
            IEnumerable<Thumb> foundThumbs = WpfUtilities.FindVisualChildren<Thumb>(this);

            if(foundThumbs != null)
            {
                if(foundThumbs.Count() > 0)
                {
                    // If all the thumbs/handles were found, then they can be listened to for mouse events.
                    this.Loaded -= OnLoaded; // If all the thumbs were found, then there is no reason to search again.

                    foreach (Thumb foundThumb in foundThumbs)
                    {
                        // Matching is by substring, so a Thumb whose Name contains two of these
                        // words, for example Top and Left, is hooked once and drives both edges in
                        // HandleResize.
                        if (foundThumb.Name.Contains("Top") || foundThumb.Name.Contains("Bottom") || foundThumb.Name.Contains("Left") || foundThumb.Name.Contains("Right"))
                        {
                            foundThumb.PreviewMouseLeftButtonDown += OnThumbPreviewMouseDown;
                            foundThumb.DragDelta += HandleResize;
                        }
                    }
                }
            }
        }

        private void OnThumbPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Read on every press, so a changed setting applies from the next drag. A missing or
            // empty value means unlocked; any other value goes through bool.Parse, which accepts
            // only true or false in any case and throws otherwise.
            string LockMouseSetting = UserHandler.GetUserHandler().GetAttribute("lock_mouse");

            if(string.IsNullOrEmpty(LockMouseSetting) == true)
            {
                _IsLocked = false;
            }
            else
            {
                _IsLocked = bool.Parse(LockMouseSetting);
            }
            
        }

        /// <summary>
        /// This method does all of the heavy lifting for resizing the popup window to be the size that the user has defined with the mouse.
        /// </summary>
        /// <param name="sender">The control instance which sent this event. This will be a "sizer" thumb/handle of the popup.</param>
        /// <param name="e"></param>
        private void HandleResize(object sender, DragDeltaEventArgs e)
        {
            // Nothing is resized while no enclosing Popup can be found, for instance before this
            // control has a logical parent.
            Popup myPopup = GetPopup();
            

            if(myPopup != null)
            {
                Thumb chnageDragThumb = sender as Thumb;

                if(chnageDragThumb != null)
                {
                    bool isLocked = _IsLocked;
                    bool isTop = chnageDragThumb.Name.Contains("Top");
                    bool isBottom = chnageDragThumb.Name.Contains("Bottom");
                    bool isLeft = chnageDragThumb.Name.Contains("Left");
                    bool isRight = chnageDragThumb.Name.Contains("Right");

                    if (isTop == false && isBottom == false && isLeft == false && isRight == false)
                    {
                        return;
                    }

                    // The popup's own Width and Height are resized unless
                    // ControlsHelper.IsZeroOrNaN is true for either of them, in which case the
                    // child FrameworkElement is resized instead.
                    FrameworkElement PopupSizingElement = myPopup;

                    if (myPopup.Child != null)
                    {
                        FrameworkElement child = myPopup.Child as FrameworkElement;

                        if (child != null)
                        {
                            if (ControlsHelper.IsZeroOrNaN(myPopup.Width) || ControlsHelper.IsZeroOrNaN(myPopup.Height))
                            {
                                PopupSizingElement = child;
                            }
                        }
                    }

                    double oldTop = 0.0;
                    double oldLeft = 0.0;
                    // Lower bounds never drop below 10; the upper bounds start at 1440 by 900 and
                    // can only grow once a display is found.
                    double minHeight = Math.Max(10.0, PopupSizingElement.MinHeight);
                    double minWidth = Math.Max(10.0, PopupSizingElement.MinWidth);
                    double maxHeight = 900;
                    double maxWidth = 1440;

                    // A popup placed relative to a target is first pinned to absolute placement at
                    // the screen point of its child's top-left corner, with offsets cleared, so
                    // later events can move it by editing PlacementRectangle. Without a child it
                    // is pinned at 0,0, and the current delta is consumed without resizing.
                    if (myPopup.Placement != PlacementMode.Absolute && myPopup.Placement != PlacementMode.AbsolutePoint)
                    {
                        if (myPopup.Child != null)
                        {
                            // Need to freeze the popup where it currently is in the screen.
                            Point CurrentLocation = myPopup.Child.PointToScreen(new Point(0, 0));
                            oldLeft = CurrentLocation.X;
                            oldTop = CurrentLocation.Y;
                        }
                                    

                        myPopup.Placement = PlacementMode.Absolute;
                        myPopup.HorizontalOffset = 0.0;
                        myPopup.VerticalOffset = 0.0;
                        myPopup.PlacementRectangle = new Rect(oldLeft, oldTop, 0, 0);
                        e.Handled = true;

                        return; // Wait until the next pass since the location just changed...
                    }


                    oldLeft = myPopup.PlacementRectangle.Left + myPopup.HorizontalOffset;
                    oldTop = myPopup.PlacementRectangle.Top + myPopup.VerticalOffset;
                    double oldHeight = PopupSizingElement.Height;
                    double oldWidth = PopupSizingElement.Width;
                    double newTop = oldTop;
                    double newLeft = oldLeft;

                    if (double.IsNaN(oldHeight))
                    {
                        oldHeight = PopupSizingElement.ActualHeight;
                    }

                    if (double.IsNaN(oldWidth))
                    {
                        oldWidth = PopupSizingElement.ActualWidth;
                    }

                    // Bottom and right drags change only the size, and only while the resulting
                    // size stays above the minimum.
                    if (isBottom)
                    {
                        if (PopupSizingElement.Height + e.VerticalChange > minHeight)
                        {
                            oldHeight += e.VerticalChange;
                        }
                    }

                    if (isRight)
                    {
                        if (PopupSizingElement.Width + e.HorizontalChange > minWidth)
                        {
                            oldWidth += e.HorizontalChange;
                        }
                    }

                    // A top drag moves the top and changes the height by the opposite amount,
                    // keeping the bottom fixed: a VerticalChange of -5 gives newTop = oldTop - 5
                    // and a height 5 larger. Left drags work the same way horizontally.
                    if (isTop)
                    {
                        if (PopupSizingElement.Height - e.VerticalChange > minHeight)
                        {
                            newTop += e.VerticalChange;
                            oldHeight -= e.VerticalChange;
                        }
                    }

                    if (isLeft)
                    {
                        if (PopupSizingElement.Width - e.HorizontalChange > minWidth)
                        {
                            newLeft += e.HorizontalChange;
                            oldWidth -= e.HorizontalChange;
                        }
                    }

                    double right = newLeft + oldWidth;
                    double bottom = newTop + oldHeight;


                    bool widthOk = true;
                    // The display is looked up at the new top-left corner. With lock_mouse off, a
                    // coordinate at or below 0 is replaced by 1 for the lookup; with it on, the
                    // value is truncated to int as it is.
                    Display d = DisplayManager.GetDisplayFromPoint(new System.Drawing.Point(isLocked == false && newLeft <= 0.0 ? 1 : (int)newLeft, isLocked == false && newTop <= 0.0 ? 1 : (int)newTop));

                    if (d != null)
                    {
                        System.Drawing.Rectangle r = d.CurrentDisplayMode.Bounds;
                        // Only the edges being dragged must stay inside that display's bounds. If
                        // no display is found, only the size limits apply.
                        widthOk = (isRight == false || r.Right >= right) && (isBottom == false || r.Bottom >= bottom) && (isLeft == false || r.Left <= newLeft) && (isTop == false || r.Top <= newTop);

                        // Limits rise to 82.5% of the display mode when that is larger: on a 1920
                        // by 1080 mode, maxWidth becomes 1584 while maxHeight stays 900 because
                        // 891 is smaller.
                        maxHeight = Math.Max(maxHeight, d.CurrentDisplayMode.Height * 0.825);
                        maxWidth = Math.Max(maxWidth, d.CurrentDisplayMode.Width * 0.825);
                    }

                    // A drag that leaves the display or reaches either limit is dropped whole, and
                    // e.Handled stays false for it.
                    if (widthOk && oldWidth < maxWidth && oldHeight < maxHeight)
                    {
                        // Which of the top and left edges moved down or right decides the order of
                        // the Width and Height writes and where a forced layout pass falls; when
                        // neither did, both are written with no forced pass.
                        if (newTop > oldTop && newLeft > oldLeft)
                        {
                            PopupSizingElement.Width = oldWidth;
                            PopupSizingElement.Height = oldHeight;

                            // Pump width and height since the invokes are inversed, we need to make sure they are correct before proceeding.
                            myPopup.InvalidateMeasure();
                            myPopup.UpdateLayout();
                        }
                        else if (newTop > oldTop)
                        {
                            PopupSizingElement.Height = oldHeight;

                            // Pump height since the invokes are inversed, we need to make sure they are correct before proceeding.
                            myPopup.InvalidateMeasure();
                            myPopup.UpdateLayout();


                            PopupSizingElement.Width = oldWidth;
                        }
                        else if (newLeft > oldLeft)
                        {
                            PopupSizingElement.Width = oldWidth;

                            // Pump Width since the invokes are inversed, we need to make sure they are correct before proceeding.
                            myPopup.InvalidateMeasure();
                            myPopup.UpdateLayout();

                            PopupSizingElement.Height = oldHeight;
                        }
                        else
                        {
                            PopupSizingElement.Width = oldWidth;
                            PopupSizingElement.Height = oldHeight;
                        }

                        // Use the dispatcher to ensure width and height are correct when set.

                        Dispatcher.Invoke(new Action(() => 
                        {
                            // Subtracting the offsets makes PlacementRectangle plus offsets equal
                            // newLeft and newTop, the same sum read back at the next drag event.
                            // Dispatcher.Invoke blocks until the delegate has run, so the position
                            // is updated before e.Handled is set.
                            myPopup.PlacementRectangle = new Rect(newLeft - myPopup.HorizontalOffset, newTop - myPopup.VerticalOffset, 0, 0);
                            myPopup.Placement = PlacementMode.Absolute;
                        }), System.Windows.Threading.DispatcherPriority.Send);

                        
                        e.Handled = true;
                    }
                }
            }
        }

        // The popup is needed for when the user clicks and drags the resize borders, to resize the entire application.
        private Popup GetPopup()
        {
            // A lookup with no parent yet returns null without caching, so a later drag tries
            // again; a walk that reaches the root without meeting a Popup also leaves m_Popup
            // null.
            if(m_Popup == null)
            {
                /* 
                 * Maps the logical tree all the way up to the top from this control.
                 * Source: https://stackoverflow.com/a/21176595
                 */

                DependencyObject currentLogicalParent = this.Parent;

                if(currentLogicalParent == null)
                {
                    return null; // Too soon to be executing this function.
                }

                // Logical parents are followed because a Popup hosts its content in a separate
                // visual tree, so the Popup is not among the visual ancestors.
                while(!(currentLogicalParent is Popup) && currentLogicalParent != null)
                {
                    currentLogicalParent = LogicalTreeHelper.GetParent(currentLogicalParent);
                }

                m_Popup = currentLogicalParent as Popup;
            }

            return m_Popup;
        }
        #endregion
    }
}
