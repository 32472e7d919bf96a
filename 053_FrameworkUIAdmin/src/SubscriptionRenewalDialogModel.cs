/*
 * A dialog model for a subscription renewal prompt: it carries a serial and a product ID and
 * exposes a command whose action calls the inherited Ok. Clone copies both values into a new
 * model, and subclasses override it to keep their own state as well.
 */
using System.Windows.Input;

using Framework.UI.Commands;


namespace Framework.UI.Admin
{
    /// <seealso cref="Framework.UI.Admin.DialogModel" />
    public class SubscriptionRenewalDialogModel : DialogModel
    {
        #region FIELDS ----------->

        /// <summary>
        /// Protected so that subclasses can copy these fields directly in their own Clone
        /// overrides.
        /// </summary>
        protected string _Serial;
        protected string _ProductId;

        #endregion


        #region PROPERTIES ----------->

        public string Serial
        {
            get
            {
                return _Serial;
            }
            set
            {
                _Serial = value;
            }
        }

        public string ProductId
        {
            get
            {
                return _ProductId;
            }
            set
            {
                _ProductId = value;
            }
        }

        #endregion


        #region PUBLIC METHODS ----------->

        public override object Clone()
        {
            return new SubscriptionRenewalDialogModel()
            {
                Serial = _Serial,
                ProductId = _ProductId
            };
        }

        #endregion


        #region COMMANDS ----------->
        public ICommand RenewSubscriptionCommand
        {
            get
            {
                // A new DelegateCommand is built on each read, bound to RenewSubscription, so
                // running it calls Ok.
                return new DelegateCommand(RenewSubscription);
            }
        }

        #endregion




        #region EVENTS ----------->

        #endregion


        #region ACTIONS ----------->

        public void RenewSubscription()
        {
            Ok();
        }

        #endregion

        #region CONSTRUCTOR ----------->
        public SubscriptionRenewalDialogModel() { }
        #endregion


    }
}
