/*
 * Read-only list of six standard resolutions from 854x480 up to 3840x2160, in order of pixel
 * count. The entries are the shared static instances, so changing one through any collection
 * changes it everywhere. QHD and UQHD start disabled, SD is NTSC-only and SDPAL is PAL-only.
 */
using System.Collections.ObjectModel;

namespace Components.UI.RemoteStreaming.ViewModels
{
    public sealed class VideoResolutionCollection : ReadOnlyCollection<VideoResolution>
    {
        public static readonly VideoResolution SD = new VideoResolution(854, 480, true, false, true);
        public static readonly VideoResolution SDPAL = new VideoResolution(768, 576, true, true, false);
        public static readonly VideoResolution HD = new VideoResolution(1280, 720, true, true, true);
        public static readonly VideoResolution FHD = new VideoResolution(1920, 1080, true, true, true);
        public static readonly VideoResolution QHD = new VideoResolution(2560, 1440, false, true, true);
        public static readonly VideoResolution UQHD = new VideoResolution(3840, 2160, false, true, true);

        public VideoResolutionCollection()
            : base(new System.Collections.Generic.List<VideoResolution> { SD, SDPAL, HD, FHD, QHD, UQHD })
        {
        }
    }
}
