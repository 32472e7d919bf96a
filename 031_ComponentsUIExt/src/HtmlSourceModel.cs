namespace Components.UI.Ext
{
	using System;
	using System.Windows.Media;
	using Framework.UI;
	using Framework.UI.Localization;

	public class HtmlSourceModel : ExternalSourceModel
	{
		public int IsFlowicsOverlayForInd { get; set; } = -1;
		private const int MAX_HTML_NAME = 25;

		public static string UrlWithTrailingSlash(string url)
		{
			if (string.IsNullOrEmpty(url))
				return url;

			if (url.EndsWith("/"))
				return url;

			return url + "/";
		}

		public static string CleanupUrl(string url)
		{
			if (string.IsNullOrEmpty(url))
				return url;

			var cleanUrl = url;
			cleanUrl = cleanUrl.Trim();
			cleanUrl = cleanUrl.Substring(0, Math.Min(MAX_HTML_NAME, cleanUrl.Length));

			return cleanUrl;
		}

		public HtmlSourceModel(string url)
		{
			Id = m_globalIndex++;
			URL = url;
			Name = CleanupUrl(url);
			DisplayCategory = LocalizedString.GetStringResource("Local");
			DisplayItemLabel = Name;
			InputSourceType = InputSourceType.HtmlSource;
			IsVideoSource = true;
		}
		public HtmlSourceModel()
		{
			InputSourceType = InputSourceType.HtmlSource;
		}

		/// <summary>
		/// The name and label are derived from the new URL, but Id stays the same.
		/// </summary>
		public void UpdateUrl(string url)
		{
			var name = CleanupUrl(url);
			this.URL = url;
			this.Name = name;
			this.DisplayItemLabel = name;
		}

		/// <summary>
		/// The page's option (the host's index for it) and the size it is shown at: width, height
		/// and whether it is portrait; the web browser opens the page at that size.
		/// </summary>
		public int HtmlOption { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public bool IsPortrait { get; set; }

		public override ImageSource Thumbnail { get { return DefaultThumbnail; } }

		public int Id { get; private set; }
		private static int m_globalIndex = 1;
	}
}
