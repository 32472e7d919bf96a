/*
 * Abstract camera brand that works as a factory. Each subclass gives its CameraType, which also
 * serves as the default Manufacturer and the display text, and creates either blank camera models
 * or models built from a configuration dictionary.
 */
using System.Collections.Generic;

namespace PrisaDex.NdiSourceManager
{
    public abstract class CameraBrand
    {
        public override string ToString()
        {
            return CameraType + " Camera";
        }

        public abstract string CameraType { get; }

        public virtual string Manufacturer
        {
            get { return this.CameraType; }
        }

        public abstract IpCameraModel CreateCameraModel();

        public abstract IpCameraModel CreateCameraModel( Dictionary<string, string> cameraConfig );
    }
}
