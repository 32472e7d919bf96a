/*
 * Launch action for the "facetime" target that posts a warning-priority notification about
 * FaceTime instability and reports success by returning true.
 */
using Components.UI.Config;

namespace Components.UI.VideoControls.AppDesktop.AppLaunchActions;

[AppLaunchActionTarget("facetime")]
public class FaceTimeWarningLauchAction : AppLaunchAction
{
	public override bool DoAction()
	{
		NotificationSystem.Instance.AddMessage("Please note that the newly released FaceTime implementation for Windows is somewhat unstable, and you may experience performance issues or dropped connections while using it.", PriorityLevel.Warning, false, false);
		return true;
	}
}
