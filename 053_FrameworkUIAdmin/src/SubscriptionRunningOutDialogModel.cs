using System.Windows;

using Framework.UI.Commands;


namespace Framework.UI.Admin
{
    /// <seealso cref="Framework.UI.Admin.SubscriptionRenewalDialogModel" />
    public class SubscriptionRunningOutDialogModel : SubscriptionRenewalDialogModel
    {
        #region FIELDS ----------->
        private string _Message;
        #endregion


        #region PROPERTIES ----------->
        public string Message
        {
            get
            {
                return _Message;
            }
            set
            {
                _Message = value;
            }
        }



        /// <summary>
        /// The default is 1 day; the constructor always assigns the value it is given.
        /// </summary>
        public static readonly DependencyProperty DaysLeftProperty =
            DependencyProperty.Register("DaysLeft", typeof(int), typeof(SubscriptionRunningOutDialogModel), new PropertyMetadata(1));

        /// <summary>
        /// Changing DaysLeft after construction does not rebuild Message, which keeps the count it
        /// was built with.
        /// </summary>
        public int DaysLeft
        {
            get
            {
                return (int)GetValue(DaysLeftProperty);
            }
            set
            {
                SetValue(DaysLeftProperty, value);
            }
        }
        #endregion


        #region PUBLIC METHODS ----------->

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionRunningOutDialogModel"/> class.
        /// </summary>
        /// <param name="daysLeft">The days left.</param>
        public SubscriptionRunningOutDialogModel(int daysLeft)
        {
            DaysLeft = daysLeft;
            // The singular is used only for exactly 1, so 0 gives "0 days" and 3 gives "3 days".
            string s = (DaysLeft == 1 ? "day" : "days");
            Message = string.Format("Your subscription only has {0} {1} remaining. Please visit the online ZennoNia Store to extend your subscription.", DaysLeft, s);
        }


        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public override object Clone()
        {
            // Passing DaysLeft to the constructor rebuilds the same message text, so Message does
            // not need to be copied.
            return new SubscriptionRunningOutDialogModel(DaysLeft)
            {
                Serial = _Serial,
                ProductId = _ProductId
            };
        }

        #endregion


        #region COMMANDS ----------->
        #endregion


        #region EVENTS ----------->
        #endregion


        #region ACTIONS ----------->
        #endregion


    }
}
