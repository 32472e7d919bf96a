/*
 * Builds Vaddio ClearSHOT USB camera models, blank with the default stream path or from saved
 * settings.
 */
using System;
using System.Collections.Generic;

namespace PrisaDex.NdiSourceManager;

public class VaddioClearShotUsbCameraBrand : CameraBrand
{
    public override string CameraType => "Vaddio ClearSHOT USB";

    public override string Manufacturer => "Vaddio";

    public override IpCameraModel CreateCameraModel() => new VaddioClearShotUsbCameraModel();

    public override IpCameraModel CreateCameraModel(Dictionary<string, string>? cameraConfig)
    {
        var port = Convert.ToInt32(cameraConfig["port"]);
        // The saved cameraPath replaces the default path. Every key read here, cameraPath
        // included, must exist, or the indexer throws KeyNotFoundException.
        return new VaddioClearShotUsbCameraModel(cameraConfig["name"], cameraConfig["memo"], cameraConfig["ip"],
            cameraConfig["username"], cameraConfig["password"], port, cameraConfig["cameraPath"]);
    }
}
