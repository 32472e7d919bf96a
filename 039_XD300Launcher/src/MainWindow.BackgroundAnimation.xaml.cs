/*
 * Draws an animated background of coloured points joined by a Delaunay triangulation, and handles
 * the launcher's KVM, NDI-quality, hardware-popup, expander, aspect and session-cleanup events.
 * StartBackgroundAnimations resolves the brushes and the two canvases, fits the point bounds to
 * the canvas, seeds the points once and starts two dispatcher timers. DrawMesh rebuilds the
 * triangulation from animPoints and adds new frozen paths to one canvas each call.
 * StopBackgroundAnimations detaches both timers and empties both canvases. The KVM handlers share
 * _kvmMode, which SyncKvmMode writes to a writable local-machine registry key.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Windows.Threading;

using MIConvexHull;

using Microsoft.Win32;
using Components.UI.Styles;
using Components.UI.Macros;
using Components.UI.Config;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;
using Components.UI.Controls;
using Framework.Licensing;
using Framework.UI.Admin;
using System.Security.AccessControl;
using Path = System.Windows.Shapes.Path;

namespace XD300_Launcher
{
    public partial class MainWindow : Window, INotifyPropertyChanged, IDisposable
    {
        #region Private Methods       
        /// <summary>
        /// Picks its canvas from the IsBCanvas property, not from the isBcanvas argument.
        /// </summary>
        private void DrawMesh(bool isBcanvas)
        {
            Canvas useCanvas;
            if (IsBCanvas)
            {
                useCanvas = bCanvas;
            }
            else
            {
                useCanvas = aCanvas;
            }

            // The triangulation is rebuilt from scratch on each call, so moved points get fresh
            // edges; 1e-10 is the tolerance passed to the library.
            theMesh = MIConvexHull.DelaunayTriangulation<MIConvexHull.Vertex, MIConvexHull.Cell>.Create(this.animPoints, 1e-10);

            // reset point radii
            for (int i = 0; i < this.animPoints.Count; i++)
            {
                // Radii are zeroed here because the edge loop below re-accumulates them, so a
                // point's size reflects how many edges touch it.
                animPoints[i].PointRadius = 0;
            }

            foreach (var cell in theMesh.Cells)
            {
                foreach (var edge in cell.GetEdges())
                {
                    Path linePath = new Path();
                    linePath.StrokeThickness = 1.5;


                    // Both colours come from the cell's first two vertices, so every edge of a
                    // cell gets the same stroke colour.
                    Color a = (cell.Vertices[0] as Vertex).PointColor;
                    Color b = (cell.Vertices[1] as Vertex).PointColor;


                    // Start ends add 0.4 and end ends add 0.5: a point that starts 3 edges and
                    // ends 2 gets radius 3×0.4 + 2×0.5 = 2.2, and its colour dot below gets radius
                    // 1.54.
                    edge.StartVertex.PointRadius = edge.StartVertex.PointRadius + 0.4;
                    edge.EndVertex.PointRadius = edge.EndVertex.PointRadius + 0.5;

                    // Adds the two colours and scales by a quarter, so the line is darker than
                    // either endpoint's colour.
                    Color avgColor = Color.Multiply(Color.Add(b, a), 0.25f);

                    // FromRgb drops the alpha channel, so every stroke is fully opaque.
                    linePath.Stroke = new SolidColorBrush(Color.FromRgb(avgColor.R, avgColor.G, avgColor.B));
                    linePath.Stroke.Freeze();


                    var myLineGeometry = edge.EdgeLine;
                    myLineGeometry.Freeze();
                    linePath.Data = myLineGeometry;

                    useCanvas.Children.Add(linePath);
                }
            }

            foreach (var p in this.animPoints)
            {

                Path myPath = new Path();
                myPath.Fill = new SolidColorBrush(p.PointColor);
                myPath.Fill.Freeze();

                Path myPath2 = new Path();
                myPath2.Fill = Brushes.White;

                Path myPath3 = new Path();
                myPath3.Fill = flareBrush;

                Path myPath4 = new Path();
                myPath4.Fill = glowBrush;



                // Gives each point about a 1% chance per call to restart its flash at full
                // strength.
                if (randomized.NextDouble() > 0.99)
                {
                    p.PointFlash = 1;
                }


                EllipseGeometry ellipseGeo = new EllipseGeometry(new Point(p.X, p.Y), p.PointRadius * 0.7, p.PointRadius * 0.7);
                ellipseGeo.Freeze();

                myPath.Data = ellipseGeo;
                useCanvas.Children.Add(myPath);

                EllipseGeometry ellipseGeoB = new EllipseGeometry(new Point(p.X, p.Y), p.PointRadius * 0.6, p.PointRadius * 0.6);
                // The flare is 13 radii wide and 0.4 tall, a flat horizontal streak; this flare
                // and the glow scale with PointFlash, so they vanish when it is 0.
                EllipseGeometry ellipseGeoG = new EllipseGeometry(new Point(p.X, p.Y), p.PointRadius * 13 * p.PointFlash, p.PointRadius * 0.4 * p.PointFlash);
                EllipseGeometry ellipseGeoP = new EllipseGeometry(new Point(p.X, p.Y), p.PointRadius * 2 * p.PointFlash, p.PointRadius * 2 * p.PointFlash);

                ellipseGeoB.Freeze();
                ellipseGeoG.Freeze();
                ellipseGeoP.Freeze();

                myPath2.Data = ellipseGeoB;
                myPath3.Data = ellipseGeoG;
                myPath4.Data = ellipseGeoP;

                myPath2.Opacity = p.PointFlash;
                myPath3.Opacity = p.PointFlash;
                myPath4.Opacity = p.PointFlash;

                // The flash fades by 0.05 per call, so a full flash lasts about 20 calls; the
                // clamp stops it going negative.
                p.PointFlash = p.PointFlash - 0.05;

                if (p.PointFlash < 0)
                    p.PointFlash = 0;

                // Added after the colour dot, so flare, white core and glow draw on top of it in
                // that order.
                useCanvas.Children.Add(myPath3);
                useCanvas.Children.Add(myPath2);
                useCanvas.Children.Add(myPath4);
            }
        }

        public void StartBackgroundAnimations()
        {
            // The FlareGrad and FlareGlow resources are frozen so every DrawMesh call can share
            // one instance.
            flareBrush = this.FindResource("FlareGrad") as RadialGradientBrush;
            glowBrush = this.FindResource("FlareGlow") as RadialGradientBrush;

            flareBrush.Freeze();
            glowBrush.Freeze();

            aCanvas = (Canvas)this.FindName("axCanvas");
            bCanvas = (Canvas)this.FindName("bxCanvas");

            // Grows screenMax when the canvas is larger than the bounds plus the screenMin margin:
            // with screenMin (10,10), screenMax (800,600) and a 1000×700 canvas, 1000 > 810, so
            // screenMax becomes (990,690).
            if (aCanvas.ActualWidth > screenMax.X + screenMin.X || aCanvas.ActualHeight > screenMax.Y + screenMin.Y)
            {
                screenMax = new Vector(aCanvas.ActualWidth - screenMin.X, aCanvas.ActualHeight - screenMin.Y);
            }

            // Points are created only when the list is empty, so a restart keeps the existing
            // points.
            if (this.animPoints.Count == 0)
            {
                CreatePoints(animPoints);
            }

            this.animTime = new DispatcherTimer();
            // 600000 ticks of 100 ns each is 60 ms.
            animTime.Interval = new TimeSpan(600000);
            animTime.Tick += AnimTime_Tick;
            animTime.Start();


            this.mouseTime = new DispatcherTimer();
            // 12000000 ticks is 1.2 seconds.
            mouseTime.Interval = new TimeSpan(12000000);
            mouseTime.Tick += mouseTime_Tick;
            mouseTime.Start();
        }

        /// <summary>
        /// Unhooking both Tick handlers matters because StartBackgroundAnimations creates and
        /// subscribes new timers each time.
        /// </summary>
        public void StopBackgroundAnimations()
        {
            animTime.Stop();
            animTime.Tick -= AnimTime_Tick;

            mouseTime.Stop();
            mouseTime.Tick -= mouseTime_Tick;

            ClearCanvas(true);
            ClearCanvas(false);
        }

        /// <summary>
        /// true clears aCanvas and false clears bCanvas; StopBackgroundAnimations calls both.
        /// </summary>
        public void ClearCanvas(bool bCanvas)
        {
            if (bCanvas)
            {
                aCanvas.Children.Clear();
            }
            else
            {
                this.bCanvas.Children.Clear();
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// The Security item leaves _kvmMode as it was, but the current mode is still written to
        /// the registry.
        /// </summary>
        void OnKvmMenuClick(object sender, RoutedEventArgs e)
        {
            if (sender == KvmMenuItem_Off)
            {
                _kvmMode = KvmMode.Off;
            }
            else if (sender == KvmMenuItem_MonitorOnly)
            {
                _kvmMode = KvmMode.MonitorOnly;
            }
            else if (sender == KvmMenuItem_FullControl)
            {
                _kvmMode = KvmMode.FullControl;
            }
            else if (sender == KvmMenuItem_Security)
            {
            }

            SyncKvmMode();
        }

        void OnKvmSecurityClick(object sender, RoutedEventArgs e)
        {
            string group = string.Empty;
            try
            {
                // Any failure while reading is swallowed and group stays empty; a missing or
                // non-string value makes group null.
                using (var key = GetLocalMachineRegistryKey(KVM_REGISTRY_PATH_VIZ, KVM_REGISTRY_PATH_NT))
                {
                    if (key != null)
                    {
                        group = key.GetValue("Group") as string;
                    }
                }
            }
            catch
            {
                
            }

            var dlg = new NdiSecurityDialog();
            dlg.Owner = this;
            dlg.Group = group;
            dlg.ShowDialog();

            if (dlg.DialogResult == true)
            {
                // A null group from the dialog is stored as an empty string.
                group = dlg.Group ?? string.Empty;
                using (var key = GetLocalMachineRegistryKeyWritable(KVM_REGISTRY_PATH_VIZ, KVM_REGISTRY_PATH_NT))
                {
                    if (key != null)
                    {
                        key.SetValue("Group", group, RegistryValueKind.String);
                    }
                }
            }
        }

        void OnKvmMenuOpened(object sender, RoutedEventArgs e)
        {
            // Only the three mode items act as a radio group; Security is never shown checked.
            KvmMenuItem_Security.IsChecked = false;

            switch (_kvmMode)
            {
                case KvmMode.Off:
                    KvmMenuItem_Off.IsChecked = true;
                    KvmMenuItem_MonitorOnly.IsChecked = false;
                    KvmMenuItem_FullControl.IsChecked = false;
                    break;
                case KvmMode.MonitorOnly:
                {
                    KvmMenuItem_Off.IsChecked = false;
                    KvmMenuItem_MonitorOnly.IsChecked = true;
                    KvmMenuItem_FullControl.IsChecked = false;
                    break;
                }
                case KvmMode.FullControl:
                    KvmMenuItem_Off.IsChecked = false;
                    KvmMenuItem_MonitorOnly.IsChecked = false;
                    KvmMenuItem_FullControl.IsChecked = true;
                    break;
            }
        }

        private void SyncKvmMode()
        {
            using (var key = GetLocalMachineRegistryKeyWritable(KVM_REGISTRY_PATH_VIZ, KVM_REGISTRY_PATH_NT))
            {
                if (key != null)
                {
                    // When _kvmReg is false, the mode value is shifted right by 3 bits before
                    // writing: a value of 8 is written as 1, and any value under 8 as 0.
                    key.SetValue("Enable", _kvmReg ? (int)_kvmMode : ((int)_kvmMode >> 3), RegistryValueKind.DWord);
                }
            }
        }

        void OnNDIOutputQualityClick(object sender, RoutedEventArgs e)
        {
            NDICodecQualityPopup.IsOpen = true;

        }

        private void NDICodecQualityPopup_Closed(object sender, RoutedEventArgs e)
        {
            NDICodecQualityPopup.IsOpen = false;
            // The chosen quality is saved as a string attribute and the user profile is written at
            // once.
            UserHandler.GetUserHandler().SetAttribute(NDI_OUTPUT_QUALITY, NDIOutCodecQuality.ToString(), false);
            UserHandler.GetUserHandler().SaveUser();
        }


        public void OnCloseClicked(object sender, RoutedEventArgs args)
        {
            this.ConfigureHardwarePopup.IsOpen = false;
        }
        public void OnConfigureHardwareButtonClicked(object sender, RoutedEventArgs args)
        {
            if (ConfigureHardwarePopup.IsOpen == false)
            {
                this.ConfigureHardwarePopup.IsOpen = true;

            }
        }

        /// <summary>
        /// The three expanders are kept mutually exclusive; Handled stops the Expanded event
        /// bubbling to enclosing elements.
        /// </summary>
        void SessionSetupExpander_Expanded(object sender, RoutedEventArgs e)
        {
            this.StorageExpanded = false;
            VideoSettingsExpanded = false;
            e.Handled = true;
        }

        void StorageExpander_Expanded(object sender, RoutedEventArgs e)
        {
            
            this.SessionSetupExpanded = false;
            this.VideoSettingsExpanded = false;
            e.Handled = true;
        }

        void VideoSetupExpander_Expanded(object sender, RoutedEventArgs e)
        {
            // Collapses the other two expanders directly and only while this one is actually
            // expanded.
            if (((AdvancedExpander)sender).IsExpanded == true)
            {
                this.StorageExpander.IsExpanded = false;

                this.SessionSetupExpander.IsExpanded = false;
                
            }
        }

        void ToggleAspect_Checked(object sender, RoutedEventArgs e)
        {
            this.SetSelectedFormatString();
            // With no VideoFormat the warning is hidden.
            ShowNonstandardWarning = VideoFormat?.IsNonstandard ?? false;
        }

        void OnItemToggleCleanupExclusion(object sender, ItemEventArgs e)
        {
            OpenSessionBox openSessionBox = sender as OpenSessionBox;
            if (openSessionBox == null)
                return;

            SessionListBoxItem selectedItem = openSessionBox.SelectedItem as SessionListBoxItem;
            if (selectedItem == null)
                return;

            // Drops the first three characters of m_SessionsPath, a drive root, and puts the drive
            // letter in their place: DriveLetter "E:\", m_SessionsPath "C:\Sessions" and session
            // "Demo" give "E:\Sessions\Demo\Demo.Session".
            string sessionPath = System.IO.Path.Combine(((selectedItem.Parent as OpenSessionBox).DriveLetter), m_SessionsPath.Substring(3), selectedItem.SessionName, selectedItem.SessionName + ".Session");

            // Toggle cleanup protection
            selectedItem.CleanupProtectionState = !ChangeSessionCleanupExclusion(sessionPath, selectedItem.CleanupProtectionState);
        }
        #endregion
    }
}
