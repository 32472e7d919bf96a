/*
 * Builds PTZOptics camera models, either blank or from a saved settings dictionary.
 */
using System;
using System.Collections.Generic;

namespace PrisaDex.NdiSourceManager;

public class PtzOpticsCameraBrand : CameraBrand
{
    public override string CameraType => "PTZ Optics";

    public override string Manufacturer => "PTZOptics";

    public override IpCameraModel CreateCameraModel() => new PtzOpticsCameraModel();

    public override IpCameraModel CreateCameraModel(Dictionary<string, string>? cameraConfig)
    {
        // Each key read here must be present, or the indexer throws KeyNotFoundException.
        var port = Convert.ToInt32(cameraConfig["port"]);
        // Only the exact text "True" turns preview mode on, because the comparison is
        // case-sensitive; "true", "1" or a missing value leaves it off.
        var previewMode = cameraConfig["previewMode"] == "True";
        return new PtzOpticsCameraModel(cameraConfig["name"], cameraConfig["memo"], cameraConfig["ip"],
            cameraConfig["username"], cameraConfig["password"], port, previewMode);
    }
}
