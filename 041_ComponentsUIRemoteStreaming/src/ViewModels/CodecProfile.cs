/*
 * Pairs an H264Profile value with a display name, both fixed by the constructor.
 */
namespace Components.UI.RemoteStreaming.ViewModels
{
	public class CodecProfile
	{
		public CodecProfile(H264Profile profile, string name)
		{
			Profile = profile;
			ProfileName = name;
		}
		public H264Profile Profile { get; set; }
		public string ProfileName { get; set; }
	}
}
