using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Reads the shell association for ".html" to get the default browser's friendly name, ProgID or
/// executable path.
/// </summary>
class DetectDefaultBrowser
{
	#region structs and enums

	[Flags]
	private enum AssocF
	{
		None = 0
	}

	private enum AssocStr
	{
		Executable = 2,
		FriendlyAppName = 4,
		ProgID = 20
	}

	#endregion

	#region Dllimport

	[DllImport("Shlwapi.dll", SetLastError = true)]
	private static extern uint AssocQueryString(
		AssocF flags, AssocStr str,
		string pszAssoc,
		string pszExtra,
		[Out] StringBuilder pszOut,
		[In, Out] ref uint pcchOut
		);

	#endregion

	#region private methods
	string GetBrowserParameter(AssocStr p, string error)
	{

		// The size is counted in characters and matches the buffer capacity; AssocQueryString
		// writes the length it used back into it.
		uint size = 512;
		StringBuilder buffer = new StringBuilder((int)size);
		const string registeredProduct = ".html";

		// Any non-zero HRESULT throws with the caller's message; there is no retry with a larger
		// buffer.
		if (AssocQueryString(AssocF.None, p, registeredProduct, null, buffer, ref size) != 0)
		{
			throw new InvalidOperationException(error);
		}

		return buffer.ToString();
	}

	#endregion

	#region public methods
	/// <summary>
	/// The Name of the Default browser as it appears in the Title in the top-left of the browser
	/// </summary>
	/// <returns>Name of the browser</returns>
	public string GetDisplayName()
	{
		return GetBrowserParameter(AssocStr.FriendlyAppName, "Could not find browser name");
	}

	/// <summary>
	/// The tag the browser uses in the registery
	/// </summary>
	/// <returns>Registry tag</returns>
	public string GetShortName()
	{
		return GetBrowserParameter(AssocStr.ProgID, "Could not find browser short name");
	}

	/// <summary>
	/// Full filepath of the exe of default browser
	/// </summary>
	/// <returns>Full path of browser</returns>
	public string GetExePath()
	{
		return GetBrowserParameter(AssocStr.Executable, "Could not find browser path");
	}
	#endregion
}
