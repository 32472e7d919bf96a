// Components.UI.Controls' WindowResizeBorder, the product's own control: the edge thumbs of its
// template resize the borderless window it sits in.
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Components.UI.Controls
{
    [System.Security.SuppressUnmanagedCodeSecurity]
    public class WindowResizeBorder : ContentControl
    {
        static WindowResizeBorder()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowResizeBorder), new FrameworkPropertyMetadata(typeof(WindowResizeBorder)));
        }


        Window? _Window = null;

        bool _EnableHorz = true;
        bool _EnableVert = true;

        public WindowResizeBorder()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            Loaded += OnLoaded;
        }

        public bool EnableScroll
        {
            set
            {
                EnableHorz = value;
                EnableVert = value;
            }
        }

        public bool EnableVert
        {
            get { return _EnableVert; }
            set
            {
                _EnableVert = value;

                // Hook or unhook from the event on all of our child border thumbs
                foreach (var thumb in WindowResizeBorder.FindVisualChildren<Thumb>(this))
                {
                    if (value == true)
                    {
                        if (_EnableHorz == true)
                        {
                            // With horizontal resizing also on, this matches corner thumbs as
                            // well, such as names containing both Top and Left; with it off, only
                            // thumbs named exactly Top or Bottom are matched, so corners stay as
                            // they were.
                            if (thumb.Name.Contains("Top") == true || thumb.Name.Contains("Bottom") == true)
                            {
                                // Adds the handler again without removing it first, so setting
                                // true more than once, or after OnLoaded, makes one drag run
                                // HandleResize more than once.
                                thumb.DragDelta += HandleResize;
                                thumb.IsEnabled = true;
                            }
                        }
                        else
                        {
                            if (thumb.Name.Equals("Top") == true || thumb.Name.Equals("Bottom") == true)
                            {
                                thumb.DragDelta += HandleResize;
                                thumb.IsEnabled = true;
                            }
                        }
                    }
                    else
                    {
                        if (thumb.Name.Contains("Top") == true || thumb.Name.Contains("Bottom") == true)
                        {
                            thumb.DragDelta -= HandleResize;
                            thumb.IsEnabled = false;
                        }
                    }
                }
            }
        }

        public bool EnableHorz
        {
            get { return _EnableHorz; }
            set
            {
                _EnableHorz = value;

                // Hook or unhook from the event on all of our child border thumbs
                foreach (var thumb in WindowResizeBorder.FindVisualChildren<Thumb>(this))
                {
                    if (value == true)
                    {
                        if (_EnableVert == true)
                        {
                            if (thumb.Name.Contains("Left") == true || thumb.Name.Contains("Right") == true)
                            {
                                thumb.DragDelta += HandleResize;
                                thumb.IsEnabled = true;
                            }

                        }
                        else
                        {
                            if (thumb.Name.Equals("Left") == true || thumb.Name.Equals("Right") == true)
                            {
                                thumb.DragDelta += HandleResize;
                                thumb.IsEnabled = true;
                            }

                        }
                    }
                    else
                    {
                        if (thumb.Name.Contains("Left") == true || thumb.Name.Contains("Right") == true)
                        {
                            thumb.DragDelta -= HandleResize;
                            thumb.IsEnabled = false;
                        }
                    }
                }
            }
        }

        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject root) where T : DependencyObject
        {
            if (root != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
                {
                    var child = VisualTreeHelper.GetChild(root, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unhooks itself so reloading the control does not attach the resize handler to the
            // thumbs a second time.
            Loaded -= OnLoaded;

            // Hook to the event on all of our child border thumbs
            foreach (var thumb in FindVisualChildren<Thumb>(this))
            {
                if (thumb.Name.Contains("Top") == true || thumb.Name.Contains("Bottom") == true
                    || thumb.Name.Contains("Left") == true || thumb.Name.Contains("Right") == true)
                {
                    thumb.DragDelta += HandleResize;
                }

            }
        }

        void HandleResize(object? sender, DragDeltaEventArgs e)
        {
            Window? window = this.GetWindow();
            Thumb? thumb = sender as Thumb;

            if (window != null && thumb != null)
            {
                bool top = thumb.Name.Contains("Top");
                bool bottom = thumb.Name.Contains("Bottom");
                bool left = thumb.Name.Contains("Left");
                bool right = thumb.Name.Contains("Right");

                // Clamped to at least 10 so a drag cannot shrink the window to nothing when the
                // window has no MinHeight or MinWidth set.
                double minHeight = Math.Max(10, window.MinHeight);
                double minWidth = Math.Max(10, window.MinWidth);
                double maxHeight = window.MaxHeight;
                double maxWidth = window.MaxWidth;

                double height = window.Height;
                double width = window.Width;
                double newTop = window.Top;
                double newLeft = window.Left;

                // A change that would reach the minimum exactly is refused, because the test is
                // strictly greater than the minimum.
                if (bottom == true && (window.Height + e.VerticalChange) > minHeight && (window.Height + e.VerticalChange) <= maxHeight)
                    height += e.VerticalChange;

                if (right == true && (window.Width + e.HorizontalChange) > minWidth && (window.Width + e.HorizontalChange) <= maxWidth)
                    width += e.HorizontalChange;

                // The top edge is checked against this control's MaxHeight, not the window's, and
                // a move up grows the height by the same amount so the bottom edge stays fixed.
                if (top == true && (window.Height - e.VerticalChange) > minHeight && (window.Top + e.VerticalChange) <= (this.MaxHeight))
                {
                    newTop += e.VerticalChange;
                    height -= e.VerticalChange;
                }

                if (left == true && (window.Width - e.HorizontalChange) > minWidth && (window.Left + e.HorizontalChange) <= (this.MaxWidth))
                {
                    newLeft += e.HorizontalChange;
                    width -= e.HorizontalChange;
                }

                // When the top edge moves down the window shrinks first and then moves; when it
                // moves up it moves first and then grows, so the bottom edge does not jump during
                // either step.
                if (newTop > window.Top)
                {
                    window.Height = height;
                    window.Top = newTop;
                }
                else
                {
                    window.Top = newTop;
                    window.Height = height;
                }

                if (newLeft > window.Left)
                {
                    window.Width = width;
                    window.Left = newLeft;
                }
                else
                {
                    window.Left = newLeft;
                    window.Width = width;
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Walks the logical parents up to the owning Window and caches it; the cache is never
        /// cleared, so it keeps pointing at the first window found.
        /// </summary>
        Window? GetWindow()
        {
            if(_Window == null)
            {
                DependencyObject? ancestor = this.Parent;
                while (ancestor != null && !(ancestor is Window))
                    ancestor = LogicalTreeHelper.GetParent(ancestor);

                _Window = ancestor as Window;
            }

            return _Window;
        }
    }
}
