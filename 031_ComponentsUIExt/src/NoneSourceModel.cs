/*
 * A placeholder input source that holds only a name and the None source type. It shows the default
 * thumbnail and sets no URL, id or display label.
 */
using Components.UI.Config;
using Components.UI.Services.Interfaces.Entities;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video;
using Framework.UI.Video.Network;
using Framework.UI.Video.Playback;
using System.Windows.Media;

namespace Components.UI.Ext
{
	public class NoneSourceModel : ExternalSourceModel
	{
		public NoneSourceModel(string name)
		{
			Name = name;
			InputSourceType = InputSourceType.None;
		}

		public override ImageSource Thumbnail { get { return DefaultThumbnail; } }
	}
}
