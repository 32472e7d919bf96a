/*
 * Builds webstream or file sources, listed under that label, either blank or from the name, memo
 * and ip entries of a saved settings dictionary.
 */
namespace PrisaDex.NdiSourceManager;

using System.Collections.Generic;

public class WebstreamCameraBrand : CameraBrand
{
    public override string ToString()
    {
        return "Webstream or File";
    }

    public override string CameraType => "Webstream";

    public override IpCameraModel CreateCameraModel() => new WebstreamCameraModel();

    /// <summary>
    /// Only name, memo and ip are read, and any other entries are ignored.
    /// </summary>
    public override IpCameraModel CreateCameraModel(Dictionary<string, string>? cameraConfig) => new WebstreamCameraModel(cameraConfig["name"], 
        cameraConfig["memo"], cameraConfig["ip"]);
}
