/*
 * Holds a PTZOptics camera's connection settings, turns them into an RTSP address and saves them
 * under a registry key. PreviewMode switches the address between two stream paths and is stored as
 * a DWORD flag beside the other values. Clone rebuilds the object through the full constructor, so
 * the copy carries the same seven values.
 */
using Microsoft.Win32;

namespace PrisaDex.NdiSourceManager;

public class PtzOpticsCameraModel : IpCameraModel
{
    public string? Username { get; set; }
    public string? Password { get; set; }
    public int Port { get; set; }
    public bool PreviewMode { get; set; }

    public PtzOpticsCameraModel()
    {
        Port = 554;
        PreviewMode = false;
    }

    public PtzOpticsCameraModel(string cameraName, string memo, string ip, string username, string password, int port, bool previewMode)
    {
        CameraName = cameraName;
        Memo = memo;
        Ip = ip;
        Username = username;
        Password = password;
        Port = port;
        PreviewMode = previewMode;
    }

    public override string Manufacturer => "PTZOptics";

    public override string CameraType => "PTZ Optics";

    public override string Url => "rtsp://" + formatUsernameAndPassword(Username, Password) + Ip + ":" + Port +
                                  (PreviewMode ? "/2" : "/1");

    /// <summary>
    /// Null strings are left out because SetValue rejects null. Port and PreviewMode are always
    /// written. Closing the key at the end leaves it unusable for the caller.
    /// </summary>
    public override void SaveToRegistry(RegistryKey key)
    {
        key.SetValue("Enabled", Enabled ? 1 : 0, RegistryValueKind.DWord);
        key.SetValue("ClockType", ClockType, RegistryValueKind.DWord);
        key.SetValue("Manufacturer", Manufacturer);
        key.SetValue("CameraType", CameraType);
        key.SetValue("URL", Url);

        if (CameraName != null)
        {
            key.SetValue("Name", CameraName);
        }

        if (Memo != null)
        {
            key.SetValue("Memo", Memo);
        }

        if (Ip != null)
        {
            key.SetValue("IP", Ip);
        }

        if (Username != null)
        {
            key.SetValue("Username", Username);
        }

        if (Password != null)
        {
            key.SetValue("Password", Password);
        }

        key.SetValue("Port", Port, RegistryValueKind.DWord);
        // Saved as 1 or 0, whereas the brand factory reads this setting from its dictionary as the
        // text "True".
        key.SetValue("PreviewMode", PreviewMode ? 1 : 0, RegistryValueKind.DWord);
        key.Close();
    }

    public override object Clone() => new PtzOpticsCameraModel(CameraName, Memo, Ip, Username, Password, Port, PreviewMode);
}
