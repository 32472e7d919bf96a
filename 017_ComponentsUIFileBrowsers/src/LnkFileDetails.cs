using System;
using System.Runtime.InteropServices;
using System.Text;
using IWshRuntimeLibrary;

namespace Components.UI.FileBrowsers
{
  public class LnkFileDetails
  {
    public bool IsValid { get; private set; }

    public string FullName { get; private set; }
    public string TargetPath { get; private set; }
    public string IconLocation { get; private set; }
    public string WorkingDirectory { get; private set; }
    public string Arguments { get; private set; }

    /// <summary>
    /// Reads the shortcut at lnkPath. Any exception is swallowed, so failures leave IsValid false
    /// and all strings null.
    /// </summary>
    public LnkFileDetails(string lnkPath, string osPath = null)
    {
      try
      {
        var shell = new WshShell();
        var shortcut = shell.CreateShortcut(lnkPath) as IWshShortcut;

        if (shortcut != null)
        {
          FullName = shortcut.FullName;
          TargetPath = shortcut.TargetPath;
          WorkingDirectory = shortcut.WorkingDirectory;
          IconLocation = shortcut.IconLocation;
          Arguments = shortcut.Arguments;
          // Set before the installer lookup, which can clear it again.
          IsValid = true;

          if (!string.IsNullOrEmpty(osPath))
          {
            // Only targets under osPath are checked with the installer; comparison ignores case,
            // so mixed-case paths still match.
            if (TargetPath.StartsWith(osPath, StringComparison.OrdinalIgnoreCase))
            {
              // If the .lnk was using Darwin to install the software, the target path will actually be off in the 
              // machine Temp directory, and so will be a useless path for us. However, Darwin supports querying of 
              // the path in the target component

              // Query the 'Darwin Install'-ed .lnk to find which Product and Component it is linked to
              var productCode = new StringBuilder(64); // 38 (guid+braces) + null terminator (39, but leave an extra for safety)
              var componentCode = new StringBuilder(64); // 38 (guid+braces) + null terminator (39, but leave an extra for safety)

              // Zero means success; on any other result the shortcut's own TargetPath is kept and
              // IsValid stays true.
              if (MsiGetShortcutTarget(lnkPath, productCode, null, componentCode) == 0)
              {
                // We are now able to query the component

                // Now query the length of the Component's path, initialize with MAX_PATH 
                var pathSb = new StringBuilder(260);
                uint pathSize = 260;

                var errorCode = (int)MsiGetComponentPath(productCode.ToString(), componentCode.ToString(), pathSb, ref pathSize);

                // MOREDATA means the path exceeded the buffer and pathSize now holds the needed
                // length; the Int16.MaxValue bound caps how large a retry buffer may grow.
                if (INSTALLSTATE_MOREDATA == errorCode && pathSize < Int16.MaxValue)
                {
                  // Fine, above MAX_PATH. Reinitialize with the required pathSize, and requery
                  pathSize++; // Add one for the null terminator
                  pathSb = new StringBuilder((int)pathSize);
                  errorCode = (int)MsiGetComponentPath(productCode.ToString(), componentCode.ToString(), pathSb, ref pathSize);
                }


                if (INSTALLSTATE_LOCAL == errorCode)
                {
                  TargetPath = pathSb.ToString();
                }
                else
                {
                  // An advertised shortcut whose component is not installed locally is reported
                  // invalid, leaving TargetPath as the shortcut's own value.
                  IsValid = false;
                }
              }
            }
          }
        }
      }
      catch { }
    }

    #region Native

    /// <summary>
    /// Installer return codes compared against MsiGetComponentPath results.
    /// </summary>
    private const int INSTALLSTATE_MOREDATA = -3;
    private const int INSTALLSTATE_LOCAL = 3;

    [DllImport("msi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    static extern UInt32 MsiGetShortcutTarget(
      [MarshalAs(UnmanagedType.LPWStr), In] string szShortcutTarget,
      [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder szProductCode,
      [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder szFeatureId,
      [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder szComponentCode);

   
    [DllImport("msi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    static extern int MsiGetComponentPath(
      [MarshalAs(UnmanagedType.LPWStr), In] string szProduct,
      [MarshalAs(UnmanagedType.LPWStr), In] string szComponent,
      [MarshalAs(UnmanagedType.LPWStr), Out] StringBuilder lpPathBuf,
      [In, Out] ref UInt32 pcchBuf);

    #endregion
  }
}
