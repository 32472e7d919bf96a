using System.Windows;

namespace Application.UI.NDIRouting
{
    /// <summary>
    /// The receivers by host on the left, the senders by host on the right: Route sends the
    /// selected receiver to the selected sender, Clear route takes its route away.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly Controllers _Controllers;

        public MainWindow()
        {
            InitializeComponent();

            var vms = new ViewModels();
            DataContext = vms;
            _Controllers = new Controllers(vms);
        }

        private void OnRoute(object sender, RoutedEventArgs e)
        {
            var receiver = ReceiversTree.SelectedItem as RxTreeItemVM;
            var source = SendersTree.SelectedItem as TxTreeItemVM;
            if ((receiver != null) && (source != null))
            {
                _Controllers.ReceiversController.AssignRoute(receiver, source.FullName);
            }
        }

        private void OnClearRoute(object sender, RoutedEventArgs e)
        {
            var receiver = ReceiversTree.SelectedItem as RxTreeItemVM;
            if (receiver != null)
            {
                _Controllers.ReceiversController.ClearRoute(receiver);
            }
        }
    }
}
