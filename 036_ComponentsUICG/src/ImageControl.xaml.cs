/*
 * Shows one image slot whose Image object's file and fill mode the user can change through a
 * context menu, a properties dialog or a file browser opened by clicking. Every change goes
 * through SetFillMode or SetImageFile, which write to the Image and then raise FillChanged or
 * ImageChanged so the owner can react. The Image setter and the context-menu opening both reset
 * the three exclusive fill-mode menu checks from Image.FillMode. A null or non-clickable image
 * turns off hit testing and keeps the menu from opening. ImageDialogModel holds a reference back
 * to this control and pushes edits into it while the dialog is open.
 */
using Framework.UI;
using Framework.UI.Commands;
using Microsoft.Win32;
using Processing.Text.CLR;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Components.UI.Config;
using Components.UI.FileBrowsers;
using FileBrowserHelper = Components.UI.FileBrowsers.FileBrowserHelper;
using Image = Processing.Text.CLR.Image;

namespace Components.UI.CG
{
    public partial class ImageControl : UserControl
    {
        #region Properties

        /// <summary>
        /// Determines if the control is selected
        /// </summary>
        public static readonly DependencyProperty SelectedProperty = DependencyProperty.Register("Selected", typeof(bool), typeof(ImageControl),
            new UIPropertyMetadata(false));
        #endregion

        /// <summary>
        /// Raised by SetImageFile after Image.Filename has been written, including when
        /// PropertiesMenu_Click rolls back a cancelled dialog.
        /// </summary>
        public event EventHandler ImageChanged;

        /// <summary>
        /// Raised by SetFillMode after Image.FillMode has been written; calls made while Image is
        /// null never raise it.
        /// </summary>
        public event EventHandler FillChanged;

        /// <summary>
        /// Wraps SelectedProperty, whose default is false; nothing in this class reads it.
        /// </summary>
        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        #region Constructor

        public ImageControl()
        {
            InitializeComponent();

            // HighlightRect gets hover highlighting plus the click handler, while SelectedGrid
            // gets only the click handler.
            if (HighlightRect != null)
            {
                HighlightRect.MouseEnter += Rectangle_MouseEnter;
                HighlightRect.MouseLeave += Rectangle_MouseLeave;
                HighlightRect.MouseLeftButtonUp += Rectangle_MouseClick;
            }

            if (SelectedGrid != null)
            {
                SelectedGrid.MouseLeftButtonUp += Rectangle_MouseClick;
            }
        }
        #endregion

        public int Index { get; set; }

        private Image _image;

        public Image Image
        {
            get { return _image; }
            set
            {
                // All three menu checks are cleared first, so a null image leaves none checked;
                // otherwise exactly one is set below.
                _image = value;

                StretchMenuItem.IsChecked = false;
                ShowAllMenuItem.IsChecked = false;
                FillMenuItem.IsChecked = false;

                if (_image == null)
                {
                    IsHitTestVisible = false;
                    return;
                }

                // A non-clickable image ignores mouse input, which also blocks the hover highlight
                // and click-to-browse.
                IsHitTestVisible = Image.IsClickable;

                switch (Image.FillMode)
                {
                    case Image.fill_mode.IMAGE_FILL_MODE_STRETCH:
                        StretchMenuItem.IsChecked = true;
                        break;

                    case Image.fill_mode.IMAGE_FILL_MODE_SHOW_ALL_IMAGE:
                        ShowAllMenuItem.IsChecked = true;
                        break;

                    // Any mode other than stretch or show-all, fill area included, checks the Fill
                    // item.
                    default:
                        FillMenuItem.IsChecked = true;
                        break;
                }
            }
        }

        #region Event handlers
        /// <summary>
        /// A clickable image gets a white stroke with a black brush stored in Tag; a non-clickable
        /// one stays transparent. MouseLeave always resets both to transparent.
        /// </summary>
        private void Rectangle_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Rectangle r = (Rectangle)sender;
            if (r != null && Image != null)
            {
                if (Image.IsClickable)
                {
                    r.Tag = System.Windows.Media.Brushes.Black;
                    r.Stroke = System.Windows.Media.Brushes.White;
                }
                else
                {
                    r.Tag = System.Windows.Media.Brushes.Transparent;
                    r.Stroke = System.Windows.Media.Brushes.Transparent;
                }
            }
        }

