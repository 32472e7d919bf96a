namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// How the capture engine crops an app's window and its callers' areas, and the size of the
    /// output thumbnails; sent as XML in the app's LayoutConfig.
    /// </summary>
    public class CropConfig
    {
        public int WndCropLeft { get; set; }

        public int WndCropTop { get; set; }

        public int WndCropRight { get; set; }

        public int WndCropBottom { get; set; }

        public int CallerCropLeft { get; set; }

        public int CallerCropTop { get; set; }

        public int CallerCropRight { get; set; }

        public int CallerCropBottom { get; set; }

        public int OutputThumbWidth { get; set; }

        public int OutputThumbHeight { get; set; }
    }
}
