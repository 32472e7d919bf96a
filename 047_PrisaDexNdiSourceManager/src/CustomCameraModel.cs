/*
 * Generic camera model whose stream URL is just the IP text that was entered. It writes its fields
 * into the registry subkey it is given and then closes that subkey. Cloning copies the name, memo
 * and IP into a new instance.
 */
using Framework.UI;
using Microsoft.Win32;

namespace PrisaDex.NdiSourceManager
{
    public class CustomCameraModel : IpCameraModel
    {
        public CustomCameraModel() : base()
        {
        }

        public CustomCameraModel( string cameraName, string memo, string ip )
        {
            this.CameraName = cameraName;
            this.Memo = memo;
            this.Ip = ip;
        }

        public override string CameraType
        {
            get { return "Custom"; }
        }

        public override string Url
        {
            get
            {
                // Null becomes an empty string, so SaveToRegistry always writes a URL value even
                // when no IP was entered.
                return this.Ip ?? "";
            }
        }

        public override void SaveToRegistry( RegistryKey key )
        {
            key.SetValue( "Enabled", this.Enabled ? 1 : 0, RegistryValueKind.DWord );
            key.SetValue( "ClockType", this.ClockType, RegistryValueKind.DWord );
            key.SetValue( "CameraType", this.CameraType );
            key.SetValue( "URL", this.Url );
            if( this.CameraName != null ) {
                key.SetValue("Name", this.CameraName);
            }
            if (this.Memo != null) {
                key.SetValue("Memo", this.Memo);
            }
            if (this.Ip != null) {
                key.SetValue("IP", this.Ip);
            }
            // The key is closed here, so the caller must not use it after this call returns.
            key.Close();
        }

        public override object Clone()
        {
            return new CustomCameraModel( this.CameraName, this.Memo, this.Ip );
        }
    }
}
