using System;
using System.Windows.Controls.Primitives;
using Framework.UI;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// The popup that floats the app's widget (AppDesktopWidgetControl: live, relearn, colour
    /// group, help) beside a captured application's window. While KeepOpen is set, closing it
    /// from code is ignored.
    /// </summary>
    public class WidgetPopup : Popup
    {
        private readonly AppDesktopWidgetControl m_widget;
        private bool m_isLive;
        private ColorGroup m_selectedColorGroup = ColorGroup.NONE;

        public WidgetPopup(AppModel model)
        {
            m_widget = new AppDesktopWidgetControl(model);
            Child = m_widget;
            m_widget.IsLiveChanged += (s, isLive) =>
            {
                m_isLive = isLive;
                IsLiveChanged?.Invoke(this, isLive);
            };
            m_widget.RelearnRequested += (s, e) => RelearnRequested?.Invoke(this, e);
            m_widget.ColorGroupChanged += (s, color) => m_selectedColorGroup = color;
        }

        public event EventHandler<bool> IsLiveChanged;

        public event EventHandler RelearnRequested;

        /// <summary>
        /// The running process of the app the widget belongs to.
        /// </summary>
        public RunningProcess RunningProcess { get; set; }

        public bool KeepOpen { get; set; }

        public bool IsLive
        {
            get { return m_isLive; }
            set
            {
                m_isLive = value;
                m_widget.IsLive = value;
            }
        }

        public ColorGroup SelectedColorGroup
        {
            get { return m_selectedColorGroup; }
            set
            {
                m_selectedColorGroup = value;
                m_widget.SetColorGroup(value);
            }
        }

        /// <summary>
        /// The width the widget takes, once laid out.
        /// </summary>
        public double GetWidgetWidth
        {
            get { return m_widget.ActualWidth; }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (KeepOpen)
                IsOpen = true;
        }
    }
}
