/*
 * Runs defrag.exe with the -c argument in a minimized window while the dialog plays its defrag
 * storyboard, then switches to a completed state once the process exits. A worker thread waits for
 * the exit and hands Complete to the UI thread through the dispatcher, and closing the dialog
 * early asks a still-running process to close its main window.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Media.Animation;
using Framework.UI.Localization;

namespace XD300_Launcher
{
    public partial class Defrag_Dialog : Window
    {
        #region Resources

        private Process m_proc;
        Storyboard m_DefragStoryboard = null;

        #endregion

        #region Methods

        public Defrag_Dialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Changes controls, so it must run on the UI thread; the worker thread reaches it through
        /// Dispatcher.Invoke.
        /// </summary>
        public void Complete()
        {
            Window_Label.Text = LocalizedString.GetStringResource("DefraggingCompletedPeriod");
            Button_1.Content = LocalizedString.GetStringResource("FileBrowser_Ok_Button");
            if (m_DefragStoryboard != null)
            {
                m_DefragStoryboard.Stop();
            }
            Anim_Stack.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void Button_1_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var start_info = new ProcessStartInfo();
            start_info.FileName = "defrag.exe";
            start_info.Arguments = "-c";
            start_info.WindowStyle = ProcessWindowStyle.Minimized;
            m_proc = Process.Start(start_info);

            // FindResource throws when the key is missing, so the null check only covers a
            // resource that is not a Storyboard.
            m_DefragStoryboard = this.FindResource("Defrag Animation") as Storyboard;

            if (m_DefragStoryboard != null)
            {
                m_DefragStoryboard.Begin();
            }

            var t = new Thread(delegate ()
            {
                m_proc.WaitForExit();
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    Complete();
                }));
            });
            t.Start();
            t.IsBackground = true;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // CloseMainWindow only requests a close; the process is not killed and may keep
            // running.
            if (m_proc != null)
            {
                if (!m_proc.HasExited)
                {
                    m_proc.CloseMainWindow();
                }
            }
        }
        #endregion
    }
}
