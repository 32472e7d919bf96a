using System;
using System.Windows;
using System.Windows.Media;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// The tree searches of UiUtils that every overload ends in.
	/// </summary>
	public static partial class UiUtils
	{
		/// <summary>
		/// Walks up the logical tree starting from current, so current itself is returned if it is
		/// a T matching cond. A null cond accepts any T.
		/// </summary>
		public static T GetLogicalParent<T>(DependencyObject current, Predicate<T> cond) where T : DependencyObject
		{
			while (current != null)
			{
				if (current is T)
				{
					if (cond == null || cond(current as T))
					{
						return current as T;
					}
				}
				current = LogicalTreeHelper.GetParent(current);
			}
			return null;
		}

		/// <summary>
		/// Breadth-first at each level: direct children are checked before any grandchildren, so a
		/// shallow match wins over a deeper one found earlier in child order. Children that are not
		/// DependencyObjects recurse with null and stop there.
		/// </summary>
		public static T GetLogicalChild<T>(DependencyObject current, Predicate<T> cond) where T : DependencyObject
		{
			if (current == null)
				return null;
			foreach (object obj in LogicalTreeHelper.GetChildren(current))
				if (obj is T && (cond == null || cond(obj as T)))
					return obj as T;
			foreach (object obj in LogicalTreeHelper.GetChildren(current))
			{
				T child = GetLogicalChild(obj as DependencyObject, cond);
				if (child != null)
					return child;
			}
			return null;
		}

		/// <summary>
		/// The root is excluded even if it is a T, and the walk stops there. If GetParent throws,
		/// for example on a non-visual such as a content element, the search gives up and returns
		/// null.
		/// </summary>
		public static T GetVisualParent<T>(DependencyObject current, DependencyObject root, Predicate<T> cond) where T : DependencyObject
		{
			while (current != null)
			{
				if (current == root)
				{
					break;
				}
				if (current is T)
				{
					if (cond == null || cond(current as T))
					{
						return current as T;
					}
				}
				try
				{
					current = VisualTreeHelper.GetParent(current);
				}
				catch { return default(T); }
			}
			return null;
		}

		/// <summary>
		/// Same order as the logical search: all direct children are tested first, then each
		/// subtree is searched in order.
		/// </summary>
		public static T GetVisualChild<T>(DependencyObject current, Predicate<T> cond) where T : DependencyObject
		{
			if (current == null)
			{
				return null;
			}
			int childrenCount = VisualTreeHelper.GetChildrenCount(current);
			if (childrenCount == 0)
			{
				return null;
			}
			for (int i = 0; i < childrenCount; i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(current, i);
				if (child is T)
				{
					if (cond == null || cond(child as T))
					{
						return child as T;
					}
				}
			}
			for (int j = 0; j < childrenCount; j++)
			{
				T visualChild = GetVisualChild<T>(VisualTreeHelper.GetChild(current, j), cond);
				if (visualChild != null)
				{
					return visualChild;
				}
			}
			return null;
		}
	}
}
