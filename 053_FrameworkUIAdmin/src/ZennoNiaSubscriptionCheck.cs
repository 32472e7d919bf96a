// Stand-in for the ZennoNia licence server's subscription check (LRS): the server is not here; it always refuses: the server is unavailable, no days are left.
namespace Framework.UI.Admin
{
    // It answers in this part's ZennoNiaLrsError and takes its UserInfoDialogModel, so it is built
    // here and not in stubs/FrameWork.Versions.Base.CLR, which this part uses.
    public static class ZennoNiaSubscriptionCheck
    {
        public static int GetDaysLeft(string serial, string hardwareId, out ZennoNiaLrsError error, out string message)
        {
            error = ZennoNiaLrsError.ServerUnavailable;
            message = string.Empty;
            return 0;
        }

        public static int GetDaysLeft(string serial, string hardwareId, out ZennoNiaLrsError error, out string message, out string featureId, out string featureName)
        {
            featureId = string.Empty;
            featureName = string.Empty;
            return GetDaysLeft(serial, hardwareId, out error, out message);
        }

        public static void SendUserInfo(string serial, string hardwareId, UserInfoDialogModel userInfo, out ZennoNiaLrsError error, out string response)
        {
            error = ZennoNiaLrsError.ServerUnavailable;
            response = string.Empty;
        }
    }
}
