/*
 * A modal confirm-or-cancel window. Its title and message are settable properties that raise
 * PropertyChanged so the markup can bind to them. The constructor stores both texts and loads the
 * markup. OnInitialized then hooks Button_1 as cancel and Button_2 as confirm, each closing the
 * window through DialogResult, and Unloaded detaches both; all of this is skipped in the designer.
 */
using System.Windows;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Components.UI.Styles;

namespace Components.UI.Macros.Controls
{
    /// <summary>
    /// Interaction logic for ConfirmationDialog.xaml
    /// </summary>
    public partial class ConfirmationDialog : Window, INotifyPropertyChanged
    {
        #region Public Properties
        private string _DialogTitle;
        public string DialogTitle
        {
            get
            {
                return _DialogTitle;
            }
            set
            {
                // The old value is kept so a notification fires only on a real change; string !=
                // compares the text, so assigning equal text raises nothing.
                var prev = _DialogTitle;
                _DialogTitle = value;
                if (_DialogTitle != prev)
                {
                    NotifyPropertyChanged();
                }
            }
        }
        private string _DialogMessage;
        public string DialogMessage
        {
            get
            {
                return _DialogMessage;
            }
            set
            {
                var prev = _DialogMessage;
                _DialogMessage = value;
                if (_DialogMessage != prev)
                {
                    NotifyPropertyChanged();
                }
            }
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Default ctor.
        /// </summary>
        public ConfirmationDialog()
            : this("", "")
        { }
        /// <summary>
        /// Ctor taking title and message.
        /// </summary>
        /// <param name="title">Title text.</param>
        /// <param name="message">Message text.</param>
        public ConfirmationDialog(string title, string message)
        {
            // The fields are written directly, so no PropertyChanged fires during construction; in
            // the designer both stay null.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                _DialogMessage = message;
                _DialogTitle = title;
            }

            // Loads the markup, which creates the Button_1 and Button_2 used by OnInitialized.
            InitializeComponent();
        }
        // This method is  called by the set accessor of each property. 
        // The CallerMemberName attribute that is applied to the optional propertyName 
        // parameter causes the property name of the caller to be substituted as an argument. 
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // With no subscriber there is nothing to raise; the name passed is the calling
            // property's, e.g. DialogMessage.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Button_1.Click += OnCancelButtonClicked;
                Button_2.Click += OnConfirmButtonClicked;
                Unloaded += OnUnloaded;
            }
            base.OnInitialized(e);
        }

        private void OnCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            // For a window opened with ShowDialog, setting DialogResult closes it and ShowDialog
            // returns this value.
            DialogResult = false;
        }
        private void OnConfirmButtonClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Unhooks the button handlers that OnInitialized attached.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Button_1.Click -= OnCancelButtonClicked;
            Button_2.Click -= OnConfirmButtonClicked;
        }
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
