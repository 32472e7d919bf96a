/*
 * Runs an ambient animation over the Path shapes inside the Canvas elements of BGGrid.
 * InitializeBackgroundAnimations runs once. It dims each path according to its length and pairs it
 * with a hidden 25x25 glow ellipse. It then builds two storyboards: one moves each ellipse along
 * its path through a named MatrixTransform, and the other fades the ellipse in and out on the same
 * timing. StartBackgroundAnimations initializes when needed and begins both storyboards as
 * controllable, so StopBackgroundAnimations can halt them. ChangeColors animates the PathColor
 * resource brush toward a new colour over one second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using WindowsPoint = System.Windows.Point;

namespace PrisaDex.XDControlPanel
{
    /// <summary>
    /// Interaction logic for ControlPanelAnimBackdropVerdi.xaml
    /// </summary>
    public partial class ControlPanelAnimBackdropVerdi : UserControl
    {

        //Creating a list to store the animated paths in
        private List<Path> PathList = new List<Path>();
        //Creating a storyboard object to store all the position animations
        private Storyboard pathStoryboard;

        //Creating a storyboard object to store all the opacity animations
        private Storyboard opacityStoryboard;

        /// <summary>
        /// Fill for the glow ellipses, taken from the FlareWhite resource.
        /// </summary>
        private RadialGradientBrush flareBrush;

        /// <summary>
        /// Counter incremented by AnimTime_Tick.
        /// </summary>
        private int goneThru = 0;

        /// <summary>
        /// Holds the last ColorAnimation built in the initialization loop; ChangeColors reuses it
        /// by resetting its To value.
        /// </summary>
        private ColorAnimation ColorChange;
        /// <summary>
        /// The PathColor resource brush; animating its Color recolours whatever shares this brush
        /// instance.
        /// </summary>
        private SolidColorBrush PathBrush;

        public ControlPanelAnimBackdropVerdi()
        {
            InitializeComponent();
        }

        private void mouseTime_Tick(object? sender, EventArgs e)
        {
            var curPos = Mouse.GetPosition(this);
        }

        private void AnimTime_Tick(object? sender, EventArgs e)
        {
            goneThru += 1;
        }

        private bool _AreAnimationsInitialized = false;
        public void InitializeBackgroundAnimations()
        {
            
            // Later calls return at once; PathList is never cleared, so running again would add
            // every path and animation a second time.
            if (_AreAnimationsInitialized)
                return;
            
            PathBrush = (SolidColorBrush)TryFindResource("PathColor");
            var dotCt = 0;
            flareBrush = this.FindResource("FlareWhite") as RadialGradientBrush;
            //Create list to store lines in
            var linesForAnim = new List<Ellipse>();
            //Create a list to store path geometries in
            var pathGeoms = new List<PathGeometry>();
            //Create a list to store matrix transforms in
            var linesForTransforms = new List<MatrixTransform>();
            //Create a list to store the transform animations in
            var linesForPosAnim = new List<MatrixAnimationUsingPath>();
            //Create a list to store the opacity animations in
            var linesForOpacityAnim = new List<DoubleAnimationUsingKeyFrames>();
            //Create a list to store the paths of the lines in 
            var linePaths = new List<Path>();


            

            // Seeded from today's date, so start delays, durations and peak opacities repeat
            // across runs on the same day.
            var animRandomizer = new Random((int)DateTime.Today.Ticks);



            var randomRadial = new RadialGradientBrush(Colors.White, Colors.Black);
            //Add lines that will be animated to canvas
            foreach (var componentCanvas in Components.UI.Controls.ControlsHelper.FindAllChildren<Canvas>(BGGrid))
            {
                // linePaths holds only this canvas's paths and is emptied after the inner loop.
                // Each path is processed once, and PathList and linesForAnim grow in step, one
                // ellipse per path at matching indices.
                linePaths.AddRange(Components.UI.Controls.ControlsHelper.FindAllChildren<Path>(componentCanvas));
                foreach (var linePath in linePaths)
                {
                    linePath.StrokeThickness = 1;

                    // Longer paths are drawn more opaque: a 1000-unit path gets 1000/2500 + 0.3 =
                    // 0.7, and the value reaches 1 at 1750 units.
                    linePath.Opacity = LengthOfPathGeometry(linePath, 1000) / 2500 + 0.3;

                    PathList.Add(linePath);



                    // Ellipses are named Ee_0, Ee_1 and so on, in creation order, so each one's
                    // transform can be registered under a derived name.
                    var tempEllipse = new Ellipse()
                    {
                        Fill = flareBrush,
                        Margin = new Thickness(-1000000),
                        Name = "Ee_" + dotCt++
                    };
                    componentCanvas.Children.Add(tempEllipse);
                    tempEllipse.Width = 25;
                    tempEllipse.Height = 25;
                    tempEllipse.Opacity = 0;

                    linesForAnim.Add(tempEllipse);
                }
                linePaths.RemoveRange(0, linePaths.Count);
            }




            pathStoryboard = new Storyboard();
            opacityStoryboard = new Storyboard();
            //Create storyboard for position animation
            for (int i = 0; i < PathList.Count; i++)
            {
                // Path data is flattened to line segments and frozen before it is given to the
                // path animation.
                pathGeoms.Add(PathList[i].Data.GetFlattenedPathGeometry());
                pathGeoms[i].Freeze();

                // A new ColorAnimation is made on every pass, and only the final one stays in the
                // field.
                ColorChange = new ColorAnimation();
                ColorChange.Duration = new Duration(TimeSpan.FromSeconds(1));
               

                linesForTransforms.Add(new MatrixTransform());
                linesForAnim[i].RenderTransform = linesForTransforms[i];
                // The transform is registered in this control's name scope as the ellipse name
                // plus _E so the storyboard can target it by name; any earlier registration is
                // removed first because RegisterName throws on a duplicate name.
                var eleName = linesForAnim[i].Name + "_E";
                if (FindName(eleName) != null)
                    UnregisterName(eleName);
                RegisterName(eleName, linesForTransforms[i]);
                linesForPosAnim.Add(new MatrixAnimationUsingPath());
                linesForPosAnim[i].PathGeometry = pathGeoms[i];
                // Each dot starts after a delay of 0–4 s and takes 4–7 s per trip, repeating
                // forever, so the dots move out of step with one another.
                linesForPosAnim[i].BeginTime = TimeSpan.FromSeconds(animRandomizer.NextDouble() * 4);
                linesForPosAnim[i].Duration = TimeSpan.FromSeconds(animRandomizer.NextDouble() * 3 + 4);
                linesForPosAnim[i].RepeatBehavior = RepeatBehavior.Forever;
                // With rotation off, the ellipse only translates along the path.
                linesForPosAnim[i].DoesRotateWithTangent = false;
                Storyboard.SetTargetName(linesForPosAnim[i], linesForAnim[i].Name + "_E");
                Storyboard.SetTargetProperty(linesForPosAnim[i], new PropertyPath(MatrixTransform.MatrixProperty));





                linesForOpacityAnim.Add(new DoubleAnimationUsingKeyFrames());
                // The fade shares the move's duration and begin time. Each cycle fades in over the
                // first quarter of the trip, holds, and fades out over the last quarter.
                linesForOpacityAnim[i].Duration = linesForPosAnim[i].Duration;
                linesForOpacityAnim[i].BeginTime = linesForPosAnim[i].BeginTime;
                // Peak opacity lies in [0,0.2), which keeps the glows faint.
                var maxOp = animRandomizer.NextDouble() * .2;
                linesForOpacityAnim[i].KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromPercent(0)));
                linesForOpacityAnim[i].KeyFrames.Add(new EasingDoubleKeyFrame(maxOp, KeyTime.FromPercent(.25)));
                linesForOpacityAnim[i].KeyFrames.Add(new EasingDoubleKeyFrame(maxOp, KeyTime.FromPercent(.75)));
                linesForOpacityAnim[i].KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromPercent(1)));

                linesForOpacityAnim[i].RepeatBehavior = RepeatBehavior.Forever;

                // Opacity is targeted by object reference, whereas the transform animation needs
                // the registered name.
                Storyboard.SetTarget(linesForOpacityAnim[i], linesForAnim[i]);

                Storyboard.SetTargetProperty(linesForOpacityAnim[i], new PropertyPath("Opacity"));

                pathStoryboard.Children.Add(linesForPosAnim[i]);

                opacityStoryboard.Children.Add(linesForOpacityAnim[i]);
            }


            _AreAnimationsInitialized = true;
        }

        public void StartBackgroundAnimations()
        {
            if (!_AreAnimationsInitialized)
                InitializeBackgroundAnimations();
            // Beginning with isControllable set to true is what lets Stop(this) halt these
            // storyboards later.
            opacityStoryboard.Begin(this, true);
            pathStoryboard.Begin(this, true);
        }

        public void StopBackgroundAnimations()
        {
            // Before initialization there are no storyboards to stop.
            if (!_AreAnimationsInitialized)
                return;
            pathStoryboard.Stop(this);
            opacityStoryboard.Stop(this);
        }

        /// <summary>
        /// Animates from the brush's current colour to toBrush's colour over one second, reusing
        /// the last ColorAnimation built during initialization.
        /// </summary>
        public void ChangeColors(SolidColorBrush toBrush)
        {
            ColorChange.To = toBrush.Color;
            PathBrush.BeginAnimation(SolidColorBrush.ColorProperty, ColorChange);
        }

        //Calculates the path length of a PathGeomtry

        public double LengthOfPathGeometry(Path path, double steps)
        {
            // Estimates the length by sampling points at even fractions of the flattened
            // geometry's length and summing the straight distances between neighbouring samples,
            // then adding the final step to the end point. With 1000 steps, a curve is measured as
            // about 1000 chords.
            WindowsPoint pt1, pt2, pt3;
            double length;
            // Converting PathGeometry to FlattenedPathGeometry
            PathGeometry objpathGeometry = path.Data.GetFlattenedPathGeometry();
            length = 0;

            // Get the start point
            objpathGeometry.GetPointAtFractionLength(0, out pt2, out pt3);

            // Fractions advance by 1/steps and stay below 1; the end point is added after the
            // loop.
            for (double i = 1 / steps; i < 1; i += 1 / steps)
            {
                // Get the next point
                objpathGeometry.GetPointAtFractionLength(i, out pt1, out pt3);
                // Add that to our current accrued length
                length += Distance(pt2, pt1);
                // The current sample becomes the start of the next chord.
                pt2 = pt1;
            }

            // Get the end point
            objpathGeometry.GetPointAtFractionLength(1, out pt1, out pt3);

            // Accrue the Length
            length += Distance(pt2, pt1);

            return length;
        }

        // Method to calculate distance between two points
        public static double Distance(WindowsPoint p0, WindowsPoint p1)
        {
            // Euclidean distance; for (0,0) and (3,4) it returns 5.
            return Math.Sqrt(Math.Pow((p1.X - p0.X), 2.0) + Math.Pow((p1.Y - p0.Y), 2.0));
        }

    }
}
