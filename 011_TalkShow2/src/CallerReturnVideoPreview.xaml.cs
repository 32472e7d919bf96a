/*
 * Preview window that shows one caller or return feed from the switcher. Picking an item in a
 * combo box stores that item's Tag on the window. Both the selection handler and
 * UpdatePreviewSource turn the Tag into a switcher preview number and write an external video
 * source, the audio type and the row numbers into VideoSource. These writes run inside a
 * ChangeBlock on the owning RootViewModel and repeat until ChangedAndSync reports success.
 */
using System.Windows;
using System.Windows.Controls;
using Framework.UI.Video;
using Components.UI.Services;
using Components.UI.RemoteCapture;
using FrameWork.Data.Switcher;

namespace TalkShow2
{
    /// <summary>
    /// Interaction logic for CallerReturnVideoPreview.xaml
    /// </summary>
    public partial class CallerReturnVideoPreview : PreviewWindow
    {
        /// <summary>
        /// Element that hosts the video; it falls back to the window itself when the XAML has no
        /// PreviewGrid.
        /// </summary>
        FrameworkElement m_PreviewArea;
        /// <summary>
        /// HUD element; it stays null when the XAML has no HudGrid.
        /// </summary>
        FrameworkElement m_HudArea;

        #region Constructors
        public CallerReturnVideoPreview()
            : base()
        {
            InitializeComponent();

            m_PreviewArea = this.FindName("PreviewGrid") as FrameworkElement;
            if (m_PreviewArea == null)
            {
                m_PreviewArea = this;
            }
            m_HudArea = this.FindName("HudGrid") as FrameworkElement;

            SetSubControlEvents();
        }

        public override FrameworkElement PreviewArea
        {
            get { return m_PreviewArea; }
        }

        public override FrameworkElement HudArea
        {
            get { return m_HudArea; }
        }

        public App TalkShowApp
        {
            get { return m_App as App; }
        }

        private void OnCallerReturnSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            if (VideoSource == null)
                return;

            // Get Selected Item (if any)
            ComboBox theComboBox = sender as ComboBox;
            if (theComboBox == null)
                return;

            FrameworkElement theSelectedItem = theComboBox.SelectedItem as FrameworkElement;
            if (theSelectedItem == null)
                return;


            // Set caller to preview
            //     Tag = Caller1 ... . Caller4
            //     Tag = Ret1    ... . Ret4
            Tag = theSelectedItem.Tag;

            // Falls back to the app's switcher display settings when the source has no owner, so
            // the change block always has a view model to work against.
            Framework.UI.Video.RootViewModel owner = (VideoSource.Owner != null) ? VideoSource.Owner : theApp.SwitcherDisplaySettings;
            using (Framework.UI.Video.RootViewModel.ChangeBlock vmChangeBlock = new Framework.UI.Video.RootViewModel.ChangeBlock(owner))
            {
                // The body reruns whenever ChangedAndSync returns false, so every write in it must
                // give the same result when repeated.
                do
                {
                    int nPreviewNumber = GetSwitcherPreviewNum(Tag.ToString());
                    VideoSource.VideoType = display_settings.Types.video_source_type.Types.video_source_enum.External;
                    VideoSource.VideoRowNum = nPreviewNumber;
                    VideoSource.AudioType = GetAudioType();
                    VideoSource.AudioRowNum = nPreviewNumber;

                    UpdatePreviewRects();
                } while (!owner.ChangedAndSync(vmChangeBlock));
            }
        }

        public override bool UpdatePreviewSource()
        {
            // With no source there is nothing to update, and this counts as success.
            if (VideoSource == null)
                return true;

            bool success = true;
            
            // Same owner fallback and retry loop as the selection handler, driven by the Tag
            // stored there.
            Framework.UI.Video.RootViewModel owner = (VideoSource.Owner != null) ? VideoSource.Owner : theApp.SwitcherDisplaySettings;
            using (Framework.UI.Video.RootViewModel.ChangeBlock vmChangeBlock = new Framework.UI.Video.RootViewModel.ChangeBlock(owner))
            {
                do
                {
                    int nPreviewNumber = GetSwitcherPreviewNum(Tag.ToString());
                    VideoSource.VideoType = display_settings.Types.video_source_type.Types.video_source_enum.External;
                    VideoSource.VideoRowNum = nPreviewNumber;
                    VideoSource.AudioType = GetAudioType();
                    VideoSource.AudioRowNum = nPreviewNumber;

                    UpdatePreviewRects();
                } while (! owner.ChangedAndSync(vmChangeBlock));
            }

            return success;
        }
        #endregion
    }
}
