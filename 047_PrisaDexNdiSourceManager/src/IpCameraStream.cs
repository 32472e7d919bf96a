/*
 * Stream choice whose URL and display text come from subclass format strings, filled with the
 * one-based index, so _index 0 shows as 1.
 */
namespace PrisaDex.NdiSourceManager
{
	public abstract class IpCameraStream
	{
		protected int _index;
		public string GetUrl()
		{
			return string.Format( UrlFormat, _index + 1 );
		}

		public override string ToString()
		{
			return string.Format( StreamFriendlyFormat, _index + 1 );
		}

		public abstract string StreamFriendlyFormat { get; }

		public abstract string UrlFormat { get; }
	}
}
