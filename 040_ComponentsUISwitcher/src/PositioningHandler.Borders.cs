using System;
using System.Windows;
using System.Windows.Controls;
using Components.UI.Config;
using Components.UI.FileBrowsers.FileBrowserHelper;
using Components.UI.VideoControls;

namespace Components.UI.Switcher;

public abstract partial class PositioningHandler
{
	/// <summary>
	/// A border preset's "set" (from its popup): the file browser opens on the border folders;
	/// the chosen file becomes the preset's border, the preset the selected one and borders are
	/// turned on. The popup closes after any answer.
	/// </summary>
	private void OpenBorderPreset(object sender, BorderPreset.SetEventArgs e)
	{
		BorderPreset preset = sender as BorderPreset;
		if (preset == null || BorderPresets == null)
		{
			return;
		}
		int index = Array.IndexOf(BorderPresets, preset);
		FrameworkElement owner = e?.Popup?.PlacementTarget as FrameworkElement ?? Application.Current?.MainWindow;
		if (owner == null)
		{
			return;
		}

		var controller = new XDFileBrowserController();
		controller.FileBrowserFinished += (s, ee) =>
		{
			if (ee.ListOfAssets != null && ee.ListOfAssets.Count == 1 && !string.IsNullOrEmpty(ee.ListOfAssets[0].Filename))
			{
				preset.Filename = ee.ListOfAssets[0].Filename;
				if (index >= 0)
				{
					BorderIndex = index;
				}
				IsBorderEnabled = true;
			}
			if (e?.Popup != null)
			{
				e.Popup.IsOpen = false;
			}
		};
		controller.OpenFileBrowser(owner, SelectionMode.Single, DirectoryProperties.ShortcutType.Borders, DirectoryProperties.ShortcutType.Borders);
	}
}
