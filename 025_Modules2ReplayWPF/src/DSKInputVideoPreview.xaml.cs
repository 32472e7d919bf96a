/*
 * Builds a PreviewWindow whose template parts are optional: the constructor looks up a preview
 * grid, a HUD grid, a configuration toggle button and two gear storyboards by name. The base class
 * receives them through the overridden properties. A missing part leaves its field null, except
 * the preview area, which falls back to the control itself.
 */
using Framework.UI;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Interaction logic for DSKInputVideoPreview.xaml
    /// </summary>
    public partial class DSKInputVideoPreview : PreviewWindow
    {
        // Optional controls present in the template
        FrameworkElement m_PreviewArea;
        FrameworkElement m_HudArea;
        ToggleButton m_ConfigurationButton;
        Storyboard m_MouseEnterStoryboard;
        Storyboard m_MouseLeaveStoryboard;

        public DSKInputVideoPreview()
        {
            InitializeComponent();
            m_PreviewArea = this.FindName("PreviewGrid") as FrameworkElement;
            if (m_PreviewArea == null)
            {
                // Without a PreviewGrid element, the whole control acts as the preview area, so
                // PreviewArea is never null.
                m_PreviewArea = this;
            }

            m_HudArea = this.FindName("HudGrid") as FrameworkElement;

            m_ConfigurationButton = this.FindName("ConfigGearToggleButton") as ToggleButton;
            // TryFindResource searches the control's resources and then its ancestors' resources,
            // returning null when the key is not found.
            m_MouseEnterStoryboard = this.TryFindResource("MouseEnter_Gear") as Storyboard;
            m_MouseLeaveStoryboard = this.TryFindResource("MouseExit_Gear") as Storyboard;
            // Called only after every field is assigned, so anything it reads through the
            // overrides sees the looked-up parts.
            SetSubControlEvents();
        }

        public override ToggleButton ConfigurationButton { get { return m_ConfigurationButton; } }
        public override Storyboard MouseEnterStoryboard { get { return m_MouseEnterStoryboard; } }
        public override Storyboard MouseLeaveStoryboard { get { return m_MouseLeaveStoryboard; } }
        public override FrameworkElement HudArea { get { return m_HudArea; } }
        public override FrameworkElement PreviewArea { get { return m_PreviewArea; } }
    }
}
