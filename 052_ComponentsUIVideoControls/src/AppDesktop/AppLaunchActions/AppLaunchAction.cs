/*
 * Base for actions run at app launch; Init scans this assembly for concrete subclasses marked with
 * AppLaunchActionTargetAttribute and looks up each one's parameterless constructor.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Components.UI.VideoControls.AppDesktop.AppLaunchActions;

public abstract class AppLaunchAction
{
	public abstract bool DoAction();

	public static void Init()
	{
		(from x in typeof(AppLaunchAction).Assembly.GetTypes()
			where typeof(AppLaunchAction).IsAssignableFrom(x) && !x.IsAbstract && x.GetCustomAttributes<AppLaunchActionTargetAttribute>(inherit: false).Any()
			select x).ToList().ForEach(delegate(Type x)
		{
			x.GetConstructor(Type.EmptyTypes);
		});
	}
}
