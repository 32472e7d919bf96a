using System.ComponentModel;
using System.Windows.Controls.Primitives;
using Components.UI.Macros;

namespace Modules2.Replay.WPF
{
    public partial class MainWindow
    {
        private MacroIndicator m_MacroIndicator;

        /// <summary>
        /// The replay's main window, as the application has it.
        /// </summary>
        public static MainWindow Instance
        {
            get { return System.Windows.Application.Current?.MainWindow as MainWindow; }
        }

        /// <summary>
        /// True once the window has accepted to close (the Closing handlers did not cancel).
        /// </summary>
        public bool IsClosing { get; private set; }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            IsClosing = !e.Cancel;
        }

        /// <summary>
        /// The title bar's macro indicator, lit while a macro plays or records.
        /// </summary>
        private MacroIndicator m_MacrosControl
        {
            get { return m_MacroIndicator ??= new MacroIndicator(Macro_Toggle); }
        }

        private sealed class MacroIndicator
        {
            private readonly ToggleButton m_Toggle;

            public MacroIndicator(ToggleButton toggle)
            {
                m_Toggle = toggle;
            }

            /// <summary>
            /// Shows the macros' state again; refresh also when it seems unchanged.
            /// </summary>
            public void MacrosChanged(bool refresh)
            {
                bool active = ConfigurationManager.IsPlaying || ConfigurationManager.IsRecording;
                if (m_Toggle != null && (refresh || m_Toggle.IsChecked != active))
                    m_Toggle.IsChecked = active;
            }
        }
    }
}
