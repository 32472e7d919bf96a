// Stand-in for the NDI send container: the NDI runtime that would send its content as video is not here.
using System.Windows;
using System.Windows.Controls;

namespace NDI
{
    /// <summary>
    /// Shows its content and, once loaded, hands itself as send host to the ISendChild elements
    /// inside it. The frames they ask for are dropped: nothing is sent.
    /// </summary>
    public class NdiSendContainer : ContentControl, ISendHost
    {
        public NdiSendContainer()
        {
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SetHostOf(this);
        }

        private void SetHostOf(DependencyObject parent)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                if (child is ISendChild sendChild)
                {
                    sendChild.SetHost(this);
                }

                if (child is DependencyObject element)
                {
                    SetHostOf(element);
                }
            }
        }

        public void NeedRender()
        {
        }

        public void Shutdown()
        {
        }
    }
}
