/*
 * Couples a display name with an image rotation type, both fixed once constructed.
 */
using ImageTransform = FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.Types;

namespace Components.UI.IsoMonitors
{
	public class RotationMode
	{
		public string DisplayName { get; private set; }
		public ImageTransform.rotation_type Mode { get; private set; }

		public RotationMode(string displayName, ImageTransform.rotation_type mode)
		{
			this.DisplayName = displayName;
			this.Mode = mode;
		}
	}

}
