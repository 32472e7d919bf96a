using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Components.UI.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace PrisaDex.XDControlPanel
{
    public partial class ControlPanelAnimBackdropMini : UserControl
    {
        /// <summary>
        /// Reused by ChangeColors; it holds the instance created on the last loop pass, so it stays
        /// null if there are no paths.
        /// </summary>
        private ColorAnimation ColorChange;
        private SolidColorBrush PathBrush;
        private RadialGradientBrush flareBrush;
        private int goneThru = 0;

        private List<Path> PathList = new List<Path>();

        private bool _AreAnimationsInitialized;
        private Storyboard pathStoryboard;
        private Storyboard opacityStoryboard;

        public ControlPanelAnimBackdropMini()
        {
            InitializeComponent();
        }

        // Used for mouse animation interaction...UNUSED CURRENTLY
        private void mouseTime_Tick(object sender, EventArgs e)
        {
            Mouse.GetPosition(this);
        }

        private void AnimTime_Tick(object sender, EventArgs e)
        {
            goneThru++;
        }

        /// <summary>
        /// Builds one flare ellipse per Path found in the BGGrid canvases, plus matching move and
        /// fade animations; later calls return early.
        /// </summary>
        public void InitializeBackgroundAnimations()
        {
            if (_AreAnimationsInitialized)
            {
                // _AreAnimationsInitialized is used because this function can only be
                // called once for this application or else you will corrupt the logical
                // tree when looking up RegisterName...
                return;
            }
            PathBrush = (SolidColorBrush)TryFindResource("PathColor");

            int nameCount = 0;
            flareBrush = FindResource("FlareWhite") as RadialGradientBrush;
            List<Ellipse> spawnList = new List<Ellipse>();
            List<PathGeometry> flattenList = new List<PathGeometry>();
            List<MatrixTransform> ellipseTransforms = new List<MatrixTransform>();
            List<MatrixAnimationUsingPath> MoversAnimated = new List<MatrixAnimationUsingPath>();
            List<DoubleAnimationUsingKeyFrames> ellipseOpacAnims = new List<DoubleAnimationUsingKeyFrames>();
            List<Path> TEMPLIST = new List<Path>();
            // The seed comes from today's date, so the random layout and timings repeat within one
            // day.
            Random rnd = new Random((int)DateTime.Today.Ticks);
            RadialGradientBrush randomColor = new RadialGradientBrush(Colors.White, Colors.Black); //Random soup of a gradient brush 


            //Finds all the paths that are children of the canvases to create a stream of ellipses that follow paths
            foreach (Canvas cavi in ControlsHelper.FindAllChildren<Canvas>(BGGrid))
            {
                //Gets the paths
                TEMPLIST.AddRange(ControlsHelper.FindAllChildren<Path>(cavi));
                //Then we assign their opacity to be based on their length
                foreach (Path q in TEMPLIST)
                {
                    q.StrokeThickness = 1;
                    // Opacity grows with length: a 1000-unit path gives 1000/2500 + 0.3 = 0.7, and
                    // paths longer than 1750 units exceed 1 and are clamped.
                    q.Opacity = (LengthOfPathGeometry(q, 1000.0) / (1000 * 2.5)) + 0.3;
                    PathList.Add(q);

                    // Every canvas also gets an ellipse shape to be animated on the path
                    Ellipse spawnedEllipse = new Ellipse();
                    spawnedEllipse.Fill = flareBrush;
                    // The huge negative margin keeps the ellipse's layout slot from clipping or
                    // offsetting it; its position comes only from the matrix transform.
                    spawnedEllipse.Margin = new Thickness(-1000000);
                    spawnedEllipse.Name = "Ee_" + nameCount++;
                    cavi.Children.Add(spawnedEllipse);
                    spawnedEllipse.Width = 25; //This sets the overall size of the streams
                    spawnedEllipse.Height = 25;
                    spawnedEllipse.Opacity = 0.0;

                    // 50 percent chance the ellipses don't show
                    if (rnd.NextDouble() > 0.50)
                    {
                        spawnedEllipse.Visibility = Visibility.Collapsed;
                    }

                    spawnList.Add(spawnedEllipse);
                }
                TEMPLIST.RemoveRange(0, TEMPLIST.Count); //Clears it for the next canvas
            }

            pathStoryboard = new Storyboard();
            opacityStoryboard = new Storyboard();

            // spawnList, PathList and every list below share the same index x, so the order of the
            // adds must stay the same.
            for (int x = 0; x < PathList.Count; x++)
            {
                // cache data
                flattenList.Add(PathList[x].Data.GetFlattenedPathGeometry());
                flattenList[x].Freeze();

                // color changing of the path
                // note: this can be disabled if you don't want to ever change the color of the paths
                ColorChange = new ColorAnimation();
                ColorChange.Duration = new Duration(TimeSpan.FromSeconds(1));

                // Setting transform for ellipses on paths
                ellipseTransforms.Add(new MatrixTransform());
                spawnList[x].RenderTransform = ellipseTransforms[x];

                // Setting Transformations for the ellipses

                // Clear name scope for nameing convention
                string name = spawnList[x].Name + "_E";
                // This is only to ensure the name is unique to not corrupt when adding the new ellipses
                if (FindName(name) != null)
                {
                    UnregisterName(name);
                }
                RegisterName(name, ellipseTransforms[x]);

                MoversAnimated.Add(new MatrixAnimationUsingPath());
                MoversAnimated[x].PathGeometry = flattenList[x];
                // Each flare starts within 0 to 4 s and loops every 2 to 5 s.
                MoversAnimated[x].BeginTime = TimeSpan.FromSeconds(rnd.NextDouble() * 4);
                MoversAnimated[x].Duration = TimeSpan.FromSeconds((rnd.NextDouble() * 3) + 2);
                MoversAnimated[x].RepeatBehavior = RepeatBehavior.Forever;
                MoversAnimated[x].DoesRotateWithTangent = false;

                // The target is set by name so Begin(this) can resolve the transform through this
                // control's name scope.
                Storyboard.SetTargetName(MoversAnimated[x], spawnList[x].Name + "_E");
                Storyboard.SetTargetProperty(MoversAnimated[x],
                    new PropertyPath(MatrixTransform.MatrixProperty
                    //things could go bad if you did spawnList[x] due to the ellipses not being in original xaml, there is even a possible performance hit though...
                    ));


                //Ellipse opacity 
                ellipseOpacAnims.Add(new DoubleAnimationUsingKeyFrames());
                // The fade uses the same duration and start as the move, so each flare is
                // invisible at both ends of its path, with a peak of at most 0.2.
                ellipseOpacAnims[x].Duration = MoversAnimated[x].Duration;
                ellipseOpacAnims[x].BeginTime = MoversAnimated[x].BeginTime;
                double randomOpacity = rnd.NextDouble() * 0.2;
                ellipseOpacAnims[x].KeyFrames.Add(
                       new EasingDoubleKeyFrame(0.0, KeyTime.FromPercent(0.0))); //Starting opacity
                ellipseOpacAnims[x].KeyFrames.Add(
                    new EasingDoubleKeyFrame(randomOpacity, KeyTime.FromPercent(0.25))); //Quarter opacity
                ellipseOpacAnims[x].KeyFrames.Add(
                    new EasingDoubleKeyFrame(randomOpacity, KeyTime.FromPercent(0.75)));
                ellipseOpacAnims[x].KeyFrames.Add(
                    new EasingDoubleKeyFrame(0.0, KeyTime.FromPercent(1.0))); //Ending Opacity for fade out

                ellipseOpacAnims[x].RepeatBehavior = RepeatBehavior.Forever;

                Storyboard.SetTarget(ellipseOpacAnims[x], spawnList[x]);
                Storyboard.SetTargetProperty(ellipseOpacAnims[x], new PropertyPath(Ellipse.OpacityProperty));

                //Add movement and opacity animations to the storyboards
                pathStoryboard.Children.Add(MoversAnimated[x]);
                opacityStoryboard.Children.Add(ellipseOpacAnims[x]);

            }

            _AreAnimationsInitialized = true;
        }

        /// <summary>
        /// Opacity is started before movement; both use this control as the name-scope owner.
        /// </summary>
        public void StartBackgroundAnimations()
        {
            if (!_AreAnimationsInitialized)
            {
                InitializeBackgroundAnimations();
            }
            opacityStoryboard.Begin(this, true);
            pathStoryboard.Begin(this, true);

        }

        /// <summary>
        /// Throws if called before the animations are built, because the storyboards are still
        /// null.
        /// </summary>
        public void StopBackgroundAnimations()
        {
            pathStoryboard.Stop(this);
            opacityStoryboard.Stop(this);
        }

        /// <summary>
        /// Throws if no animations were built, since ColorChange or PathBrush would be null.
        /// </summary>
        public void ChangeColors(SolidColorBrush toBrush)
        {
            ColorChange.To = toBrush.Color;
            PathBrush.BeginAnimation(SolidColorBrush.ColorProperty, ColorChange);
        }

        /// <summary>
        /// Adds up the chord lengths between evenly spaced points: with steps=1000 that is about
        /// 1000 segments, and the final segment reaches fraction 1 even when floating-point drift
        /// cuts the loop short.
        /// </summary>
        public double LengthOfPathGeometry(Path path, double steps)
        {
            // Stepwise Cumulative Length Calculation of Path Geometry
            // Number of steps controls precission of the calculation

            double length = 0;

            PathGeometry pathRaw = path.Data.GetFlattenedPathGeometry();
            Point currPoint, prevPoint;
            Point TANGENT;


            pathRaw.GetPointAtFractionLength(0, out prevPoint, out TANGENT);

            for (double dist = 1 / steps; dist < 1; dist += 1 / steps)
            {
                pathRaw.GetPointAtFractionLength(dist, out currPoint, out TANGENT);
                length += Distance(prevPoint, currPoint);
                prevPoint = currPoint;
            }

            pathRaw.GetPointAtFractionLength(1, out currPoint, out TANGENT);
            length += Distance(prevPoint, currPoint);
            return length;
        }

        public static double Distance(Point p0, Point p1)
        {
            // returns distance between two WPF points using the pythagorean theorem
            return (Math.Sqrt(Math.Pow(p1.X - p0.X, 2) + Math.Pow(p1.Y - p0.Y, 2)));

        }
    }

}
