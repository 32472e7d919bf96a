/*
 * Holds the product, hardware and serial identifiers for a first-run registration dialog and
 * copies them in Clone. Its command opens the registration web page through the shell, with those
 * values filled into the query string.
 */
namespace Framework.UI.Admin
{
    using Framework.UI.Commands;
    using System.Windows.Input;
    using System.Diagnostics;

    public class FirstTimeRegistrationDialogModel : DialogModel
    {
        /// <summary>
        /// Placeholders are filled by position in VisitRegistration: {0} gets ProductId, {1}
        /// HardwareId and {2} SerialNum.
        /// </summary>
        const string RegistrationUrl = "http://register.example/register.aspx?ProductID={0}&ToasterId={1}&SerialNo={2}";
        
        public FirstTimeRegistrationDialogModel() : base()
        {
        }

        string _HardwareId;

        public string HardwareId
        {
            get { return _HardwareId; }
            set { _HardwareId = value; }
        }

        string _ProductId;

        public string ProductId
        {
            get { return _ProductId; }
            set { _ProductId = value; }
        }

        string _SerialNum;

        public string SerialNum
        {
            get { return _SerialNum; }
            set { _SerialNum = value; }
        }

        /// <summary>
        /// Copies the three identifiers into a fresh model; strings are immutable, so sharing the
        /// references is enough.
        /// </summary>
        public override object Clone()
        {
            FirstTimeRegistrationDialogModel model = new FirstTimeRegistrationDialogModel();
            model.HardwareId = _HardwareId;
            model.ProductId = _ProductId;
            model.SerialNum = _SerialNum;
            return model;
        }

        /// <summary>
        /// Here, we navigate to the product registration page.        
        /// </summary>
        public ICommand VisitRegistrationCommand
        {
            get
            {
                // A new command wrapping VisitRegistration is built on every read of this
                // property.
                return new DelegateCommand(VisitRegistration);
            }
        }
        public void VisitRegistration()
        {
            // string.Format turns a null identifier into an empty string, which leaves that query
            // value blank.
            string visitUrl = string.Format(RegistrationUrl, _ProductId, _HardwareId, _SerialNum);
            // With UseShellExecute set, the URL goes to the shell, which opens it in the default
            // browser instead of starting it as an executable.
            System.Diagnostics.Process.Start(new ProcessStartInfo() { FileName = visitUrl, UseShellExecute = true });

        }
        
    }
}
