using System;

namespace Framework.UI.Video
{
	/// <summary>
	/// Creation of view models, lists and builders from the types that bindings name.
	/// </summary>
	public static class TypeExtensions
	{
		/// <summary>
		/// A new instance of the type, made with the constructor that takes the arguments, as T.
		/// </summary>
		public static T CreateInstance<T>(this Type type, params object[] args)
		{
			return (T)Activator.CreateInstance(type, args);
		}
	}
}
