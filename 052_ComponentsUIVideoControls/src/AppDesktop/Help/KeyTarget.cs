/*
 * Holds a "Slide"-prefixed resource key, its storyboard and the number parsed from it, so
 * "Slide03_In" gets Index 3; any parse failure sets Index -1.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace Components.UI.VideoControls.AppDesktop.Help;

public sealed class KeyTarget
{
	public readonly int Index;

	public readonly string Key;

	public readonly Storyboard Storyboard;

	public KeyTarget(string key, ResourceDictionary resources)
	{
		try
		{
			Key = key;
			string keyIndex = Key.Split('_')[0].Split(new string[1] { "Slide" }, System.StringSplitOptions.None)[1];
			Index = int.Parse(keyIndex);
			Storyboard = resources[Key] as Storyboard;
		}
		catch
		{
			Index = -1;
		}
	}
}
