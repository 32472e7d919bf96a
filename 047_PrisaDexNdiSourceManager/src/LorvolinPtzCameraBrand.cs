using System;
using System.Collections.Generic;

namespace PrisaDex.NdiSourceManager;

/// <summary>
/// Factory for the Lorvolin PTZ camera type, building models either with defaults or from a saved
/// settings dictionary.
/// </summary>
public class LorvolinPtzCameraBrand : CameraBrand
{
    public override string CameraType => "Lorvolin PTZ";

    public override string Manufacturer => "Lorvolin";

    public override IpCameraModel CreateCameraModel() => new LorvolinPtzCameraModel();

    /// <summary>
    /// Every key read here must be present; a missing key throws, and a non-numeric port or stream
    /// index makes Convert throw.
    /// </summary>
    public override IpCameraModel CreateCameraModel(Dictionary<string, string>? cameraConfig)
    {
        var port = Convert.ToInt32(cameraConfig["port"]);
        var streamIndex = Convert.ToInt32(cameraConfig["streamIndex"]);

        return new LorvolinPtzCameraModel(cameraConfig["name"], cameraConfig["memo"], cameraConfig["ip"],
            cameraConfig["username"], cameraConfig["password"],
            port, streamIndex);
    }
}
