/*
 * Places one keyframe marker on a KeyframeRenderer strip. The constructor turns the keyframe's
 * timecode into a pixel column and then does one of two things: it draws an 8-pixel marker and
 * enables the keyframe, or it hides and disables the keyframe and refreshes the parent preview.
 * The column is kept in loc, and every later call redraws or clears that same column. Pseudo
 * selection changes only the drawing, while Select and Unselect also set Selected.
 */
using System;
using System.Windows.Media;

namespace Modules2.Replay.WPF.Controls
{
    public sealed class KeyframeModel
    {
        private static readonly Color ENABLED_COLOR = Colors.WhiteSmoke;
        private static readonly Color SELECTED_COLOR = Colors.WhiteSmoke;
        private int loc;
        private readonly KeyframeRenderer view;

        public readonly OutputVideoPreview parent;
        public readonly PtzKeyframe Keyframe;
        public readonly IKeyframeCollection ParentItem;
        public bool Selected { get; private set; }
        public bool Visible { get; private set; } = true;

        public KeyframeModel(OutputVideoPreview parent, IKeyframeCollection parentItem, ref PtzKeyframe keyframe, KeyframeRenderer view, double totalTime, KeyTarget objInf)
        {
            this.ParentItem = parentItem;
            this.view = view;
            this.Keyframe = keyframe;
            this.parent = parent;

            // The clip in-time is truncated to milliseconds first, so 12.3456 becomes 12.345, and
            // a keyframe at 14.345 then has an offset of 2.0.
            double clipInTime = Math.Truncate(1000.0 * objInf.InTime) / 1000;
            double offset = (keyframe.Timecode - clipInTime);
            bool isOutsideInTime = offset < 0.0d;
            double normalizedTime = offset / totalTime;

            if (parentItem is PlayListItem pitem2)
            {
                double offsetStart = 0.0d;
                var itemIndex = pitem2.Parent.IndexOf(pitem2);
                double itemSpeed = ((double)pitem2.Speed) / 100.0d;
                if (itemIndex != 0)
                {
                    offsetStart = pitem2.Parent[itemIndex - 1].EndTime;
                }
                // For a playlist item, the offset is divided by the speed and shifted by the
                // previous item's end. With speed 50, a previous EndTime of 4 and totalTime 10,
                // this gives (4 + 2 / 0.5) / 10 = 0.8.
                normalizedTime = (offsetStart + (offset / itemSpeed)) / totalTime;
            }

            loc = (int)(view.Width * normalizedTime);
            // Columns are nudged inward. With a width of 500, column 0 becomes 1, 500 becomes 498,
            // 499 becomes 497 and 400 becomes 399.
            if (loc == 0)
            {
                loc = 1;
            }
            else if (loc == view.Width)
            {
                loc = loc - 2;
            }
            else if (loc == (view.Width - 1.0d))
            {
                loc = loc - 2;
            }
            else
            {
                loc = loc - 1;
            }

            if (isOutsideInTime || loc < 0 || normalizedTime > totalTime || loc >= view.Width)
            {
                Visible = false;
                Keyframe.IsEnabled = false;
                parent.Refresh();
            }
            else
            {
                Visible = true;
                Keyframe.IsEnabled = true;
                if (double.IsNaN(loc) || double.IsNegativeInfinity(loc))
                {
                    loc = 0;
                }
                view.SetKf(loc, ENABLED_COLOR, 8);
            }
        }

        public void Remove()
        {
            view.ClearKf(loc);
        }

        public void PseudoSelect()
        {
            if (!Visible) return;
            view.SetKf(loc, SELECTED_COLOR, 12);
        }

        public void PseudoUnselect()
        {
            if (!Visible) return;
            // Leaves the 12-pixel marker of a selected keyframe in place.
            if (!Selected)
            {
                view.SetKf(loc, ENABLED_COLOR, 8);
            }
        }

        public void Select()
        {
            if (!Visible) return;
            Selected = true;
            view.SetKf(loc, SELECTED_COLOR, 12);
        }

        public void Unselect()
        {
            if (!Visible) return;
            Selected = false;
            view.SetKf(loc, ENABLED_COLOR, 8);
        }
    }
}
