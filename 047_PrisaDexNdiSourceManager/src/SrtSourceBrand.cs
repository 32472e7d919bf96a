/*
 * Builds SRT source models, blank or from a saved settings dictionary, and gives "SRT Source" as
 * its ToString text.
 */
using System;
using System.Collections.Generic;

namespace PrisaDex.NdiSourceManager;

public class SrtSourceBrand : CameraBrand
{
    public override string ToString()
    {
        return "SRT Source";
    }

    public override string CameraType => "SRT Input Stream";

    public override IpCameraModel CreateCameraModel() => new SrtSourceModel();

    public override IpCameraModel CreateCameraModel(Dictionary<string, string>? cameraConfig)
    {
        // Port and listenMode are optional keys: a missing port stays -1 and a missing listenMode
        // stays false. Name, memo and ip must still be present, or the indexer throws.
        var port = -1;
        if (cameraConfig.ContainsKey("port"))
        {
            port = Convert.ToInt32(cameraConfig["port"]);
        }

        bool listenMode = false;
        if (cameraConfig.ContainsKey("listenMode"))
        {
            // Only the exact, case-sensitive text "True" turns listener mode on.
            listenMode = cameraConfig["listenMode"] == "True";
        }
            
        return new SrtSourceModel(cameraConfig["name"], 
            cameraConfig["memo"],
            cameraConfig["ip"], 
            port, 
            listenMode);
    }
}