        private void Rectangle_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Rectangle r = (Rectangle)sender;
            if (r != null)
            {
                r.Tag = System.Windows.Media.Brushes.Transparent;
                r.Stroke = System.Windows.Media.Brushes.Transparent;
            }
        }

        private void Rectangle_MouseClick(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Shared click handler for the three fill-mode items: the clicked item becomes the only
        /// checked one, and the mode follows from which item that is. If sender is some other menu
        /// item, none of the three stays checked, so the fill-area branch runs and checks Fill
        /// again.
        /// </summary>
        private void StretchMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MenuItem m = sender as MenuItem;
            if (m == null)
                return;

            StretchMenuItem.IsChecked = false;
            FillMenuItem.IsChecked = false;
            ShowAllMenuItem.IsChecked = false;
            m.IsChecked = true;

            if (StretchMenuItem.IsChecked)
                SetFillMode(Image.fill_mode.IMAGE_FILL_MODE_STRETCH);
            else if (ShowAllMenuItem.IsChecked)
                SetFillMode(Image.fill_mode.IMAGE_FILL_MODE_SHOW_ALL_IMAGE);
            else
            {
                SetFillMode(Image.fill_mode.IMAGE_FILL_MODE_FILL_AREA);
                FillMenuItem.IsChecked = true;
            }
        }

        /// <summary>
        /// The dialog model applies fill-mode and file changes to this control as they are made, so
        /// the values captured here are what a cancel restores.
        /// </summary>
        private void PropertiesMenu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Image == null)
                return;

            string filestring = Image.Filename;
            Image.fill_mode fillmode = Image.FillMode;
            ImageDialogModel dm = new ImageDialogModel(this);
            dm = (ImageDialogModel)DialogModel.OpenDialog(dm, System.Windows.Application.Current.MainWindow, ClickAwayMode.Normal, null, false, IntPtr.Zero, true, false, false);
            // Anything other than a result of true counts as cancel.
            if (true != dm.DialogResult)
            {
                if (Image.Filename != filestring)
                    SetImageFile(filestring);
                if (Image.FillMode != fillmode)
                    SetFillMode(fillmode);
                return;
            }

            // On OK the fill mode is already applied. The file is set only when the dialog's text
            // differs, so a file already applied by browsing does not raise ImageChanged a second
            // time.
            if (dm.FileString != Image.Filename)
                SetImageFile(dm.FileString);
        }

        private void ContextMenu_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            // Marking the event handled stops the menu from opening for a missing or non-clickable
            // image.
            if (_image == null || (_image != null && !_image.IsClickable))
            {
                e.Handled = true;
                return;
            }

            StretchMenuItem.IsChecked = false;
            ShowAllMenuItem.IsChecked = false;
            FillMenuItem.IsChecked = false;

            switch (Image.FillMode)
            {
                case Image.fill_mode.IMAGE_FILL_MODE_STRETCH:
                    StretchMenuItem.IsChecked = true;
                    break;

                case Image.fill_mode.IMAGE_FILL_MODE_SHOW_ALL_IMAGE:
                    ShowAllMenuItem.IsChecked = true;
                    break;

                case Image.fill_mode.IMAGE_FILL_MODE_FILL_AREA:
                    FillMenuItem.IsChecked = true;
                    break;

                // Unlike the Image setter, an unknown mode leaves all three items unchecked here.
                default:
                    break;
            }
        }

        /// <summary>
        /// Clicking the image opens the media file browser anchored at the clicked element, and the
        /// first selected asset becomes the new file through SetImageFile.
        /// </summary>
        private void Grid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!Image.IsClickable)
                return;

            FrameworkElement sourceElement = sender as FrameworkElement;
            if (sourceElement == null)
                return;

            FileBrowserHelper.XDFileBrowserController controller = new FileBrowserHelper.XDFileBrowserController();
            //Wait until the Filebrowser has finished and activate the main window
            FileBrowserHelper.XDFileBrowserController.RequestClose += (s, o) =>
            {
                System.Windows.Application.Current.MainWindow.Focus();
            };
            controller.FileBrowserFinished += ((ss, ee) =>
            {
                // An error is reported, but the asset list is still read afterwards.
                if (!String.IsNullOrEmpty(ee.Error))
                {
                    NotificationSystem.Instance.AddMessage("Unhandled Filebrowser Exception: " + ee.Error,
                        PriorityLevel.HIGH, false, false);
                }
                // With single selection only the first asset is used; an empty list leaves the
                // file unchanged.
                if (ee.ListOfAssets.Count > 0)
                {
                    FileBrowserHelper.Asset asset = ee.ListOfAssets.First();
                    if (asset != null)
                    {
                        SetImageFile(asset.Filename);
                    }
                }
            });

            controller.OpenFileBrowser(sourceElement, System.Windows.Controls.SelectionMode.Single,
                DirectoryProperties.ShortcutType.MEDIA, DirectoryProperties.ShortcutType.UNDEFINED, new System.Drawing.Point(0, 0), -1);
        }

        /// <summary>
        /// Public entry point for fill-mode changes. It does nothing when there is no Image, and
        /// otherwise always raises FillChanged, even if the mode is unchanged.
        /// </summary>
        public void SetFillMode(Image.fill_mode mode)
        {
            if (Image == null)
                return;

            Image.FillMode = mode;
            if (FillChanged != null)
                FillChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Public entry point for file changes. It does nothing when there is no Image, and
        /// otherwise always raises ImageChanged, even if the name is unchanged.
        /// </summary>
        public void SetImageFile(string filename)
        {
            if (Image == null)
                return;

            Image.Filename = filename;
            if (ImageChanged != null)
                ImageChanged(this, EventArgs.Empty);
        }
    }
}
