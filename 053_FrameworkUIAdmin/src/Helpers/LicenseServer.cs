// Stand-in for the legacy registration's licence server client: the server is not here; it always refuses: the server is unavailable, no registration code.
using Framework.UI.Admin.LegacyRegistration;

namespace Framework.UI.Admin.Helpers
{
    public static class LicenseServer
    {
        public static void SendUserInfo(string serial, string hardwareId, UserInfo userInfo, out ZennoNiaLrsError error, out string registrationCode)
        {
            error = ZennoNiaLrsError.ServerUnavailable;
            registrationCode = string.Empty;
        }
    }
}
