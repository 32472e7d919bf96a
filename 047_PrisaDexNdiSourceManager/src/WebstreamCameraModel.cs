/*
 * Holds a webstream or file source whose address is the Ip text used as is, and saves the source
 * to a registry key.
 */
using Microsoft.Win32;

namespace PrisaDex.NdiSourceManager;

public class WebstreamCameraModel : IpCameraModel
{
    public override int ClockType => 2;

    public WebstreamCameraModel()
    {
    }

    public WebstreamCameraModel(string cameraName, string memo, string ip)
    {
        CameraName = cameraName;
        Memo = memo;
        Ip = ip;
    }
    
    public override string CameraType => "Webstream";

    /// <summary>
    /// No scheme or port is added. A null Ip gives an empty URL rather than null, which keeps the
    /// SetValue call below from receiving null.
    /// </summary>
    public override string Url => Ip ?? "";

    /// <summary>
    /// No Manufacturer, credentials or port are written, and the key is closed at the end.
    /// </summary>
    public override void SaveToRegistry(RegistryKey key)
    {
        key.SetValue("Enabled", Enabled ? 1 : 0, RegistryValueKind.DWord);
        key.SetValue("ClockType", ClockType, RegistryValueKind.DWord);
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

        key.Close();
    }

    public override object Clone() => new WebstreamCameraModel(CameraName, Memo, Ip);
}
