/*
 * String helpers: ContainsValue reports whether any passed value is non-null and non-empty, and
 * IsEmpty wraps string.IsNullOrEmpty.
 */
using System;

namespace Modules.UI.Importing
{
	public static class ExperimentalExtensions
	{
		public static bool ContainsValue(this string obj, params string[] values)
		{
			foreach (string item in values)
			{
				if (!string.IsNullOrEmpty(item))
				{
					return true;
				}
			}
			return false;
		}
		public static bool IsEmpty(this String value)
		{
			return string.IsNullOrEmpty(value);
		}
	}
}
