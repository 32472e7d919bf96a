/*
 * Reuses the subscription renewal dialog model unchanged for the first-time subscription dialog.
 */
namespace Framework.UI.Admin
{
    using Framework.UI.Commands;


    public class FirstTimeSubscriptionDialogModel : SubscriptionRenewalDialogModel
    {
        public FirstTimeSubscriptionDialogModel() : base()
        {
        }
    }
}
