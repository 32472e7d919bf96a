namespace Framework.UI.Video
{
	/// <summary>
	/// An object that can put its settings back to their defaults.
	/// </summary>
	public interface IRestoresDefaults
	{
		/// <summary>
		/// With isNewViewModel true, values that a new object already holds are left as they are.
		/// </summary>
		void RestoreDefaults(bool isNewViewModel = false);
	}
}
