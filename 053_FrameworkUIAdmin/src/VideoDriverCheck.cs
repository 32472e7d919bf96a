using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using FrameWork.Win32Utilities;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace Framework.UI.Admin
{
    public class VideoDriverCheck
    {
        /// <summary>
        /// Holds the four Win32_VideoController properties for one adapter. Any of them can be null
        /// after the WMI read.
        /// </summary>
        public class VideoDriverInfo
        {
            public VideoDriverInfo(){}

            public string AdapterCompatibility { get; set; } = string.Empty;
            public string DriverDate { get; set; } = string.Empty;
            public string DriverVersion { get; set; } = string.Empty;
            public string Name { get; set; } = string.Empty;
        }

        public const int UNLIMITED = (-1);
        private bool IsWindows10;

        public string OldDriverCardName { get; private set; } = string.Empty;        

        /// <summary>
        /// Minimum versions are in the joined last-two-parts form described where they are parsed,
        /// and minimum dates are yyyymmdd integers.
        /// </summary>
        private int NVidiaMinVersion = 139077;
        private int NVidiaMinDate = 20180123;
        private int IntelMinVersion = 154000;
        private int IntelMinDate = 20150115;
        private int IntelWin7MinVersion = 144000;
        private int IntelWin7MinDate = 20160101;
        private List<VideoDriverInfo> DriverList { get; set; }

        public VideoDriverCheck() 
        {
            DriverList = new List<VideoDriverInfo>();
            BrowserProcess = WindowsLock.GetDefaultBrowserPath("");
        }

        public VideoDriverCheck(int intelMinVersion, int intelMinDate, int nvidiaMinVersion, int nvidiaMinDate) 
        {
            IntelMinVersion = intelMinVersion;
            IntelMinDate = intelMinDate;
            NVidiaMinVersion = nvidiaMinVersion;
            NVidiaMinDate = nvidiaMinDate;
            DriverList = new List<VideoDriverInfo>();
            BrowserProcess = WindowsLock.GetDefaultBrowserPath("");
        }

        public int WindowsBuildVersion { get; private set; }
        public string BrowserProcess { get; private set; }

        /// <summary>
        /// Returns true only if every NVIDIA and Intel adapter that was checked meets the minimums,
        /// or the user accepted an older-OS Intel warning.
        /// </summary>
        public bool CheckDrivers(bool OpenBrowser = true, bool OpenMsgBox = true)
        {
            // Starts as true and becomes false when any checked driver fails. Later drivers never
            // set it back to true, except through the Intel Yes/No answer, which assigns it
            // directly.
            bool retval = true;
            bool success = true;

            try
            {
                // check the windows build version # to determine what drivers to check for
                IsWindows10 = CheckWindows10();

                // we are doing a wmi query to get the info we need because
                // it is pretty consistent among win 10 / non-win 10 systems
                // with respect to what outputs we need in the returned data set
                // and their sequential / hierarchical order
                ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher("select AdapterCompatibility,DriverDate,DriverVersion,Name from win32_VideoController");

                // push the output of the search into a container obj list
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    VideoDriverInfo info = new VideoDriverInfo();
                    info.AdapterCompatibility = (string)queryObj["AdapterCompatibility"];
                    info.DriverDate = (string)queryObj["DriverDate"];
                    info.DriverVersion = (string)queryObj["DriverVersion"];
                    info.Name = (string)queryObj["Name"];
                    // DriverList is never cleared, so calling this method again on the same
                    // instance adds and rechecks the adapters a second time.
                    DriverList.Add(info);
                }

                // set the windows 7 version for intel drivers, they are different
                if (!IsWindows10)
                {
                    // This overwrites the Intel minimums for this instance, including any passed
                    // to the four-argument constructor. It is applied before the loop so every
                    // Intel entry on a pre-10 system is compared against the older-OS limits.
                    IntelMinDate = IntelWin7MinDate;
                    IntelMinVersion = IntelWin7MinVersion;
                }

                if (DriverList.Count == 0)
                {
                    Utilities.FrameworkDebugOutput("DriverList line is empty!", "DrvCheck");
                }

                foreach (VideoDriverInfo driver in DriverList)
                {
                    // Any WMI property that is null or empty makes the entry skip both vendor
                    // checks. Such an adapter is never reported as out of date.
                    if (string.IsNullOrEmpty(driver.AdapterCompatibility) ||
                        string.IsNullOrEmpty(driver.DriverDate) ||
                        string.IsNullOrEmpty(driver.DriverVersion) ||
                        string.IsNullOrEmpty(driver.Name))
                    {
                        Utilities.FrameworkDebugOutput("driver entry skipped, empty value.", "DrvCheck");
                        continue;
                    }

                    Utilities.FrameworkDebugOutput("card name string: \"" + driver.AdapterCompatibility + "\"", "DrvCheck");
                    Utilities.FrameworkDebugOutput("driver date string: \"" + driver.DriverDate + "\"", "DrvCheck");
                    Utilities.FrameworkDebugOutput("driver vers string: \"" + driver.DriverVersion + "\"", "DrvCheck");
                    Utilities.FrameworkDebugOutput("descr string: \"" + driver.Name + "\"", "DrvCheck");

                    // Name is already known to be non-empty after the skip above, so the fallback
                    // text is never used.
                    string name = string.IsNullOrEmpty(driver.Name) ? "nVidia GPU" : driver.Name;
                    int Date = 0;
                    int Version = 0;

                    // the driver date starts with yyyymmdd
                    int dateLength = driver.DriverDate.Length;
                    // Takes at most the first 8 characters, so "20180123000000.000000-000" parses
                    // as 20180123 and can be compared directly with the yyyymmdd minimums. If the
                    // parse fails, Date stays 0, which is below every minimum, so the driver is
                    // treated as out of date.
                    Int32.TryParse(driver.DriverDate.Substring(0, dateLength < 8 ? dateLength : 8), out Date);
                    Utilities.FrameworkDebugOutput("date parsed: " + Date.ToString(), "DrvCheck");

                    // the version is built from the last two parts of the driver version
                    string[] versionParts = driver.DriverVersion.Split('.');
                    // Joins the last two dot-separated parts with no separator, so "31.0.101.4032"
                    // gives "1014032" and "27.21.14.5638" gives "145638". A version with no dot
                    // throws here, because index Length - 2 is -1, and the outer catch then
                    // reports the check as failed.
                    string versionString = versionParts[versionParts.Length - 2] + versionParts[versionParts.Length - 1];
                    Utilities.FrameworkDebugOutput("version string: " + versionString, "DrvCheck");

                    // Split always returns at least one element, so this test never skips the
                    // parse. If the joined string is not a number or does not fit in an int,
                    // Version stays 0 and the driver counts as out of date.
                    if (versionParts.Length != 0)
                        Int32.TryParse(versionString, out Version);

                    Utilities.FrameworkDebugOutput("version parsed: " + Version.ToString(), "DrvCheck");

                    // The vendor is matched case-sensitively on the start of AdapterCompatibility.
                    // Adapters from any other vendor are logged and then pass without a check.
                    if (driver.AdapterCompatibility.StartsWith("NVIDIA"))
                    {
                        Utilities.FrameworkDebugOutput("Check NVIDIA", "DrvCheck");
                        Utilities.FrameworkDebugOutput("!((Version >= NVidiaMinVersion) && (Date >= NVidiaMinDate))", "DrvCheck");
                        Utilities.FrameworkDebugOutput("Version: " + Version.ToString() + " NVidiaMinVersion: " + NVidiaMinVersion.ToString() + " Date: " + Date.ToString() + " NVidiaMinDate: " + NVidiaMinDate.ToString(), "DrvCheck");

                        // A driver fails if either the version or the date is below its minimum.
                        // Both must meet the limits to pass.
                        if (Version < NVidiaMinVersion || Date < NVidiaMinDate)
                        {
                            // Both branches report the failure in the same way and differ only in
                            // the message text and the download page they open.
                            if (IsWindows10)
                            {
                                if (OpenMsgBox)
                                {
                                    MessageBox.Show(new NativeWindow(),
                                        $"Please update your {name} drivers before you use this product. Be sure to select the x64 standard version of the drivers.",
                                        $"{name} drivers required.",
                                        System.Windows.Forms.MessageBoxButtons.OK,
                                        System.Windows.Forms.MessageBoxIcon.Warning);
                                }

                                if (OpenBrowser)
                                    WindowsLock.StartBreakawayProcess(BrowserProcess, "https://www.nvidia.com/Download/Find.aspx");
                            }
                            else
                            {
                                if (OpenMsgBox)
                                {
                                    MessageBox.Show(new NativeWindow(),
                                        $"Please update your {name} drivers before you use this product.",
                                        $"{name} drivers required.",
                                        System.Windows.Forms.MessageBoxButtons.OK,
                                        System.Windows.Forms.MessageBoxIcon.Warning);
                                }

                                if (OpenBrowser)
                                    WindowsLock.StartBreakawayProcess(BrowserProcess, "https://www.nvidia.com/Drivers");
                            }

                            retval = false;
                        }
                        else
                        {
                            Utilities.FrameworkDebugOutput("Passed.", "DrvCheck");
                        }
                    }
                    else if (driver.AdapterCompatibility.StartsWith("Intel"))
                    {
                        Utilities.FrameworkDebugOutput("Check Intel", "DrvCheck");
                        Utilities.FrameworkDebugOutput("!((Version >= IntelMinVersion) && (Date >= IntelMinDate))", "DrvCheck");
                        Utilities.FrameworkDebugOutput("Version: " + Version.ToString() + " IntelMinVersion: " + IntelMinVersion.ToString() + " Date: " + Date.ToString() + " IntelMinDate: " + IntelMinDate.ToString(), "DrvCheck");

                        // Intel uses the same rule: a driver below either the version minimum or
                        // the date minimum fails.
                        if (Version < IntelMinVersion || Date < IntelMinDate)
                        {
                            // if we are using a win10 os, and this device was NOT at a
                            // supported level, remember it so it can be dealt with
                            if (IsWindows10)
                            {                           
                                // On Windows 10 or later no dialog or browser is shown for Intel.
                                // Only the last failing card name is kept, for the caller to
                                // handle.
                                OldDriverCardName = name;
                                retval = false;
                            }
                            else
                            {
                                // if we have a pre-win10 intel driver out
                                // of date or older than what we know is supported
                                // then present a dialog to let the user know about it
                                if (OpenMsgBox)
                                {
                                    // do a test to see if we should nag the user
                                    bool NagUser = true;
                                    RegistryKey regledsoft = null;

                                    try
                                    {
                                        // A missing key or a failed open leaves NagUser true, so
                                        // the warning is shown by default.
                                        regledsoft = Registry.LocalMachine.OpenSubKey("Software\\ZennoNia\\Version", RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);
                                    }
                                    catch { }

                                    if (regledsoft != null)
                                    {
                                        try
                                        {
                                            // The value must be a DWORD greater than 0 to allow
                                            // the warning. A value of 0 suppresses it. A missing
                                            // value or one of another type makes the cast throw,
                                            // and the catch falls back to showing the warning.
                                            NagUser = ((int)regledsoft.GetValue("show_win7driver")) > 0;
                                            Utilities.FrameworkDebugOutput("prompt value: " + NagUser.ToString(), "DrvCheck");
                                        }
                                        catch
                                        {
                                            Utilities.FrameworkDebugOutput("Could not read prompt value", "DrvCheck");
                                            NagUser = true;
                                        }
                                    }
                                    else
                                    {
                                        Utilities.FrameworkDebugOutput("Could not open version subkey", "DrvCheck");
                                    }

                                    // When the warning is suppressed, retval is left as it was
                                    // before this driver, so an out-of-date Intel driver on an
                                    // older OS does not fail the check.
                                    if (NagUser)
                                    {
                                        // msgbox warning. this driver may lead to unsatisfactory performance. update it
                                        MessageBox.Show(new NativeWindow(),
                                                    "Please update your Intel GPU drivers before you use this product.",
                                                    name, 
                                                    System.Windows.Forms.MessageBoxButtons.OK, 
                                                    System.Windows.Forms.MessageBoxIcon.Warning);

                                        // offer the chance to bail on this and never show it again
                                        retval = MessageBox.Show(new NativeWindow(),
                                                    "Do you want to continue without updating?\n(Please only do this if you know you cannot update Intel drivers.)",
                                                    name, 
                                                    MessageBoxButtons.YesNo, 
                                                    MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes;

                                        // Choosing to continue saves 0 to the registry, so later
                                        // runs skip both dialogs. The write needs write access to
                                        // HKLM, and a failure is only logged.
                                        if (retval == true)
                                        {
                                            try
                                            {
                                                // write the no-nag value back to the software key for the future
                                                RegistryKey regrw = Registry.LocalMachine.OpenSubKey("Software\\ZennoNia\\Version", RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.WriteKey);
                                                regrw?.SetValue("show_win7driver", 0);
                                            }
                                            catch
                                            {
                                                Utilities.FrameworkDebugOutput("Could not write prompt value", "DrvCheck");
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Without message boxes the user cannot acknowledge the
                                    // warning, so an out-of-date driver always fails the check.
                                    retval = false;
                                }

                                // if the driver is to be updated, bring them to the update page
                                if (OpenBrowser && (retval == false))
                                {
                                    // The Intel page opens only when this driver leaves retval
                                    // false. It does not open if the user chose to continue.
                                    WindowsLock.StartBreakawayProcess(BrowserProcess, "https://www.intel.com/content/www/us/en/support/detect.html");
                                }
                            }
                        }
                        else
                        {
                            Utilities.FrameworkDebugOutput("Passed.", "DrvCheck");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Utilities.FrameworkDebugOutput("Exception caught: " + e.Message, "DrvCheck");
                // Any exception counts as a failed check and is followed by the "unable to verify"
                // dialog. This dialog is shown even when OpenMsgBox is false.
                retval = false;
                success = false;
            }

            if (!success)
            {
                MessageBox.Show(new NativeWindow(),
                                 "Warning. Unable to verify video drivers.", 
                                 "GPU Error", 
                                 System.Windows.Forms.MessageBoxButtons.OK, 
                                 System.Windows.Forms.MessageBoxIcon.Warning);
            }

            return retval;
        }

        // determine if the os version is 10 or higher
        public bool CheckWindows10(int lowBuildLimit = UNLIMITED, int highBuildLimit = UNLIMITED)
        {
            // This defaults to true, so if the query throws, the system is treated as Windows 10
            // or later.
            bool retval = true;

            try
            {
                string OsVersion = null;

                // OS version query string, this will give us back a 
                // version like: "10.0.13651"
                ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher("select version from Win32_OperatingSystem");

                // validate and push the OS version out of the search obj
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    // Only the last returned row is kept.
                    OsVersion = (string)queryObj["version"];
                }

                if (!string.IsNullOrEmpty(OsVersion))
                {
                    Utilities.FrameworkDebugOutput("os version string: \"" + OsVersion + "\"", "DrvCheck");

                    // parse the version that we got back - starting with checking the
                    // major version to see if it is a win 10 machine
                    int Offs = OsVersion.IndexOf('.');
                    int Version = 0;

                    // validate the major version and try to parse it as an integer
                    if (Offs != (-1))
                        Int32.TryParse(OsVersion.Substring(0, Offs), out Version);

                    // win10 or greater - 10, 11, etc.
                    retval = Version >= 10;

                    Utilities.FrameworkDebugOutput("value of IsWIndows10: " + retval.ToString(), "DrvCheck");
                    
                    // determine if the windows build version # is within
                    // a specified 'safe' build version # range
                    if (retval == true)
                    {
                        // grab the build # from the version string
                        Offs = OsVersion.LastIndexOf('.');
                        int WINVersion = 0;

                        if (Offs != (-1))
                            Int32.TryParse(OsVersion.Substring(Offs+1), out WINVersion);

                        // store the build version # so the caller can have this info
                        WindowsBuildVersion = WINVersion;

                        // if the build # is < than the low limit, set the false
                        // flag for the return value, if a limit was specified
                        if (lowBuildLimit != UNLIMITED && WINVersion < lowBuildLimit)
                            retval = false;

                        // if the build # is > than the high limit, set the false
                        // flag for the return value, if a limit was specified
                        if (highBuildLimit != UNLIMITED && WINVersion > highBuildLimit)
                            retval = false;
                    }
                }
                else
                {
                    Utilities.FrameworkDebugOutput("first DriverList line is empty!", "DrvCheck");
                }
            }
            catch (Exception e)
            {
                Utilities.FrameworkDebugOutput("Exception caught: " + e.Message, "DrvCheck");
            }

            return retval;
        }

    }
}
