/*
 * Builds Sony camera models, blank or from a saved settings dictionary holding name, memo, ip,
 * username, password, port and streamIndex.
 */
using System;
using System.Collections.Generic;

namespace PrisaDex.NdiSourceManager;

public class SonyCameraBrand : CameraBrand
{
    public override string CameraType => "Sony";

    public override IpCameraModel CreateCameraModel() => new SonyCameraModel();

    public override IpCameraModel CreateCameraModel(Dictionary<string, string>? cameraConfig)
    {
        var port = Convert.ToInt32(cameraConfig["port"]);
        // The index is passed on without a range check; the model wraps any integer in a
        // SonyStream.
        var streamIndex = Convert.ToInt32(cameraConfig["streamIndex"]);

        return new SonyCameraModel(cameraConfig["name"], cameraConfig["memo"], cameraConfig["ip"],
            cameraConfig["username"], cameraConfig["password"],
            port, streamIndex);
    }
}
