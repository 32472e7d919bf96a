// Replacement for FrameWork.Win32Utilities' debug output (FrameworkDebugOutput), written from its callers; stand-in for its native hardware probe (HasZennoNiaHardware: no product hardware is here, so none is found) and for its native record-level tag (SetRecordLevel: nothing is written; GetHiddenStream and GetRecordLevel read a level stream that is there). Drive numbers and key presses (GetDriveNumber, SendVirtualKey through user32) are replacements too.
using System.Diagnostics;

namespace FrameWork.Win32Utilities
{
    public static class Utilities
    {
        /// <summary>
        /// Writes one line of debug output, tagged with its category when one is given.
        /// </summary>
        public static void FrameworkDebugOutput(string message)
        {
            Trace.WriteLine(message);
        }

        public static void FrameworkDebugOutput(string message, string category)
        {
            Trace.WriteLine(string.IsNullOrEmpty(category) ? message : "[" + category + "] " + message);
        }

        /// <summary>
        /// Whether the product's own video hardware is in this machine; the native hardware probe
        /// is not here, so none is found.
        /// </summary>
        public static bool HasZennoNiaHardware()
        {
            return false;
        }

        /// <summary>
        /// Tags a recording with the level (in dB) its audio was recorded at; the native writer is
        /// not here, so the file is left as it is.
        /// </summary>
        public static void SetRecordLevel(string recordPath, float levelDb)
        {
        }

        /// <summary>
        /// The stream that holds a recording's level (a path "file:stream" or a side file, as
        /// Framework.UI's AlternateStreams.GetNtkStreamPath gives it) when it can be read, else
        /// null (the file was not recorded).
        /// </summary>
        public static string GetHiddenStream(string streamPath)
        {
            if (string.IsNullOrEmpty(streamPath))
            {
                return null;
            }
            try
            {
                using (System.IO.File.OpenRead(streamPath))
                {
                    return streamPath;
                }
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The level a recording's stream holds, as a linear gain: four bytes hold it as a float,
        /// else it is read as text; -1 when the stream cannot be read or holds no level.
        /// </summary>
        public static float GetRecordLevel(string streamPath)
        {
            try
            {
                byte[] bytes = System.IO.File.ReadAllBytes(streamPath);
                if (bytes.Length == 4)
                {
                    return System.BitConverter.ToSingle(bytes, 0);
                }
                float level;
                if (float.TryParse(System.Text.Encoding.UTF8.GetString(bytes).Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out level))
                {
                    return level;
                }
            }
            catch (System.Exception)
            {
            }
            return -1.0f;
        }

        /// <summary>
        /// Whether this machine is a virtual machine, and of which software; the native probe is
        /// not here, so none is found and the arguments stay as they are.
        /// </summary>
        public static bool IsRunningOnVirtualMachine(ref string virtualMachine, ref FrameWork.Versions.Base.CLR.VMSoftwareType vmSoftwareType)
        {
            return false;
        }

        /// <summary>
        /// The number of a drive letter: A is 0, B 1... (either case); -1 for any other character.
        /// </summary>
        public static int GetDriveNumber(char driveLetter)
        {
            char letter = char.ToUpperInvariant(driveLetter);
            return letter >= 'A' && letter <= 'Z' ? letter - 'A' : -1;
        }

        /// <summary>
        /// Presses and releases a key (its Windows virtual-key code) for the window that has the
        /// keyboard, through user32.
        /// </summary>
        public static void SendVirtualKey(int virtualKey)
        {
            keybd_event((byte)virtualKey, 0, 0, System.UIntPtr.Zero);
            keybd_event((byte)virtualKey, 0, KEYEVENTF_KEYUP, System.UIntPtr.Zero);
        }

        private const uint KEYEVENTF_KEYUP = 0x0002;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, System.UIntPtr dwExtraInfo);
    }
}
