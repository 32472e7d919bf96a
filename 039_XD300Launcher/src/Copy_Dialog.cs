using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Framework.UI.Admin;
using Framework.UI.Localization;

namespace XD300_Launcher
{
    /// <summary>
    /// Copies one file while showing its progress, and closes when the copy ends; Succeeded tells
    /// whether the whole file was copied. Cancel stops the copy (the part written is deleted).
    /// </summary>
    public class Copy_Dialog : Window
    {
        private readonly string m_Source;
        private readonly string m_Destination;
        private readonly ProgressBar m_Progress = new ProgressBar { Minimum = 0, Maximum = 1, Height = 20, Margin = new Thickness(8) };
        private readonly FileCopy m_FileCopy = new FileCopy();

        public Copy_Dialog(string source, string destination)
        {
            m_Source = source;
            m_Destination = destination;
            Title = LocalizedString.GetStringResource("Copying");
            Width = 420;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var cancel = new Button { Content = LocalizedString.GetStringResource("Cancel"), Margin = new Thickness(8), HorizontalAlignment = HorizontalAlignment.Right };
            cancel.Click += (sender, e) => m_FileCopy.pbCancel = 1;
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = System.IO.Path.GetFileName(source), Margin = new Thickness(8) });
            panel.Children.Add(m_Progress);
            panel.Children.Add(cancel);
            Content = panel;

            m_FileCopy.CopyProgress += (sender, e) => Dispatcher.BeginInvoke(new System.Action(() => m_Progress.Value = e.percentage));
            m_FileCopy.FileCopyCompleted += (sender, e) => Dispatcher.BeginInvoke(new System.Action(() =>
            {
                Succeeded = e.Successful;
                Close();
            }));
            Loaded += (sender, e) => new Thread(() => m_FileCopy.CopyFile(m_Source, m_Destination)) { IsBackground = true }.Start();
        }

        public bool Succeeded { get; private set; }
    }
}
