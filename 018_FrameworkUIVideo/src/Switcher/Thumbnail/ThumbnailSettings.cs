
/*
 * Keeps the switcher's thumbnail list under the fixed name Switcher.thumbnail_settings; the list
 * starts as an empty collection.
 */
namespace Framework.UI.Video.Switcher.Thumbnail
{
	public class ThumbnailSettings : RootViewModel<FrameWork.Data.Switcher.thumbnail_settings.Builder>
	{
		[VmBinding("ThumbnailsList")]
		public ThreadSafeObservableCollection<Thumbnail> Thumbnails { get; set; } = new ThreadSafeObservableCollection<Thumbnail>();

		public ThumbnailSettings() : base ("Switcher.thumbnail_settings")
		{
		}
	}
}
