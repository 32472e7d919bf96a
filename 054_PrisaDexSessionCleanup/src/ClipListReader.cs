using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrisaDex.SessionCleanup
{
	/// <summary>
	/// A clip list of a session as the replay saves it: &lt;clip_list name=...&gt; holding one
	/// &lt;clip&gt; a clip. A file that is not such XML throws.
	/// </summary>
	public class ClipListReader
	{
		public ClipListReader(string path)
		{
			XElement list = XElement.Load(path);
			ListName = (string)list.Attribute("name") ?? "";
			Clips = list.Elements("clip").Select(clip => new ClipDetails(clip)).ToList();
		}

		public string ListName { get; }

		public List<ClipDetails> Clips { get; }
	}
}
