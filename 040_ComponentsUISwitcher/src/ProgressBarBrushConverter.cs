using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Animation;
using Framework.UI;

namespace Components.UI.Switcher
{
    /// <summary>
    /// Builds a segmented brush for a progress bar. In indeterminate mode it adds a stepping
    /// animation.
    /// </summary>
    public class ProgressBarBrushConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects brush, indeterminate flag, width, height and parent width, in that order;
            // anything else yields null.
            if (values == null || values.Length != 5 || values[0] == null || values[1] == null || values[2] == null || values[3] == null || values[4] == null || !typeof(Brush).IsAssignableFrom(values[0].GetType())
                    || !typeof(bool).IsAssignableFrom(values[1].GetType()) || !typeof(double).IsAssignableFrom(values[2].GetType()) || !typeof(double).IsAssignableFrom(values[3].GetType()) || !typeof(double).IsAssignableFrom(values[4].GetType()))
                return null;

            var ForegroundBrush = (Brush)values[0];
            bool IsIndeterminate = (bool)values[1];
            double width = (double)values[2];
            double height = (double)values[3];
            double parentWidth = (double)values[4];

            // Don't bother with the error condition
            if (width <= 0 || double.IsInfinity(width) || double.IsNaN(width) || height <= 0 || double.IsInfinity(height) || double.IsNaN(height))
                return null;

            DrawingBrush TempBrush = new DrawingBrush();

            // Since the DrawingBrush paints the entire control even when the progress bar is at zero (because it shifts the visible block off to the right
            // instead of leaving it at the left and truncating it but still showing the block at zero value (?!?!) this changes it so it will only shift and
            // show the block when it isn't at zero value
            TempBrush.Viewbox = TempBrush.Viewport = new Rect(0.0, 0.0, width, height);
            // Absolute units keep the rectangles in the same units as width and height. Stretch
            // and TileMode none stop scaling or repeating.
            TempBrush.ViewportUnits = TempBrush.ViewboxUnits = BrushMappingMode.Absolute;
            TempBrush.TileMode = TileMode.None;
            TempBrush.Stretch = Stretch.None;

            // Create the DrawingBrush where the paths representing the block shape, size and colors are repeated
            DrawingGroup TempDrawingGroup = new DrawingGroup();
            DrawingContext drawingContext = TempDrawingGroup.Open();

            // Split up the converter parameter into the block width and the spacing between blocks
            double CurrentLocation = 0;
            // Parameter must be a string "blockWidth|spacing". Both loops advance by their sum, so
            // it has to be positive.
            double ColorBlockWidth = FixedConvert.ToDouble(((string)parameter).Split('|')[0]);
            double ColorBlockSpacing = FixedConvert.ToDouble(((string)parameter).Split('|')[1]);
            double currentSegmentWidth = ColorBlockWidth + ColorBlockSpacing;
            
            if (IsIndeterminate)
            {
                // Calculate the number of block cycles needed to cover the width
                int CyclesNeeded = (int)Math.Ceiling(width / currentSegmentWidth);
                // Width 200, block 8, spacing 2 give 20 cycles, offset -200 and 60 units shown.
                double OffsetFromParent = -CyclesNeeded * currentSegmentWidth;
                double width_o = width * 0.3; // 30% of the width is shown while indeterminate
                
                TempBrush.Viewbox = TempBrush.Viewport = new Rect(OffsetFromParent, 0, width_o - OffsetFromParent, height);
                // Set up the animation to make the blocks appear to be in motion
                TranslateTransform trans = new TranslateTransform();

                // 100 ms per segment: 20 discrete frames at 10, 20 … 200. The pattern steps a
                // whole segment each time and stays on the same grid.
                double durationMS = CyclesNeeded * 100;
                DoubleAnimationUsingKeyFrames da = new DoubleAnimationUsingKeyFrames();                
                da.Duration = new Duration(TimeSpan.FromMilliseconds(durationMS));
                da.RepeatBehavior = RepeatBehavior.Forever;

                for (int i = 1; i <= CyclesNeeded; i++)
                {
                    double keyFrame = i * currentSegmentWidth;
                    da.KeyFrames.Add(new DiscreteDoubleKeyFrame(keyFrame, KeyTime.Uniform));
                }

                trans.BeginAnimation(TranslateTransform.XProperty, da);                
                TempBrush.Transform = trans;                
                
                // These blocks sit left of zero and slide into view as the transform moves right.
                while (CurrentLocation + ColorBlockWidth < width_o)
                {
                    // Draw each color block
                    drawingContext.DrawRectangle(ForegroundBrush, null, new Rect(OffsetFromParent + (CurrentLocation), 0, ColorBlockWidth, height));
                    CurrentLocation += currentSegmentWidth;
                }

                // From here only the leading 30% is drawn.
                width = width_o;
                CurrentLocation = 0;
            }
            
            while (CurrentLocation + ColorBlockWidth < width) 
            {
                // Draw each color block
                drawingContext.DrawRectangle(ForegroundBrush, null, new Rect(CurrentLocation, 0, ColorBlockWidth, height));
                CurrentLocation += currentSegmentWidth;
            }


            // Draw a partial block which is the remaining segment of the progress bar after all of the full blocks are drawn
            double BlockWidthRemainder = width - CurrentLocation;

            // The tail is filled only when determinate and the bar spans its parent. Width 95 with
            // 8+2 leaves 5 after the block at 80.
            if (!IsIndeterminate && BlockWidthRemainder > 0 && Math.Abs(width - parentWidth) < 0.00001)
                drawingContext.DrawRectangle(ForegroundBrush, null, new Rect(CurrentLocation, 0, BlockWidthRemainder, height));

            // Closing commits the rectangles to the group before it becomes the brush's drawing.
            drawingContext.Close();
            TempBrush.Drawing = TempDrawingGroup;

            return TempBrush;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
