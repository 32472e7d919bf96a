/*
 * Edits one FlareLayer through a collapsible WPF panel. SetLayer must run first: it stores the
 * owner's notify, remove and clone handlers, captures the layer's starting values as percentages
 * for Reset, binds the sliders, toggles and name box to the layer, and loads the layer's flare
 * file. Choosing a flare goes through the FlareStyle property, whether at load, by browsing or
 * from the recent list, and its change callback writes the path back into the layer, updates the
 * source header and calls parentnotify. RootExpand animates the settings grid open to FlareHeight
 * or shut to zero, and most user actions end by calling parentnotify.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Components.LiveSet.Preview.CLR;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.FileBrowsers.FileBrowserHelper;
using Components.UI.Styles;
using Framework.UI;
using static Framework.UI.Localization.LocalizedString;
using VSE.Models;
using Components.UI.IsoMonitors;

namespace VSE
{
    /// <summary>
    /// Interaction logic for FlareControl.xaml
    /// </summary>
    public partial class FlareControl : UserControl
    {
        #region Props
        #region DP Boilerplate

        /// <summary>
        /// Toggling this runs OnRootExpandCallback, which animates Flare_Control_Grid open or
        /// closed; it starts false, so the grid stays as laid out until the first change.
        /// </summary>
        public static readonly DependencyProperty RootExpandProperty = DependencyProperty.Register(
            "RootExpand", typeof(bool), typeof(FlareControl), new PropertyMetadata(false, OnRootExpandCallback));

        public bool RootExpand
        {
            get { return (bool)GetValue(RootExpandProperty); }
            set { SetValue(RootExpandProperty, value); }
        }

        /// <summary>
        /// Holds the chosen flare file; OnFlareStyleChanged runs on every change, including changes
        /// made by SetValue that skip the CLR setter below.
        /// </summary>
        public static readonly DependencyProperty FlareStyleProperty = DependencyProperty.Register(
    "FlareStyle", typeof(FlareFile), typeof(FlareControl),
    new PropertyMetadata(null, OnFlareStyleChanged));

        public FlareFile FlareStyle
        {
            get { return (FlareFile)GetValue(FlareStyleProperty); }
            set
            {
                FlareFile val = value;

                // A null value leaves the layer's filename untouched here; OnFlareStyleChanged
                // then shows the "SelectFlare" prompt instead.
                if (MyLayer != null && val != null)  // val is FlareFile
                {
                    MyLayer.Filename = val.FilePath;  // layer always gets original path

                    // Update UI to show base name
                    if (FlareStyle != null)
                    {
                        // FlareStyle still returns the previous value at this point because
                        // SetValue comes after, so the header briefly shows the old name until
                        // OnFlareStyleChanged sets the new one. Doubling underscores keeps WPF
                        // from treating them as access-key markers.
                        ComboSourceSelected.Header = FlareStyle.BaseName.Replace("_", "__");
                    }
                }

                SetValue(FlareStyleProperty, val);
            }
        }
        #endregion

        #region AfterEffectsTransition

        /// <summary>
        /// Target height in pixels for the expand animation and the height the grid is pinned to
        /// once expanding finishes.
        /// </summary>
        double FlareHeight = 240;

        #endregion

        /// <summary>
        /// Set only by SetLayer; stays null if SetLayer was given anything other than exactly a
        /// FlareLayer.
        /// </summary>
        public FlareLayer MyLayer;

        /// <summary>
        /// Invoked after most edits, including from the static FlareStyle callback, so SetLayer
        /// must have supplied a handler before any of those paths run.
        /// </summary>
        public RoutedEventHandler parentnotify;
        public EventHandler needredraw;
        public EventHandler removeEvent;
        public EventHandler cloneEvent;
        /// <summary>
        /// Shared with the caller rather than copied, so MRU entries added elsewhere appear the
        /// next time the recent submenu opens.
        /// </summary>
        ObservableCollection<string> MRUflares;
        /// <summary>
        /// Selects the Win32 open dialog in Browse_Click; when false the in-app file browser is
        /// used.
        /// </summary>
        public bool standalone;
        /// <summary>
        /// Reset defaults, kept in slider units (percent): SetLayer multiplies the layer's
        /// fractions by 100, while scale and fade offscreen always reset to 100.
        /// </summary>
        double _defPosX;
        double _defPosY;
        double _defTransparency = 1;
        double _defScale = 100;
        double _defFadeOffscreen = 100;
        string _defFilename = string.Empty;
        bool _defMasked = true;
        #endregion

        #region Events

        #region constructor
        public FlareControl()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Calling this more than once subscribes the handlers again, so each would then fire once
        /// per call.
        /// </summary>
        public void SetLayer(
        object layer,
        ObservableCollection<string> MRUlist,
        RoutedEventHandler parentevent,
        EventHandler RemoveFlareEvent,
        EventHandler FlareCloneEvent)
        {

            parentnotify += parentevent;
            removeEvent += RemoveFlareEvent;
            cloneEvent += FlareCloneEvent;

            // A null list keeps whatever MRU list was stored before.
            if (MRUlist != null)
            {
                MRUflares = MRUlist;
            }

            // An exact type match: an instance of a class derived from FlareLayer fails this test
            // and the control is left unbound.
            if (layer.GetType() == typeof(FlareLayer))
            {
                var flarelayer = layer as FlareLayer;
                MyLayer = flarelayer;
                this.Visibility = Visibility.Visible;
                // For example a PositionX of 0.25 becomes a default of 25, matching the percentage
                // scale the sliders show through FloatToPercentageConverter.
                _defPosX = MyLayer.PositionX * 100;
                _defPosY = MyLayer.PositionY * 100;
                _defTransparency = MyLayer.Transparency * 100;
                _defFilename = MyLayer.Filename;
                _defMasked = MyLayer.Masked;

                // bind the additional controls
                Binding bind = new Binding("DisplayName");
                bind.Source = flarelayer;
                bind.NotifyOnSourceUpdated = true;
                bind.NotifyOnTargetUpdated = true;
                LayerName.SetBinding(TextBox.TextProperty, bind);

                // Only created here; it is attached to Hide_Group_Toggle further down, so checking
                // that toggle writes Enabled on the layer.
                Binding isenabled = new Binding("Enabled");
                isenabled.Source = MyLayer;
                isenabled.Mode = BindingMode.TwoWay;
                isenabled.NotifyOnTargetUpdated = true;
                isenabled.NotifyOnSourceUpdated = true;

                // masked by video setting
                Binding maskedbinding = new Binding("Masked");
                maskedbinding.Source = MyLayer;
                maskedbinding.NotifyOnSourceUpdated = true;
                maskedbinding.NotifyOnTargetUpdated = true;
                MaskedByVideo.SetBinding(ToggleButton.IsCheckedProperty, maskedbinding);




                // scale and fade bindings
                Binding bindScale = new Binding("Scale");
                bindScale.Source = MyLayer;
                bindScale.Mode = BindingMode.TwoWay;
                bindScale.NotifyOnTargetUpdated = true;
                bindScale.NotifyOnSourceUpdated = true;
                bindScale.Converter = new FloatToPercentageConverter();
                ScaleSlider.SetBinding(TextSlider.ValueProperty, bindScale);
                // ChangeDefault gives each slider the value it returns to on its own reset; scale
                // and fade use the fixed 100 rather than the layer's current value.
                ScaleSlider.ChangeDefault(_defScale);

                Binding bindOffscreen = new Binding("FadeOffscreen");
                bindOffscreen.Source = MyLayer;
                bindOffscreen.Mode = BindingMode.TwoWay;
                bindOffscreen.NotifyOnTargetUpdated = true;
                bindOffscreen.NotifyOnSourceUpdated = true;
                bindOffscreen.Converter = new FloatToPercentageConverter();
                FadeSlider.SetBinding(TextSlider.ValueProperty, bindOffscreen);
                FadeSlider.ChangeDefault(_defFadeOffscreen);



                //hook up the bindings
                Binding bindbright = new Binding("Transparency");
                bindbright.Source = MyLayer;
                bindbright.Mode = BindingMode.TwoWay;
                bindbright.NotifyOnTargetUpdated = true;
                bindbright.NotifyOnSourceUpdated = true;
                bindbright.Converter = new FloatToPercentageConverter();
                BrightnessSlider.SetBinding(TextSlider.ValueProperty, bindbright);
                BrightnessSlider.ChangeDefault(_defTransparency);
                Binding bindx = new Binding("PositionX");
                bindx.Source = MyLayer;
                bindx.Mode = BindingMode.TwoWay;
                bindx.NotifyOnTargetUpdated = true;
                bindx.NotifyOnSourceUpdated = true;
                bindx.Converter = new FloatToPercentageConverter();
                PosXSlider.SetBinding(TextSlider.ValueProperty, bindx);
                PosXSlider.ChangeDefault(_defPosX);
                Binding bindy = new Binding("PositionY");
                bindy.Source = MyLayer;
                bindy.Mode = BindingMode.TwoWay;
                bindy.NotifyOnTargetUpdated = true;
                bindy.NotifyOnSourceUpdated = true;
                bindy.Converter = new FloatToPercentageConverter();
                PosYSlider.SetBinding(TextSlider.ValueProperty, bindy);
                PosYSlider.ChangeDefault(_defPosY);

                // The quad spinner gets the same X and Y defaults as the two position sliders.
                Position_Spinner.ChangeDefault(_defPosX, QuadSpinner.XValueProperty);
                Position_Spinner.ChangeDefault(_defPosY, QuadSpinner.YValueProperty);

                // Tag carries this control so code reading the toggle can reach its owning
                // FlareControl.
                Hide_Group_Toggle.Tag = this;
                Hide_Group_Toggle.SetBinding(ToggleButton.IsCheckedProperty, isenabled);
                Hide_Group_Toggle.IsEnabled = true;
                Hide_Group_Toggle.Visibility = Visibility.Visible;

                FlareFile assign = null;

                string path = MyLayer.Filename;
                // An empty filename leaves assign null, which shows the "SelectFlare" prompt.
                if (!string.IsNullOrEmpty(path))
                {
                    // An unreadable or missing flare file is swallowed and treated as no flare, so
                    // binding a layer never throws here.
                    try
                    {
                        assign = new FlareFile(path);
                    }
                    catch
                    {
                        assign = null;
                    }
                }

                // Goes through the CLR setter, so the layer's Filename is rewritten from the
                // loaded file's FilePath and parentnotify fires from the change callback.
                FlareStyle = assign;

                if (FlareStyle != null)
                {
                    ComboSourceSelected.Header = FlareStyle.BaseName.Replace("_", "__");
                }
            }
        }
        #endregion

        /// <summary>
        /// Notifies the owner on each toggle; unchecking also folds the panel away so a disabled
        /// layer is shown collapsed.
        /// </summary>
        private void Hide_Group_Toggle_Checked(object sender, RoutedEventArgs e)
        {
            var toggle = sender as ToggleButton;
            if (toggle == null)
                return;

            parentnotify(this, e);

            if (toggle.IsChecked == false)
            {
                Parent_Expander_Toggle.IsChecked = false;
            }
        }

        public void Expand(bool b)
        {
            this.Parent_Expander_Toggle.IsChecked = b;
        }

        /// <summary>
        /// Unchecking first sets the layer's Enabled to false through the two-way binding, then the
        /// owner is asked to remove it.
        /// </summary>
        private void Remove_Clicked(object sender, RoutedEventArgs e)
        {
            Hide_Group_Toggle.IsChecked = false;
            if (removeEvent != null)
            {
                removeEvent(this, EventArgs.Empty);
            }

        }
        private void Clone_Clicked(object sender, RoutedEventArgs e)
        {

            if (cloneEvent != null)
            {
                cloneEvent(this, EventArgs.Empty);
            }
        }



        /// <summary>
        /// Opens a centred text box over the header, prefilled with the current name; the rename is
        /// applied only when the popup closes.
        /// </summary>
        private void Rename_Click(object sender, RoutedEventArgs e)
        {

            Components.UI.Controls.TextBoxPopup tbpp = new Components.UI.Controls.TextBoxPopup();
            tbpp.txtbx.Text = MyLayer.DisplayName;
            Popup renamePopup = new Popup();
            tbpp.Tag = renamePopup;
            renamePopup.PlacementTarget = this.Property_Item_Header;
            renamePopup.Child = tbpp;
            renamePopup.Placement = PlacementMode.Center;
            renamePopup.AllowsTransparency = true;
            renamePopup.PopupAnimation = PopupAnimation.Scroll;
            // With StaysOpen false, clicking elsewhere closes the popup, which also commits the
            // typed name.
            renamePopup.StaysOpen = false;
            renamePopup.IsOpen = true;
            renamePopup.Closed += delegate (object zender, EventArgs ee)
            {
                // Escape held at close time cancels the rename, as does an empty box below, so a
                // layer never gets an empty name this way.
                if (Keyboard.IsKeyDown(Key.Escape))
                    return;
                if (string.IsNullOrEmpty(((zender as Popup).Child as TextBoxPopup).txtbx.Text))
                    return;
                string newname = tbpp.txtbx.Text;
                LayerName.Text = newname;
                MyLayer.DisplayName = newname;
            };

        }

        /// <summary>
        /// Keeps the layer's filename and the source header in step with FlareStyle, then notifies
        /// the owner with null arguments.
        /// </summary>
        static void OnFlareStyleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var one = sender as FlareControl;
            if (one == null)
                return;

            // A cleared FlareStyle does not clear the layer's filename; only a new file overwrites
            // it.
            if (one.MyLayer != null && one.FlareStyle != null)
                one.MyLayer.Filename = one.FlareStyle.FilePath;  // always use FilePath

            if (one.FlareStyle == null || string.IsNullOrEmpty(one.FlareStyle.BaseName))
            {
                one.ComboSourceSelected.Header = Framework.UI.Localization.LocalizedString.GetStringResource("SelectFlare");
            }
            else
            {
                one.ComboSourceSelected.Header = one.FlareStyle.BaseName.Replace("_", "__");
            }

            // parentnotify is invoked without a null check, so it must already hold a handler
            // whenever FlareStyle changes.
            one.parentnotify(sender, null);
        }
        static void OnRootExpandCallback(object sender, DependencyPropertyChangedEventArgs e)
        {

            var one = sender as FlareControl;
            if (one != null)
            {
                if (one.RootExpand)
                {

                    // Expanding starts from zero height, so the grid is made visible before it
                    // grows to FlareHeight over 0.15 seconds.
                    one.Flare_Control_Grid.Height = 0;
                    one.Flare_Control_Grid.Visibility = Visibility.Visible;
                    DoubleAnimation doubleAnimation = new DoubleAnimation();
                    doubleAnimation.To = one.FlareHeight;
                    doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.15));
                    doubleAnimation.Completed += one.CollapseComplete;
                    // FillBehavior.Stop drops the animated value when it ends and Height falls
                    // back to its base value, so the Completed handler must set the final height
                    // itself.
                    doubleAnimation.FillBehavior = FillBehavior.Stop;
                    one.Flare_Control_Grid.BeginAnimation(Grid.HeightProperty, doubleAnimation);

                }
                else
                {

                    // Pins Height to the rendered height so the shrink starts from a concrete
                    // number even if Height was unset or auto.
                    one.Flare_Control_Grid.Height = one.Flare_Control_Grid.ActualHeight;
                    DoubleAnimation doubleAnimation = new DoubleAnimation();
                    doubleAnimation.To = 0;
                    doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.15));
                    doubleAnimation.Completed += one.ExpandComplete;
                    doubleAnimation.FillBehavior = FillBehavior.Stop;
                    one.Flare_Control_Grid.BeginAnimation(Grid.HeightProperty, doubleAnimation);

                }
            }
        }

        /// <summary>
        /// Runs when the expanding animation ends and fixes the height at FlareHeight.
        /// </summary>
        private void CollapseComplete(object sender, EventArgs e)
        {
            Flare_Control_Grid.Height = FlareHeight;
        }

        /// <summary>
        /// Runs when the collapsing animation ends; hiding the grid keeps its content from taking
        /// input while folded.
        /// </summary>
        private void ExpandComplete(object sender, EventArgs e)
        {
            Flare_Control_Grid.Height = 0;
            Flare_Control_Grid.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Double-clicking the header flips the expander toggle, the same as clicking it.
        /// </summary>
        private void OnFoldoutDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.Parent_Expander_Toggle.IsChecked = !this.Parent_Expander_Toggle.IsChecked;
        }

        static void OnRootVisibilityCallback(object sender, DependencyPropertyChangedEventArgs e)
        {

            var one = sender as FlareControl;
            if (one != null)
            {
                if (one.RootExpand)
                {
                    one.Flare_Control_Grid.Visibility = Visibility.Visible;


                    DoubleAnimation doubleAnimation = new DoubleAnimation();

                    doubleAnimation.To = one.Flare_Control_Grid.Height;
                    doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(5));
                    one.Flare_Control_Grid.BeginAnimation(Grid.HeightProperty, doubleAnimation);

                }
                else
                {

                    one.Flare_Control_Grid.Visibility = Visibility.Hidden;

                    DoubleAnimation doubleAnimation = new DoubleAnimation();
                    doubleAnimation.To = 0;
                    doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(5));
                    one.Flare_Control_Grid.BeginAnimation(Grid.HeightProperty, doubleAnimation);

                }
            }
        }


        /// <summary>
        /// Writes the saved defaults back through the sliders, whose two-way bindings pass them on
        /// to the layer; the flare file and name are not reset.
        /// </summary>
        private void Reset()
        {

            PosXSlider.Value = _defPosX;
            PosYSlider.Value = _defPosY;
            BrightnessSlider.Value = _defTransparency;
            FadeSlider.Value = _defFadeOffscreen;
            ScaleSlider.Value = _defScale;
            MaskedByVideo.IsChecked = _defMasked;

            // One notification covers all six values changed above.
            parentnotify(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Folder prefix stripped from chosen paths; every path handler calls ToLower on it, so it
        /// must be non-null before browsing or picking a recent flare.
        /// </summary>
        public string FlaresLocation { get; set; }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            Reset();
        }
        private void DefaultMenuClick(object sender, RoutedEventArgs e)
        {
            Reset();
        }

        /// <summary>
        /// Both branches take only the first selected file, load it as the new FlareStyle, enable
        /// the layer, notify the owner and record the full path in the main window's MRU list.
        /// </summary>
        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            if (standalone)
            {
                var filter = "VSE Lens Flare|*.flare";
                Action<List<string>> action = (List<string> openfiles) =>
                {
                    if (openfiles.Count > 0)
                    {
                        var f = openfiles.First();
                        // Case-insensitive prefix strip: with FlaresLocation "C:\Flares\" the file
                        // "c:\flares\sun.flare" becomes "sun.flare", so FlareFile gets a path
                        // relative to that folder.
                        if (f.ToLower().StartsWith(FlaresLocation.ToLower()))
                            f = f.Remove(0, FlaresLocation.Length);
                        try
                        {
                            FlareStyle = new FlareFile(f);
                            ComboSourceSelected.Header = FlareStyle.BaseName.Replace("_", "__");

                        }
                        catch
                        {
                            FlareStyle = null;
                        }
                        // The layer is enabled even if loading failed and FlareStyle was cleared.
                        Hide_Group_Toggle.IsChecked = true;
                        parentnotify(this, new RoutedEventArgs());
                        var mw = Window.GetWindow(this) as MainWindow;
                        // The MRU list gets the full path as picked, not the shortened one passed
                        // to FlareFile.
                        if (mw != null)
                            mw.AddMRUflare(openfiles.First());

                    }

                    // Runs inside the callback so the override cursor is cleared after the dialog
                    // returns, even when nothing was chosen.
                    Mouse.OverrideCursor = null;
                };
                Win32OpenFileDialogUtil.ShowOpenFileDialog("Select Image", FlaresLocation, filter, false, action, null, Application.Current.MainWindow);
            }
            else
            {
                // The browser call returns the selection directly, unlike the callback-based
                // dialog above.
                var files = XDFileBrowserController.StartFileBrowser(this, System.Windows.Controls.SelectionMode.Single, DirectoryProperties.ShortcutType.VSELensFlares, DirectoryProperties.ShortcutType.VSELensFlares, new System.Drawing.Point(), -1);

                foreach (var f in files)
                {
                    var file = f;
                    if (file.ToLower().StartsWith(FlaresLocation.ToLower()))
                        file = file.Remove(0, FlaresLocation.Length);
                    try
                    {
                        FlareStyle = new FlareFile(file);
                        ComboSourceSelected.Header = FlareStyle.BaseName.Replace("_", "__");

                    }
                    catch
                    {
                        FlareStyle = null;
                    }
                    Hide_Group_Toggle.IsChecked = true;
                    parentnotify(this, new RoutedEventArgs());
                    var mw = Window.GetWindow(this) as MainWindow;
                    if (mw != null)
                        mw.AddMRUflare(f);


                    // Stops after the first file, so a multi-file result still loads only one
                    // flare.
                    break;
                }
                Mouse.OverrideCursor = null;

            }
        }

        /// <summary>
        /// Rebuilds the recent-flares submenu each time it opens, so it always reflects the current
        /// MRU list.
        /// </summary>
        private void RecentMenu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            var menuitem = sender as MenuItem;
            if (menuitem == null)
                return;
            menuitem.Items.Clear();
            // An empty list shows one disabled "NoRecentItems" entry instead of leaving the
            // submenu blank.
            if (MRUflares.Count < 1)
            {

                MenuItem item = new MenuItem();
                item.Header = GetStringResource("NoRecentItems");
                item.IsEnabled = false;
                menuitem.Items.Add(item);
                return;
            }
            foreach (var mraitem in MRUflares)
            {

                MenuItem item = new MenuItem();
                // A TextBlock header shows underscores in file names as typed, without access-key
                // handling.
                TextBlock header = new TextBlock();
                header.Text = Path.GetFileNameWithoutExtension(mraitem);
                item.Header = header;
                // The full path rides in Tag so RecentMenu_Click can load it; the header shows
                // only the name without extension.
                item.Tag = mraitem;
                item.Click += RecentMenu_Click;
                menuitem.Items.Add(item);
            }





        }


        /// <summary>
        /// Loads the flare stored in the clicked item's Tag, shortened against FlaresLocation as in
        /// Browse_Click.
        /// </summary>
        private void RecentMenu_Click(object sender, RoutedEventArgs e)
        {
            var item = e.OriginalSource as MenuItem;
            if (item == null || item.Header == null)
                return;

            var path = item.Tag as string;
            if (path == null)
                return;
            // Marking the event handled stops the Click from bubbling up to the parent menu items.
            e.Handled = true;
            try
            {
                var file = path;
                if (file.ToLower().StartsWith(FlaresLocation.ToLower()))
                    file = file.Remove(0, FlaresLocation.Length);
                FlareStyle = new FlareFile(file);
                ComboSourceSelected.Header = FlareStyle.BaseName.Replace("_", "__");
                // Here the layer is enabled only when the file loads; on failure the toggle keeps
                // its state.
                Hide_Group_Toggle.IsChecked = true;
            }
            catch
            {
                FlareStyle = null;
            }
            parentnotify(this, new RoutedEventArgs());
            var mw = Window.GetWindow(this) as MainWindow;
            // The path is added to the MRU list even when loading it failed.
            if (mw != null)
                mw.AddMRUflare(path);



        }


    }

        #endregion
}
