using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Framework.UI.Localization;
using Microsoft.Win32;

namespace PrisaDex.NdiSourceManager;

public class SrtSourceModel : IpCameraModel, IDataErrorInfo
{
    private int _Port;
    private bool _ListenMode;
    private bool _ShowWarning;

    public SrtSourceModel()
    {
        Port = 9000;
        ShowWarning = false;
        PropertyChanged += OnSrtSourceModelPropertyChanged;
    }

    public SrtSourceModel(string cameraName, string memo, string ip, int port, bool listenMode)
    {
        CameraName = cameraName;
        Memo = memo;
        Ip = ip;
        Port = port;
        ListenMode = listenMode;
        ShowWarning = false;
        PropertyChanged += OnSrtSourceModelPropertyChanged;
    }

    public int Port
    {
        get => _Port;
        set
        {
            // Skipping an equal value keeps an unchanged port from raising a notification, and so
            // from setting ShowWarning.
            if (_Port == value)
            {
                return;
            }
            _Port = value;
            NotifyPropertyChanged(nameof(Port));
        }
    }

    public bool ListenMode
    {
        get => _ListenMode;
        set
        {
            if (_ListenMode == value)
            {
                return;
            }
            _ListenMode = value;
            NotifyPropertyChanged(nameof(ListenMode));
        }
    }

    public bool ShowWarning
    {
        get => _ShowWarning;
        set
        {    
            if (value == _ShowWarning)
            {
                return;
            }
            _ShowWarning = value;
            NotifyPropertyChanged(nameof(ShowWarning));
        }
    }

    /// <summary>
    /// Fixed at 2 for this source type, overriding the inherited value, and saved as a DWORD.
    /// </summary>
    public override int ClockType => 2;

    public override string CameraType => "SRT Input Stream";

    public override string Url
    {
        get
        {
            var srtSourceUrl = Ip;

            // add srt scheme prefix if it isn't there
            if(!srtSourceUrl.ToLower().Contains("srt://"))
            {
                srtSourceUrl = "srt://" + srtSourceUrl;
            }

            srtSourceUrl += ":";
            srtSourceUrl += string.IsNullOrEmpty(Port.ToString()) ? "9000" : Port.ToString();

            if (ListenMode)
            {
                srtSourceUrl += "?mode=listener";
            }

            return srtSourceUrl;
        }
    }

    public string InfoText => LocalizedString.GetStringResource("SRT_ServerURLDescription");
    public string InfoText1 => LocalizedString.GetStringResource("SRTPortInfo");
    public string InfoText2 => LocalizedString.GetStringResource("SRTListenerMode");

    /// <summary>
    /// ShowWarning is not in the list, so setting it here does not re-enter this handler. After
    /// construction, nothing in this class sets it back to false.
    /// </summary>
    private void OnSrtSourceModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if(e.PropertyName == "ListenMode" ||
            e.PropertyName == "CameraName" ||
            e.PropertyName == "Ip" ||
            e.PropertyName == "Port")
        {
            ShowWarning = true;
        }
    }

    /// <summary>
    /// Unlike the RTSP models, no Manufacturer is written. ListenMode is stored as a 1 or 0 DWORD,
    /// null strings are skipped because SetValue rejects null, and the key is closed at the end.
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

        key.SetValue("Port", Port, RegistryValueKind.DWord);
        key.SetValue("ListenMode", ListenMode ? 1 : 0, RegistryValueKind.DWord);
        key.Close();
    }

    /// <summary>
    /// The copy is built through the parameterized constructor, so it starts with ShowWarning false
    /// and its own subscription to its own notifications.
    /// </summary>
    public override object Clone() => new SrtSourceModel(CameraName, Memo, Ip, Port, ListenMode);

    /// <summary>
    /// Always null: no object-level error is reported, only the per-property one below.
    /// </summary>
    string IDataErrorInfo.Error { get => null; }
    string IDataErrorInfo.this[string columnName]
    {
        get
        {
            if (columnName == "Ip")
            {
                var address = Ip == null ? "" : Ip.ToLower().Replace("srt://", "");
                if (!IsValidIP(address))
                {
                    IsValid = false;
                    return "IP or Domains only. Ex: 192.0.2.0 or example.com";
                }

                IsValid = true;
            }

            return null;
        }
    }
    /// <summary>
    /// Null or empty fails. "localhost" passes as a special case because the pattern below needs a
    /// dot.
    /// </summary>
    private bool IsValidIP(string address)
    {
        if(string.IsNullOrEmpty(address))
        {
            return false;
        }

        if (address == "localhost")
        {
            return true;
        }

        var ip = new Regex(@"^[a-z0-9-.]+[.][a-z0-9-.]+$");
        return ip.IsMatch(address);
    }
}
