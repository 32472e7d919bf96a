/*
 * Keeps a grid's arranged area at a fixed aspect ratio, taken from SwitcherProperties or
 * defaulting to 16:9, or square when ConstrainToSquare is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Components.UI.Config;

namespace Components.UI.VideoControls
{
    public class AspectConfinedGrid : Grid
    {
        public static readonly DependencyProperty ConstrainToSquareProperty =
            DependencyProperty.Register("ConstrainToSquare", typeof (bool), typeof (AspectConfinedGrid),
                                        new PropertyMetadata(false));

        public bool ConstrainToSquare
        {
            get { return (bool) GetValue(ConstrainToSquareProperty); }
            set { SetValue(ConstrainToSquareProperty, value); }
        }

        /// <summary>
        /// The size passed in is trimmed along one axis to fit the ratio, and base.ArrangeOverride
        /// returns that trimmed size as the arranged size.
        /// </summary>
        protected override Size ArrangeOverride(Size constraint)
        {
            double aspect = SwitcherProperties.AspectRatioDouble;
            if (aspect <= 0)
                aspect = 16.0/9;

            if (ConstrainToSquare)
                aspect = 1.0;

            Size adjustedConstraint = constraint;
            // With aspect 16:9 and 1600x1200, 1600/aspect is 900, so height becomes 900; with
            // 1600x800, width becomes 800*aspect, about 1422.2. Only the height is rounded up.
            if (adjustedConstraint.Height > adjustedConstraint.Width/aspect)
                adjustedConstraint.Height = Math.Ceiling(adjustedConstraint.Width/aspect);
            else if (adjustedConstraint.Width > adjustedConstraint.Height*aspect)
                adjustedConstraint.Width = adjustedConstraint.Height*aspect;

            return base.ArrangeOverride(adjustedConstraint);
        }
    }
}
