/*
 * Backs the image properties dialog opened by ImageControl. It exposes the current file and fill
 * mode as dependency properties, plus a fixed dictionary that maps the three fill modes to display
 * labels. Edits reach the owning control at once: a fill-mode change calls SetFillMode through the
 * property callback, and a browsed file calls SetImageFile, so the caller must roll back on
 * cancel. The initialized flag keeps the constructor's own assignments from being pushed back to
 * the control.
 */
using Framework.UI;
using Framework.UI.Commands;
using Microsoft.Win32;
using Processing.Text.CLR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Components.UI.Config;
using Components.UI.FileBrowsers;
using FileBrowserHelper = Components.UI.FileBrowsers.FileBrowserHelper;

namespace Components.UI.CG
{
    public class ImageDialogModel : DialogModel
    {
        #region Constructor
        /// <summary>
        /// Stays false when the control or its Image is null, and in that case FillMode edits are
        /// never forwarded.
        /// </summary>
        private bool m_initialized = false;
        private ImageControl m_imageControl;

        public ImageDialogModel(ImageControl imageControl)
        {
            m_imageControl = imageControl;

            FillModeItems = new Dictionary<Image.fill_mode, string>();
            FillModeItems.Add(Image.fill_mode.IMAGE_FILL_MODE_STRETCH, "Stretch");
            FillModeItems.Add(Image.fill_mode.IMAGE_FILL_MODE_FILL_AREA, "Fill Area");
            FillModeItems.Add(Image.fill_mode.IMAGE_FILL_MODE_SHOW_ALL_IMAGE, "Show All Image");

            // m_initialized is set only after both assignments. If it were set earlier, assigning
            // FillMode would run FillModeChanged and write the same value back to the control,
            // raising FillChanged.
            if (m_imageControl != null && m_imageControl.Image != null)
            {
                FileString = m_imageControl.Image.Filename;
                FillMode = m_imageControl.Image.FillMode;
                m_initialized = true;
            }
        }
        #endregion

        #region Properties

        public string FileString
        {
            get { return (string)GetValue(FileStringProperty); }
            set { SetValue(FileStringProperty, value); }
        }
        public Dictionary<Image.fill_mode, string> FillModeItems { get; set; }
        public Image.fill_mode FillMode
        {
            get { return (Image.fill_mode)GetValue(FillModeProperty); }
            set { SetValue(FillModeProperty, value); }
        }

        /// <summary>
        /// Each read creates a new DelegateCommand bound to BrowseFile.
        /// </summary>
        public ICommand BrowseFileCommand
        {
            get { return new DelegateCommand<object>(BrowseFile); }
        }

        public FrameworkElement VisualElement { get; set; }

        #endregion

        /// <summary>
        /// Callback of FillModeProperty. WPF calls it only when the value actually changes, so
        /// choosing the current mode again sends nothing to the control.
        /// </summary>
        private static void FillModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ImageDialogModel dm = sender as ImageDialogModel;
            if (dm == null)
                return;

            if (!dm.m_initialized)
                return;

            if (dm.m_imageControl != null)
                dm.m_imageControl.SetFillMode(dm.FillMode);
        }

        /// <summary>
        /// The command parameter must be a FrameworkElement to anchor the browser; any other
        /// parameter does nothing.
        /// </summary>
        public void BrowseFile(object sender)
        {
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
                if (!String.IsNullOrEmpty(ee.Error))
                {
                    NotificationSystem.Instance.AddMessage("Unhandled Filebrowser Exception: " + ee.Error,
                        PriorityLevel.HIGH, false, false);
                }
                if (ee.ListOfAssets.Count > 0)
                {
                    FileBrowserHelper.Asset asset = ee.ListOfAssets.First();
                    if (asset != null)
                    {
                        // FileString is updated for the dialog, and the same file is applied to
                        // the control immediately.
                        FileString = asset.Filename;
                        if (m_imageControl != null)
                            m_imageControl.SetImageFile(FileString);
                    }
                    return;
                }
            });

            // Click-away is forced to Normal while the browser is open. A second
            // FileBrowserFinished handler restores the previous mode.
            var oldMode = TemplatedDialog.ClickAwayMode;
            TemplatedDialog.ClickAwayMode = ClickAwayMode.Normal;
            controller.FileBrowserFinished += ((s, ee) =>
            {
                TemplatedDialog.ClickAwayMode = oldMode;
            });

            controller.OpenFileBrowser(sourceElement, System.Windows.Controls.SelectionMode.Single,
                DirectoryProperties.ShortcutType.MEDIA, DirectoryProperties.ShortcutType.UNDEFINED, new System.Drawing.Point(0, 0), -1);
        }

        /// <summary>
        /// The clone reads from the control's current Image, not from the values edited in this
        /// model.
        /// </summary>
        public override object Clone()
        {
            return new ImageDialogModel(m_imageControl);
        }

        public static readonly DependencyProperty FileStringProperty =
            DependencyProperty.Register("FileString", typeof(string), typeof(ImageDialogModel),
            new PropertyMetadata(string.Empty));

        /// <summary>
        /// The default is fill area, and together with the initialized check, constructing the
        /// model never pushes a mode to the control.
        /// </summary>
        public static readonly DependencyProperty FillModeProperty =
            DependencyProperty.Register("FillMode", typeof(Image.fill_mode), typeof(ImageDialogModel),
            new PropertyMetadata(Image.fill_mode.IMAGE_FILL_MODE_FILL_AREA, FillModeChanged));
    }
}
