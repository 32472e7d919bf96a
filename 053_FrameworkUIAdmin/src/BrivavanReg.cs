// Stand-in for the Brivavan registration client: the Brivavan service and its local install are not here; it always refuses: no install is found.
namespace Framework.UI.Admin
{
    // It takes this part's UserInfoDialogModel, so it is built here.
    public static class BrivavanReg
    {
        public enum BrivavanRegError
        {
            NoError,
            EmailInvalid,
            BrivavanInstallNotFound,
            MissingField
        }

        public static BrivavanRegError SendUserInfo(string serial, string hardwareId, UserInfoDialogModel userInfo, string previousEmail)
        {
            return BrivavanRegError.BrivavanInstallNotFound;
        }
    }
}
