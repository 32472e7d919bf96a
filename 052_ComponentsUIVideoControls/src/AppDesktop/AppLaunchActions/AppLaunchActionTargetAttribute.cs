/*
 * Class attribute naming the launch target an AppLaunchAction subclass applies to; Init only picks
 * classes that carry it.
 */
using System;

namespace Components.UI.VideoControls.AppDesktop.AppLaunchActions;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
public class AppLaunchActionTargetAttribute : Attribute
{
	public readonly string Target;

	public AppLaunchActionTargetAttribute(string target)
	{
		Target = target;
	}
}
