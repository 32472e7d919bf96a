/*
 * Shows a set of images as flat rounded-square jewels arranged on a 3D ring in a WPF viewport, and
 * turns the ring so a chosen jewel takes the place jewel 0 has at angle 0. SetNewJewels builds the
 * meshes and starts, once, a background thread that every 8 ms eases the current ring angle a
 * thirtieth of the way toward the target angle. Clicks and the Select, Change, Increment and
 * Decrement methods set that target. Each step is drawn by AnimateRing on the UI thread through
 * the dispatcher. The thread raises JewelUnselected once the ring is well away from its target,
 * JewelSelected when it nears it and JewelExecuted when it snaps onto it, while the mouse handlers
 * add and remove a hover material on each jewel.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace XD300_Launcher
{
    public partial class DecoderRing : UserControl
    {
        #region Constants

        /// <summary>
        /// These limits are compared against the per-tick step, which is the remaining angle
        /// divided by 30. In terms of remaining distance, the ring counts as away from its target
        /// above 6 × SELECTED_ANGLE ≈ 0.269 rad, keeps moving above 30 × HALT_ANGLE ≈ 0.00094 rad,
        /// and snaps onto the target between that and 30 × NULL_ANGLE ≈ 0.00019 rad.
        /// </summary>
        public const double SELECTED_ANGLE = 0.04487989505128276;
        public const double HALT_ANGLE = 0.00003141592653589793;
        public const double NULL_ANGLE = 0.000006283185307179587;

        #endregion

        #region Resources

        private int m_Transforms = 0;
        /// <summary>
        /// Parallel per-jewel arrays, each of length m_numJewels after SetNewJewels; index i in
        /// every array refers to the same jewel, and m_Visuals[i] is what the hit tests compare
        /// against.
        /// </summary>
        private Model3DGroup[] m_Groups;
        private ModelVisual3D[] m_Visuals;
        private BitmapImage[] m_Bitmaps;
        /// <summary>
        /// Set from Application.Exit; the animation thread's loop ends once it is true.
        /// </summary>
        private bool m_IsClosing = false;

        /// <summary>
        /// Both angles are kept in (-π, π] by SimplifyAngle; at ring angle -i/n·2π jewel i of n
        /// sits where jewel 0 sits at angle 0, e.g. jewel 2 of 6 at -2.094 rad.
        /// </summary>
        private double m_CurrentAngle;  // In Radians!
        private double m_TargetAngle;   // In Radians!

        /// <summary>
        /// -1 means none. Target is where the ring is heading, Selected is set once the ring is
        /// near the target, and Unselected holds the previously selected jewel while the ring is
        /// far from it; the animation thread resets each to -1 in turn.
        /// </summary>
        private int m_TargetJewel = -1;
        private int m_SelectedJewel = -1;
        private int m_UnselectedJewel = -1;
        int m_numJewels = 0;
        private Transform3DGroup[] m_TransformGroup;
        private TranslateTransform3D[] m_TranslateTransform3d;

        /// <summary>
        /// Set by FinishAnimating so the next moving tick jumps straight to the target;
        /// m_AnimThreadStarted keeps SetNewJewels from starting a second animation thread.
        /// </summary>
        private bool m_FinishAnimating = false;
        private bool m_AnimThreadStarted = false;

        /// <summary>
        /// Earliest time the animation thread may run its next tick; only that thread writes it.
        /// </summary>
        private DateTime m_NextUpdate = DateTime.MinValue;
        #endregion

        #region Delegates

        /// <summary>
        /// Selection events and the arrival JewelExecuted are raised on the animation thread, while
        /// a click's JewelExecuted comes from the mouse handler, so subscribers touching UI must
        /// marshal to the dispatcher.
        /// </summary>
        public event EventHandler<JewelEventArgs> JewelSelected;
        public event EventHandler<JewelEventArgs> JewelUnselected;
        public event EventHandler<JewelEventArgs> JewelExecuted;

        #endregion

        #region Methods

        public DecoderRing()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting this does not move the ring, and the animation thread can overwrite it on its
        /// next selection change.
        /// </summary>
        public int SelectedJewel
        {
            get { return m_SelectedJewel; }
            set { m_SelectedJewel = value; }
        }

        /// <summary>
        /// Same as ChangeJewelTarget but ignores an index at or above the jewel count; with 4
        /// jewels, index 1 gives -π/2, which SimplifyAngle leaves unchanged.
        /// </summary>
        public void SelectJewel(int index)
        {
            if(index < m_Groups.Length)
            {
                m_TargetJewel = index;
                m_TargetAngle = SimplifyAngle((double)index / m_Visuals.Length * Math.PI * 2 * -1);
            }
        }

        /// <summary>
        /// Fills m_Groups and m_Visuals, which must already be sized to bimages.Length, with one
        /// model per bitmap.
        /// </summary>
        private void CreateJewelModels(Point3D p0, double z, BitmapImage[] bimages)
        {
            int numflats = bimages.Length;

            for (int jewelCount = 0; jewelCount < numflats; jewelCount++)
            {
                MeshGeometry3D distinctUnitMeshGeometry3d = new MeshGeometry3D();
                Point3D[] flat0Punts = new Point3D[12];
                for (int vertexCount = 0; vertexCount < 12; vertexCount++)
                {
                    double px = 0;
                    double py = 0;

                    // The vertices run around the outline of a 5 × 5 square whose corners are each
                    // cut by two short edges: vertex 0 is (0, 0.7), 1 is (0.2, 0.2), 2 is (0.7,
                    // 0), and so on to 11 at (0, 4.3).
                    if ((vertexCount == 0) || (vertexCount == 11)) //[0],[11]
                        px = p0.X + 0.0;
                    if ((vertexCount == 1) || (vertexCount == 10))//[1],[10]
                        px = p0.X + 0.2;
                    if ((vertexCount == 2) || (vertexCount == 9))//[2],[9]
                        px = p0.X + 0.7;
                    if ((vertexCount == 3) || (vertexCount == 8))//[3],[8]
                        px = p0.X + 4.3;
                    if ((vertexCount == 4) || (vertexCount == 7))//[4],[7]
                        px = p0.X + 4.8;
                    if ((vertexCount == 5) || (vertexCount == 6))//[5],[6]
                        px = p0.X + 5;
                    if ((vertexCount == 2) || (vertexCount == 3))//[2],[3]
                        py = p0.Y + 0.0;
                    if ((vertexCount == 1) || (vertexCount == 4))//[1],[4]
                        py = p0.Y + 0.2;
                    if ((vertexCount == 0) || (vertexCount == 5))//[0],[5]
                        py = p0.Y + 0.7;
                    if ((vertexCount == 11) || (vertexCount == 6))//[11],[6]
                        py = p0.Y + 4.3;
                    if ((vertexCount == 10) || (vertexCount == 7))//[10],[7]
                        py = p0.Y + 4.8;
                    if ((vertexCount == 9) || (vertexCount == 8))//[9],[8]
                        py = p0.Y + 5.0;

                    // no thickness in the Z axis
                    flat0Punts[vertexCount] = new Point3D(px, py, z);

                    distinctUnitMeshGeometry3d.Positions.Add(flat0Punts[vertexCount]);
                }

                // Ten triangles cover the outline, each wound counter-clockwise as seen from +Z,
                // which WPF treats as the front face; the camera looks from the +Z side.
                distinctUnitMeshGeometry3d.TriangleIndices.Add(1);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(2);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(9);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(0);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(1);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(9);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(0);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(9);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(10);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(0);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(10);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(11);

                distinctUnitMeshGeometry3d.TriangleIndices.Add(2);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(3);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(8);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(2);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(8);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(9);

                distinctUnitMeshGeometry3d.TriangleIndices.Add(8);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(3);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(4);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(8);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(4);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(5);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(7);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(8);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(5);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(6);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(7);
                distinctUnitMeshGeometry3d.TriangleIndices.Add(5);


                Vector3D normalVector3d = new Vector3D(1, 1, 1);
                for (int vectorCount = 0; vectorCount < 20; vectorCount++)
                {
                    distinctUnitMeshGeometry3d.Normals.Add(normalVector3d);
                }


                // Texture coordinates follow the vertex order with v mirrored (v = 5 − y), because
                // texture v grows downward while model Y grows upward; vertex 0 at (0, 0.7) maps
                // to (0, 4.3).
                distinctUnitMeshGeometry3d.TextureCoordinates.Add(new Point(0.0, 4.3));
                distinctUnitMeshGeometry3d.TextureCoordinates.Add(new Point(0.2, 4.8));
                distinctUnitMeshGeometry3d.TextureCoordinates.Add(new Point(0.7, 5.0));
                distinctUnitMeshGeometry3d.TextureCoordinates.Add(new Point(4.3, 5.0));
                distinctUnitMeshGeometry3d.TextureCoordinates.Add(new Point(4.8, 4.8));
                distinctUnitMeshGeometry3d.TextureCoordinates.Add(new Point(5.0, 4.3));
                distinctUnitMeshGeometry3d.TextureCoordinates.Add(new Point(5.0, 0.7));
                distinctUnitMeshGeometry3d.TextureCoordinates.Add(new Point(4.8, 0.2));
                distinctUnitMeshGeometry3d.TextureCoordinates.Add(new Point(4.3, 0.0));
                distinctUnitMeshGeometry3d.TextureCoordinates.Add(new Point(0.7, 0.0));
                distinctUnitMeshGeometry3d.TextureCoordinates.Add(new Point(0.2, 0.2));
                distinctUnitMeshGeometry3d.TextureCoordinates.Add(new Point(0.0, 0.7));
                ImageBrush brush = new ImageBrush();
                // A null bitmap leaves the brush with no image.
                if (bimages[jewelCount] != null) brush.ImageSource = bimages[jewelCount];
                // Material child 0 is the image and child 1 a fixed highlight; the hover handlers
                // rely on this layout and treat any child at index 2 as the hover highlight.
                MaterialGroup distinctMaterialGroup = new MaterialGroup();
                distinctMaterialGroup.Children.Add(new DiffuseMaterial(brush));
                (distinctMaterialGroup.Children[0] as DiffuseMaterial).Brush.Opacity = 1.0;
                // white specular material
                SpecularMaterial myWhiteMaterial = new SpecularMaterial();
                myWhiteMaterial.Color = Colors.White;
                myWhiteMaterial.SpecularPower = 250;
                RadialGradientBrush rgb = new RadialGradientBrush();
                rgb.Center = new Point(0.55, 0.55);
                rgb.GradientStops.Add(new GradientStop(Colors.White, 0.0));
                rgb.GradientStops.Add(new GradientStop(Colors.White, 0.5));
                rgb.GradientStops.Add(new GradientStop(Colors.Black, 1.0));
                rgb.Opacity = 0.30;
                rgb.Freeze();
                myWhiteMaterial.Brush = rgb;
                distinctMaterialGroup.Children.Add(myWhiteMaterial);

                // distinct rectangle
                GeometryModel3D distinctRectangle3d = new GeometryModel3D(distinctUnitMeshGeometry3d, distinctMaterialGroup);
                m_Groups[jewelCount] = new Model3DGroup();
                m_Groups[jewelCount].Children.Add(distinctRectangle3d);
                m_Visuals[jewelCount] = new ModelVisual3D();
                m_Visuals[jewelCount].Content = m_Groups[jewelCount];
            }
        }

        /// <summary>
        /// Needs SetNewJewels to have run first, because AnimateRing reads the jewel arrays to
        /// place the models at angle 0.
        /// </summary>
        private void DecoderRingLoaded(object sender, RoutedEventArgs e)
        {
            // During design-time mode, the window doesn't exist, so any code here causes the IDE to stop responding!
            if (DesignerProperties.GetIsInDesignMode(this)) { return; }

            // This exit hook is what ends the animation thread's loop.
            Application.Current.Exit += ApplicationExit;

            PerspectiveCamera distinctCamera3d = new PerspectiveCamera();
            distinctCamera3d.FarPlaneDistance = 100;
            distinctCamera3d.LookDirection = new Vector3D(0, -0.3, -0.9);
            distinctCamera3d.UpDirection = new Vector3D(0, 1, 0);
            distinctCamera3d.NearPlaneDistance = 0;
            // The ring centre is (-12, -5, -10) with radius 12, so jewel origins span X from -24
            // to 0 and Z from -22 to 2, all in front of this camera at Z 30.
            distinctCamera3d.Position = new Point3D(-10, 10, 30);
            distinctCamera3d.FieldOfView = 45;
            mainViewport.Camera = distinctCamera3d;
            mainViewport.ClipToBounds = false;

            AnimateRing(0.0);
        }

        private void ApplicationExit(object sender, ExitEventArgs e)
        {
            m_IsClosing = true;
        }

        /// <summary>
        /// Adds a softer third specular material to the jewel under the pointer if it lacks one,
        /// and strips index 2 from every other jewel, leaving at most one highlighted. When nothing
        /// or a non-model visual is hit, existing highlights stay.
        /// </summary>
        private void ViewportMouseOver(object sender, System.Windows.Input.MouseEventArgs e)
        {
            HitTestResult result = null;
            result = System.Windows.Media.VisualTreeHelper.HitTest(mainViewport, e.GetPosition(mainViewport));
            if (result != null)
            {
                if (result.VisualHit is ModelVisual3D)
                {
                    for (int i = 0; i < m_Groups.Length; i++)
                    {
                        GeometryModel3D model = ((GeometryModel3D)m_Groups[i].Children[0]);

                        if (m_Visuals[i] == result.VisualHit as ModelVisual3D)
                        {
                            if (((model.Material as MaterialGroup).Children).Count < 3)
                            {
                                SpecularMaterial myWhiteMaterial = new SpecularMaterial();
                                RadialGradientBrush rgb = new RadialGradientBrush();
                                rgb.Center = new Point(0.55, 0.55);
                                rgb.GradientStops.Add(new GradientStop(Colors.White, 0.0));
                                rgb.GradientStops.Add(new GradientStop(Colors.White, 0.5));
                                rgb.GradientStops.Add(new GradientStop(Colors.Black, 1.0));
                                myWhiteMaterial.SpecularPower = 64;
                                rgb.Opacity = 0.15;
                                rgb.Freeze();
                                myWhiteMaterial.Brush = rgb;
                                (model.Material as MaterialGroup).Children.Add(myWhiteMaterial);
                            }
                        }
                        else if ((model.Material as MaterialGroup).Children.Count >= 3)
                        {
                            (model.Material as MaterialGroup).Children.RemoveAt(2);
                        }
                    }
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Removes the hover material from every jewel, clearing any highlight.
        /// </summary>
        private void DecoderRingMouseOver(object sender, System.Windows.Input.MouseEventArgs e)
        {
            for (int i = 0; i < m_Groups.Length; i++)
            {
                GeometryModel3D model = ((GeometryModel3D)m_Groups[i].Children[0]);
                if ((model.Material as MaterialGroup).Children.Count >= 3)
                {
                    (model.Material as MaterialGroup).Children.RemoveAt(2);
                }
            }
        }

        /// <summary>
        /// A click on the jewel already targeted raises JewelExecuted, while any other jewel
        /// becomes the new target. With target 2, clicking 2 executes and clicking 3 starts the
        /// ring turning; clicks off the jewels do nothing.
        /// </summary>
        private void ViewportMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            int newTarget = -1;
            HitTestResult result = null;
            result = System.Windows.Media.VisualTreeHelper.HitTest(mainViewport, e.GetPosition(mainViewport));
            if (result != null)
            {
                if (result.VisualHit is ModelVisual3D)
                {
                    for (int i = 0; i < m_Groups.Length; i++)
                    {
                        if (m_Visuals[i] == result.VisualHit as ModelVisual3D)
                        {
                            newTarget = i;
                        }
                    }
                }
            }

            if (newTarget >= 0)
            {
                //Is this the target already? Then EXEC!
                if (m_TargetJewel == newTarget)
                {
                    if (JewelExecuted != null)
                    {
                        JewelEventArgs jea = new JewelEventArgs(m_SelectedJewel, m_TargetJewel, m_UnselectedJewel);
                        JewelExecuted(this, jea);
                        return;
                    }
                }
                else
                    ChangeJewelTarget(newTarget);
            }
        }

        /// <summary>
        /// No range check here; the angle is -target/n·2π folded by SimplifyAngle, so target 3 of 4
        /// gives -4.712, folded to +1.571.
        /// </summary>
        public void ChangeJewelTarget(int target)
        {
            m_TargetJewel = target;
            m_TargetAngle = SimplifyAngle((double)target / m_Visuals.Length * Math.PI * 2 * -1);
        }

        /// <summary>
        /// Wraps past the last jewel back to 0; with 5 jewels, target 4 becomes 0.
        /// </summary>
        public void IncrementJewelTarget()
        {
            m_TargetJewel++;
            if (m_TargetJewel >= m_numJewels)
            {
                m_TargetJewel = 0;
            }
            m_TargetAngle = SimplifyAngle((double)m_TargetJewel / m_Visuals.Length * Math.PI * 2 * -1);
        }

        /// <summary>
        /// Wraps below 0 to the last jewel; with 5 jewels, target 0 becomes 4.
        /// </summary>
        public void DecrementJewelTarget()
        {
            m_TargetJewel--;
            if (m_TargetJewel < 0)
            {
                m_TargetJewel = m_numJewels - 1;
            }
            m_TargetAngle = SimplifyAngle((double)m_TargetJewel / m_Visuals.Length * Math.PI * 2 * -1);
        }

        /// <summary>
        /// Folds any angle into (-π, π]. Negatives are raised by 2π until non-negative, then
        /// reduced by 2π until at most 2π, and the result is that value or that value minus 2π,
        /// whichever is nearer zero, with exactly π kept as +π. For -π/2: raised to 4.712, minus 2π
        /// gives -1.571, which is nearer zero and returned; 2π returns 0. Folding a difference of
        /// angles this way gives the shorter direction to turn.
        /// </summary>
        private double SimplifyAngle(double angle)
        {
            double offset = 0;
            while (angle < 0)
            {
                angle += Math.PI * 2;
            }

            double minusAngle = angle;
            double plusAngle = angle;

            for (; (minusAngle - (Math.PI * 2)) > 0; minusAngle -= Math.PI * 2) { }
            plusAngle = minusAngle - Math.PI * 2;

            if (Math.Abs(plusAngle) < minusAngle)
                offset = plusAngle;
            else
                offset = minusAngle;

            return offset;
        }

        /// <summary>
        /// Places jewel l of n at angle start_angle plus a fixed offset plus 2π·l/n on a radius-12
        /// circle in the X–Z plane around (-12, -5, -10), and records the folded start angle as the
        /// current angle. Dispatcher.Invoke runs synchronously on the UI thread, which owns the
        /// models, so the animation thread waits here until the frame is set.
        /// </summary>
        private void AnimateRing(double start_angle)
        {
            double xoffset = -12;
            double yoffset = -5;
            double zoffset = -10;

            m_CurrentAngle = SimplifyAngle(start_angle);


            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, (Action)(() =>
                {
                    for (int i = m_Groups.Length, l = 0; l < i; l++)
                    {
                        Double angle = start_angle + 1.5393804002589986 + (2 * Math.PI * ((double)l / i));

                        GeometryModel3D model = (GeometryModel3D)m_Groups[l].Children[0];

                        int r = 12;

                        // Each jewel's translate and group are created once and reused, so later
                        // frames only change offsets; SetNewJewels clears them when jewels are
                        // replaced.
                        if (m_TranslateTransform3d[l] == null)
                        { m_TranslateTransform3d[l] = new TranslateTransform3D(); }
                        m_TranslateTransform3d[l].OffsetX = r * Math.Cos(angle) + xoffset;
                        m_TranslateTransform3d[l].OffsetY = 0 + yoffset;
                        m_TranslateTransform3d[l].OffsetZ = r * Math.Sin(angle) + zoffset;

                        if (m_TransformGroup[l] == null)
                        { m_TransformGroup[l] = new Transform3DGroup(); }
                        if (m_TransformGroup[l].Children.Count == 0)
                        {
                            m_TransformGroup[l].Children.Add(m_TranslateTransform3d[l]);
                        }
                        // A model gets its transform group the first time its transform is not
                        // already a Transform3DGroup.
                        if (model.Transform.GetType() != typeof(System.Windows.Media.Media3D.Transform3DGroup))
                        {
                            model.Transform = m_TransformGroup[l];
                        }

                        m_Transforms++;
                    }
                }));
        }

        /// <summary>
        /// The flag only matters while the ring is still moving. The next moving tick jumps exactly
        /// onto the target, so the tick after it sees zero distance and JewelExecuted is not raised
        /// for that arrival.
        /// </summary>
        public void FinishAnimating()
        {
            if (m_CurrentAngle != m_TargetAngle)
            {
                m_FinishAnimating = true;
            }
        }

        /// <summary>
        /// Cancels a FinishAnimating request that no tick has acted on yet.
        /// </summary>
        public void ResumeAnimating()
        {
            m_FinishAnimating = false;
        }

        /// <summary>
        /// Detaches the old visuals, rebuilds every per-jewel array at the new count, freezes each
        /// image and builds fresh models, then aims the ring at jewel 0 (angle 0), so the ring
        /// turns back from wherever it was.
        /// </summary>
        public void SetNewJewels(BitmapImage[] images)
        {
            for (int i = 0; i < m_numJewels; i++)
            {
                mainViewport.Children.Remove(m_Visuals[i]);

                m_Bitmaps[i] = null;
                m_Visuals[i] = null;
                m_Groups[i] = null;
                m_TransformGroup[i] = null;
                m_TranslateTransform3d[i] = null;
            }

            m_numJewels = images.Length;

            m_Bitmaps = new BitmapImage[m_numJewels];
            m_Visuals = new ModelVisual3D[m_numJewels];
            m_Groups = new Model3DGroup[m_numJewels];
            m_TransformGroup = new Transform3DGroup[m_numJewels];
            m_TranslateTransform3d = new TranslateTransform3D[m_numJewels];

            // All jewels are built at the same point; AnimateRing's translations spread them
            // around the ring.
            Point3D test = new Point3D(0, 0, 2.0);
            for (int i = 0; i < m_numJewels; i++)
            {
                m_Bitmaps[i] = images[i];
                m_Bitmaps[i].Freeze();
            }
            CreateJewelModels(test, 2.0f, m_Bitmaps);

            for (int i = 0; i < m_numJewels; i++)
            {
                mainViewport.Children.Add(m_Visuals[i]);
            }

            if (images.Length > 0)
            {
                m_TargetJewel = 0;
            }
            m_TargetJewel = 0;
            m_TargetAngle = 0;
            // Only the first call starts the animation thread, which runs until the application
            // exits.
            if (m_AnimThreadStarted)
            {
                return;
            }
            m_AnimThreadStarted = true;
            // Each tick first waits until m_NextUpdate, about 8 ms after the last tick, and idles
            // in 100 ms sleeps while the control is hidden.
            Thread animThread = new Thread(delegate ()
            {
                while (!m_IsClosing)
                {
                    if (!IsVisible)
                    {
                        Thread.Sleep(100);
                        continue;
                    }

                    while (DateTime.Now < m_NextUpdate)
                    {
                        Thread.Sleep(1);

                        // In case of time warp for clock sync, sanity test the time is too far in the future and correct.
                        if (DateTime.Now.AddSeconds(1.0) < m_NextUpdate)
                        {
                            m_NextUpdate = DateTime.Now;
                        }
                    }

                    m_NextUpdate = DateTime.Now.AddMilliseconds(8);

                    // Folding the difference makes the ring turn the short way, and moving a
                    // thirtieth of what remains each tick eases it out: from π/2 away the first
                    // step is 0.052 rad, the next 1/30 of the 1.518 left, and so on.
                    double set_angle = SimplifyAngle(m_TargetAngle - m_CurrentAngle);

                    set_angle /= 30;

                    // Far from the target, the current selection moves into m_UnselectedJewel and
                    // JewelUnselected is raised, the -1 check making this happen once per move;
                    // near it, the target becomes selected and JewelSelected is raised once. On
                    // the first SetNewJewels call the distance is 0 and the selection -1, so jewel
                    // 0 is selected on the first tick.
                    if ((Math.Abs(set_angle)) > SELECTED_ANGLE / 5) // If one fifth of the way there
                    {
                        if (m_UnselectedJewel == -1)
                        {
                            m_UnselectedJewel = m_SelectedJewel;
                            m_SelectedJewel = -1;
                            if (JewelUnselected != null)
                            {
                                JewelEventArgs jea = new JewelEventArgs(m_SelectedJewel, m_TargetJewel, m_UnselectedJewel);
                                JewelUnselected(this, jea);
                            }
                        }
                    }
                    else
                    {
                        if (m_SelectedJewel != m_TargetJewel)
                        {
                            m_SelectedJewel = m_TargetJewel;
                            m_UnselectedJewel = -1;
                            JewelEventArgs jea = new JewelEventArgs(m_SelectedJewel, m_TargetJewel, m_UnselectedJewel);
                            if (JewelSelected != null)
                            {
                                JewelSelected(this, jea);
                            }
                        }
                    }

                    // Above HALT_ANGLE per tick the ring keeps moving, or jumps if FinishAnimating
                    // asked; between NULL_ANGLE and HALT_ANGLE it snaps onto the target and raises
                    // JewelExecuted. Below NULL_ANGLE, including the zero left after a snap, the
                    // tick does nothing, so a snap raises JewelExecuted once.
                    if ((Math.Abs(set_angle)) > HALT_ANGLE)
                    {
                        var next_angle = m_CurrentAngle + set_angle;
                        if (m_FinishAnimating)
                        {
                            AnimateRing(m_TargetAngle);
                            m_FinishAnimating = false;
                        }
                        else
                        {
                            AnimateRing(next_angle);
                        }
                    }
                    else if (Math.Abs(set_angle) > NULL_ANGLE)
                    {
                        m_FinishAnimating = false;
                        m_CurrentAngle = m_TargetAngle;
                        AnimateRing(m_CurrentAngle);
                        JewelEventArgs jea = new JewelEventArgs(m_SelectedJewel, m_TargetJewel, m_UnselectedJewel);
                        if (JewelExecuted != null)
                        {
                            JewelExecuted(this, jea);
                        }
                    }
                }
            });
            animThread.Priority = ThreadPriority.Normal;
            // As a background thread it does not keep the process alive at exit.
            animThread.IsBackground = true;
            animThread.Start();
        }


        #endregion
    }
}
