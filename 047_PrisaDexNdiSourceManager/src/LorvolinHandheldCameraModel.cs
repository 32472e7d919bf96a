/*
 * Holds one Lorvolin handheld camera's connection settings, turns them into an RTSP address and
 * writes them under a registry key. The brand factory fills a model through the parameterized
 * constructor, while the parameterless one gives a blank camera on port 554. Clone also goes
 * through the parameterized constructor, copying its six values.
 */
using Microsoft.Win32;

namespace PrisaDex.NdiSourceManager;

public class LorvolinHandheldCameraModel : IpCameraModel
{
    public string? Username { get; set; }
    public string? Password { get; set; }
    public int Port { get; set; }

    public LorvolinHandheldCameraModel()
    {
        Port = 554;
    }

    public LorvolinHandheldCameraModel(string cameraName, string memo, string ip, string username, string password, int port)
    {
        CameraName = cameraName;
        Memo = memo;
        Ip = ip;
        Username = username;
        Password = password;
        Port = port;
    }

    public override string Manufacturer => "Lorvolin";

    public override string CameraType => "Lorvolin Handheld";

    public override string Url => "rtsp://"+ formatUsernameAndPassword(Username, Password) + Ip + ":" + Port + "/stream";

    /// <summary>
    /// The computed URL is saved next to the raw fields. Null strings are skipped because
    /// RegistryKey.SetValue rejects null values. The key is closed at the end, so the caller must
    /// not use it afterwards.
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
        key.Close();
    }

    public override object Clone() => new LorvolinHandheldCameraModel(CameraName, Memo, Ip, Username, Password, Port);
}
