/*
 * Static helpers for property-change notifications; calls to VerifyProperty are compiled out of
 * non-DEBUG builds by the Conditional attribute.
 */
namespace Modules2.Replay.WPF
{
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Reflection;

	public static class ObserverHelpers
	{
		[DebuggerStepThrough]
		public static bool IsRefreshPropertyChange(PropertyChangedEventArgs e)
		{
			// A null argument or an empty property name counts as a refresh of all properties
			// rather than a change to one.
			return e == null || string.IsNullOrEmpty(e.PropertyName);
		}

		[Conditional("DEBUG"), DebuggerStepThrough]
		public static void VerifyProperty(object obj, PropertyChangedEventArgs e)
		{
		}

		[Conditional("DEBUG"), DebuggerStepThrough]
		static public void VerifyProperty(object obj, string propertyName)
		{
			if (string.IsNullOrEmpty(propertyName) || propertyName.EndsWith("[]"))
			{
				return;
			}
			obj.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
		}
	}
}
