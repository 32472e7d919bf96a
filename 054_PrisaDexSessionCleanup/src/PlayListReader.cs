using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrisaDex.SessionCleanup
{
	/// <summary>
	/// A playlist of a session as the replay saves it: &lt;playlist name=...&gt; holding one
	/// &lt;playlist_item&gt; an item. A file that is not such XML throws.
	/// </summary>
	public class PlayListReader
	{
		public PlayListReader(string path)
		{
			XElement list = XElement.Load(path);
			ListName = (string)list.Attribute("name") ?? "";
			Items = list.Elements("playlist_item").Select(item => new PlayListClip(item)).ToList();
		}

		public string ListName { get; }

		public List<PlayListClip> Items { get; }
	}
}
