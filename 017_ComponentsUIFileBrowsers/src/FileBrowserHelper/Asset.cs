using System.Collections.Concurrent;
using System.Linq;

namespace Components.UI.FileBrowsers.FileBrowserHelper
{
	/// <summary>
	/// This is the old-style asset that we get from the bin browser. Should only use it to read/write
	/// old-style kit bins or lib sets...
	/// </summary>
	public class Asset
	{
		public string Name { get; set; }
		public string Filename { get; set; }
		/// <summary>
		/// Nullable so an unset point stays distinct from zero.
		/// </summary>
		public double? InPoint { get; set; }
		public double? OutPoint { get; set; }
		public string Comment { get; set; }
		/// <summary>
		/// Free-form type text, stored as given.
		/// </summary>
		public string CustomType {get;set;}
	}
}
