/*
 * Class attribute naming the application tag a help control serves, such as "skypetx"; subclasses
 * do not inherit it.
 */
using System;

namespace Components.UI.VideoControls.AppDesktop.Help;

[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
public class HelpTargetAttribute : Attribute
{
	public readonly string Target;

	public HelpTargetAttribute(string target)
	{
		Target = target;
	}
}
