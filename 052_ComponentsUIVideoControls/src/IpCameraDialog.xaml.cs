namespace Components.UI.VideoControls
{
    /// <summary>
    /// Interaction logic for IpCameraDialog.xaml
    /// </summary>
    public partial class IpCameraDialog : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Represents a method that handles dialog completion results.
        /// </summary>
        /// <param name="dialog">The dialog instance that completed.</param>
        public delegate void CompletedResults(IpCameraDialog dialog);

        /// <summary>
        /// Indicates the type of IP camera dialog to display.
        /// </summary>
        public enum DialogType
        {
            /// <summary>
            /// Generic IP camera configuration.
            /// </summary>
            IpCamera = 0,
            /// <summary>
            /// JVC camera configuration.
            /// </summary>
            JvcCamera = 1,
            /// <summary>
            /// Lorvolin camera configuration.
            /// </summary>
            LorvolinCamera = 2,
            /// <summary>
            /// An NDI source named by address (010's network source menu); set up as the generic form.
            /// </summary>
            NDITarget = 3,
            /// <summary>
            /// Any NDI source named by address (010's network source menu); set up as the generic form.
            /// </summary>
            NdiAnyTarget = 4,
        }

        bool m_result = false;
        CompletedResults m_callback = null;
        NetItem m_selected_item = null;
        NetInput m_netinput = null;
        private DialogType m_type;
        private static double placementX = 0;
        private static double placementY = 0;

        /// <summary>
        /// Initializes a new instance of <see cref="IpCameraDialog"/>.
        /// </summary>
        public IpCameraDialog()
        {
            InitializeComponent();
            Framework.UI.Graphics.Display currDisplay = Framework.UI.Graphics.DisplayManager.PrimaryDisplay;
            // Placement is static, so every instance shares one remembered position; zero means
            // not yet set, and the popup is then centred on the primary display.
            if (placementX == 0)
            {
                placementX = currDisplay.CurrentDisplayMode.Bounds.Width / 2 - IpCameraPopup.ActualWidth / 2;
            }
            if (placementY == 0)
            {
                placementY = currDisplay.CurrentDisplayMode.Bounds.Height / 2 - IpCameraPopup.ActualHeight / 2;
            }
            // Absolute placement takes PlacementRectangle as screen coordinates, so the stored X
            // and Y place the popup directly.
            IpCameraPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Absolute;
            IpCameraPopup.PlacementRectangle = new System.Windows.Rect(placementX, placementY, 0, 0);
            IpCameraPopup.IsOpen = false;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog completed successfully.
        /// </summary>
        public bool PopupResult
        {
            get { return m_result; }
            set { m_result = value; }
        }

        /// <summary>
        /// Gets or sets the resulting camera name entered by the user.
        /// </summary>
        public string ResultName
        {
            get
            {
                return NameTextBox.Text;
            }
            set
            {
                NameTextBox.Text = value;
            }
        }
        /// <summary>
        /// Gets or sets the resulting address entered by the user.
        /// </summary>
        public string ResultAddress
        {
            get
            {
                if (m_type == DialogType.JvcCamera)
                {
                    return !string.IsNullOrEmpty(UserTextBox.Text) ?
                        "rtsp://" + UserTextBox.Text + ":" + PassTextBox.Text + "@" + AddressTextBox.Text + ":554/stream" :
                        "rtsp://" + AddressTextBox.Text + ":554/stream";
                }
                else if (m_type == DialogType.LorvolinCamera)
                {
                    return !string.IsNullOrEmpty(UserTextBox.Text) ?
                        "rtsp://" + UserTextBox.Text + ":" + PassTextBox.Text + "@" + AddressTextBox.Text + ":554/MediaInput/h264" :
                        "rtsp://" + AddressTextBox.Text + ":554/MediaInput/h264";
                }
                else
                {
                    // The generic type returns the text as typed; it is treated as a full URL.
                    return AddressTextBox.Text;
                }
            }
            set
            {
                // The setter writes the raw text back into the address box whatever m_type is, so
                // for JVC and Lorvolin the getter does not return what was set.
                AddressTextBox.Text = value;
            }
        }

        /// <summary>
        /// Gets the identifier of the associated <see cref="NetInput"/>.
        /// </summary>
        public int NetInputId
        {
            // Valid only after ShowPopup or EditIpCamera has supplied a NetInput; before that
            // m_netinput is null.
            get { return m_netinput.ListID; }
        }

        /// <summary>
        /// Gets the currently selected <see cref="NetItem"/> to edit, if any.
        /// </summary>
        public NetItem SelectedItem
        {
            get { return m_selected_item; }
        }

        /// <summary>
        /// Shows the dialog to create a new IP camera entry.
        /// </summary>
        /// <param name="callback">Callback invoked when the user completes or cancels the dialog.</param>
        /// <param name="netInput">The <see cref="NetInput"/> used for validation against existing names.</param>
        /// <param name="type">The specific dialog configuration to display.</param>
        public void ShowPopup(CompletedResults callback, NetInput netInput, DialogType type = DialogType.IpCamera)
        {
            m_callback = callback;
            IpCameraPopup.IsOpen = true;
            // Removing the handler before adding it keeps exactly one subscription however many
            // times the popup is reopened.
            IpCameraPopup.Closed -= ActivateMainWindowOnPopupClosed;
            IpCameraPopup.Closed += ActivateMainWindowOnPopupClosed;
            m_netinput = netInput;
            // This must run before SetButtonsSettings, because ResultAddress and the enable checks
            // depend on m_type.
            SetDialogTypeUI(type);
            AddButton.Visibility = System.Windows.Visibility.Visible;
            SaveButton.Visibility = System.Windows.Visibility.Collapsed;
            // This reapplies the position remembered from the last close.
            IpCameraPopup.PlacementRectangle = new System.Windows.Rect(placementX, placementY, 0, 0);
            SetButtonsSettings();
        }

        /// <summary>
        /// Shows the dialog in edit mode for an existing <see cref="NetItem"/>.
        /// </summary>
        /// <param name="item">The existing item to edit.</param>
        /// <param name="netInput">The parent <see cref="NetInput"/> used for validation.</param>
        /// <param name="callback">Callback invoked when the user saves or cancels.</param>
        public void EditIpCamera(NetItem item, NetInput netInput, CompletedResults callback)
        {
            m_callback = callback;
            IpCameraPopup.IsOpen = true;
            IpCameraPopup.Closed -= ActivateMainWindowOnPopupClosed;
            IpCameraPopup.Closed += ActivateMainWindowOnPopupClosed;
            // Edit mode never calls SetDialogTypeUI, so m_type, the title and the field visibility
            // stay as the last ShowPopup left them, or as the enum default if it was never called.
            IpCameraPopup.PlacementRectangle = new System.Windows.Rect(placementX, placementY, 0, 0);
            m_selected_item = item;
            m_netinput = netInput;
            AddButton.Visibility = System.Windows.Visibility.Collapsed;
            SaveButton.Visibility = System.Windows.Visibility.Visible;
            // Assigning the text boxes raises TextChanged, which already runs SetButtonsSettings
            // before the explicit call below.
            ResultName = m_selected_item.Name;
            ResultAddress = m_selected_item.IpAddress;
            SetButtonsSettings();
        }

        /// <summary>
        /// This returns focus to the main window after the popup closes, whichever button closed
        /// it.
        /// </summary>
        private void ActivateMainWindowOnPopupClosed(object sender, System.EventArgs e)
        {
            if (System.Windows.Application.Current.MainWindow != null)
            {
                System.Windows.Application.Current.MainWindow.Activate();
            }
        }

        #region Button Functions

        void AddButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Closing first raises Closed, so the main window is activated before the callback
            // runs.
            IpCameraPopup.IsOpen = false;
            m_result = true;

            if (m_callback != null)
            {
                m_callback(this);
            }

            // The position is stored in the static fields so the next dialog, in any instance,
            // opens at the same spot.
            placementX = IpCameraPopup.PlacementRectangle.X;
            placementY = IpCameraPopup.PlacementRectangle.Y;
        }

        void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            IpCameraPopup.IsOpen = false;
            m_result = false;
            // Cancel invokes the callback only in add mode; in edit mode it closes silently with
            // PopupResult false.
            if (m_callback != null && m_selected_item == null)
            {
                m_callback(this);
            }

            placementX = IpCameraPopup.PlacementRectangle.X;
            placementY = IpCameraPopup.PlacementRectangle.Y;
        }

        void RemoveButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IpCameraPopup.IsOpen = false;
            m_result = false;

            if (m_callback != null)
            {
                m_callback(this);
            }

            placementX = IpCameraPopup.PlacementRectangle.X;
            placementY = IpCameraPopup.PlacementRectangle.Y;
        }

        void SaveButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IpCameraPopup.IsOpen = false;
            m_result = true;

            // The item is updated before the callback so the callback sees the new name and
            // address.
            if (m_selected_item != null)
            {
                m_selected_item.UpdateIpItem(ResultName, ResultAddress);
            }
            if (m_callback != null)
            {
                m_callback(this);
            }
            placementX = IpCameraPopup.PlacementRectangle.X;
            placementY = IpCameraPopup.PlacementRectangle.Y;
        }

        /// <summary>
        /// All four text boxes share this handler, so every keystroke re-runs validation.
        /// </summary>
        private void OnTextChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            SetButtonsSettings();
        }
        #endregion

        private void SetDialogTypeUI(DialogType type)
        {
            // m_type is stored before the UI switch because ResultAddress reads it afterwards.
            m_type = type;
            switch (m_type)
            {
                case DialogType.JvcCamera:
                    AddressLabel.Content = Framework.UI.Localization.LocalizedString.GetStringResource("IpAllCaps");
                    //JVC cameras use a specific ip format, the more generic IP Camera page uses a URL
                    expander.Visibility = System.Windows.Visibility.Collapsed;
                    UserStack.Visibility = System.Windows.Visibility.Visible;
                    PasswordStack.Visibility = System.Windows.Visibility.Visible;
                    Dialog_Title.Content = Framework.UI.Localization.LocalizedString.GetStringResource("JvcCameraConfiguration");
                    break;
                case DialogType.LorvolinCamera:
                    AddressLabel.Content = Framework.UI.Localization.LocalizedString.GetStringResource("IpAllCaps");
                    //Lorvolin cameras use a specific ip format, the more generic IP Camera page uses a URL
                    expander.Visibility = System.Windows.Visibility.Collapsed;
                    UserStack.Visibility = System.Windows.Visibility.Visible;
                    PasswordStack.Visibility = System.Windows.Visibility.Visible;
                    Dialog_Title.Content = Framework.UI.Localization.LocalizedString.GetStringResource("LorvolinCameraConfiguration");
                    break;
                default:
                    AddressLabel.Content = Framework.UI.Localization.LocalizedString.GetStringResource("URL");
                    expander.Visibility = System.Windows.Visibility.Visible;
                    UserStack.Visibility = System.Windows.Visibility.Collapsed;
                    PasswordStack.Visibility = System.Windows.Visibility.Collapsed;
                    Dialog_Title.Content = Framework.UI.Localization.LocalizedString.GetStringResource("NetworkVideoConfiguration");
                    // Clearing the credentials here means a later JVC or Lorvolin dialog starts
                    // with empty user and password fields.
                    UserTextBox.Text = "";
                    PassTextBox.Text = "";
                    break;
            }
        }

        private void SetButtonsSettings()
        {
            // Edit mode: keeping the item's own name is always allowed, even though that name is
            // already in the list.
            if (m_selected_item != null)
            {
                // Both fields must be non-empty. For JVC and Lorvolin the address always has the
                // rtsp prefix, so in practice only the name and IP boxes gate this.
                if (!string.IsNullOrEmpty(ResultName) && !string.IsNullOrEmpty(ResultAddress))
                {
                    if (m_selected_item.Name.Equals(ResultName))//Name is the same
                    {
                        ErrorText.Visibility = System.Windows.Visibility.Collapsed;
                        SaveButton.IsEnabled = true;
                        AddButton.IsEnabled = true;
                    }
                    else if (m_netinput != null && m_netinput.FindOnLiveList(ResultName) > 0)
                    {
                        ErrorText.Visibility = System.Windows.Visibility.Visible;
                        SaveButton.IsEnabled = false;
                        AddButton.IsEnabled = false;
                    }
                    else
                    {
                        ErrorText.Visibility = System.Windows.Visibility.Collapsed;
                        SaveButton.IsEnabled = true;
                        AddButton.IsEnabled = true;
                    }
                }
                else
                {
                    // This branch leaves ErrorText in whatever state it last had.
                    SaveButton.IsEnabled = false;
                    AddButton.IsEnabled = false;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(ResultName) && !string.IsNullOrEmpty(ResultAddress))
                {
                    // In add mode any existing name blocks both buttons and shows the error.
                    if (m_netinput != null && m_netinput.FindOnLiveList(ResultName) > 0) //Name exists in the input list, show error
                    {
                        ErrorText.Visibility = System.Windows.Visibility.Visible;
                        SaveButton.IsEnabled = false;
                        AddButton.IsEnabled = false;
                    }
                    else
                    {
                        ErrorText.Visibility = System.Windows.Visibility.Collapsed;
                        SaveButton.IsEnabled = true;
                        AddButton.IsEnabled = true;
                    }
                }
                else
                {
                    // With an empty field the error is hidden, so it shows only when both fields
                    // are filled.
                    ErrorText.Visibility = System.Windows.Visibility.Collapsed;
                    SaveButton.IsEnabled = false;
                    AddButton.IsEnabled = false;
                }
            }
        }
    }
}
