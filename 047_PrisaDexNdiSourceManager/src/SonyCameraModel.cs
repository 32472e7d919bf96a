/*
 * Holds a Sony camera's connection settings and its chosen media stream, builds an RTSP address
 * from them and writes them to a registry key. The stream is kept twice. SelectedStream supplies
 * the address tail through GetUrl, while SelectedStreamIndex is what SaveToRegistry and Clone
 * carry. Both constructors set the two together, but their setters are independent, so code that
 * changes one must change the other.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace PrisaDex.NdiSourceManager;

public class SonyCameraModel : IpCameraModel
{
    public string? Username { get; set; }
    public string? Password { get; set; }
    public int Port { get; set; }
    /// <summary>
    /// Builds a fresh list on each read, holding streams 0 and 1. Callers get new objects every
    /// time and can change the list without affecting anyone else.
    /// </summary>
    public static List<SonyStream> AvailableStreams
    {
        get
        {
            var streams = new List<SonyStream>();
            for (var i = 0; i < 2; i++)
            {
                streams.Add(new SonyStream(i));
            }

            return streams;
        }
    }

    /// <summary>
    /// Both constructors set this from the stream index.
    /// </summary>
    public SonyStream SelectedStream { get; set; }
    public int SelectedStreamIndex { get; set; }

    public SonyCameraModel()
    {
        Port = 554;
        SelectedStreamIndex = 0;
        SelectedStream = new SonyStream(0);
    }

    public SonyCameraModel(string cameraName, string memo, string ip, string username, string password, int port, int streamIndex)
    {
        CameraName = cameraName;
        Memo = memo;
        Ip = ip;
        Username = username;
        Password = password;
        Port = port;
        SelectedStreamIndex = streamIndex;
        SelectedStream = new SonyStream(streamIndex);
    }

    public override string CameraType => "Sony";

    public override string Url => "rtsp://" + formatUsernameAndPassword(Username, Password) + Ip + ":" + Port + "/media/" +
                                  SelectedStream.GetUrl();

    /// <summary>
    /// Null strings are skipped because SetValue rejects null, and the key is closed before
    /// returning.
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
        // The stream is saved only as its index. The constructors rebuild SelectedStream from it
        // when a model is recreated.
        key.SetValue("StreamIndex", SelectedStreamIndex, RegistryValueKind.DWord);
        key.Close();
    }

    public override object Clone() => new SonyCameraModel(CameraName, Memo, Ip, Username, Password, Port, SelectedStreamIndex);
}
