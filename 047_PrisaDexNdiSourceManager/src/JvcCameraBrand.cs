/*
 * Brand factory for JvcCameraModel; a configured model gets its port parsed as an integer and UDP
 * mode set only when the text is exactly "True".
 */
using System;
using System.Collections.Generic;

namespace PrisaDex.NdiSourceManager
{
    public class JvcCameraBrand : CameraBrand
	{
        public override string CameraType
        {
            get { return "JVC"; }
        }

        public override IpCameraModel CreateCameraModel()
        {
            return new JvcCameraModel();
        }

        public override IpCameraModel CreateCameraModel( Dictionary<string, string> cameraConfig )
        {
            // Convert.ToInt32 throws FormatException if the port text is not a number.
            int port = Convert.ToInt32( cameraConfig["port"] );
            // The loader writes either "True" or "False" here, so any other text counts as false.
            Boolean udpMode = cameraConfig["udpMode"] == "True";
            return new JvcCameraModel( cameraConfig["name"], cameraConfig["memo"], cameraConfig["ip"], cameraConfig["username"], cameraConfig["password"], port, udpMode );
        }
    }
}
