/*
 * Builds Vaddio RoboSHOT HD-SDI camera models, blank with the default stream path or from saved
 * settings.
 */
using System;
using System.Collections.Generic;

namespace PrisaDex.NdiSourceManager;

public class VaddioRoboShotHdCameraBrand : CameraBrand
{
    public override string CameraType => "Vaddio RoboSHOT HD-SDI";

    public override string Manufacturer => "Vaddio";

    public override IpCameraModel CreateCameraModel() => new VaddioRoboShotHdCameraModel();

    public override IpCameraModel CreateCameraModel(Dictionary<string, string>? cameraConfig)
    {
        var port = Convert.ToInt32(cameraConfig["port"]);
        // The cameraPath entry is used as stored. A missing key throws KeyNotFoundException, and
        // non-numeric port text makes Convert.ToInt32 throw.
        return new VaddioRoboShotHdCameraModel(cameraConfig["name"], cameraConfig["memo"], cameraConfig["ip"],
            cameraConfig["username"], cameraConfig["password"], port, cameraConfig["cameraPath"]);
    }
}
