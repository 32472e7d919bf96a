/*
 * Builds Lorvolin handheld camera models, either blank with the model's defaults or filled in from
 * a string dictionary of saved settings.
 */
using System;
using System.Collections.Generic;

namespace PrisaDex.NdiSourceManager;

/// <summary>
/// Factory for the Lorvolin handheld type; its CameraType text matches the model's.
/// </summary>
public class LorvolinHandheldCameraBrand : CameraBrand
{
    public override string CameraType => "Lorvolin Handheld";

    public override string Manufacturer => "Lorvolin";

    public override IpCameraModel CreateCameraModel() => new LorvolinHandheldCameraModel();

    public override IpCameraModel CreateCameraModel(Dictionary<string, string>? cameraConfig)
    {
        // Every key read here must exist, or the indexer throws KeyNotFoundException;
        // Convert.ToInt32 throws FormatException on non-numeric port text.
        var port = Convert.ToInt32(cameraConfig["port"]);
        return new LorvolinHandheldCameraModel(cameraConfig["name"], cameraConfig["memo"], cameraConfig["ip"],
            cameraConfig["username"], cameraConfig["password"], port);
    }
}
