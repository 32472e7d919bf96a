/*
 * Shares RTSP address building and registry saving among the Vaddio camera models, and defines
 * four concrete models that differ only in their camera type text and default stream path. Each
 * concrete model sets port 554 and its own path when built blank. Its parameterized constructor
 * takes every value, path included, and both the brand factories and Clone build through it. The
 * address ends with CameraPath, so a path loaded from saved settings replaces the model's default.
 */
using Microsoft.Win32;

namespace PrisaDex.NdiSourceManager;

/// <summary>
/// The subclasses in this file supply CameraType and Clone; Manufacturer is fixed to Vaddio for all
/// of them.
/// </summary>
public abstract class VaddioCameraModel : IpCameraModel
{
    public string? Username { get; set; }
    public string? Password { get; set; }
    public int Port { get; set; }
    public string? CameraPath { get; set; }

    public override string Url => "rtsp://" + formatUsernameAndPassword(Username, Password) + Ip + ":" + Port + "/" +
                                  CameraPath;

    public override string Manufacturer => "Vaddio";

    /// <summary>
    /// Written once here for all four models. CameraPath is stored alongside the URL that already
    /// contains it, null strings are skipped because SetValue rejects null, and the key is closed
    /// before returning.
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
        if (CameraPath != null)
        {
            key.SetValue("CameraPath", CameraPath);
        }

        key.Close();
    }
}

/// <summary>
/// Its blank constructor supplies the HD-SDI stream path. Everything else comes from the shared
/// base.
/// </summary>
public class VaddioRoboShotHdCameraModel : VaddioCameraModel
{
    public VaddioRoboShotHdCameraModel()
    {
        Port = 554;
        CameraPath = "vaddio-roboshot-hd-sdi-stream";
    }

    /// <summary>
    /// Takes the path as given, even null or empty, with no fallback to the default.
    /// </summary>
    public VaddioRoboShotHdCameraModel(string cameraName, string memo, string ip, string username, string password, int port, string cameraPath)
    {
        CameraName = cameraName;
        Memo = memo;
        Ip = ip;
        Username = username;
        Password = password;
        Port = port;
        CameraPath = cameraPath;
    }

    public override string CameraType => "Vaddio RoboSHOT HD-SDI";

    /// <summary>
    /// Passes the current CameraPath, so a copy keeps an edited path rather than the default.
    /// </summary>
    public override object Clone() => new VaddioRoboShotHdCameraModel(CameraName, Memo, Ip, Username, Password, Port, CameraPath);
}

/// <summary>
/// Differs from its siblings only in the default path and the CameraType text.
/// </summary>
public class VaddioRoboShotUsbCameraModel : VaddioCameraModel
{
    public VaddioRoboShotUsbCameraModel()
    {
        Port = 554;
        CameraPath = "vaddio-roboshot-usb-stream";
    }

    public VaddioRoboShotUsbCameraModel(string cameraName, string memo, string ip, string username, string password, int port, string cameraPath)
    {
        CameraName = cameraName;
        Memo = memo;
        Ip = ip;
        Username = username;
        Password = password;
        Port = port;
        CameraPath = cameraPath;
    }

    public override string CameraType => "Vaddio RoboSHOT USB";

    public override object Clone() => new VaddioRoboShotUsbCameraModel(CameraName, Memo, Ip, Username, Password, Port, CameraPath);
}
    
/// <summary>
/// Its default path names a 4K stream, while the CameraType text says UHD.
/// </summary>
public class VaddioRoboShotUhdCameraModel : VaddioCameraModel
{
    public VaddioRoboShotUhdCameraModel()
    {
        Port = 554;
        CameraPath = "vaddio-4k-ultra-hd-stream";
    }

    public VaddioRoboShotUhdCameraModel(string cameraName, string memo, string ip, string username, string password, int port, string cameraPath)
    {
        CameraName = cameraName;
        Memo = memo;
        Ip = ip;
        Username = username;
        Password = password;
        Port = port;
        CameraPath = cameraPath;
    }

    public override string CameraType => "Vaddio RoboSHOT UHD";

    /// <summary>
    /// Copies the seven constructor values, including a changed CameraPath.
    /// </summary>
    public override object Clone() =>
        new VaddioRoboShotUhdCameraModel(CameraName, Memo, Ip, Username, Password, Port, CameraPath);
}

/// <summary>
/// As with the other three models, the saved cameraPath from the brand factory overrides this
/// default path.
/// </summary>
public class VaddioClearShotUsbCameraModel : VaddioCameraModel
{
    public VaddioClearShotUsbCameraModel()
    {
        Port = 554;
        CameraPath = "vaddio-clearshot-usb-stream";
    }

    public VaddioClearShotUsbCameraModel(string cameraName, string memo, string ip, string username, string password, int port, string cameraPath)
    {
        CameraName = cameraName;
        Memo = memo;
        Ip = ip;
        Username = username;
        Password = password;
        Port = port;
        CameraPath = cameraPath;
    }

    public override string CameraType => "Vaddio ClearSHOT USB";

    /// <summary>
    /// The copy is a separate object, so edits to it leave the original's settings unchanged.
    /// </summary>
    public override object Clone() => new VaddioClearShotUsbCameraModel(CameraName, Memo, Ip, Username, Password, Port, CameraPath);
}
