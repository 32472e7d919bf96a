/*
 * One cell of the snap grid: it marks itself when the mouse enters, clears when it leaves, and
 * reports its position inside its parent panel. SetSelected always sets CurrentlySelected but uses
 * the Hover background only while ShowHover is on, so the flag and the colour can differ.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;

namespace Application.WorkspaceDesigner.Controls
{
    public class SnapGridPoint : UserControl
    {
        public bool CurrentlySelected { get; private set; }
        /// <summary>
        /// Hides UIElement.IsMouseOver with a flag set by these handlers; code holding the base
        /// type still sees the inherited property.
        /// </summary>
        public new bool IsMouseOver { get; private set; }

        public bool ShowHover { get; set; } = true;

        private void snapGridPint_MouseEnter(object sender, MouseEventArgs e)
        {
            IsMouseOver = true;
            SetSelected(true);
        }

        private void snapGridPoint_MouseLeave(object sender, MouseEventArgs e)
        {
            IsMouseOver = false;
            SetSelected(false);
        }

        public SnapGridPoint()
        {
            MouseLeave += snapGridPoint_MouseLeave;
            MouseEnter += snapGridPint_MouseEnter;
        }

        public Point GetLoc()
        {
            return TransformToAncestor((UIElement)Parent)
                .Transform(new Point(0, 0));
        }

        public void SetSelected(bool val)
        {
            CurrentlySelected = val;
            if (val && ShowHover)
            {
                Background = (Brush)System.Windows.Application.Current.Resources["Hover"];
                return;
            }

            Background = (Brush)System.Windows.Application.Current.Resources["WorkspaceBackground"];
        }
    }
}
