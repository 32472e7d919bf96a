/*
 * Builds and runs a decorative backdrop animation. For every Path found in the Canvas children of
 * BGGrid, a 25-pixel ellipse filled with the FlareWhite brush is added to the same canvas. Each
 * ellipse moves along its path's flattened geometry while its opacity fades in and out.
 * InitializeBackgroundAnimations does this setup once and fills two storyboards,
 * StartBackgroundAnimations runs the setup if needed and begins both, and StopBackgroundAnimations
 * halts them. ChangeColors animates the PathColor resource brush, and LengthOfPathGeometry sets
 * each path's base opacity from its measured length.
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
using Components.UI.Controls;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Interaction logic for AnimBackdropVerdi.xaml
    /// </summary>
    public partial class AnimBackdropVerdi : UserControl 
    {

        /// <summary>
        /// Every path that gets a flare; index i here matches index i of the ellipse, geometry,
        /// transform and animation lists built in InitializeBackgroundAnimations.
        /// </summary>
        private List<Path> PathList = new List<Path>();
        private RadialGradientBrush flareBrush = null;
        private int goneThru = 0;
        /// <summary>
        /// Holds the one-second ColorAnimation last created in the setup loop; ChangeColors reuses
        /// it, so it is only set once initialization has run over at least one path.
        /// </summary>
        private ColorAnimation ColorChange;
        private SolidColorBrush PathBrush;

        public AnimBackdropVerdi()
        {
            InitializeComponent();
        }

        private void mouseTime_Tick(object sender, EventArgs e)
        {
            Point MousePosition = Mouse.GetPosition(this);
         }

        private void AnimTime_Tick(object sender, EventArgs e)
        {
            goneThru += 1;
        }

        private bool _AreAnimationsInitialized = false;
        private Storyboard pathStoryboard;
        private Storyboard opacityStoryboard;

        /// <summary>
        /// Guarded by _AreAnimationsInitialized, so later calls return without adding more ellipses
        /// or rebuilding the storyboards.
        /// </summary>
        public void InitializeBackgroundAnimations()
        {
            if (_AreAnimationsInitialized)
                return;

            // The same PathColor resource brush that ChangeColors later animates.
            PathBrush = (SolidColorBrush)(this.TryFindResource("PathColor"));

            int p = 0;
            flareBrush = FindResource("FlareWhite") as RadialGradientBrush;

            List<Ellipse> EList = new List<Ellipse>();
            List<PathGeometry> FPaths = new List<PathGeometry>();
            List<MatrixTransform> MTransforms = new List<MatrixTransform>();
            List<MatrixAnimationUsingPath> MPathAni = new List<MatrixAnimationUsingPath>();
            List<DoubleAnimationUsingKeyFrames> DAUKFs = new List<DoubleAnimationUsingKeyFrames>();

            List<Path> PathList1 = new List<Path>();

            // Seeded from today's date, so the random start times, durations and hidden flares
            // repeat for setups run on the same day.
            Random genRandom = new Random((int)DateTime.Today.Ticks);

            RadialGradientBrush premadeFlare = new RadialGradientBrush(System.Windows.Media.Colors.White, System.Windows.Media.Colors.Black);

            var Children = ControlsHelper.FindAllChildren<Canvas>(this.BGGrid);
            foreach (Canvas can in Children)
            {
                // PathList1 only holds the current canvas's paths because it is emptied after each
                // canvas, and each path's ellipse is added to that same canvas.
                PathList1.AddRange(ControlsHelper.FindAllChildren<Path>(can));
                foreach (Path P in PathList1)
                {
                    P.StrokeThickness = 1;

                    // Longer paths draw stronger lines: a 500-unit path gets 500 / 2500 + 0.3 =
                    // 0.5, and paths of 1750 units or more reach 1.0.
                    P.Opacity = LengthOfPathGeometry(P, 1000) / 2500 + .3;

                    PathList.Add(P);
                    Ellipse el = new Ellipse();
                    el.Fill = flareBrush;
                    el.Margin = new Thickness(-1000000);
                    // Names Ee_0, Ee_1 and so on are unique and form the base of the registered
                    // transform names.
                    el.Name = "Ee_" + (p++);
                    can.Children.Add(el);
                    el.Width = 25;
                    el.Height = 25;
                    el.Opacity = 0;
                    // About half the flares are hidden, though they are still animated.
                    if (genRandom.NextDouble() > 0.5)
                    {
                        el.Visibility = Visibility.Hidden;
                    }
                    EList.Add(el);

                }
                PathList1.RemoveRange(0, PathList1.Count);
            }

            pathStoryboard = new Storyboard();
            opacityStoryboard = new Storyboard();
            for (int i = 0; i < PathList.Count; i++)
            {
                FPaths.Add(PathList[i].Data.GetFlattenedPathGeometry());
                FPaths[i].Freeze();

                ColorChange = new ColorAnimation();
                ColorChange.Duration = new Duration(TimeSpan.FromSeconds(1));

                MTransforms.Add(new MatrixTransform());
                EList[i].RenderTransform = MTransforms[i];

                string ANGID = EList[i].Name + "_E";

                // Unregistering first avoids the error RegisterName raises for a name already in
                // this scope.
                if (this.FindName(ANGID) != null)
                    this.UnregisterName(ANGID);
                
                // The path animation finds this transform by name, and the name resolves in this
                // control's scope because the storyboard is begun with this as its container.
                this.RegisterName(ANGID, MTransforms[i]);

                MPathAni.Add(new MatrixAnimationUsingPath());
                MPathAni[i].PathGeometry = FPaths[i];
                // Each flare starts 0 to 4 seconds late and one pass takes 2 to 5 seconds, so the
                // flares move out of step.
                MPathAni[i].BeginTime = TimeSpan.FromSeconds(genRandom.NextDouble() * 4);
                MPathAni[i].Duration = System.TimeSpan.FromSeconds(genRandom.NextDouble() * 3 + 2);
                MPathAni[i].RepeatBehavior = RepeatBehavior.Forever;
                MPathAni[i].DoesRotateWithTangent = false;
                Storyboard.SetTargetName(MPathAni[i], EList[i].Name + "_E");
                Storyboard.SetTargetProperty(MPathAni[i], new PropertyPath(MatrixTransform.MatrixProperty));

                DAUKFs.Add(new DoubleAnimationUsingKeyFrames());
                // Sharing duration and begin time keeps each fade cycle aligned with one trip
                // along the path.
                DAUKFs[i].Duration = MPathAni[i].Duration;
                DAUKFs[i].BeginTime = MPathAni[i].BeginTime;

                // Peak opacity stays below 0.2; on a 4-second pass the flare fades in over the
                // first second, holds until second 3, then fades out.
                double fO = genRandom.NextDouble() * 0.2;

                DAUKFs[i].KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromPercent(0)));
                DAUKFs[i].KeyFrames.Add(new EasingDoubleKeyFrame(fO, KeyTime.FromPercent(.25)));
                DAUKFs[i].KeyFrames.Add(new EasingDoubleKeyFrame(fO, KeyTime.FromPercent(.75)));
                DAUKFs[i].KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromPercent(1)));

                DAUKFs[i].RepeatBehavior = RepeatBehavior.Forever;
                Storyboard.SetTarget(DAUKFs[i], EList[i]);
                Storyboard.SetTargetProperty(DAUKFs[i], new PropertyPath("Opacity"));

                pathStoryboard.Children.Add(MPathAni[i]);
                opacityStoryboard.Children.Add(DAUKFs[i]);
            }

            _AreAnimationsInitialized = true;
        }

        public void StartBackgroundAnimations()
        {
            if (_AreAnimationsInitialized == false)
                InitializeBackgroundAnimations();

                // Passing true makes the storyboards controllable, which the Stop(this) calls in
                // StopBackgroundAnimations rely on.
                opacityStoryboard.Begin(this, true);
                pathStoryboard.Begin(this, true);
        }

        public void StopBackgroundAnimations()
        {
            // Expects the storyboards created by InitializeBackgroundAnimations.
            pathStoryboard.Stop(this);
            opacityStoryboard.Stop(this);
        }

        public void ChangeColors(SolidColorBrush toBrush)
        {
            
            // With no From value, the brush animates from its current color to the new one over
            // one second.
            ColorChange.To = toBrush.Color;
            PathBrush.BeginAnimation(SolidColorBrush.ColorProperty, ColorChange);
        }

        /// <summary>
        /// Approximates length by sampling the flattened geometry at fractions 0, 1/steps, 2/steps
        /// and so on, then 1, and adding the straight-line distances between neighbouring samples;
        /// more steps follow curves more closely.
        /// </summary>
        public double LengthOfPathGeometry(Path path, double steps)
        {
            PathGeometry flattenedPathGeometry = path.Data.GetFlattenedPathGeometry();
            Point prevPoint, Po, tO;
            double totalLength = 0;

            flattenedPathGeometry.GetPointAtFractionLength(0, out prevPoint, out tO);

            for (double i = 1 / steps; i < 1; i += 1 / steps)
            {
                flattenedPathGeometry.GetPointAtFractionLength(i, out Po, out tO);
                totalLength += Distance(prevPoint, Po);
                prevPoint = Po;
            }
            flattenedPathGeometry.GetPointAtFractionLength(1, out Po, out tO);
            totalLength += Distance(prevPoint, Po);

            return totalLength;
        }

        public static double Distance(Point p0, Point p1)
        {
            // Euclidean distance, so (0,0) to (3,4) gives 5.
            return Math.Sqrt(((p1.X - p0.X) * (p1.X - p0.X)) + ((p1.Y - p0.Y) * (p1.Y - p0.Y)));
        }

    }
}
