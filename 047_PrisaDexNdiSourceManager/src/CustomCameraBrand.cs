/*
 * Brand for generic cameras: blank models start empty, and configured models take their name, memo
 * and ip from the configuration dictionary.
 */
using System.Collections.Generic;

namespace PrisaDex.NdiSourceManager
{
    public class CustomCameraBrand : CameraBrand
    {
        public override string CameraType
        {
            get { return "Custom"; }
        }

        public override IpCameraModel CreateCameraModel()
        {
            return new CustomCameraModel();
        }

        public override IpCameraModel CreateCameraModel( Dictionary<string, string> cameraConfig )
        {
            // Throws KeyNotFoundException if any of the three keys is missing; the loader in
            // MainWindow always sets all three keys, using empty strings as defaults.
            return new CustomCameraModel( cameraConfig[ "name" ], cameraConfig[ "memo" ], cameraConfig[ "ip" ] );
        }
    }
}
